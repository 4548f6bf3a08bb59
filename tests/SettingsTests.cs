// J14 settings, J24 texts.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void J14_SettingsCycleQualitySwitchSoundAndResetMissions()
	{
		// Set before Host.Start so the reset further down can be seen taking the step from 5 to 1.
		Account.MissionStep = 5;
		Host.Start();
		Run("send PauseScreen OnSettingsButton");
		Assert.True(Find("SettingsScreen").activeSelf);
		Assert.False(Find("PauseScreen").activeSelf);
		// The quality starts at index 1, which the loop below reads back from the graphicQuality
		// pref.
		Assert.Equal("Medium quality", Get<UILabel>("qualityLabel").text);
		// Each row is button, quality index, QualitySettings level, fog, far clip and label. Right
		// goes from 1 to 2 and then wraps to 0. Left wraps from 0 back to 2 and then to 1, so the
		// loop ends at the starting quality. Only index 0 turns fog off, clips at 40 and uses
		// VertexLit.
		foreach (var (button, quality, level, fog, far, text) in new[] { ("OnQualityRight", 2, 3, true, 60f, "Best quality"),
			("OnQualityRight", 0, 0, false, 40f, "Low quality"), ("OnQualityLeft", 2, 3, true, 60f, "Best quality"), ("OnQualityLeft", 1, 1, true, 60f, "Medium quality") })
		{
			Run("send SettingsScreen " + button);
			Assert.Equal(level, QualitySettings.GetQualityLevel());
			Assert.Equal(fog, RenderSettings.fog);
			Assert.Equal(far, Camera.main.farClipPlane);
			Assert.Equal(quality == 0 ? RenderingPath.VertexLit : RenderingPath.Forward, Camera.main.renderingPath);
			Assert.Equal(text, Get<UILabel>("qualityLabel").text);
			Assert.Equal(quality, PlayerPrefs.GetInt("graphicQuality"));
		}

		AudioSource music = Get<AudioSource>("MusicAudioSource");
		Assert.True(music.isPlaying);
		Run("send SettingsScreen OnMusicButton");
		Assert.False(music.isPlaying);
		Assert.Equal("Music: off", Get<UILabel>("musicLabel").text);
		Assert.Equal(0, PlayerPrefs.GetInt("isMusicEnabled"));
		Run("send SettingsScreen OnMusicButton");
		Assert.True(music.isPlaying);
		Assert.Equal("Music: on", Get<UILabel>("musicLabel").text);

		// The GameController source has already played a one-shot, so lastOneShot is non-null
		// before sound is turned off.
		AudioSource effects = Get<AudioSource>("GameController");
		Assert.NotNull(effects.lastOneShot);
		Run("send SettingsScreen OnSFXButton");
		Assert.Equal("Sound: off", Get<UILabel>("sfxLabel").text);
		Assert.Equal(0, PlayerPrefs.GetInt("isSfxEnabled"));
		// Cleared so that any one-shot recorded after this can only come from the next click,
		// which with sound off must play none.
		effects.lastOneShot = null;
		Run("send SettingsScreen OnQualityRight");
		Assert.Null(effects.lastOneShot);

		Run("send SettingsScreen OnResetMissions");
		Assert.True(Find("ConfirmResetScreen").activeSelf);
		Assert.False(Find("SettingsScreen").activeSelf);
		// Closing the confirmation goes back to the settings and keeps the step at 5. Only the
		// confirm button below resets it to 1 and loads the first mission.
		Run("send ConfirmResetScreen OnCloseButton");
		Assert.True(Find("SettingsScreen").activeSelf);
		Assert.Equal(5, Account.MissionStep);
		Run("send SettingsScreen OnResetMissions", "send ConfirmResetScreen OnResetMissions");
		Assert.Equal(1, Account.MissionStep);
		Assert.IsType<MissionFirst>(Get<Mission>("GameController"));
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void J24_TextsFollowTheLanguageSwitchedInTheSettings()
	{
		Assert.Equal("coins", Get<UILabel>("coinsCaption").text);
		Assert.Equal("WASTED", Get<UILabel>("WASTED").text);
		// One step right selects language index 1, which is written to the pref once the screen
		// closes.
		Run("send PauseScreen OnSettingsButton", "send SettingsScreen OnLangRight");
		Assert.Equal("Русский", Get<UILabel>("langLabel").text);
		Run("send SettingsScreen OnCloseButton");
		Assert.Equal(1, PlayerPrefs.GetInt("language"));
		Assert.True(Find("PauseScreen").activeSelf);
		Assert.Equal("монет", Get<UILabel>("coinsCaption").text);
		Assert.Equal("ПОТРАЧЕНО", Get<UILabel>("WASTED").text);
		// The HUD of the reloaded level is the only one left listening to the coins.
		Delegate coins = (Delegate)typeof(Account).GetField("OnCoinsChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Same(Get<HUD>("HUD"), Assert.Single(coins.GetInvocationList()).Target);
		Run("send PauseScreen OnSettingsButton");
		// Reopened, the settings show their own labels in the new language as well.
		Assert.Equal("Среднее качество", Get<UILabel>("qualityLabel").text);
		Assert.Equal("Музыка: вкл", Get<UILabel>("musicLabel").text);
		// One step left returns to index 0, and closing brings back the English texts.
		Run("send SettingsScreen OnLangLeft", "send SettingsScreen OnCloseButton");
		Assert.Equal(0, PlayerPrefs.GetInt("language"));
		Assert.Equal("coins", Get<UILabel>("coinsCaption").text);
		Assert.Equal("WASTED", Get<UILabel>("WASTED").text);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
