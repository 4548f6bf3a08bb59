/*
 * Runs a kill mission with a randomly chosen mission giver and target. Start spawns a random NPC
 * at a random start spot, frozen, with a red halo and a trigger sphere, and points the compass at
 * it. When the mission starts, the spawn lock is taken, the target NPC is spawned frozen at a
 * random target spot and the compass is pointed at it. The target wakes once the player enters its
 * trigger. The target's death passes the mission and the player's death fails it; both paths call
 * Unsubscribe before DestroyAll and release the spawn lock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MissionRandomKill : Mission {
	GameObject character;
	GameObject enemy;
	GameObject enemyTrigger;
	GameObject player;
	GameObject camera_;

	GameObject camAnch1;
	GameObject camAnch2;

	MissionCompass missionCompass;
	MissionDialogs missionDialogs;

	CameraMovement cameraMovement;
	CameraForMissions cameraForMissions;

	/// <summary>
	/// Prefab names passed to Resources.Load; each NPC is drawn from these by a uniform index.
	/// </summary>
	public static readonly string[] npc = new string[] { 
			"NPC-Female-1", 
			"NPC-Female-2", 
			"NPC-Female-3", 
			"NPC-Female-4", 
			"NPC-Female-5",
			"NPC-Female-6",
			"NPC-Male-1",
			"NPC-Male-2",
			"NPC-Male-3",
			"NPC-Male-4",
			"NPC-Male-5",
			"NPC-Male-6"};

	/// <summary>
	/// Each pair holds a spawn position as the key and Euler angles as the value. The index chosen
	/// here also names the camera anchor prefabs, so CameraAnchor-N-a and -b must exist for every N
	/// from 0 to 8.
	/// </summary>
	public static readonly KeyValuePair<Vector3, Vector3>[] startPosRot = new KeyValuePair<Vector3, Vector3>[] {
		new KeyValuePair<Vector3, Vector3>(new Vector3(238, -0.3f, 56), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(206, -0.3f, 138), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(200, -0.3f, 27), new Vector3(0, 180, 0)),

		new KeyValuePair<Vector3, Vector3>(new Vector3(150, -0.3f, 8), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(150, -0.3f, 44), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(150, -0.3f, 84), new Vector3(0, 90, 0)),

		new KeyValuePair<Vector3, Vector3>(new Vector3(91, -0.3f, 134), new Vector3(0, 180, 0)),

		new KeyValuePair<Vector3, Vector3>(new Vector3(41, -0.3f, 73), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(66, -0.3f, 1), new Vector3(0, 90, 0))
	};

	/// <summary>
	/// Target spawn spots in the same position/Euler form, picked independently of the start spot.
	/// </summary>
	public static readonly KeyValuePair<Vector3, Vector3>[] targetPosRot = new KeyValuePair<Vector3, Vector3>[] {
		new KeyValuePair<Vector3, Vector3>(new Vector3(82, -0.45f, 0), new Vector3(0, 90, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(73, -0.45f, 30), new Vector3(0, 180, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(90, -0.45f, 93), new Vector3(0, 90, 0)),

		new KeyValuePair<Vector3, Vector3>(new Vector3(124, -0.45f, -27 ), new Vector3(0, 0, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(130, -0.45f, 52), new Vector3(0, 0, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(127, -0.45f, 150), new Vector3(0, 0, 0)),

		new KeyValuePair<Vector3, Vector3>(new Vector3(163, -0.45f, 145), new Vector3(0, 0, 0)),
		
		new KeyValuePair<Vector3, Vector3>(new Vector3(203, -0.45f, 94), new Vector3(0, 180, 0)),
		new KeyValuePair<Vector3, Vector3>(new Vector3(251, -0.45f, 84), new Vector3(0, 180, 0))
	};
	
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();

		int randNpc = UnityEngine.Random.Range (0, npc.Length);
		int randPos = UnityEngine.Random.Range (0, startPosRot.Length);

		// The giver is spawned frozen so it stands still until the player talks to it.
		character = Instantiate (Resources.Load(npc[randNpc], typeof(GameObject)), 
				startPosRot[randPos].Key, 
				Quaternion.Euler(startPosRot[randPos].Value)) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		character.tag = "MissionStart";
		// This runs before the trigger sphere is added below. GetComponentInChildren also checks
		// the object itself, so adding the sphere first could let PrepareNPC disable the mission
		// trigger.
		PrepareNPC (character, false);
		GameObject mark = Instantiate(Resources.Load("Missions/MissionRandomKill/HaloRed", typeof(GameObject))) as GameObject;
		mark.transform.parent = character.transform;
		mark.transform.localPosition = Vector3.up;
		SphereCollider missionTrigger = character.AddComponent<SphereCollider> ();
		missionTrigger.radius = 1f;
		missionTrigger.isTrigger = true;

		// randPos reuses the start index, so the intro camera path matches where the giver stands.
		camAnch1 = Instantiate (Resources.Load ("Missions/MissionRandomKill/CameraAnchor-" + randPos + "-a", typeof(GameObject))) as GameObject;
		camAnch2 = Instantiate (Resources.Load ("Missions/MissionRandomKill/CameraAnchor-" + randPos + "-b", typeof(GameObject))) as GameObject;

		missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
		missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();

		missionCompass.SetPlayer (player.transform);
		missionCompass.SetTarget (character.transform);
	}

	void OnPlayerDead() {
		MissionFailed ();
	}

	public override void OnMissionStarted() {
		LockNPCSpawn(true);
		base.OnMissionStarted ();
		player = GameObject.FindGameObjectWithTag("Player");
		float duration = 5.5f;
		HideHud (duration, true);
		cameraMovement.DelayCameraFollow (duration);
		// Sends OnTriggerExit for the giver's sphere to the player's hit trigger, so the player
		// stops treating the giver as in range now that it can no longer give the mission.
		player.GetComponent<CharacterController>().GetHitTrigger().SendMessage("OnTriggerExit", character.GetComponent<SphereCollider>());
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate (0);

		ShowMissionTitle (I18n.GetString ("ui.mission_random_kill_title"));
		// Uses the giver's own height as the look target, so it turns only around the vertical
		// axis to face the player.
		character.transform.LookAt (new Vector3(player.transform.position.x, character.transform.position.y, player.transform.position.z));

		// This subscription is removed in Unsubscribe; it is needed because the player outlives
		// the mission objects.
		player.GetComponent<DonePlayerHealth> ().OnPlayerDead += OnPlayerDead;
		PlayIntro ();
	}

	void PlayIntro() {
		Instantiations ();

		// The camera move and the dialog both finish by about 5 seconds, inside the 5.5-second HUD
		// hide set in OnMissionStarted.
		cameraForMissions.MoveCamera (camAnch1.transform, camAnch2.transform, 0.5f, 4.5f);
		missionDialogs.ShowText (character, I18n.GetString ("ui.mission_random_kill_1"), 1f, 4f);
	}

	void Instantiations() {
		int randNpc = UnityEngine.Random.Range (0, npc.Length);
		int randPos = UnityEngine.Random.Range (0, targetPosRot.Length);

		enemy = Instantiate (Resources.Load(npc[randNpc], typeof(GameObject)), 
				targetPosRot[randPos].Key, Quaternion.Euler(targetPosRot[randPos].Value)) as GameObject;
		enemy.GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
		// Both values are set so the target starts at full health with a raised maximum of 500.
		enemy.GetComponent<EnemyHealth>().fullHealth = 500;
		enemy.GetComponent<EnemyHealth>().health = 500;
		PrepareNPC (enemy, false);

		GameObject mark = Instantiate(Resources.Load("Missions/MissionRandomKill/HaloBlue", typeof(GameObject))) as GameObject;
		mark.transform.parent = enemy.transform;
		mark.transform.localPosition = Vector3.up;

		// Parented to the enemy, so the 5-unit trigger follows it and is destroyed with it.
		enemyTrigger = Instantiate (Resources.Load ("Missions/MissionCollider", typeof(GameObject))) as GameObject;
		enemyTrigger.transform.parent = enemy.transform;
		enemyTrigger.transform.localPosition = new Vector3 (0, 1, 0);
		enemyTrigger.GetComponent<MissionTrigger> ().SetRadius (5);
		enemyTrigger.GetComponent<MissionTrigger> ().OnTriggerEntered += OnPlayerNear;

		// Moves the compass from the giver to the target.
		missionCompass.SetTarget (enemy.transform);
		missionCompass.SetPlayer (player.transform);
	}

	void OnPlayerNear(GameObject obj) {
		if (obj.tag == "Player") {
			// Destroying the trigger means later entries cannot run PrepareNPC(true) again, which
			// would add a second Rigidbody.
			PrepareNPC (enemy, true);
			Destroy(enemyTrigger);
		}
	}

	void OnEnemyDead() {
		// The 2 passed to DelayCall holds MissionPassed back briefly after the kill.
		StartCoroutine (Actions.DelayCall (delegate{
			MissionPassed();
		}, 2));
	}

	/// <summary>
	/// Freezes (false) or wakes (true) an NPC. False disables AI, shooting, animation, sight, the
	/// first SphereCollider found, the NavMeshAgent and the capsule, and removes the Rigidbody.
	/// True re-enables them and adds a Rigidbody with frozen rotation, mass 50 and drag 1.
	/// </summary>
	void PrepareNPC(GameObject npc, bool value) {
		npc.GetComponent<DoneEnemyAI>().enabled = value;
		npc.GetComponent<DoneEnemyShooting>().enabled = value;
		npc.GetComponent<DoneEnemyAnimation>().enabled = value;
		npc.GetComponentInChildren<DoneEnemySight>().enabled = value;
		npc.GetComponentInChildren<SphereCollider>().enabled = value;
		npc.GetComponent<NavMeshAgent>().enabled = value;
		npc.GetComponent<CapsuleCollider>().enabled = value;

		if (!value) {
			Destroy(npc.rigidbody);
		} else {
			npc.AddComponent<Rigidbody>();
			npc.rigidbody.freezeRotation = true;
			npc.rigidbody.mass = 50;
			npc.rigidbody.drag = 1;
		}
	}

	protected override void MissionFailed() {
		LockNPCSpawn(false);
		Unsubscribe ();
		// A zero delay removes everything at once on failure; MissionPassed instead waits 3
		// seconds.
		DestroyAll (0f);
		base.MissionFailed ();
	}

	protected override void MissionPassed() {
		LockNPCSpawn(false);
		SetHate (0);
		Unsubscribe ();
		float destroyDelay = 3;
		DestroyAll (destroyDelay);

		// The integer Random.Range excludes the upper bound, so the reward is 100 to 249.
		MissionReward (UnityEngine.Random.Range (100, 250));
		base.MissionPassed ();
	}

	void DestroyAll(float delay) {
		Destroy (character, delay);
		Destroy (enemy, delay);
		Destroy (enemyTrigger, delay);
		Destroy (camAnch1, delay);
		Destroy (camAnch2, delay);
	}

	void Unsubscribe() {
		// Destroyed objects compare equal to null in Unity, so a trigger already removed by
		// OnPlayerNear is skipped here.
		if (enemyTrigger != null) {
			enemyTrigger.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
		}
		if (player != null) {
			player.GetComponent<DonePlayerHealth> ().OnPlayerDead -= OnPlayerDead;
		}
		if (enemy != null) {
			enemy.GetComponent<EnemyHealth> ().OnEnemyDead -= OnEnemyDead;
		}
	}
}
