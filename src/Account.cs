/*
 * Gives the rest of the game one static point of access to coins, upgrades, unlocked units and
 * settings. The static constructor loads settings from PlayerPrefs and progress from a binary file
 * under Application.persistentDataPath before any member is used. Almost every setter changes only
 * memory; nothing reaches storage until Save runs, except the MissionStep setter, which calls Save
 * itself. Changes to coins and music raise events that listeners use to react.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class Account
{
	public const int DEFAULT_MISSION_STEP = 1;
	public const float DAMAGE_MULTIPLIER = 4f;
	public const int MAX_UPGRADE_STEP = 4;
	public const int LoginAward = 1000;
	public const int LoginRewardDelayHours = 18;
	public const long notificationDelay = 85800000;	// in millis, 23h 50min
	/// <summary>
	/// Indexed by unit index: unit 0 is free and unit 1 costs LoginAward, which is 1000.
	/// </summary>
	public static int[] pricesForCharacters = {0, LoginAward, 3000, 7000, 35000, 50000, 75000, 100000};

	private static AccountStorableData storableData;
	private static AccountStorablePrefs storablePrefs;

	#region Static methods
	public static int Coins
	{
		get
		{
			return storableData.coins;
		}
		// Raises OnCoinsChangedDelta with the difference before the store, then OnCoinsChanged
		// with the new total; going from 500 to 650 sends 150, then 650. The change is not saved
		// here.
		set
		{
			if (OnCoinsChangedDelta != null)
			{
			    OnCoinsChangedDelta(value - storableData.coins);
			}
			storableData.coins = value;
			if (OnCoinsChanged != null)
			{
				OnCoinsChanged(storableData.coins);
			}
		}
	}

	public static int MissionStep
	{
		get
		{
			return storableData.missionStep;
		}
		// The only setter that saves at once, writing both the file and the prefs.
		set
		{
			storableData.missionStep = value;
			Save();
		}
	}

	/// <summary>
	/// Indexed by the current upgrade step; the last entry is Int32.MaxValue, a price that no int
	/// balance can go above.
	/// </summary>
	public static readonly int[] pricesForUpgrades = {500, 1500, 3000, 5000, Int32.MaxValue};

	/// <summary>
	/// Each getter turns a stored step into a gameplay value through its table; for example,
	/// damageUpgrade step 2 gives 0.3. The tables have five entries, for steps 0 to 4.
	/// </summary>
	public static int VomitShots
	{ get { return vomitShotsTable[storableData.vomitShots]; } }

	public static float JetTime
	{ get { return jetTimeTable[storableData.jetTime]; } }

	public static float QuadDamageTime
	{ get { return quadDamageTimeTable[storableData.quadDamageTime]; } }

	public static float DamageUpgrade
	{ get { return damageUpgradeTable[storableData.damageUpgrade]; } }

	public static float HPUpgrade
	{ get { return hpUpgradeTable[storableData.hpUpgrade]; } }

	public static int VomitShotsUpgradeStep
	{
		get { return storableData.vomitShots; }
		set { storableData.vomitShots = Mathf.Clamp(value, 0, MAX_UPGRADE_STEP); }
	}

	public static int JetTimeUpgradeStep
	{
		get { return storableData.jetTime; }
		set { storableData.jetTime = Mathf.Clamp(value, 0, MAX_UPGRADE_STEP); }
	}

	public static int QuadDamageTimeUpgradeStep
	{
		get { return storableData.quadDamageTime; }
		set { storableData.quadDamageTime = Mathf.Clamp(value, 0, MAX_UPGRADE_STEP); }
	}

	public static int DamageUpgradeStep
	{
		get { return storableData.damageUpgrade; }
		set { storableData.damageUpgrade = Mathf.Clamp(value, 0, MAX_UPGRADE_STEP); }
	}

	public static int HPUpgradeStep
	{
		get { return storableData.hpUpgrade; }
		set { storableData.hpUpgrade = Mathf.Clamp(value, 0, MAX_UPGRADE_STEP); }
	}

	public static event Action<int> OnCoinsChanged;
	public static event Action<int> OnCoinsChangedDelta;

	public static int PlayerIndex
	{
		get
		{
			return storableData.playerIndex;
		}
		set
		{
			storableData.playerIndex = value;
		}
	}

	/// <summary>
	/// Returns the stored list itself, so adding to it changes the account data directly.
	/// </summary>
	public static List<int> UnlockedUnits
	{
		get
		{
			return storableData.unlockedUnits;
		}
		set
		{
			storableData.unlockedUnits = value;
		}
	}

	public static SettingsController.GraphicQuality GraphicQuality
	{
		get
		{
			return storablePrefs.graphicQuality;
		}
		set
		{
			storablePrefs.graphicQuality = value;
		}
	}

	public static I18n.Language Language
	{
		get
		{
			return storablePrefs.language;
		}
		set
		{
			storablePrefs.language = value;
		}
	}

	public static bool IsShared
	{
		get
		{
			return storablePrefs.isShared;
		}
		set
		{
			storablePrefs.isShared = value;
		}
	}

	/// <summary>
	/// Stored as the DateTime string form and read back with DateTime.Parse, both in the invariant
	/// culture, so a change of the device's culture reads the same date.
	/// </summary>
	public static DateTime LastLoginDate
	{
		get
		{
			return DateTime.Parse(storablePrefs.lastLoginDate, CultureInfo.InvariantCulture);
		}
		set
		{
			storablePrefs.lastLoginDate = value.ToString(CultureInfo.InvariantCulture);
		}
	}

	public static bool IsSettingsSet
	{
		get
		{
			return storablePrefs.isSettingsSet;
		}
		set
		{
			storablePrefs.isSettingsSet = value;
		}
	}

	public static bool IsMusicEnabled
	{
		get
		{
			return storablePrefs.isMusicEnabled;
		}
		set
		{
			storablePrefs.isMusicEnabled = value;
			// Music is the only setting that notifies listeners when it changes.
			if (OnMusicChanged != null)
			{
				OnMusicChanged();
			}
		}
	}

	public static event Action OnMusicChanged;

	public static bool IsSfxEnabled
	{
		get
		{
			return storablePrefs.isSfxEnabled;
		}
		set
		{
			storablePrefs.isSfxEnabled = value;
		}
	}

	public static bool IsAdsEnabled
	{
		get
		{
			return storablePrefs.isAdsEnabled;
		}
		set
		{
			storablePrefs.isAdsEnabled = value;
		}
	}

	private static readonly int[] vomitShotsTable = { 10, 12, 14, 16, 20 };
	private static readonly float[] jetTimeTable = { 10, 15, 20, 25, 30 };
	private static readonly float[] quadDamageTimeTable = { 30, 50, 75, 100, 120 };
	private static readonly float[] damageUpgradeTable = { 0, 0.15f, 0.3f, 0.4f, 0.5f };
	private static readonly float[] hpUpgradeTable = { 0, 0.15f, 0.3f, 0.4f, 0.5f };
	public static readonly int[] reviveCost = { 100, 150, 200, 250, 300, 400, 500 };

	/// <summary>
	/// Runs on first use of any member, so storableData and storablePrefs are set before a property
	/// reads them.
	/// </summary>
	static Account()
	{
		Load();
	}

	/// <summary>
	/// File.Create replaces any existing save, so every call writes the whole progress object again
	/// before the prefs are written.
	/// </summary>
	public static void Save()
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(Application.persistentDataPath + "/savegoat.ass");
		bf.Serialize(file, storableData);
		file.Close();

		storablePrefs.Save();
	}

	/// <summary>
	/// Prefs load first. A missing file, or any exception during reading, leaves a fresh
	/// AccountStorableData with default progress.
	/// </summary>
	static void Load()
	{
		try
		{
			storablePrefs = AccountStorablePrefs.Load();

			if (File.Exists(Application.persistentDataPath + "/savegoat.ass"))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new SaveDataBinder();
				FileStream file = File.Open(Application.persistentDataPath + "/savegoat.ass", FileMode.Open);
				try
				{
					storableData = (AccountStorableData)bf.Deserialize(file);
				}
				finally
				{
					file.Close();
				}
			}
			else
			{
				storableData = new AccountStorableData();
			}
		}
		catch
		{
			storableData = new AccountStorableData();
		}
	}

	/// <summary>
	/// Lets deserialization resolve only AccountStorableData and List&lt;int&gt;. Any other type
	/// throws SerializationException, which Load catches and answers with fresh data.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == typeof(AccountStorableData) || type == typeof(List<int>))
			{
				return type;
			}
			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}

	#endregion
}
