// J19 story missions 6–9 and J20 repeatable missions (MissionStep 10): each started at its giver and played through.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test calls Restart with the mission step whose mission it plays. It then drives the game
/// through Run scripts of wait, press, drag, release and send commands, and checks the UI, the
/// Account and the log.
/// </summary>
public class MoreMissionTests : GameTest
{
	// Reloads the level at step 10 until the repeatable mission drawn is T.
	static void LoadRepeatable<T>() where T : Mission
	{
		// The body runs before the test because Current reads the freshly loaded level. The loop
		// ends only when a draw gives T.
		do
			Restart(10);
		while (!(Current() is T));
	}

	static Mission Current()
	{
		// The running mission is the Mission component on the object tagged GameController, so
		// tests tell missions apart by its runtime type.
		return GameObject.FindGameObjectWithTag("GameController").GetComponent<Mission>();
	}

	static void At(Vector3 position)
	{
		// The 0.3 m lift keeps ground-level targets from putting the player into the floor. The
		// identity rotation makes the player face world +Z whatever it faced before.
		Player.transform.position = position + Vector3.up * 0.3f;
		Player.transform.rotation = Quaternion.identity;
		// The half second lets the game react to the move, such as triggers and dialog, before the
		// caller asserts.
		Run("wait 0.5");
	}

	static string Dialog()
	{
		return Get<UILabel>("missionDialogLabel").text;
	}

	// Into the giver's zone, the start button, then the intro: HUD hidden, title, camera tween, first line, compass.
	static void StartAtGiver(string title, string line)
	{
		// Standing 1.5 m on −Z of the giver, and facing +Z because of At, the player is inside the
		// giver's zone and looks at it.
		At(GameObject.FindGameObjectWithTag("MissionStart").transform.position + new Vector3(0, 0, -1.5f));
		Assert.True(Find("StartMissionPanel").activeInHierarchy);
		// The 1.5 s wait gives the intro time to hide the HUD and start the camera tween checked
		// below.
		Run("send HUD OnMissionButton", "wait 1.5");
		Assert.False(Find("HUD").activeSelf);
		Assert.Equal(I18n.GetString(title), Get<UILabel>("missionTitleLabel").text);
		Assert.True(Get<TweenTransform>("Main Camera").enabled);
		Assert.Equal(I18n.GetString(line), Dialog());
		Assert.True(Get<UITexture>("compassArrow").enabled);
	}

	// Runs at the target with the joystick held, from the side away from the town centre, until it is dead.
	static void Ram(GameObject target)
	{
		// The charges stop after 100 rounds or as soon as the target is destroyed (Unity's ==
		// makes it equal null) or at 0 health. The null test comes first, so GetComponent is never
		// called on a missing target. A null from Alive makes the whole call do nothing.
		for (int i = 0; i < 100 && target != null && target.GetComponent<EnemyHealth>().health > 0; i++)
		{
			// d points flat from the town centre (115, 0, 65) to the target. For a target at (125,
			// 0, 65), d is (10, 0, 0), and the player starts at (130, 0.3, 65) facing −X, back
			// toward the target.
			Vector3 d = target.transform.position - new Vector3(115, 0, 65);
			d.y = 0;
			Player.transform.position = target.transform.position + d.normalized * 5 + Vector3.up * 0.3f;
			Player.transform.rotation = Quaternion.LookRotation(-d);
			// The drag goes up the y axis like the forward drag in PlayTests, so the player
			// charges along its facing for 0.7 s.
			Run("press Joystick 640 360", "drag 640 600", "wait 0.7", "release");
		}
	}

	static GameObject Alive(string name)
	{
		// Returns the first enemy of that name still alive, or null when none is left.
		foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
			if (e.name == name && e.GetComponent<EnemyHealth>().health > 0)
				return e;
		return null;
	}

	// The reward label's coins, checked against its text.
	static int Reward()
	{
		string text = Get<UILabel>("rewardLabel").text;
		// Takes the first run of digits as the amount; a label with no digits fails here at
		// int.Parse.
		int reward = int.Parse(Regex.Match(text, @"\d+").Value);
		// Rebuilding the label from ui.reward with the parsed number makes any extra or misplaced
		// text fail. For example, 250 must give exactly the formatted ui.reward string for 250.
		Assert.Equal(string.Format(I18n.GetString("ui.reward"), reward), text);
		return reward;
	}

	// Passed: the label, the step, the log; then the next mission's giver, once the old one is gone.
	GameObject Passed(string mission, int step)
	{
		Assert.Equal(I18n.GetString("ui.mission_completed"), Get<UILabel>("missionPassed").text);
		Assert.Equal(step, Account.MissionStep);
		Assert.Contains("Analytics: EndMission mission=" + mission + " passed=True", log.ToString());
		Assert.DoesNotContain("Exception", log.ToString());
		// The 3.5 s cover the old giver's removal and the new giver's placement. If no object is
		// tagged MissionStart, the next lines throw and the test fails.
		Run("wait 3.5");
		GameObject giver = GameObject.FindGameObjectWithTag("MissionStart");
		Assert.True(giver.GetComponent<MissionGiver>().canGiveMission);
		return giver;
	}

	[Fact]
	public void J19_MissionEpidemyCollectsThreeSamplesAndReturns()
	{
		Restart(6);
		StartAtGiver("ui.mission_epidemy_title", "ui.mission_epidemy_1");
		Run("wait 8");
		Assert.True(Find("HUD").activeSelf);
		// Hate must stand at 100 once the intro is over.
		Assert.Equal(100f, Hate.Hate);
		for (int i = 0; i < 3; i++)
		{
			// Each visit must move the single Sample elsewhere for the first two, and remove it on
			// the third. GameObject.Find returns null when no active object has the name.
			Vector3 sample = Find("Sample").transform.position;
			At(sample);
			GameObject moved = GameObject.Find("Sample");
			Assert.True(i < 2 ? moved.transform.position != sample : moved == null);
		}
		At(new Vector3(208, 0, 30));
		Run("wait 0.5");
		Assert.Equal(I18n.GetString("ui.mission_epidemy_3"), Dialog());
		// Out of the area and back during the closing: it is not played again, so the goat is not placed again.
		At(new Vector3(200, 0, 40));
		At(new Vector3(207, 0, 30));
		Run("wait 0.5");
		// Only x and z are compared, so the height left by At's lift does not matter. Staying at
		// (207, 30) shows the closing did not move the player.
		Assert.Equal(new Vector2(207, 30), new Vector2(Player.transform.position.x, Player.transform.position.z));
		Run("wait 3");
		Assert.Equal(100, Reward());
		// Coins equal the reward, so the run started from 0 and nothing else paid out.
		Assert.Equal(100, Account.Coins);
		// The giver returned is the one for step 7, which must stand at this spot.
		Assert.Equal(new Vector3(130, -0.3f, 25), Passed("MissionEpidemy", 7).transform.position);
	}

	// The level reloaded by a change of language while mission 6 runs: the people of the new level are well.
	[Fact]
	public void J19_MissionEpidemyEndsWithTheLevelItRunsIn()
	{
		Restart(6);
		StartAtGiver("ui.mission_epidemy_title", "ui.mission_epidemy_1");
		Run("wait 8", "send HUD OnPauseButton", "send PauseScreen OnSettingsButton", "send SettingsScreen OnLangRight", "send SettingsScreen OnCloseButton");
		Resume();
		Run("wait 2");
		// Checked first so the loop below cannot pass with no enemies at all.
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
		foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
			Assert.False(e.GetComponent<Animator>().GetBool(Animator.StringToHash("CanVomit")));
	}

	[Fact]
	public void J19_MissionSuicideReachesTheManOnTheRoof()
	{
		Restart(7);
		StartAtGiver("ui.mission_suicide_title", "ui.mission_suicide_1");
		// This intro is longer, so 15 s pass before the HUD is back.
		Run("wait 15");
		Assert.True(Find("HUD").activeSelf);
		At(new Vector3(132, 0, 25));
		// Reaching (132, 25) must show the jetpack bar.
		Assert.True(Find("Jet-progress").activeSelf);
		// Placing the player on the roof at height 10 starts the ending at once, with the HUD
		// hidden.
		At(new Vector3(128.5f, 10, 14.5f));
		Assert.False(Find("HUD").activeSelf);
		Assert.Equal(I18n.GetString("ui.mission_suicide_4"), Dialog());
		Run("wait 6");
		Assert.Equal(50, Reward());
		Assert.Equal(new Vector3(142, -0.3f, 159), Passed("MissionSuicide", 8).transform.position);
	}

	[Fact]
	public void J19_MissionTankTheRhinoBeatsTankAndSoldiersThenTheGoatComesBack()
	{
		Restart(8);
		StartAtGiver("ui.mission_tank_title", "ui.mission_tank_1");
		// The intro turns the player into the Rhino.
		Assert.Equal("Rhino", Player.name);
		Run("wait 8");
		// Each round rams the first soldier still alive; eight rounds must leave none.
		for (int i = 0; i < 8; i++)
			Ram(Alive("NPC-Soldier-1-M"));
		Assert.Null(Alive("NPC-Soldier-1-M"));
		Ram(Find("PROP-Tank"));
		Run("wait 2.5");
		Assert.Equal("Goat", Player.name);
		Assert.Equal(250, Reward());
		Assert.Equal(new Vector3(137, -0.3f, 53), Passed("MissionTank", 9).transform.position);
	}

	// The soldiers shoot the rhino dead: the HUD follows its health, the mission fails and is offered again.
	[Fact]
	public void J19_MissionTankTheRhinoShotDeadFailsAndTheMissionIsOfferedAgain()
	{
		Restart(8);
		StartAtGiver("ui.mission_tank_title", "ui.mission_tank_1");
		Run("wait 8");
		// The start panel must stay hidden while the mission runs.
		Assert.False(Find("StartMissionPanel").activeInHierarchy);
		DonePlayerHealth rhino = Player.GetComponent<DonePlayerHealth>();
		bool wasted = false;
		// Records whether the WASTED label was showing at the moment of death.
		rhino.OnPlayerDead += () => wasted = Get<UILabel>("WASTED").enabled;
		At(new Vector3(22, 0, 56.5f));
		At(new Vector3(30, 0, 56.5f));
		// The rhino has at most 60 half-second waits, 30 s in all, to be shot dead.
		for (int i = 0; i < 60 && !rhino.PlayerDead; i++)
		{
			Run("wait 0.5");
			if (!rhino.PlayerDead)
				Assert.Equal(1 - rhino.Health / rhino.fullHealth, Get<UITexture>("Blood").alpha, 3);
		}
		Assert.True(rhino.PlayerDead && wasted);
		Run("wait 0.1");
		Assert.Equal(I18n.GetString("ui.mission_failed"), Get<UILabel>("missionPassed").text);
		Assert.Equal("Goat", Player.name);
		Assert.DoesNotContain("Exception", log.ToString());
		// A second start at the same giver must work and make the player the Rhino again.
		StartAtGiver("ui.mission_tank_title", "ui.mission_tank_1");
		Assert.Equal("Rhino", Player.name);
	}

	[Fact]
	public void J19_MissionEndOfTheLineEndingAKillsTheCrookedOfficer()
	{
		Restart(9);
		StartAtGiver("ui.mission_endoftheline_title", "ui.mission_endoftheline_1");
		Run("wait 10");
		At(new Vector3(176, 0, 121));
		Run("wait 0.5");
		Assert.Equal(I18n.GetString("ui.mission_endoftheline_3"), Dialog());
		Run("wait 6.5");
		Ram(Find("NPC-Police-3-M2"));
		Run("wait 2");
		Assert.Equal(I18n.GetString("ui.mission_endoftheline_4a"), Dialog());
		Run("wait 7");
		// The credits show after the ending dialog and are gone 10 s later.
		Assert.True(Get<UILabel>("creditsLabel").enabled);
		Run("wait 10");
		Assert.False(Get<UILabel>("creditsLabel").enabled);
		Assert.Equal(300, Reward());
		Passed("MissionEndOfTheLine", 10);
		// Finishing step 9 draws the first repeatable mission, one of these three.
		Assert.True(Current() is MissionRandomKill || Current() is MissionRandomCollect || Current() is MissionDoubleCoins);
	}

	void PlayRandomKill()
	{
		StartAtGiver("ui.mission_random_kill_title", "ui.mission_random_kill_1");
		Run("wait 5");
		// The target is the object carrying the HaloBlue marker as a child.
		GameObject target = Find("HaloBlue").transform.parent.gameObject;
		Assert.Equal(500, target.GetComponent<EnemyHealth>().health);
		// The goat, with no bonus, set 6 m behind the target and steered at it by the stick alone; the target stays on the ground.
		Player.transform.position = target.transform.position - target.transform.forward * 6 + Vector3.up * 0.3f;
		Player.transform.rotation = target.transform.rotation;
		Chase(target, 200);
		Assert.InRange(target.transform.position.y, -2, 0);
		Run("wait 2.5");
		// InRange is inclusive, so any reward from 100 to 249 passes.
		Assert.InRange(Reward(), 100, 249);
	}

	void PlayRandomCollect()
	{
		StartAtGiver("ui.mission_random_kill_title", "ui.mission_random_collect_1");
		Run("wait 5");
		for (int i = 0; i < 3; i++)
		{
			Vector3 sample = Find("Sample").transform.position;
			At(sample);
			GameObject next = GameObject.Find("Sample");
			Assert.True(i < 2 ? next.transform.position != sample : next == null);
		}
		Run("wait 0.5");
		Assert.InRange(Reward(), 100, 249);
	}

	// 120 s on the timer; the coins picked meanwhile are paid again at the end.
	void PlayDoubleCoins()
	{
		StartAtGiver("ui.mission_random_kill_title", "ui.mission_random_coins_1");
		Run("wait 5");
		// 1:58 means about two seconds have run off the two-minute timer.
		Assert.StartsWith("1:58", Get<UILabel>("missionTimer").text);
		int before = Account.Coins;
		At(new Vector3(120, 0, 62));
		Run("wait 3");
		// FindGameObjectWithTag returns null when no coin exists yet, and the test then fails
		// here.
		At(GameObject.FindGameObjectWithTag("Coin").transform.position);
		// After this wait less than a minute may be left, as checked below.
		Run("wait 110");
		int picked = Account.Coins - before;
		Assert.True(picked > 0);
		Assert.StartsWith("0:", Get<UILabel>("missionTimer").text);
		Run("wait 6");
		Assert.Equal("", Get<UILabel>("missionTimer").text);
		// The coins picked are paid once more at the end. With 1000 before and 5 picked, the total
		// must be 1010 and the label must read 5 x 2 = +10.
		Assert.Equal(before + 2 * picked, Account.Coins);
		Assert.Equal(picked + " x 2 = +" + 2 * picked + " " + I18n.GetString("ui.reward.coins"), Get<UILabel>("rewardLabel").text);
	}

	[Fact]
	public void J20_RandomKillTakesDownTheTargetWithTheBlueHalo()
	{
		LoadRepeatable<MissionRandomKill>();
		PlayRandomKill();
		Passed("MissionRandomKill", 10);
	}

	[Fact]
	public void J20_RandomCollectFindsThreeSamples()
	{
		LoadRepeatable<MissionRandomCollect>();
		PlayRandomCollect();
		Passed("MissionRandomCollect", 10);
	}

	[Fact]
	public void J20_DoubleCoinsDoublesTheCoinsOfTwoMinutes()
	{
		LoadRepeatable<MissionDoubleCoins>();
		PlayDoubleCoins();
		Passed("MissionDoubleCoins", 10);
	}

	[Fact]
	public void J20_RepeatableMissionIsNeverTheSameTwiceRunning()
	{
		Restart(10);
		// With three kinds, four rounds of "differs from the last" check the draw after every kind
		// of mission.
		for (int i = 0; i < 4; i++)
		{
			Mission done = Current();
			if (done is MissionRandomKill)
				PlayRandomKill();
			else if (done is MissionRandomCollect)
				PlayRandomCollect();
			else
				PlayDoubleCoins();
			Passed(done.GetType().Name, 10);
			Assert.NotEqual(done.GetType(), Current().GetType());
		}
	}
}
