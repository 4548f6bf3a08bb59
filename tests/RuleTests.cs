// The rules J9–J11 rest on: HateController's steps and decay, EnemyHealth's death and branches, revive prices.
using System;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	/// <summary>
	/// Pairs straddle thresholds. A civilian kill adds 5 at 29.5 but 2 at 30, and a soldier kill
	/// adds 7 at 49 but 5 at 50. Punches add 2 below 5 and nothing at 5.
	/// </summary>
	[Theory]
	[InlineData("KillCivilian", 29.5f, 34.5f)]
	[InlineData("KillCivilian", 30, 32)]
	[InlineData("KillCivilian", 50, 51)]
	[InlineData("KillSoldier", 49, 56)]
	[InlineData("KillSoldier", 50, 55)]
	[InlineData("KillSoldier", 85, 87)]
	[InlineData("KillSoldier", 99, 100)]
	[InlineData("KillCar", 49, 54)]
	[InlineData("KillCar", 50, 53)]
	[InlineData("KillCar", 85, 87)]
	[InlineData("PunchCivilian", 4, 6)]
	[InlineData("PunchCivilian", 5, 5)]
	[InlineData("PunchSoldier", 4, 6)]
	public void HateRisesByStepsThatShrinkAsItGrows(string rule, float hate, float expected)
	{
		Hate.Hate = hate;
		// Calls the rule by name so one theory covers every method. A wrong name gives null and
		// the test throws.
		typeof(HateController).GetMethod(rule).Invoke(Hate, null);
		Assert.Equal(expected, Hate.Hate);
	}

	[Theory]
	[InlineData(0, 9.9f, 10)]
	[InlineData(0, 12, 6)]
	[InlineData(1, 12, 10)]
	[InlineData(0, 20, 0)]
	public void HateDecaysTwoASecondAfterTenSecondsUnseen(int sight, float seconds, float expected)
	{
		Resume();
		Run("wait 0.5");
		// Moves the player far off before setting the sight count, so only the set value counts.
		Player.transform.position = new Vector3(20, -0.65f, 150);
		Run("wait 0.1");
		Hate.SightCount = sight;
		Hate.Hate = 10;
		Run("wait " + seconds);
		Assert.Equal(expected, Hate.Hate, 1);
	}

	[Theory]
	[InlineData("NPC-Female-1", false, 7, 1)]
	[InlineData("NPC-Female-1", true, 6, 0)]
	[InlineData("PROP-Car-9", false, 5, 1)]
	public void EnemyDiesOnceImmortalsKeepHealthCarsHateOnlyDeath(string prefab, bool immortal, float hate, int deaths)
	{
		EnemyHealth enemy = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab))).GetComponent<EnemyHealth>();
		enemy.isImmortal = immortal;
		int died = 0;
		enemy.OnEnemyDead += () => died++;
		// The damages add to more than full health. Only the first lethal hit may count as a
		// death, and only the mortal ones may lose health.
		foreach (float damage in new[] { 10f, 100f, 100f })
			enemy.TakeDamage(damage, false);
		Assert.Equal(hate, Hate.Hate);
		Assert.Equal(deaths, died);
		Assert.Equal(immortal, enemy.health == enemy.fullHealth);
		if (enemy.enemyType == EnemyHealth.EnemyType.car)
			Assert.True(enemy.GetComponent<TweenRotation>().enabled);
	}

	[Fact]
	public void RevivePriceGrowsWithRevivesInARow()
	{
		// The prices sum to 2400, so the last revive leaves exactly 0 coins. From the seventh
		// revive on, the price stays at 500.
		Account.Coins = 2400;
		DonePlayerHealth health = Player.GetComponent<DonePlayerHealth>();
		foreach (int price in new[] { 100, 150, 200, 250, 300, 400, 500, 500 })
		{
			int coins = Account.Coins;
			health.TakeDamage(1000);
			Run("wait 0.02");
			Assert.StartsWith("Revive for " + price + " coins:", Get<UILabel>("reviveLabel").text);
			Run("send HUD OnReviveButton");
			Assert.Equal(coins - price, Account.Coins);
			Assert.False(health.PlayerDead);
		}
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
