// Shared set-up of the jobs' tests: known Account figures, a fresh level 0 from the host, the log captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	[ModuleInitializer]
	internal static void PlaceSave()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("goat-tests").FullName);
	}

	protected GameTest() : this(true)
	{
	}

	protected GameTest(bool settingsSet)
	{
		Account.Coins = 0;
		Account.PlayerIndex = 0;
		Account.UnlockedUnits = new List<int> { 0 };
		Account.JetTimeUpgradeStep = Account.QuadDamageTimeUpgradeStep = Account.VomitShotsUpgradeStep = 0;
		Account.HPUpgradeStep = Account.DamageUpgradeStep = 0;
		Account.Language = I18n.Language.eng;
		Account.GraphicQuality = SettingsController.GraphicQuality.medium;
		Account.IsSettingsSet = settingsSet;
		Account.IsShared = false;
		Account.LastLoginDate = DateTime.Now;
		Account.IsMusicEnabled = Account.IsSfxEnabled = Account.IsAdsEnabled = true;
		Account.MissionStep = Account.DEFAULT_MISSION_STEP;
		I18n.LoadText();
		UnityEngine.Random.seed = 1;
		Screen.SetResolution(1280, 720, true);
		Console.SetOut(log);
		Host.Start();
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Host.Run(command);
	}

	protected static GameObject Find(string name)
	{
		return Host.Find(name);
	}

	protected static T Get<T>(string name) where T : Component
	{
		return Host.Find(name).GetComponent<T>();
	}

	protected static GameObject Player
	{
		get { return GameObject.FindGameObjectWithTag("Player"); }
	}

	protected static HateController Hate
	{
		get { return GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>(); }
	}

	// Resumes from the pause screen the game starts on.
	protected static void Resume()
	{
		Run("send PauseScreen OnCloseButton");
	}

	// Holds the stick forward and steers at the target every other frame, 4 px of drag a degree off its heading (120 at most),
	// until it is dead or the seconds are out.
	protected static void Chase(GameObject target, float seconds)
	{
		Run("press Joystick 640 360");
		for (float t = 0; t < seconds && target != null && target.GetComponent<EnemyHealth>().health > 0; t += 0.04f)
		{
			Vector3 f = Player.transform.forward, d = target.transform.position - Player.transform.position;
			f.y = d.y = 0;
			float error = Vector3.Angle(f, d) * Mathf.Sign(Vector3.Cross(f, d).y);
			Run("drag " + (640 + (int)Math.Round(Mathf.Clamp(4 * error, -120, 120))) + " 480", "wait 0.02");
		}
		Run("release");
	}

	// A fresh level at that mission step, resumed; at step 2 the town plays at once, mission 2 waiting at its giver.
	protected static void Restart(int missionStep)
	{
		Account.MissionStep = missionStep;
		Host.Start();
		Resume();
	}
}
