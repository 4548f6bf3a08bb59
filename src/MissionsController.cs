/*
 * Chooses the Mission component from Account.MissionStep, replaces any previous one on this
 * object, and launches again after each pass or failure. Steps 1 to 9 are fixed missions; step 10
 * picks one of three random missions, never the same one twice in a row, and the step is not
 * advanced beyond 10.
 */
using System;
using UnityEngine;

public class MissionsController : MonoBehaviour
{
	
	private const int REPEATABLE_MISSION = 10;
	
	public bool IsMissionStarted { get; set; }
	
	private int currentMission;
	private Mission mission;
	
	private int prevRandMission = -1;
	
	private void Start()
	{
		LaunchMission();
	}
	
	private void LaunchMission()
	{
		currentMission = Account.MissionStep;
		// The old mission component is removed before a new one is added, so the object holds a
		// single mission.
		Destroy(gameObject.GetComponent<Mission>());
		mission = null;
		switch (currentMission)
		{
			case 1: mission = gameObject.AddComponent<MissionFirst>(); break;
			case 2: mission = gameObject.AddComponent<MissionBringForRevenge>(); break;
			case 3: mission = gameObject.AddComponent<MissionCars>(); break;
			case 4: mission = gameObject.AddComponent<MissionAccident>(); break;
			case 5: mission = gameObject.AddComponent<MissionBlood>(); break;
			case 6: mission = gameObject.AddComponent<MissionEpidemy>(); break;
			case 7: mission = gameObject.AddComponent<MissionSuicide>(); break;
			case 8: mission = gameObject.AddComponent<MissionTank>(); break;
			case 9: mission = gameObject.AddComponent<MissionEndOfTheLine>(); break;
			case REPEATABLE_MISSION: mission = RepeatableMission(); break;
			// An unknown step leaves mission null, so no events are hooked and nothing runs.
			default:
				if (Debug.isDebugBuild)
				{
					Debug.LogError("Wrong mission id.");
				}
				break;
		}
		if (mission != null)
		{
			mission.OnMissionFailed += OnMissionFailed;
			mission.OnMissionPassed += OnMissionPassed;
		}
	}
	
	public void MissionStart()
	{
		gameObject.GetComponent<Mission>().OnMissionStarted();
		IsMissionStarted = true;
	}
	
	private void OnMissionPassed()
	{
		// Example: a pass at step 8 moves to 9; step 10 stays at 10 and keeps drawing random
		// missions.
		if (Account.MissionStep != REPEATABLE_MISSION)
		{
			++Account.MissionStep;
		}
		LaunchMission();
		IsMissionStarted = false;
	}
	
	private void OnMissionFailed()
	{
		LaunchMission();
		IsMissionStarted = false;
	}
	
	private Mission RepeatableMission()
	{
		var rand = 0;
		do 
		{
			// The integer Range(0, 3) yields 0, 1 or 2; the loop draws again until the result
			// differs from the last pick, and the initial -1 allows any value on the first draw.
			rand = UnityEngine.Random.Range(0, 3);
		} 
		while (rand == prevRandMission);
		prevRandMission = rand;
		switch (rand)
		{
			case 0: return gameObject.AddComponent<MissionRandomKill>();
			case 1: return gameObject.AddComponent<MissionRandomCollect>();
			case 2: return gameObject.AddComponent<MissionDoubleCoins>();
			
			default: return gameObject.AddComponent<MissionDoubleCoins>();
		}
	}
}
