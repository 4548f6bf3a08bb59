/*
 * Stands in for the analytics service: each Log method writes its event and values to the log as
 * "Analytics: <Event> key=value ...".
 */
using UnityEngine;

public class FlurryController
{
	public enum CharacterNames
	{
		Goat,
		Unit1,
		Unit2,
		Unit3,
		Unit4,
		Unit5,
		Unit6,
		Unit7
	}

	public enum IAPNames
	{
		Coins50k,
		Coins150k,
		Coins500k,
		RemoveAds,
		Coins50kRemoveAds
	}

	/// <summary>
	/// This is the single shared instance. It is created on the first call to Instance and then
	/// reused, and because it is private only this class can replace it.
	/// </summary>
	private static FlurryController instance;

	public static FlurryController Instance()
	{
		if (instance == null)
			instance = new FlurryController();
		return instance;
	}

	public void LogStartMission(string mission)
	{
		// A null mission is concatenated as an empty string, so the log reads mission= with no
		// value.
		Log("StartMission mission=" + mission);
	}

	public void LogEndMission(string mission, bool passed)
	{
		// The bool is turned into text by its ToString, so the line reads passed=True or
		// passed=False.
		Log("EndMission mission=" + mission + " passed=" + passed);
	}

	public void LogResetMission(string mission, int coins)
	{
		Log("ResetMission mission=" + mission + " coins=" + coins);
	}

	public void LogReviveButtonPressed(string mission, int reviveCount)
	{
		Log("ReviveButtonPressed mission=" + mission + " reviveCount=" + reviveCount);
	}

	public void LogShopOpened(string tab)
	{
		Log("ShopOpened tab=" + tab);
	}

	public void LogSocialButtonPressed(string network)
	{
		Log("SocialButtonPressed network=" + network);
	}

	public void LogPlayerSpawned()
	{
		Log("PlayerSpawned");
	}

	public void LogCharacterBought(string character)
	{
		Log("CharacterBought character=" + character);
	}

	/// <summary>
	/// Both values are logged as bare integers, for example upgrade=2 step=3.
	/// </summary>
	public void LogUpgradeBought(int upgrade, int step)
	{
		Log("UpgradeBought upgrade=" + upgrade + " step=" + step);
	}

	public void LogIAPInitiated(string product)
	{
		Log("IAPInitiated product=" + product);
	}

	private void Log(string text)
	{
		// Every Log method ends here, so changing the prefix or Debug.Log changes all events at
		// once.
		Debug.Log("Analytics: " + text);
	}
}
