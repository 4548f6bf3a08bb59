/*
 * Tank mission. Start places a mission giver NPC and two camera anchors and points the compass at
 * the giver. OnMissionStarted swaps the player to character 8; when PlayerSpawned runs, it looks
 * up the player and camera again and, once the mission has started, hides the HUD for a 9-second
 * intro and spawns the tank, four soldiers and a trigger area. Passing needs 8 soldier kills over
 * two waves plus the destroyed tank; passing or failing swaps back to Account.PlayerIndex and
 * destroys the spawned objects.
 */
using UnityEngine;

public class MissionTank : Mission
{
	
	/// <summary>
	/// Number of camera anchor prefabs, loaded as CameraAnchor-1 and CameraAnchor-2.
	/// </summary>
	private const int ANCH_COUNT = 2;
	
	private GameObject character;
	private GameObject player;
	private GameObject camera;
	private GameObject[] camAnchors = new GameObject[ANCH_COUNT];
	private GameObject tank;
	private GameObject[] soldiers = new GameObject[4];
	private GameObject targetArea;
	
	private MissionCompass missionCompass;
	private MissionDialogs missionDialogs;
	private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
	private SpawnPlayer spawnPlayer;
	
	private Vector3 playerPos;
	private Quaternion playerRotation;
	
	/// <summary>
	/// Soldier kills so far: 4 finish the first wave and 8 finish both.
	/// </summary>
	private int progress;
	private bool isTankDestroyed;
	private bool isMissionStarted;
	private bool isPassed;
	
	private void Start()
	{
		spawnPlayer = GameObject.FindGameObjectWithTag("GameController").GetComponent<SpawnPlayer>();
		
		player = GameObject.FindGameObjectWithTag("Player");
		camera = Camera.main.gameObject;
		
		cameraMovement = camera.GetComponent<CameraMovement>();
		cameraForMissions = camera.GetComponent<CameraForMissions>();
		
		character = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", 
			typeof(GameObject)), new Vector3(142, -0.3f, 159), Quaternion.Euler(new Vector3(0, -180, 0))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		character.tag = "MissionStart";
		
		for (int i = 0; i < ANCH_COUNT; i++)
		{
			camAnchors[i] = Instantiate(Resources.Load("Missions/MissionTank/CameraAnchor-" + (i + 1),
				typeof(GameObject))) as GameObject;
		}
		
		missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
		missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();
		missionCompass.SetPlayer(player.transform);
		missionCompass.SetTarget(character.transform);
	}
	
	private void OnPlayerDead()
	{
		MissionFailed();
	}
	
	public override void OnMissionStarted()
	{
		isMissionStarted = true;
		SpawnRhinoPlayer();
	}
	
	private void PlayerSpawned()
	{
		// After a pass, the swap back to the previous character leads here and ends with the base
		// pass handling: label, OnMissionPassed event and log.
		if (isPassed)
		{
			base.MissionPassed();
			return;
		}
		
		// The spawn replaced the player object, so the player, the camera and their components are
		// looked up again.
		player = GameObject.FindGameObjectWithTag("Player");
		camera = Camera.main.gameObject;
		
		cameraMovement = camera.GetComponent<CameraMovement>();
		cameraForMissions = camera.GetComponent<CameraForMissions>();
		
		missionCompass.SetPlayer(player.transform);
		
		// A spawn that happens before OnMissionStarted only updates the compass.
		if (!isMissionStarted)
		{
			return;
		}
		
		LockNPCSpawn(true);
		base.OnMissionStarted();
		
		// Nine seconds is shared by HUD hiding, the delayed camera follow and the camera move in
		// PlayIntro; the two dialog lines, starting at 0.5 and 4.6 with length 4, fit inside it.
		float introDuration = 9;
		HideHud(introDuration);
		cameraMovement.DelayCameraFollow(introDuration);
		
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate(0);
		
		ShowMissionTitle(I18n.GetString("ui.mission_tank_title"));
		
		PlacePlayer(new Vector3(140, 0, 154), Quaternion.Euler(0, 16, 0));
		
		player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		
		PlayIntro();
	}
	
	private void PlayIntro()
	{
		Instantiations();
		cameraForMissions.MoveCamera(camAnchors[0].transform, camAnchors[1].transform, 0.5f, 9);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_tank_1"), 0.5f, 4);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_tank_2"), 4.6f, 4);
	}
	
	private void Instantiations()
	{
		tank = Instantiate(Resources.Load("PROP-Tank", typeof(GameObject)),
			new Vector3(22, -0.3f, 56.5f), Quaternion.Euler(new Vector3(0, 90, 0))) as GameObject;
		tank.GetComponent<EnemyHealth>().OnEnemyDead += OnTankDestroyed;
		
		// Four soldiers stand at the corners of a small square around the tank at (22, 56.5).
		var coordinates = new Vector3[4] 
		{
			new Vector3(25, -0.3f, 55), new Vector3(25, -0.3f, 58),
			new Vector3(20, -0.3f, 58), new Vector3(20, -0.3f, 55)
		};
		for (int i = 0; i < 4; i++)
		{
			soldiers[i] = Instantiate(Resources.Load("Missions/MissionTank/NPC-Soldier-1-M", typeof(GameObject)),
				coordinates[i], Quaternion.Euler(new Vector3(0, 90, 0))) as GameObject;
			soldiers[i].GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
		}
		
		targetArea = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject)),
			new Vector3(22, -0.3f, 56.5f), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
		targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
		// Radius 5 around the tank; OnPlayerNear raises hate to 100 when the player enters it.
		targetArea.GetComponent<MissionTrigger>().SetRadius(5);
		
		missionCompass.SetTarget(tank.transform);
	}
	
	private void SpawnRhinoPlayer()
	{
		playerPos = player.transform.position;
		playerRotation = player.transform.rotation;
		// Index 8 is the character for this mission; the current position and rotation keep the
		// swap in place.
		spawnPlayer.Spawn(playerPos, playerRotation, 8);
		ResetPickables();
	}
	
	private void SpawnPreviousPlayer()
	{
		playerPos = player.transform.position;
		playerRotation = player.transform.rotation;
		spawnPlayer.Spawn(playerPos, playerRotation, Account.PlayerIndex);
		ResetPickables();
	}
	
	private void ResetPickables()
	{
		CharacterController controller = player.GetComponent<CharacterController>();
		// Pickup effects are zeroed after every swap.
		controller.VomitShots = 0;
		controller.JetTime = 0;
		controller.GetHitTrigger().DamageTime = 0;
	}
	
	private void OnTankDestroyed()
	{
		isTankDestroyed = true;
		CheckIsMissionPassed();
	}
	
	private void InstantiateWave2()
	{
		// After four kills, the first-wave objects are destroyed before the array slots are reused
		// for wave two.
		foreach (GameObject soldier in soldiers)
		{
			Destroy(soldier);
		}
		var coordinates = new Vector3[4] 
		{
			new Vector3(15, -0.3f, 55), new Vector3(15, -0.3f, 57),
			new Vector3(11, -0.3f, 55), new Vector3(11, -0.3f, 57)
		};
		for (int i = 0; i < 4; i++)
		{
			soldiers[i] = Instantiate(Resources.Load("Missions/MissionTank/NPC-Soldier-1-M", typeof(GameObject)),
				coordinates[i], Quaternion.Euler(new Vector3(0, 90, 0))) as GameObject;
			soldiers[i].GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
		}
	}
	
	private void OnEnemyDead()
	{
		progress++;
		// Example: kills 1 to 4 come from wave one, and the fourth spawns wave two; kills 5 to 8
		// bring progress to 8.
		if (progress == 4)
		{
			InstantiateWave2();
		}
		CheckIsMissionPassed();
	}
	
	private void CheckIsMissionPassed()
	{
		if (progress == 8 && isTankDestroyed)
		{
			// Resetting before the delayed call means later events must reach 8 kills and a
			// destroyed tank again before another pass is scheduled.
			progress = 0;
			isTankDestroyed = false;
			
			StartCoroutine(Actions.DelayCall(() => 
			{
				MissionPassed();
			}, 2));
		}
	}
	
	private void OnPlayerNear(GameObject obj)
	{
		// Only the player triggers the hate increase; the area is destroyed so it fires once.
		if (obj.tag == "Player")
		{
			Destroy(targetArea);
			SetHate(100);
		}
	}
	
	protected override void MissionFailed()
	{
		SpawnPreviousPlayer();
		LockNPCSpawn(false);
		Unsubscribe();
		// A delay of 0 removes the mission objects at once, unlike the 5-second delay used on
		// success.
		DestroyAll(0f);
		base.MissionFailed();
	}
	
	protected override void MissionPassed()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log ("Mission tank passed");
		}
		LockNPCSpawn(false);
		SetHate(0);
		Unsubscribe();
		
		var destroyDelay = 5f;
		
		DestroyAll(destroyDelay);
		// isPassed is set before the swap so the resulting PlayerSpawned call takes the base pass
		// path instead of restarting the intro.
		isPassed = true;
		SpawnPreviousPlayer();
		
		MissionReward(250);
	}
	
	private void DestroyAll(float destroyDelay)
	{
		// The giver and the target area are removed at once; anchors, tank and soldiers are
		// removed after destroyDelay.
		Destroy(character);
		foreach (GameObject camAnchor in camAnchors)
		{
			Destroy(camAnchor, destroyDelay);
		}
		Destroy(tank, destroyDelay);
		Destroy(targetArea);
		foreach (GameObject soldier in soldiers)
		{
			Destroy(soldier, destroyDelay);
		}
	}
	
	private void Unsubscribe()
	{
		if (targetArea != null) targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
		if (player != null) player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
		if (tank != null) tank.GetComponent<EnemyHealth>().OnEnemyDead -= OnTankDestroyed;
		foreach (GameObject soldier in soldiers)
		{
			soldier.GetComponent<EnemyHealth>().OnEnemyDead -= OnEnemyDead;
		}
	}
}
