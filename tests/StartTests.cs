// J1 start, J2 pause and resume, J3 daily login reward, J13 share, J26 ads.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// Mission 2 waits at its giver, so resuming does not hand the HUD and the camera to mission 1's intro.
	public StartTests()
	{
		// The 250 coins appear on the HUD label in J1 and become 1250 after the login reward in
		// J3.
		Account.Coins = 250;
		Account.MissionStep = 2;
		Host.Start();
	}

	int Shown()
	{
		// Counts every interstitial show in the log, which keeps growing through the whole test.
		return Regex.Matches(log.ToString(), "Ads: interstitial show").Count;
	}

	[Fact]
	public void J1_StartSpawnsThePlayerPausedAndPlayerSpawnedReachesAll()
	{
		GameObject player = Player;
		SpawnPlayer spawn = Get<SpawnPlayer>("GameController");
		// The spawned player is the character at the saved index, placed exactly on one of the
		// spawn points.
		Assert.Equal(spawn.characters[Account.PlayerIndex].name, player.name);
		Assert.Contains(spawn.spawnPoints, p => p.position == player.transform.position);
		Assert.Equal("250", Get<UILabel>("Coins").text);
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.False(Find("SettingsScreen").activeSelf);
		// Start leaves the game paused, with time stopped and the loading screen faded out.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, Get<UITexture>("LoadingScreen").alpha);
		Assert.Equal(60f, Camera.main.farClipPlane);
		Assert.Contains("Ads: banner load", log.ToString());
		Assert.Contains("Ads: interstitial load", log.ToString());
		Resume();
		// This spot is at mission 2's giver; five seconds later its start panel is up and the
		// camera is within 0.5 of the anchor.
		player.transform.position = new Vector3(135, -0.65f, -9);
		Run("wait 5");
		Assert.True(Find("StartMissionPanel").activeSelf);
		Assert.True(Vector3.Distance(Camera.main.transform.position, Find("CameraAnchor").transform.position) < 0.5f);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J2_PauseStopsTimeAndShowsInterstitialsByTheSchedule()
	{
		Resume();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, Get<UIPanel>("HUD").alpha);
		Assert.False(Find("PauseScreen").activeSelf);
		Run("send HUD OnPauseButton");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, Get<UIPanel>("HUD").alpha);
		Assert.True(Find("PauseScreen").activeSelf);
		// Pausing from the HUD shows the first interstitial; the Escape that follows adds none.
		Assert.Equal(1, Shown());
		Run("key Escape");
		Assert.Equal(1, Shown());
		// Each of twenty resume and Escape cycles pauses again. The count ends between 3 and 20,
		// so the 21 pauses do not each show an interstitial.
		for (int i = 0; i < 20; i++)
		{
			Resume();
			Run("key Escape");
			Assert.True(Find("PauseScreen").activeSelf);
			Assert.Equal(0f, Time.timeScale);
		}
		Assert.InRange(Shown(), 3, 20);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J3_LoginAfter18HoursRewardsOnce()
	{
		// Nineteen hours since the last login is past 18, so the next start adds 1000 to the 250.
		Account.LastLoginDate = DateTime.Now.AddHours(-19);
		Account.Save();
		Host.Start();
		Assert.Equal("1250", Get<UILabel>("Coins").text);
		// The stored login date moves to now, which is why the start below gives no second reward.
		Assert.InRange(DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("lastLoginDate")), TimeSpan.Zero, TimeSpan.FromMinutes(1));
		Run("wait 1");
		Assert.Equal(1f, Get<UILabel>("loginRewardLabel").alpha);
		// The next daily reward is scheduled as an Android notification through the native bridge.
		Assert.Matches(@"Android: com\.example\.NotificationController\.showNotification\(com\.unity3d\.player\.UnityPlayer\.currentActivity, [^,]+, Your daily reward of 1000 coins is waiting!, 85800000\)", log.ToString());
		// A second start straight away gives nothing: coins stay 1250 and the reward label stays
		// hidden.
		Host.Start();
		Run("wait 1");
		Assert.Equal(1250, Account.Coins);
		Assert.Equal(0f, Get<UILabel>("loginRewardLabel").alpha);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	// Rams the nearest civilian until it dies: the goat is put 4 m behind it, facing it, and runs forward.
	static void KillCivilian()
	{
		EnemyHealth target = null;
		// Up to 20 tries, ending once the chosen target is dead; when no live civilian exists it
		// waits a second and looks again.
		for (int i = 0; i < 20 && (target == null || target.health > 0); i++)
		{
			target = ((EnemyHealth[])UnityEngine.Object.FindObjectsOfType(typeof(EnemyHealth))).Where(e => e.health > 0 && e.enemyType == EnemyHealth.EnemyType.civilian)
				.OrderBy(e => Vector3.Distance(e.transform.position, Player.transform.position)).FirstOrDefault();
			if (target == null)
			{
				Run("wait 1");
				continue;
			}
			Vector3 to = target.transform.position - Player.transform.position;
			// The direction is flattened so the goat stays level, then the goat is set at y -0.65,
			// 4 m back along that direction.
			to = new Vector3(to.x, 0, to.z).normalized;
			Player.transform.position = new Vector3(target.transform.position.x, -0.65f, target.transform.position.z) - to * 4;
			Player.transform.rotation = Quaternion.LookRotation(to);
			// Holds the joystick dragged up for a second to run forward, then releases and waits
			// half a second before the loop rechecks health.
			Run("press Joystick 200 500", "drag 200 600", "wait 1", "release", "wait 0.5");
		}
	}

	[Fact]
	public void J13_ShareOpensTheEscapedUrlAndRewardsTheFirstShareOnce()
	{
		// Without a kill, sharing from the stat screen opens no URL.
		Run("send StatScreen OnTwitterButton");
		Assert.DoesNotContain("OpenURL", log.ToString());
		Resume();
		KillCivilian();
		Run("key Escape");
		int coins = Account.Coins;
		Run("send PauseScreen OnTwitterButton");
		// The tweet text is URL-encoded, with spaces as +, ! as %21 and # as %23, and it reports
		// the one kill.
		Assert.Matches(@"OpenURL: http://twitter\.com/intent/tweet\?text=Mad\+goat\+attacks\+town%21\+Goat\+killed\+1\+peoples%21\+%23\w+\+http%3A%2F%2Fgame\.example%2Fshare&lang=en", log.ToString());
		// Only the first share pays 1000; the Facebook and VK shares after it add nothing.
		Assert.Equal((coins + 1000).ToString(), Get<UILabel>("Coins").text);
		Assert.False(Find("shareLabel").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("isShared"));
		Run("send PauseScreen OnFacebookButton", "send PauseScreen OnVkButton");
		Assert.Contains("OpenURL: http://www.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link=http%3A%2F%2Fgame.example%2Fshare&name=Mad+goat+attacks+town%21"
			+ "&caption=Goat+killed+1+peoples%21+", log.ToString());
		Assert.Contains("%21&description=&picture=&redirect_uri=http%3A%2F%2Fwww.facebook.com%2F", log.ToString());
		Assert.Contains("OpenURL: http://vk.com/share.php?url=http://game.example/share", log.ToString());
		Assert.Equal(coins + 1000, Account.Coins);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J26_InterstitialOnHudStartAndPauseNoneOnceAdsAreRemoved()
	{
		Resume();
		// No interstitial has been shown within 4.9 s of resuming; one has been shown by 5.1 s.
		Run("wait 4.9");
		Assert.Equal(0, Shown());
		// The interstitial shown is left on screen till it closes.
		bool closed = false;
		((InterstitialAd)typeof(AdsController).GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).AdClosed += (sender, e) => closed = true;
		// The handler is attached by reflection to the private static ad before it shows, so
		// closed being true means it closed during this 0.2 s wait.
		Run("wait 0.2");
		Assert.Equal(1, Shown());
		Assert.True(closed);
		// With ads removed, a new start, 6 s of play and a pause show no further interstitial and
		// no banner.
		Account.IsAdsEnabled = false;
		Host.Start();
		Resume();
		Run("wait 6", "key Escape");
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.Equal(1, Shown());
		Assert.DoesNotContain("Ads: banner show", log.ToString());
		Assert.DoesNotContain("Exception", log.ToString());
	}
}

public class FirstStartTests : GameTest
{
	public FirstStartTests() : base(false)
	{
	}

	[Fact]
	public void J1_TheVeryFirstStartOpensTheSettingsOnce()
	{
		// The first start opens settings instead of pause and sets isSettingsSet before they are
		// closed, so the next start shows the pause screen.
		Assert.True(Find("SettingsScreen").activeSelf);
		Assert.False(Find("PauseScreen").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("isSettingsSet"));
		Run("send SettingsScreen OnCloseButton");
		Assert.True(Find("PauseScreen").activeSelf);
		Host.Start();
		Assert.False(Find("SettingsScreen").activeSelf);
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
