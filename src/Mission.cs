/*
 * Base MonoBehaviour for missions. Starting one locks the stat screen indefinitely and blocks coin
 * spawn points; passing or failing unlocks them, fades the screen, shows a localized result label,
 * raises the matching event and logs the outcome. Subclasses call the protected helpers to hide
 * the HUD, set hate, show a title, move the player and block spawn points. Every scene object is
 * found by name or tag on each call rather than cached.
 */
using System;
using UnityEngine;
using System.Collections;

public class Mission : MonoBehaviour 
{
	/// <summary>
	/// Raised near the end of MissionPassed, after the label tween starts and before the analytics
	/// log.
	/// </summary>
	public event Action OnMissionPassed;
	public event Action OnMissionFailed;
	
	public virtual void OnMissionStarted()
	{
		// float.MaxValue keeps the stat screen locked for the whole mission; MissionPassed sets
		// the lock to 0 and MissionFailed sets it to 3.
		LockStatScreen(float.MaxValue);
		LockCoinsSpawn(true);
		FlurryController.Instance().LogStartMission(GetType().Name);
	}
	
	protected virtual void MissionPassed() 
	{	
		LockStatScreen(0);
		LockCoinsSpawn(false);
		FadeScreen();
		
		var label = GameObject.Find("missionPassed").GetComponent<UILabel>();
		label.text = I18n.GetString("ui.mission_completed");
		var tween = label.GetComponent<TweenAlpha>();
		// Rewinding before playing lets the same label fade in again on every pass or fail.
		tween.ResetToBeginning();
		tween.PlayForward();
		
		if (OnMissionPassed != null) OnMissionPassed();
		FlurryController.Instance().LogEndMission(GetType().Name, true);
	}
	
	protected void MissionReward(int coinsReward)
	{
		var label = GameObject.Find("rewardLabel").GetComponent<UILabel>();
		// Coins are added at once; the label only reports the amount, e.g. 250 formatted into the
		// reward string.
		Account.Coins += coinsReward;
		label.text = string.Format(I18n.GetString("ui.reward"), coinsReward);
		var tween = label.GetComponent<TweenAlpha>();
		tween.ResetToBeginning();
		tween.PlayForward();
		
		// The coroutine runs on the label with a delay of 5 passed to Actions.DelayCall; the label
		// is looked up again by name inside the callback before its text is cleared.
		label.StartCoroutine(Actions.DelayCall(() => 
		{
			UILabel l = GameObject.Find("rewardLabel").GetComponent<UILabel>();
			l.text = string.Empty;
		}, 5));
	}
	
	protected void FadeScreen()
	{
		GameObject fade = GameObject.Find("missionFade");
		var tween = fade.GetComponent<TweenAlpha>();
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	protected virtual void MissionFailed()
	{
		LockStatScreen(3);
		LockCoinsSpawn(false);
		FadeScreen();
		
		var label = GameObject.Find("missionPassed").GetComponent<UILabel>();
		label.text = I18n.GetString("ui.mission_failed");
		var tween = label.GetComponent<TweenAlpha>();
		tween.ResetToBeginning();
		tween.PlayForward();
		
		if (OnMissionFailed != null) OnMissionFailed();
		FlurryController.Instance().LogEndMission(GetType().Name, false);
	}
	
	private static void LockStatScreen(float lockTime)
	{
		GameObject.Find("StatScreen").GetComponent<StatScreen>().LockTime = lockTime;
	}
	
	protected void HideHud(float duration, bool fadeScreen = true)
	{
		StartCoroutine(HideHudRoutine(duration, fadeScreen));
	}
	
	protected void SetHate(float value = 0)
	{
		var controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
		controller.Hate = value;
	}
	
	protected void ShowMissionTitle(string title)
	{
		var label = GameObject.Find("missionTitleLabel").GetComponent<UILabel>();
		label.text = title;
		var tween = label.GetComponent<TweenAlpha>();
		// Fades the title in over 2 seconds; ReverseTweenRoutine plays it back out 5 seconds after
		// the start.
		tween.from = 0;
		tween.to = 1;
		tween.duration = 2;
		tween.PlayForward();
		StartCoroutine(ReverseTweenRoutine(tween));
	}
	
	protected void PlacePlayer(Vector3 position, Quaternion rotation)
	{
		StartCoroutine(PlacePlayerRoutine(position, rotation));
	}
	
	private IEnumerator PlacePlayerRoutine(Vector3 position, Quaternion rotation)
	{
		// The player is looked up after the wait, so the object moved is whichever one is tagged
		// Player at that moment.
		yield return new WaitForSeconds(0.4f);
		var player = GameObject.FindGameObjectWithTag("Player");
		player.transform.position = position;
		player.transform.rotation = rotation;
	}
	
	private IEnumerator ReverseTweenRoutine(TweenAlpha tween)
	{
		yield return new WaitForSeconds(5);
		tween.PlayReverse();
	}
	
	private IEnumerator HideHudRoutine(float duration, bool fadeScreen)
	{
		GameObject hud = GameObject.Find("HUD");
		hud.GetComponent<HUD>().joystick.GetComponent<Joystick>().Reset();
		hud.SetActive(false);
		if (fadeScreen)
		{
			FadeScreen();
		}
		
		// The HUD returns after duration seconds; passing fadeScreen false skips the fade.
		yield return new WaitForSeconds(duration);
		hud.SetActive(true);
	}
	
	protected void LockNPCSpawn(bool value)
	{
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPointNPC");
		
		foreach (GameObject point in spawnPoints)
		{
			var s = point.GetComponent<SpawnPoint>();
			// Blocking also calls SetCanUnspawn on each point, while unblocking only clears the
			// flag; LockPropsSpawn and LockCoinsSpawn do the same for their own tags.
			s.IsSpawnBlocked = value;
			if (value)
			{
				s.SetCanUnspawn();
			}
		}
	}
	
	protected void LockPropsSpawn(bool value)
	{
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPointProps");
		
		foreach (GameObject point in spawnPoints)
		{
			var s = point.GetComponent<SpawnPoint>();
			s.IsSpawnBlocked = value;
			if (value)
			{
				s.SetCanUnspawn();
			}
		}
	}
	
	protected void LockCoinsSpawn(bool value)
	{
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPointCoins");
		
		foreach (GameObject point in spawnPoints)
		{
			var s = point.GetComponent<SpawnPoint>();
			s.IsSpawnBlocked = value;
			if (value)
			{
				s.SetCanUnspawn();
			}
		}
	}
}
