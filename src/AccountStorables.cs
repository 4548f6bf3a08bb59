/*
 * Holds the account state in two parts: game progress that Account writes to a binary file, and
 * settings that are written to and read from PlayerPrefs one key per field. Load gives each
 * setting its own default when its key is missing. Account keeps one instance of each and reads
 * and changes them through its static properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serialized whole by Account's BinaryFormatter, so every field here ends up in the save file.
/// </summary>
[Serializable]
public class AccountStorableData
{
	public int missionStep = Account.DEFAULT_MISSION_STEP;

	public int coins = 0;
	public int playerIndex = 0;
	public List<int> unlockedUnits = new List<int>();

	/// <summary>
	/// The five upgrade fields are steps, not values; Account uses them as indexes into its lookup
	/// tables, and its setters clamp them to 0 through 4.
	/// </summary>
	public int vomitShots;
	public int jetTime;
	public int quadDamageTime;
	public int damageUpgrade;
	public int hpUpgrade;

	public AccountStorableData()
	{
		// Unit 0 is always present in a new account, so the first character is owned from the
		// start; pricesForCharacters[0] is 0 to match.
		unlockedUnits.Add(0);
	}
}

public class AccountStorablePrefs
{
	public I18n.Language language;
	public SettingsController.GraphicQuality graphicQuality = SettingsController.GraphicQuality.medium;
	public bool isShared;
	public string lastLoginDate;
	public bool isSettingsSet;
	public bool isMusicEnabled;
	public bool isSfxEnabled;
	public bool isAdsEnabled = true;

	/// <summary>
	/// Bools are stored as 1 or 0 and enums as their int value; the date goes in as the string form
	/// Account gives it.
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetInt("language", (int)language);
		PlayerPrefs.SetInt("graphicQuality", (int)graphicQuality);
		PlayerPrefs.SetInt("isShared", isShared ? 1 : 0);
		PlayerPrefs.SetString("lastLoginDate", lastLoginDate);
		PlayerPrefs.SetInt("isSettingsSet", isSettingsSet ? 1 : 0);
		PlayerPrefs.SetInt("isMusicEnabled", isMusicEnabled ? 1 : 0);
		PlayerPrefs.SetInt("isSfxEnabled", isSfxEnabled ? 1 : 0);
		PlayerPrefs.SetInt("isAdsEnabled", isAdsEnabled ? 1 : 0);
	}

	/// <summary>
	/// A missing key falls back to English, medium quality, not shared, settings not set, and
	/// music, sfx and ads on.
	/// </summary>
	public static AccountStorablePrefs Load()
	{
		AccountStorablePrefs storablePrefs = new AccountStorablePrefs();

		if (PlayerPrefs.HasKey("language"))
		{
			storablePrefs.language = (I18n.Language)PlayerPrefs.GetInt("language");
		}
		else
		{
			storablePrefs.language = I18n.Language.eng;
		}

		if (PlayerPrefs.HasKey("graphicQuality"))
		{
			storablePrefs.graphicQuality = (SettingsController.GraphicQuality)PlayerPrefs.GetInt("graphicQuality");
		}
		else
		{
			storablePrefs.graphicQuality = SettingsController.GraphicQuality.medium;
		}

		if (PlayerPrefs.HasKey("isShared"))
		{
			// Only a stored 1 reads as true, so any other int reads as false.
			storablePrefs.isShared = PlayerPrefs.GetInt("isShared") == 1;
		}
		else
		{
			storablePrefs.isShared = false;
		}

		if (PlayerPrefs.HasKey("lastLoginDate"))
		{
			storablePrefs.lastLoginDate = PlayerPrefs.GetString("lastLoginDate");
		}
		else
		{
			// With no stored date the current time is used, so the first read of
			// Account.LastLoginDate gives the launch moment.
			storablePrefs.lastLoginDate = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		if (PlayerPrefs.HasKey("isSettingsSet"))
		{
			storablePrefs.isSettingsSet = PlayerPrefs.GetInt("isSettingsSet") == 1;
		}
		else
		{
			storablePrefs.isSettingsSet = false;
		}

		if (PlayerPrefs.HasKey("isMusicEnabled"))
		{
			storablePrefs.isMusicEnabled = PlayerPrefs.GetInt("isMusicEnabled") == 1;
		}
		else
		{
			storablePrefs.isMusicEnabled = true;
		}

		if (PlayerPrefs.HasKey("isSfxEnabled"))
		{
			storablePrefs.isSfxEnabled = PlayerPrefs.GetInt("isSfxEnabled") == 1;
		}
		else
		{
			storablePrefs.isSfxEnabled = true;
		}

		if (PlayerPrefs.HasKey("isAdsEnabled"))
		{
			storablePrefs.isAdsEnabled = PlayerPrefs.GetInt("isAdsEnabled") == 1;
		}
		else
		{
			storablePrefs.isAdsEnabled = true;
		}
		return storablePrefs;
	}
}
