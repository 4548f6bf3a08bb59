// J4 move and turn, J5 jump and jetpack, J6 vomit, J7 ram, J8 pick up, J25 sound, J27 small behaviours.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests share the running game through GameTest. Each test starts from Restart(2) unless it sets
/// Account values before the restart.
/// </summary>
public class PlayTests : GameTest
{
	// A prefab placed where the goat's HitTrigger reaches it.
	internal static GameObject Place(string prefab, float ahead)
	{
		Transform goat = Player.transform;
		// The prefab takes the goat's rotation. With ahead 0 it lands on the goat, so a pickup
		// triggers at once.
		return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), goat.position + goat.forward * ahead, goat.rotation);
	}

	static T[] All<T>() where T : Component
	{
		return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));
	}

	static object Field(object o, string name)
	{
		// Reads a private instance field by name. A wrong name makes GetField return null, and the
		// call then throws.
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	void NoException()
	{
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J4_JoystickMovesAndTurnsTheGoat()
	{
		Restart(2);
		Transform goat = Player.transform, knob = Find("joystickImage").transform;
		Vector3 start = goat.position, forward = goat.forward;
		// The drag is 400 px from the press, but the knob must stop 120 px from the base. In 1 s
		// the goat must go 7 to 8.5 m forward.
		Run("press Joystick 200 500", "drag 200 900", "wait 1");
		Assert.Equal(120, (knob.localPosition - Find("joystickBG").transform.localPosition).magnitude, 2);
		Assert.InRange(Vector3.Dot(goat.position - start, forward), 7, 8.5f);
		// Dragging the other way for 0.5 s must bring the forward distance back down to 3 to 4.5
		// m.
		Run("drag 200 100", "wait 0.5");
		Assert.InRange(Vector3.Dot(goat.position - start, forward), 3, 4.5f);
		start = goat.position;
		// A sideways drag must turn the goat 70 to 80 degrees in 0.5 s without moving it.
		Run("drag 0 500", "wait 0.5");
		Assert.InRange(Vector3.Angle(forward, goat.forward), 70, 80);
		Assert.Equal(0, (goat.position - start).magnitude, 2);
		// After release the goat stays put and the knob is hidden.
		Run("drag 200 600", "release");
		start = goat.position;
		Run("wait 0.5");
		Assert.Equal(start, goat.position);
		Assert.False(knob.gameObject.activeSelf);
		NoException();
	}

	[Fact]
	public void J5_JumpOncePerPressThenJetpackInTheAir()
	{
		Restart(2);
		Transform goat = Player.transform;
		CharacterController cc = Player.GetComponent<CharacterController>();
		AudioSource jet = Get<AudioSource>("JetAudioSource");
		float ground = goat.position.y, top = ground;
		Run("press jumpButton");
		// The button is held for 2 s, yet only one jump of 2 to 3 m happens, and the goat lands
		// back at ground height.
		for (int i = 0; i < 20; i++, top = Mathf.Max(top, goat.position.y))
			Run("wait 0.1");
		Assert.InRange(top, ground + 2, ground + 3);
		Assert.Equal(ground, goat.position.y, 2);
		Assert.Equal(1, Field(Get<StatScreen>("StatScreen"), "jumps"));
		Assert.Equal("jump", Get<AudioSource>("GameController").lastOneShot.name);
		Run("release");
		Place("PICK-Jetpack", 2);
		Run("wait 0.02");
		// Picking up the jetpack fills JetTime to the Account's full amount.
		Assert.Equal(Account.JetTime, cc.JetTime, 0.05);
		Assert.True(Find("Jet-progress").activeSelf);
		Run("press jumpButton", "wait 1");
		Assert.True(jet.isPlaying);
		for (int i = 0; i < 15; i++, top = Mathf.Max(top, goat.position.y))
			Run("wait 0.2");
		// Held jump with the jetpack must reach 15 to 25 m. The goat must already be falling, with
		// 5 to 7 s of jet left.
		Assert.InRange(top, 15, 25);
		Assert.True(goat.position.y < top - 1);
		Assert.InRange(cc.JetTime, 5, 7);
		// The bar shows the jet time left as a share of the full amount.
		Assert.Equal(cc.JetTime / Account.JetTime, Get<UIProgressBar>("Jet-progress").value, 3);
		Assert.Equal(2, Field(Get<StatScreen>("StatScreen"), "jumps"));
		Run("release", "wait 0.5");
		Assert.False(jet.isPlaying);
		NoException();
	}

	[Fact]
	public void J6_VomitShotsSprayAPersonInFront()
	{
		Restart(2);
		// Facing east: the spray's box turns with the goat.
		Player.transform.rotation = Quaternion.Euler(0, 90, 0);
		CharacterController cc = Player.GetComponent<CharacterController>();
		Place("PICK-Vomit", 0);
		Run("wait 0.02");
		Assert.Equal(Account.VomitShots, cc.VomitShots);
		Assert.True(Find("actionButton").activeSelf);
		Assert.Equal(1, Get<UIProgressBar>("Vomit-progress").value);
		Animator person = Place("NPC-Male-1", 3).GetComponent<Animator>();
		int canVomit = Get<DoneHashIDs>("GameController").canVomit;
		ParticleSystem particles = Get<ParticleSystem>("GoatVomitParticles");
		BoxCollider spray = Get<BoxCollider>("GoatVomitTrigger");
		Run("press actionButton", "wait 0.5");
		Assert.True(particles.isPlaying && spray.enabled && person.GetBool(canVomit));
		// The goat faces east, so a decal within 3 m in x lies by the person in front.
		Assert.Contains(All<Transform>(), t => t.name == "Decal" && Mathf.Abs(t.position.x - person.transform.position.x) < 3);
		Assert.Equal(2, Hate.Hate);
		Run("wait 2");
		Assert.Equal(Account.VomitShots - 3, cc.VomitShots);
		Assert.Equal(0.7f, Get<UIProgressBar>("Vomit-progress").value, 3);
		// After release no more shots are used.
		Run("release", "wait 1");
		Assert.False(particles.isPlaying || spray.enabled);
		Assert.Equal(Account.VomitShots - 3, cc.VomitShots);
		Assert.True(person.GetBool(canVomit));
		// The person keeps vomiting after the spray stops, then recovers within two more seconds.
		Run("wait 2");
		Assert.False(person.GetBool(canVomit));
		NoException();
	}

	// Runs the goat into the target from 3 m behind, the joystick pulled fully down, till one hit lands (1 s at most).
	static void Ram(GameObject target)
	{
		Vector3 to = target.transform.position - Player.transform.position;
		to.y = 0;
		// Moves the goat along the flat line to 3 m short of the target. With the target 10 m
		// east, the goat moves 7 m east and faces east.
		Player.transform.position += to - to.normalized * 3;
		Player.transform.rotation = Quaternion.LookRotation(to);
		EnemyHealth health = target.GetComponent<EnemyHealth>();
		float before = health.health;
		Run("press Joystick 200 500", "drag 200 900");
		// Polls every 0.02 s for at most 50 rounds (1 s), and stops as soon as the health changes.
		for (int i = 0; i < 50 && health.health == before; i++)
			Run("wait 0.02");
		Run("release");
	}

	[Fact]
	public void J7_RamAPersonToDeath()
	{
		Restart(2);
		Run("wait 0.1");
		// A civilian with an Unspawn child came from a spawn point, whose delay can then be
		// checked.
		EnemyHealth person = All<EnemyHealth>().First(e => e.enemyType == EnemyHealth.EnemyType.civilian && e.GetComponentInChildren<Unspawn>() != null);
		SpawnPoint point = person.GetComponentInChildren<Unspawn>().spawnPoint;
		Assert.Equal(0, point.spawnDelay);
		Ram(person.gameObject);
		// One hit leaves 20 health and must push the person forward along the goat's facing.
		Assert.Equal(20, person.health);
		Assert.True(Vector3.Dot(person.rigidbody.velocity, Player.transform.forward) > 1);
		Ram(person.gameObject);
		Ram(person.gameObject);
		Assert.Equal(0, person.health);
		Assert.StartsWith("deaths", person.audio.lastOneShot.name);
		Assert.True(person.GetComponent<Animator>().GetBool(Get<DoneHashIDs>("GameController").deadBool));
		// Death sets the spawn point's delay to the person's respawn delay.
		Assert.Equal(person.respawnAfterDeathDelay, point.spawnDelay);
		Assert.Equal(9, Hate.Hate);
		Assert.Equal(1, Get<StatScreen>("StatScreen").killedPeople);
		Run("wait 0.6");
		// At 0.6 s the coins are still flying and none are counted. By 2.1 s every coin object
		// must be gone and credited one coin each.
		int coins = All<CoinFollow>().Length;
		Assert.True(coins > 0 && Account.Coins == 0);
		Run("wait 1.5");
		Assert.Equal(coins, Account.Coins);
		Assert.Empty(All<CoinFollow>());
		NoException();
	}

	[Fact]
	public void J8_PickUpCoinsAndBonuses()
	{
		Restart(2);
		Run("wait 0.1");
		AudioSource coinSound = Get<AudioSource>("CoinsAudioSource");
		Transform goat = Player.transform;
		// The goat starts 4 m south of the coin spawn facing +Z, and runs 0.5 s into it.
		goat.position = Find("SpawnPointCoins-1").transform.position + new Vector3(0, goat.position.y, -4);
		goat.rotation = Quaternion.identity;
		Run("press Joystick 200 500", "drag 200 900", "wait 0.5", "release");
		Assert.Equal(1, Account.Coins);
		Assert.Equal("1", Get<UILabel>("Coins").text);
		// The coin sound's pitch rises 0.142 per coin in a quick series: 1.142, then 1.284. J25
		// shows it back at 1.142 after a pause.
		Assert.Equal(1.142f, coinSound.pitch, 3);
		goat.position = Find("SpawnPointCoins-2").transform.position + new Vector3(0, goat.position.y, 0);
		Run("wait 0.1");
		Assert.Equal(2, Account.Coins);
		Assert.Equal(1.284f, coinSound.pitch, 3);
		Pickable bonus = All<Pickable>().First(p => p.GetComponentInChildren<Unspawn>() != null);
		SpawnPoint point = bonus.GetComponentInChildren<Unspawn>().spawnPoint;
		// The bar to check depends on the bonus's tag; any other tag means the damage bar.
		string bar = bonus.tag == "PickableVomit" ? "Vomit-progress" : bonus.tag == "PickableJet" ? "Jet-progress" : "Damage-progress";
		goat.position = bonus.transform.position + new Vector3(0, goat.position.y, 0);
		Run("wait 0.1");
		Assert.True(bonus == null && Find(bar).activeSelf);
		Assert.Equal(bonus.respawnAfterPickDelay, point.spawnDelay);
		// The goat moves off the spawn point so the respawned bonus is not picked up again.
		goat.position += new Vector3(5, 0, 5);
		// The bonus must be back between 19 and 20.5 s after pickup.
		Run("wait 19");
		Assert.DoesNotContain(All<Unspawn>(), u => u.spawnPoint == point);
		Run("wait 1.5");
		Assert.Contains(All<Unspawn>(), u => u.spawnPoint == point);
		Place("PICK-QuadDamage", 0);
		Run("wait 0.02");
		Assert.Equal(1, Get<UIProgressBar>("Damage-progress").value, 2);
		Run("wait 3");
		// The damage bar runs down linearly: after 3 s it shows 1 − 3 / QuadDamageTime.
		Assert.Equal(1 - 3 / Account.QuadDamageTime, Get<UIProgressBar>("Damage-progress").value, 2);
		NoException();
	}

	[Fact]
	public void J25_MusicAndEffectsFollowTheSettings()
	{
		// Both are set before Restart so the level starts muted.
		Account.IsMusicEnabled = Account.IsSfxEnabled = false;
		Restart(2);
		AudioSource music = Get<AudioSource>("MusicAudioSource"), effects = Get<AudioSource>("GameController");
		AudioSource coinSound = Get<AudioSource>("CoinsAudioSource"), jet = Get<AudioSource>("JetAudioSource");
		Run("press jumpButton", "wait 0.1", "release");
		Assert.False(music.isPlaying);
		// With effects off, the jump plays no one-shot.
		Assert.Null(effects.lastOneShot);
		Run("send HUD OnPauseButton", "send PauseScreen OnSettingsButton", "send SettingsScreen OnMusicButton", "send SettingsScreen OnSFXButton", "send SettingsScreen OnCloseButton");
		Resume();
		Assert.True(music.isPlaying && music.loop);
		Assert.Equal("mainTheme", music.clip.name);
		Transform goat = Player.transform;
		goat.position = Find("SpawnPointCoins-1").transform.position + new Vector3(0, goat.position.y, 0);
		Run("wait 0.1");
		Assert.Equal("pickCoin", coinSound.lastOneShot.name);
		Assert.Equal(1.142f, coinSound.pitch, 3);
		Run("wait 2.5");
		goat.position = Find("SpawnPointCoins-2").transform.position + new Vector3(0, goat.position.y, 0);
		Run("wait 0.1");
		// The second coin comes 2.6 s after the first, so the pitch starts again at 1.142.
		Assert.Equal(1.142f, coinSound.pitch, 3);
		goat.position += new Vector3(3, 0, 3);
		Place("PICK-Jetpack", 0);
		Run("wait 0.02", "press jumpButton", "wait 1");
		Assert.Equal("jump", effects.lastOneShot.name);
		Assert.True(jet.isPlaying && jet.loop && jet.volume == 1);
		Run("release");
		// After release the jet fades from volume 1 and stops within 0.5 s.
		Assert.True(jet.isPlaying && jet.volume < 1);
		Run("wait 0.5");
		Assert.False(jet.isPlaying);
		NoException();
	}

	[Fact]
	public void J27_CoinsSpinSwarmsTurnAnimatorsMoveInPauseTestButtonCyclesTheUnit()
	{
		Restart(2);
		SwarmCenter swarm = Get<SwarmCenter>("Swarm");
		Run("wait 0.1");
		Transform coin = All<CoinRotate>().First().transform;
		Vector3 coinFacing = coin.forward, swarmFacing = swarm.transform.forward;
		Run("wait 1");
		// Coins turn 50 degrees per second. The swarm turns speed degrees per second.
		Assert.Equal(50, Vector3.Angle(coinFacing, coin.forward), 0);
		Assert.Equal(swarm.speed, Vector3.Angle(swarmFacing, swarm.transform.forward), 0);
		Animator animator = Player.GetComponent<Animator>();
		Run("send HUD OnPauseButton");
		float time = animator.time;
		Run("wait 1");
		// The player's animator keeps running while the game is paused: 1 s of wait moves it about
		// 1 s.
		Assert.Equal(1, animator.time - time, 1);
		Run("send HUD OnTestButton", "wait 0.1");
		// The test button moves to player index 1, named Unit1.
		Assert.Equal(1, Account.PlayerIndex);
		Assert.Equal("Unit1", Player.name);
		NoException();
	}
}
