// J19 story missions 1–5, a mission failed by the goat's death, and MissionsController's order.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test follows a mission's scripted timings with fixed waits, so retiming a mission's intro
/// or dialogue means retiming the waits here.
/// </summary>
public class MissionTests : GameTest
{
	static void At(float x, float z)
	{
		// Teleports the goat to height −0.65 facing +z, then lets 0.1 s run so triggers at the new
		// place act before anything is asserted.
		Player.transform.position = new Vector3(x, -0.65f, z);
		Player.transform.rotation = Quaternion.identity;
		Run("wait 0.1");
	}

	// The giver that offers the current mission.
	static GameObject Giver()
	{
		// Returns the first tagged giver with canGiveMission; callers use the result at once, so a
		// step with no giver ends in a null reference.
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("MissionStart"))
			if (g.GetComponent<MissionGiver>().canGiveMission)
				return g;
		return null;
	}

	// Into the giver's zone, the start panel, its button.
	static void Begin()
	{
		Vector3 g = Giver().transform.position;
		// Stands 1.8 units on the giver's −z side, facing it, close enough to be inside its start
		// zone.
		At(g.x, g.z - 1.8f);
		Assert.True(Find("StartMissionPanel").activeSelf);
		Run("send HUD OnMissionButton");
	}

	static void Intro(string title, string line)
	{
		Assert.False(Find("HUD").activeSelf);
		Assert.Equal(I18n.GetString(title), Get<UILabel>("missionTitleLabel").text);
		Assert.Equal(I18n.GetString(line), Get<UILabel>("missionDialogLabel").text);
		Assert.True(Get<UITexture>("compassArrow").enabled);
		TweenTransform tween = Find("Main Camera").GetComponent<TweenTransform>();
		Assert.True(tween.enabled);
		Assert.Equal("CameraAnchor-1", tween.from.name);
		Assert.False(Find("Main Camera").GetComponent<CameraMovement>().enabled);
	}

	static void Play()
	{
		Assert.True(Find("HUD").activeSelf);
		Assert.False(Find("StartMissionPanel").activeSelf);
		Assert.True(Find("Main Camera").GetComponent<CameraMovement>().enabled);
	}

	// The goat set five units back facing it runs into it, joystick held, till it dies (released within 0.1 s of the death).
	static void Kill(GameObject e)
	{
		for (int i = 0; i < 8 && e != null && e.GetComponent<EnemyHealth>().health > 0; i++)
		{
			Vector3 d = e.transform.position - Player.transform.position;
			d.y = 0;
			// Five units back along the line to the target, so each attempt starts with a run-up
			// of the same length.
			Vector3 p = e.transform.position - d.normalized * 5;
			Player.transform.position = new Vector3(p.x, -0.65f, p.z);
			Player.transform.rotation = Quaternion.LookRotation(d);
			Run("press Joystick 640 400", "drag 640 600");
			for (int j = 0; j < 10 && e != null && e.GetComponent<EnemyHealth>().health > 0; j++)
				Run("wait 0.1");
			Run("release");
		}
		Assert.True(e == null || e.GetComponent<EnemyHealth>().health <= 0);
	}

	static GameObject NearestMan()
	{
		GameObject nearest = null;
		// Only living enemies named NPC-Male-…-M count; the result is null once all are dead,
		// which ends the chase loop in J19_MissionCars.
		foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
			if (e.name.StartsWith("NPC-Male-") && e.name.EndsWith("-M") && e.GetComponent<EnemyHealth>().health > 0
				&& (nearest == null || Vector3.Distance(e.transform.position, Player.transform.position) < Vector3.Distance(nearest.transform.position, Player.transform.position)))
				nearest = e;
		return nearest;
	}

	static int SavedStep()
	{
		// Read from disk, so the tests check that the step was saved and not only set in memory.
		using (FileStream f = File.OpenRead(Application.persistentDataPath + "/savegoat.ass"))
			return ((AccountStorableData)new BinaryFormatter().Deserialize(f)).missionStep;
	}

	// Called 0.1 s before the mission passes.
	void Passed(int reward, int step, float x, float z)
	{
		// Coins before the pass, to compare against the reward it adds.
		int coins = Account.Coins;
		Run("wait 0.2");
		Assert.Equal(I18n.GetString("ui.mission_completed"), Get<UILabel>("missionPassed").text);
		Assert.Equal(coins + reward, Account.Coins);
		// Skipped for a zero reward, as in J19_MissionAccident.
		if (reward > 0)
			Assert.Equal(string.Format(I18n.GetString("ui.reward"), reward), Get<UILabel>("rewardLabel").text);
		Assert.Equal(step, Account.MissionStep);
		Assert.Equal(step, SavedStep());
		// Where the next mission's giver stands after the pass.
		Vector3 g = Giver().transform.position;
		Assert.Equal(new Vector2(x, z), new Vector2(g.x, g.z));
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J19_MissionFirst()
	{
		Resume();
		// Mission 1 needs no giver: its intro opens 4.1 s after resuming level 0, and play returns
		// 13.5 s later.
		Run("wait 4.1");
		Intro("ui.mission_first_title", "ui.mission_first_1");
		Run("wait 13.5");
		Play();
		GameObject man = GameObject.Find("NPC-Male-3-M");
		At(210, 16);
		Run("wait 1");
		Assert.Equal(I18n.GetString("ui.mission_first_4"), Get<UILabel>("missionDialogLabel").text);
		// On a 1080-pixel screen the line stands over the man in the UI's 720 units, both ways.
		Screen.SetResolution(1920, 1080, true);
		Run("wait 0.02");
		// The point 2.5 units above the man, as an offset from the screen centre; at 1080 pixels
		// an offset of 300 px is 200 UI units.
		Vector3 over = Camera.main.WorldToScreenPoint(man.transform.position + Vector3.up * 2.5f) - new Vector3(960, 540, 0);
		Vector3 at = Find("missionDialogLabel").transform.localPosition;
		Assert.Equal(new Vector2(over.x, over.y) * (720f / 1080), new Vector2(at.x, at.y));
		// Back to 1280×720, the size whose centre, 640,360, the stick commands use.
		Screen.SetResolution(1280, 720, true);
		Run("wait 4");
		Kill(man);
		At(224.5f, 36);
		Run("wait 5.8");
		Passed(50, 2, 135, -7.5f);
		Assert.Equal("NPC-Police-3-M", Giver().name);
	}

	// The man, armed after the second intro, shoots the goat dead: mission 1 fails, the new goat walks, the next resume starts it again.
	[Fact]
	public void J19_MissionFirstArmedManShootsTheGoatDeadAndTheMissionStartsAgain()
	{
		Resume();
		// 4.1 s to the intro plus its 13.5 s, as in J19_MissionFirst, so play has just returned.
		Run("wait 17.6");
		GameObject man = GameObject.Find("NPC-Male-3-M");
		At(210, 16);
		Run("wait 5");
		DonePlayerHealth health = Player.GetComponent<DonePlayerHealth>();
		Run("wait 3");
		Assert.True(man.GetComponentInChildren<DoneEnemySight>().playerInSight);
		// The man has seen the goat and hit it at least once.
		Assert.True(health.Health < 100);
		for (int i = 0; i < 40 && !health.PlayerDead; i++)
			Run("wait 1");
		Assert.True(health.PlayerDead);
		Assert.Equal(I18n.GetString("ui.mission_failed"), Get<UILabel>("missionPassed").text);
		Assert.Contains("Analytics: EndMission mission=MissionFirst passed=False", log.ToString());
		Assert.Equal(1, Account.MissionStep);
		Run("wait 10");
		// Ten seconds after the death, a new object carries the Player tag.
		Assert.NotSame(health.gameObject, Player);
		Vector3 start = Player.transform.position;
		// Half a second of a 400-pixel drag should move the new goat 2 to 5 units, which shows its
		// controls work.
		Run("press Joystick 200 500", "drag 200 900", "wait 0.5", "release");
		Assert.InRange((Player.transform.position - start).magnitude, 2, 5);
		Run("send HUD OnPauseButton");
		Resume();
		Run("wait 4.1");
		Intro("ui.mission_first_title", "ui.mission_first_1");
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J19_MissionBringForRevenge()
	{
		Restart(2);
		Begin();
		Run("wait 1.1");
		Intro("ui.mission_revenge_title", "ui.mission_revenge_1");
		Run("wait 13.5");
		Play();
		UIProgressBar vomit = Get<UIProgressBar>("Vomit-progress");
		Assert.Equal(0.5f, vomit.value);
		// Back near the giver, the vomit bar is expected to refill from half to full.
		At(138, -8);
		Assert.Equal(1f, vomit.value);
		At(116, 64);
		// One 0.3 s press of the action button is expected to spend a tenth of the bar.
		Run("press actionButton", "wait 0.3", "release");
		Assert.Equal(0.9f, vomit.value, 3);
		At(135, -9);
		Run("wait 17.8");
		Passed(50, 3, 98, -2);
		// The goat dies once mission 2 has passed: mission 3, now offered, is not failed.
		Mission next = Get<Mission>("GameController");
		// 1000 damage kills the goat outright; finding the same Mission component afterwards shows
		// no failure replaced it.
		Player.GetComponent<DonePlayerHealth>().TakeDamage(1000);
		Run("wait 0.1");
		Assert.Same(next, Get<Mission>("GameController"));
		Assert.DoesNotContain("passed=False", log.ToString());
	}

	[Fact]
	public void J19_MissionCars()
	{
		Restart(3);
		Begin();
		Run("wait 2.1");
		Intro("ui.mission_cars_title", "ui.mission_cars_1");
		Run("wait 9");
		Play();
		foreach (string car in new[] { "PROP-Car-3", "PROP-Car-8", "PROP-Car-6", "PROP-Car-12" })
			Kill(GameObject.Find(car));
		Run("wait 1.1");
		Assert.Equal(I18n.GetString("ui.mission_cars_3"), Get<UILabel>("missionDialogLabel").text);
		Run("wait 7.8");
		// The HUD's return time is not fixed, so it is polled every 0.02 s.
		while (!Find("HUD").activeSelf)
			Run("wait 0.02");
		// The four armed men fight back: from the moment the HUD comes back the goat runs at the nearest living one, by the stick alone.
		DonePlayerHealth health = Player.GetComponent<DonePlayerHealth>();
		for (GameObject man = NearestMan(); man != null && !health.PlayerDead; man = NearestMan())
			Chase(man, 20);
		Assert.False(health.PlayerDead);
		Run("wait 1.8");
		Passed(75, 4, 150, 65);
	}

	[Fact]
	public void J19_MissionAccident()
	{
		Restart(4);
		Begin();
		Run("wait 0.6");
		Intro("ui.mission_accident_title", "ui.mission_accident_1");
		Run("wait 8.5");
		Play();
		// The police man is carried as a child of the goat during this mission.
		Assert.Equal(Player.transform, GameObject.Find("NPC-Police-3-M").transform.parent);
		At(206, 32);
		Run("wait 4.8");
		Passed(0, 5, 208, 33);
	}

	[Fact]
	public void J19_MissionBlood()
	{
		Restart(5);
		Begin();
		Run("wait 0.6");
		Intro("ui.mission_blood_title", "ui.mission_blood_1");
		Run("wait 8.5");
		Play();
		At(180, 148);
		Run("wait 7.1");
		At(105, 32);
		Run("wait 7.1");
		At(44, 39);
		// Control comes back after 5 s; the last volunteer still stands 6 s later.
		Run("wait 11.1");
		Kill(GameObject.Find("NPC-Male-2-M"));
		Run("wait 4.8");
		Passed(25, 6, 208, 33);
	}

	[Fact]
	public void J19_GoatDiesMissionFailedAndOfferedAgain()
	{
		Restart(2);
		Begin();
		// 1.1 s to the intro plus its 13.5 s, so play has resumed.
		Run("wait 14.6");
		At(116, 64);
		Run("press actionButton", "wait 0.3", "release");
		// Hate is up: the goat goes back and forth by the town centre till police come, then stands before them.
		GameObject police = null;
		for (int i = 0; i < 60 && police == null; i++)
		{
			// Alternates between (120, 60) and (20, 150), each move running 0.1 s, so at most 6 s
			// pass. The police are looked for after every move to the first place.
			At(i % 2 == 0 ? 120 : 20, i % 2 == 0 ? 60 : 150);
			if (i % 2 == 0)
				police = GameObject.Find("NPC-Police-2");
		}
		Assert.NotNull(police);
		Run("wait 0.1");
		// Eight units along the police man's forward direction, with up to 20 s for them to kill
		// the goat.
		Player.transform.position = police.transform.position + police.transform.forward * 8;
		DonePlayerHealth health = Player.GetComponent<DonePlayerHealth>();
		for (int i = 0; i < 20 && !health.PlayerDead; i++)
			Run("wait 1");
		Assert.True(health.PlayerDead);
		Assert.Equal(I18n.GetString("ui.mission_failed"), Get<UILabel>("missionPassed").text);
		Assert.Equal(2, Account.MissionStep);
		// The failure keeps step 2 both in memory and on disk, and its giver is back where mission
		// 1's pass put it.
		Assert.Equal(2, SavedStep());
		Vector3 g = Giver().transform.position;
		Assert.Equal(new Vector2(135, -7.5f), new Vector2(g.x, g.z));
		Run("wait 10");
		Assert.NotSame(health.gameObject, Player);
		// The replacement goat can start mission 2 again from the same giver.
		Begin();
		Run("wait 1.1");
		Intro("ui.mission_revenge_title", "ui.mission_revenge_1");
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Theory]
	[InlineData(1, "MissionFirst")]
	[InlineData(2, "MissionBringForRevenge")]
	[InlineData(3, "MissionCars")]
	[InlineData(4, "MissionAccident")]
	[InlineData(5, "MissionBlood")]
	[InlineData(6, "MissionEpidemy")]
	[InlineData(7, "MissionSuicide")]
	[InlineData(8, "MissionTank")]
	[InlineData(9, "MissionEndOfTheLine")]
	public void MissionsControllerAddsTheMissionOfTheStep(int step, string mission)
	{
		Account.MissionStep = step;
		// No resume: only the mission Host.Start picks for the step is checked, by the class name
		// of the Mission on the GameController object.
		Host.Start();
		Assert.Equal(mission, GameObject.FindGameObjectWithTag("GameController").GetComponent<Mission>().GetType().Name);
	}
}
