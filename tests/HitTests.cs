// HitTrigger's damage formula: (damageForce + damageForce × DamageUpgrade) × speed, ×4 with quad damage, and a push.
using UnityEngine;
using Xunit;

public class HitTests : GameTest
{
	[Theory]
	[InlineData(0, false, 510, 0)]
	[InlineData(2, false, 600, 10.833f)]
	[InlineData(4, true, 900, 60)]
	public void RammingDamagesBySpeedUpgradeAndQuadDamage(int upgradeStep, bool quad, int dragY, float damage)
	{
		Account.DamageUpgradeStep = upgradeStep;
		Restart(2);
		if (quad)
			PlayTests.Place("PICK-QuadDamage", 0);
		// The stick is held and dragged down by dragY − 500 pixels: 10 in the first row, which is
		// expected to deal no damage and give the tank no push.
		Run("press Joystick 200 500", "drag 200 " + dragY, "wait 0.1");
		EnemyHealth tank = PlayTests.Place("PROP-Tank", 3.5f).GetComponent<EnemyHealth>();
		Run("wait 0.1");
		// Two decimal places, enough for the 10.833 row.
		Assert.Equal(tank.fullHealth - damage, tank.health, 2);
		Assert.Equal(damage > 0, Vector3.Dot(tank.rigidbody.velocity, Player.transform.forward) > 0);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
