// J9 hate, J10 the town fights back, J11 death and revive, J12 stat screen, J21 the town around the goat, J22 camera.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TownTests : GameTest
{
	/// <summary>
	/// The goat is set here so the nearby spawn points fill. Tests use 20, 150 as the far point
	/// where the centre's spawns go away.
	/// </summary>
	static readonly Vector3 centre = new Vector3(120, -0.65f, 60);

	// What a spawn point has out in the town now, or null.
	static GameObject Spawned(string point)
	{
		// An Unspawn counts as out only while it has a parent, and the first match found is
		// returned.
		foreach (Unspawn u in UnityEngine.Object.FindObjectsOfType(typeof(Unspawn)))
			if (u.spawnPoint.name == point && u.transform.parent != null)
				return u.transform.parent.gameObject;
		return null;
	}

	// The goat set down behind someone, facing them, then run into them until they die.
	static void Kill(GameObject e)
	{
		// At most five runs, stopping as soon as health is 0.
		for (int i = 0; i < 5 && e.GetComponent<EnemyHealth>().health > 0; i++)
		{
			Vector3 d = e.transform.position - Player.transform.position;
			// With y zeroed the goat stays level; it is set 3 m back along the line to the target
			// while keeping its own height.
			d.y = 0;
			Vector3 p = e.transform.position - d.normalized * 3;
			p.y = Player.transform.position.y;
			Player.transform.position = p;
			Player.transform.rotation = Quaternion.LookRotation(d);
			Run("press Joystick 200 500", "drag 200 600", "wait 1", "release");
		}
	}

	// The goat at the centre until its spawn points, sent back and forth, have put police out there.
	static GameObject Police()
	{
		// Forty 0.1 s steps alternate between the centre and the far point, so spawn points empty
		// and refill. Police count only when found while the goat is at the centre; after 40 steps
		// the result is null.
		for (int i = 0; i < 40; i++)
		{
			Player.transform.position = i % 2 == 0 ? centre : new Vector3(20, -0.65f, 150);
			Run("wait 0.1");
			foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
				if (e.name == "NPC-Police-2" && Player.transform.position == centre)
					return e;
		}
		return null;
	}

	[Fact]
	public void J9_HateShowsOnTheMeterPulsesUnseenAndDecays()
	{
		Resume();
		Run("wait 18");
		GameObject meter = Find("Hate-meter");
		Assert.False(meter.activeSelf);
		Kill(Spawned("SpawnPointNPC-5"));
		// One kill raises hate to 11, shown on the meter as 0.11 of the bar.
		Assert.Equal(11f, Hate.Hate);
		Assert.True(meter.activeSelf);
		Assert.Equal(0.11f, meter.GetComponent<UIProgressBar>().value, 3);
		Transform seer = Spawned("SpawnPointNPC-6").transform;
		// Five metres in front of the person spawned at NPC-6 puts the goat in sight, which stops
		// the pulse and makes the meter fully opaque.
		Player.transform.position = seer.position + seer.forward * 5;
		Run("wait 0.2");
		Assert.True(Hate.SightCount > 0);
		Assert.False(meter.GetComponent<TweenAlpha>().enabled);
		Assert.Equal(1f, meter.GetComponent<UIProgressBar>().alpha);
		// Back at the centre its spawn points weigh what they spawn by hate 11 (1, 2, 2.1, 2.1 at hate 0).
		Player.transform.position = centre;
		Run("wait 0.2");
		float[] weights = (float[])typeof(SpawnPoint).GetField("currentSpawnProbability", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Get<SpawnPoint>("SpawnPointNPC-3"));
		Assert.Equal(new[] { 0.966f, 1.933f, 2.063f, 2.063f }, Array.ConvertAll(weights, w => (float)Math.Round(w, 3)));
		Player.transform.position = new Vector3(20, -0.65f, 150);
		// After 9.5 s out of sight there are no sightings and the meter pulses, but hate still
		// holds at 11.
		Run("wait 9.5");
		Assert.Equal(0, Hate.SightCount);
		Assert.True(meter.GetComponent<TweenAlpha>().enabled);
		Assert.Equal(11f, Hate.Hate);
		Run("wait 2");
		// Two seconds later it has fallen to between 7 and 9; four seconds more and the meter is
		// hidden.
		Assert.InRange(Hate.Hate, 7f, 9f);
		Run("wait 4");
		Assert.False(meter.activeSelf);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J10_PoliceSeeChaseAndShootTheGoat()
	{
		Resume();
		Run("wait 18");
		Kill(Spawned("SpawnPointNPC-5"));
		GameObject police = Police();
		// Each enabled civilian AI is stored with its current waypoint, to check later that
		// walkers keep to their routes.
		List<KeyValuePair<DoneEnemyAI, WayPoint>> walkers = new List<KeyValuePair<DoneEnemyAI, WayPoint>>();
		foreach (DoneEnemyAI ai in UnityEngine.Object.FindObjectsOfType(typeof(DoneEnemyAI)))
			if (ai.enabled && ai.GetComponent<EnemyHealth>().enemyType == EnemyHealth.EnemyType.civilian)
				walkers.Add(new KeyValuePair<DoneEnemyAI, WayPoint>(ai, ai.wayPoint));
		Player.transform.position = police.transform.position + police.transform.forward * 10;
		Run("wait 1");
		Assert.True(police.GetComponentInChildren<DoneEnemySight>().playerInSight);
		Assert.True(Hate.SightCount > 0);
		Run("wait 2");
		// Within two more seconds the police unit is within 2 m of the goat.
		Assert.InRange((police.transform.position - Player.transform.position).magnitude, 0, 2);
		Run("wait 3");
		float health = Player.GetComponent<DonePlayerHealth>().Health;
		Assert.InRange(health, 40, 70);
		// The blood overlay's alpha is 1 - health/100; for example, health 55 gives 0.45.
		Assert.Equal(1 - health / 100, Get<UITexture>("Blood").alpha, 3);
		// At least one civilian has moved on to its next waypoint, and none of them has started
		// shooting.
		Assert.Contains(walkers, w => w.Key.wayPoint == w.Value.next[0]);
		Assert.DoesNotContain(walkers, w => w.Key.GetComponent<DoneEnemyShooting>().enabled);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J11_DeadGoatRevivesForCoinsOrComesBackAtASpawnPoint()
	{
		Account.Coins = 100;
		Restart(2);
		Kill(Spawned("SpawnPointNPC-1"));
		Run("wait 2");
		// Coins are read after the kill, so the checks below count only what the revives cost.
		int coins = Account.Coins;
		GameObject goat = Player;
		DonePlayerHealth health = goat.GetComponent<DonePlayerHealth>();
		health.TakeDamage(100);
		Run("wait 1");
		Assert.True(Get<UILabel>("WASTED").enabled);
		Assert.Equal("WASTED", Get<UILabel>("WASTED").text);
		Assert.True(Find("RevivePanel").activeSelf);
		// The first revive costs 100 and its countdown starts at 9.00.
		Assert.Equal("Revive for 100 coins: 9.00", Get<UILabel>("reviveLabel").text);
		Run("send HUD OnReviveButton");
		Assert.Equal(coins - 100, Account.Coins);
		// A paid revive restores full health and clears the WASTED label, the revive panel and the
		// blood.
		Assert.Equal(100f, health.Health);
		Assert.False(Get<UILabel>("WASTED").enabled);
		Assert.False(Find("RevivePanel").activeSelf);
		Assert.Equal(0f, Get<UITexture>("Blood").alpha);
		health.TakeDamage(100);
		Run("wait 1", "send HUD OnReviveButton");
		// The second revive in a row costs 150. It is not paid: the game pauses, buy-coins opens
		// and no coins are taken.
		Assert.StartsWith("Revive for 150 coins:", Get<UILabel>("reviveLabel").text);
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Find("BuyCoinsScreen").activeSelf);
		Assert.Equal(coins - 100, Account.Coins);
		Assert.True(Hate.Hate > 0);
		// With both screens closed the countdown runs out: the same goat is there after 8 s, a new
		// one stands on a spawn point 1.5 s later, and hate is back at 0.
		Run("send BuyCoinsScreen OnCloseButton", "send PauseScreen OnCloseButton", "wait 8");
		Assert.Same(goat, Player);
		Run("wait 1.5");
		Assert.NotSame(goat, Player);
		Assert.Contains(Get<SpawnPlayer>("GameController").spawnPoints, p => p.position == Player.transform.position);
		Assert.Equal(0f, Hate.Hate);
		Assert.False(Find("RevivePanel").activeSelf);
		// A new goat starts the row of revives again.
		Player.GetComponent<DonePlayerHealth>().TakeDamage(100);
		Run("wait 0.1");
		Assert.StartsWith("Revive for 100 coins:", Get<UILabel>("reviveLabel").text);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J12_StatScreenShowsALifesFiguresOutsideAMissionOnly()
	{
		Restart(2);
		UIPanel screen = Get<UIPanel>("StatScreen");
		Player.transform.position = new Vector3(135, -0.65f, -9);
		Run("wait 0.2");
		Assert.True(Find("StartMissionPanel").activeSelf);
		// The mission is started, and dying during it leaves the stat screen hidden.
		Run("send HUD OnMissionButton", "wait 15");
		Player.GetComponent<DonePlayerHealth>().TakeDamage(100);
		Run("wait 0.5");
		Assert.Equal(0f, screen.alpha);
		Run("wait 10");
		Kill(Spawned("SpawnPointNPC-1"));
		Run("press jumpButton", "wait 0.5", "release");
		// Log length before this death, so the interstitial check looks only at what this death
		// logged.
		int logged = log.ToString().Length;
		Player.GetComponent<DonePlayerHealth>().TakeDamage(100);
		Run("wait 0.5");
		Assert.True(Player.GetComponent<DonePlayerHealth>().PlayerDead);
		Assert.Equal(1f, screen.alpha);
		Assert.Contains("Ads: interstitial show", log.ToString().Substring(logged));
		// Jumps 1 and People killed 1 match the jump and kill above; time alive and damage dealt
		// vary, so only their format is checked.
		Assert.Matches(@"^Time alive: \d+\.\d\d s\nJumps: 1\nCoins collected: 0\nBonuses picked up: 0\nDamage dealt: \d\d[.\d]*\nCars wrecked: 0\nPeople killed: 1\nPolice killed: 0$",
			Get<UILabel>("statLabel").text);
		Run("send StatScreen OnCloseButton");
		Assert.Equal(0f, screen.alpha);
		// Closing the screen clears the kill count for the next life.
		Assert.Equal(0, screen.GetComponent<StatScreen>().killedPeople);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J21_TheTownSpawnsAroundTheGoatAndComesBack()
	{
		Assert.Equal(16, GameObject.FindGameObjectsWithTag("CityQuad").Length);
		Assert.Equal("Quad2-3", Find("Block-1").transform.parent.name);
		Restart(2);
		Player.transform.position = centre;
		Player.transform.rotation = Quaternion.identity;
		// At the centre, facing +z, the nearby spawn points fill within half a second and the
		// farther ones stay empty.
		Run("wait 0.5");
		foreach (string point in new[] { "NPC-1", "NPC-4", "Props-1", "Props-2", "Coins-1", "Coins-2" })
			Assert.NotNull(Spawned("SpawnPoint" + point));
		foreach (string point in new[] { "NPC-5", "NPC-6", "Props-3", "Coins-3" })
			Assert.Null(Spawned("SpawnPoint" + point));
		Run("wait 1");
		Assert.True(Find("Quad2-0").activeSelf);
		GameObject coin = Spawned("SpawnPointCoins-1");
		// A one-second run picks up a coin, bringing the count to 1.
		Run("press Joystick 200 500", "drag 200 600", "wait 1", "release");
		Assert.Equal(1, Account.Coins);
		GameObject victim = Spawned("SpawnPointNPC-3");
		Kill(victim);
		// Set just beside the spawned prop, which is gone within 0.2 s.
		Player.transform.position = Spawned("SpawnPointProps-2").transform.position + new Vector3(0, -0.65f, -0.8f);
		Run("wait 0.2");
		Assert.Null(Spawned("SpawnPointProps-2"));
		Player.transform.position = centre;
		// The killed NPC is still out 3.3 s later, gone 2.5 s after that, and replaced within 5 s
		// more.
		Run("wait 3.3");
		Assert.Same(victim, Spawned("SpawnPointNPC-3"));
		Run("wait 2.5");
		Assert.Null(Spawned("SpawnPointNPC-3"));
		Run("wait 5");
		Assert.NotNull(Spawned("SpawnPointNPC-3"));
		// The prop comes back between 8 and 10 s later.
		Run("wait 8");
		Assert.Null(Spawned("SpawnPointProps-2"));
		Run("wait 2");
		Assert.NotNull(Spawned("SpawnPointProps-2"));
		// After 3 s at the far point, the centre's spawns have gone and the quads around it are
		// switched off.
		Player.transform.position = new Vector3(20, -0.65f, 150);
		Run("wait 3");
		Assert.Null(Spawned("SpawnPointCoins-1"));
		Assert.Null(Spawned("SpawnPointNPC-1"));
		Assert.False(Find("Quad2-0").activeSelf);
		Assert.False(Find("Quad2-3").activeSelf);
		Player.transform.position = centre;
		Run("wait 3");
		// Back at the centre, a new coin object is spawned and the quad is on again.
		Assert.NotSame(coin, Spawned("SpawnPointCoins-1"));
		Assert.NotNull(Spawned("SpawnPointCoins-1"));
		Assert.True(Find("Quad2-0").activeSelf);
		// Each anchor stands at the centre of its quad's blocks: at z 156 the quad of Block-10, 22-27 m away, is on.
		Assert.Equal(new Vector3(85, -0.7f, 45), Find("Quad1-1-Anchor").transform.position);
		Player.transform.position = new Vector3(130, -0.65f, 156);
		Run("wait 3");
		Assert.True(Find("Block-10").transform.parent.gameObject.activeSelf);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J22_CameraFollowsLooksDownAtTheDeadAndGivesWayToMissions()
	{
		Restart(2);
		Transform cam = Find("Main Camera").transform;
		CameraMovement movement = cam.GetComponent<CameraMovement>();
		Vector3 view = cam.forward;
		// After a run and four seconds of settling, the camera is within 0.3 of its anchor.
		Run("press Joystick 200 500", "drag 200 600", "wait 1", "release", "wait 4");
		Assert.InRange((cam.position - Find("CameraAnchor").transform.position).magnitude, 0, 0.3f);
		// A block behind the goat hides the anchor: the camera goes over the goat.
		Player.transform.position = new Vector3(105, -0.65f, 102);
		Player.transform.rotation = Quaternion.identity;
		Run("wait 4");
		Transform goat = Player.transform;
		// Over the goat means 6.71 above it and 1 back along its forward.
		Assert.InRange((cam.position - (goat.position + Vector3.up * 6.71f - goat.forward)).magnitude, 0, 0.3f);
		Player.transform.position = new Vector3(135, -0.65f, -9);
		// At mission 2's giver the mission button disables CameraMovement while a TweenTransform
		// moves the camera to about (141, 4, -15.5); 14 s later CameraMovement is enabled again.
		Run("wait 0.2", "send HUD OnMissionButton");
		Assert.False(movement.enabled);
		Run("wait 1");
		Assert.True(Get<TweenTransform>("Main Camera").enabled);
		Assert.InRange((cam.position - new Vector3(141, 4, -15.5f)).magnitude, 0, 1);
		Run("wait 14");
		Assert.True(movement.enabled);
		goat.GetComponent<DonePlayerHealth>().TakeDamage(100);
		Run("wait 3");
		// Over a dead goat, the camera aims within 10 degrees of it and stays more than 5 above
		// it.
		Assert.InRange(Vector3.Angle(cam.forward, goat.position - cam.position), 0, 10);
		Assert.True(cam.position.y > goat.position.y + 5);
		// The new goat after the countdown: the camera looks ahead as at the start, the goat in view.
		Run("wait 10");
		Assert.NotSame(goat, Player.transform);
		Assert.Equal(0, Vector3.Angle(view, cam.forward), 1);
		Assert.InRange(Vector3.Angle(cam.forward, Player.transform.position - cam.position), 0, 25);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
