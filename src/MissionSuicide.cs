/*
 * Runs a scripted mission from a fixed police mission giver. Start spawns the giver and five
 * camera anchors. Starting the mission places the player, plays a timed three-part intro and
 * spawns a jetpack pickup and a target NPC held 10 units up, with a trigger of radius 3 at the
 * target. Reaching the trigger plays a second cutscene: the target gets physics, the player is
 * pushed forward, the target's dead flag is set, and after 6 seconds the mission passes. Player
 * death fails the mission; both endings unsubscribe and destroy the spawned objects.
 */
using UnityEngine;

public class MissionSuicide : Mission {
	const int ANCH_COUNT = 5;

	GameObject character;
	GameObject player;
	GameObject camera_;
	GameObject targetNPC;
	GameObject targetArea;
	GameObject jet;

	MissionCompass missionCompass;
	MissionDialogs missionDialogs;

	CameraMovement cameraMovement;
	CameraForMissions cameraForMissions;
	/// <summary>
	/// Prefabs CameraAnchor-1 to -5 are stored at indices 0 to 4.
	/// </summary>
	GameObject[] camAnchors = new GameObject[ANCH_COUNT];

	DoneHashIDs hash;

	int progress = 0;
	
	void Start () {
		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();
		character = Instantiate (Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)), 
				new Vector3(130, -0.3f, 25), Quaternion.Euler(new Vector3(0, -180, 0))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		character.tag = "MissionStart";

		for (int i = 0; i < ANCH_COUNT; i ++) {
			camAnchors[i] = Instantiate (Resources.Load ("Missions/MissionSuicide/CameraAnchor-" + (i + 1), typeof(GameObject))) as GameObject;
		}

		missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
		missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();

		missionCompass.SetPlayer (player.transform);
		missionCompass.SetTarget (character.transform);
	}

	void OnPlayerDead() {
		MissionFailed ();
	}

	public override void OnMissionStarted() {
		base.OnMissionStarted ();
		player = GameObject.FindGameObjectWithTag("Player");
		float duration = 15.8f;
		HideHud (duration, true);
		cameraMovement.DelayCameraFollow (duration);
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate (0);

		ShowMissionTitle (I18n.GetString ("ui.mission_suicide_title"));
		// Places the player just in front of the giver, which stands at z 25.
		PlacePlayer (new Vector3 (130, 0, 22), Quaternion.Euler(0, 0, 0));

		player.GetComponent<DonePlayerHealth> ().OnPlayerDead += OnPlayerDead;
		PlayIntro ();
	}

	void PlayIntro() {
		Instantiations ();
		// The three camera moves and dialog lines are staggered at about 0.5, 4.5 and 8.6 seconds;
		// the last line ends at 14.7, inside the 15.8-second HUD hide.
		cameraForMissions.MoveCamera(camAnchors[0].transform, camAnchors[1].transform, 0.5f, 4);
		missionDialogs.ShowText (character, I18n.GetString ("ui.mission_suicide_1"), 0.5f, 4);
		cameraForMissions.MoveCamera(camAnchors[1].transform, camAnchors[2].transform, 4.5f, 1);
		missionDialogs.ShowText (targetNPC, I18n.GetString ("ui.mission_suicide_2"), 4.6f, 4);
		cameraForMissions.MoveCamera(camAnchors[1].transform, camAnchors[0].transform, 8.6f, 6);
		missionDialogs.ShowText (character, I18n.GetString ("ui.mission_suicide_3"), 8.7f, 6);
	}

	void Instantiations() {
		jet = Instantiate (Resources.Load ("PICK-Jetpack", typeof(GameObject)), 
						new Vector3(132, -0.3f, 25), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;

		targetNPC = Instantiate (Resources.Load ("Missions/MissionSuicide/NPC-Male-1-M", typeof(GameObject)), 
						new Vector3(128.5f, 10, 14.5f), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;

		// The target has no active collider and no Rigidbody, so it stays in the air at height 10
		// until PlayIntro2 gives it physics.
		targetNPC.GetComponent<CapsuleCollider>().enabled = false;
		Destroy(targetNPC.rigidbody);

		targetArea = Instantiate (Resources.Load ("Missions/MissionCollider", typeof(GameObject)), 
						new Vector3(128.5f, 10, 14.5f), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
		
		targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
		// The compass then points at this trigger, so the player has to reach the raised target,
		// presumably using the jetpack spawned above.
		targetArea.GetComponent<MissionTrigger>().SetRadius(3);

		missionCompass.SetTarget(targetArea.transform);
	}

	void OnPlayerNear(GameObject obj) {
		if (obj.tag == "Player") {
			// Destroying the area stops the trigger from running PlayIntro2 a second time.
			Destroy (targetArea);
			PlayIntro2 ();
		}
	}

	void PlayIntro2() {
		// Clears the player's momentum before moving them beside the target at height 11.
		player.rigidbody.velocity = Vector3.zero;
		SetHate (0);
		PlacePlayer (new Vector3 (128.5f, 11, 13), Quaternion.Euler(0, 0, 0));
		float duration = 6f;
		HideHud (duration, true);
		cameraMovement.DelayCameraFollow (duration);

		cameraForMissions.MoveCamera(camAnchors[3].transform, camAnchors[3].transform, 0.5f, 4);
		targetNPC.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
		missionDialogs.ShowText(targetNPC, I18n.GetString ("ui.mission_suicide_4"), 0.1f, 3);
		// The player's controller stays off for the whole cutscene and is turned back on only in
		// the final delayed call, just before MissionPassed.
		player.GetComponent<CharacterController>().enabled = false;

		StartCoroutine (Actions.DelayCall (delegate{
			targetNPC.GetComponent<CapsuleCollider>().enabled = true;
			Rigidbody rb = targetNPC.AddComponent<Rigidbody>();
			rb.mass = 50;
			rb.freezeRotation = true;
			rb.drag = 1;
	
			// This runs 2 seconds in, after the target has a collider and Rigidbody, so the 255
			// impulse along the player's facing can hit it.
			player.rigidbody.AddForce(player.transform.forward * 255, ForceMode.Impulse);
		}, 2));

		// The target's dead animator flag is set 4 seconds in, after the push.
		StartCoroutine (Actions.SetBool (targetNPC.GetComponent<Animator>(), hash.deadBool, true, 4));

		cameraForMissions.MoveCamera(camAnchors[4].transform, camAnchors[4].transform, 4f, 2);

		// Fires when the 6-second HUD hide ends.
		StartCoroutine (Actions.DelayCall (delegate{
			player.GetComponent<CharacterController>().enabled = true;
			MissionPassed ();
		}, duration));
	}

	protected override void MissionFailed() {
		Unsubscribe ();
		DestroyAll (0);
		base.MissionFailed ();
	}

	protected override void MissionPassed() {
		SetHate (0);
		Unsubscribe ();
		float destroyDelay = 5f;
		DestroyAll (destroyDelay);
		MissionReward (50);
		base.MissionPassed ();
	}

	void DestroyAll(float destroyDelay) {
		// Only the camera anchors wait for destroyDelay; the giver, target, trigger area and
		// jetpack are removed at once.
		Destroy (character);
		foreach (GameObject anch in camAnchors) {
			Destroy (anch, destroyDelay);
		}
		
		Destroy (targetNPC);
		Destroy (targetArea);
		Destroy (jet);
	}

	void Unsubscribe() {
		if (targetArea != null) {
			targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
		}
		if (player != null) {
			player.GetComponent<DonePlayerHealth> ().OnPlayerDead -= OnPlayerDead;
		}
	}
}
