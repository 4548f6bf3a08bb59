/*
 * Runs a staged mission. After the giver spawned in Start starts it, one trigger leads the player
 * to three NPCs in turn; each visit plays a short cutscene and, through a delayed call, spawns the
 * next NPC and moves the trigger. At the third NPC the trigger is destroyed and the NPC is made
 * hostile. Its death replaces it with a fresh copy, plays a final line and passes the mission with
 * a reward of 25. progress keeps the stages in order, and player death fails the mission.
 */
using UnityEngine;

public class MissionBlood : Mission {

	private GameObject character;
	private GameObject player;
	private GameObject camera_;
	private GameObject volunteer;
	private GameObject targetArea;
	private MissionCompass missionCompass;
	private MissionDialogs missionDialogs;
	private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
	/// <summary>
	/// Counts the stages reached: 0 at the first volunteer, 1 at the second stop and 2 at the final
	/// one. OnPlayerNear increments it before running each scene.
	/// </summary>
	private int progress;
	/// <summary>
	/// Used in pairs: (0,1) for the intro and (2,3), (4,5), (6,7) for the later scenes. Index i
	/// loads CameraAnchor-(i+1).
	/// </summary>
	private GameObject[] camAnchors = new GameObject[8];

	private void Start(){

		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();

		character = Instantiate(Resources.Load("Missions/MissionAccident/NPC-Female-6-M", typeof(GameObject)), new Vector3(208.0f, -0.4f, 33.0f), Quaternion.Euler(new Vector3(0.0f, 120.0f, 0.0f))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		character.tag = "MissionStart";

		for(int i = 0; i < 8; i++){
			camAnchors[i] = Instantiate(Resources.Load( string.Format("Missions/MissionBlood/CameraAnchor-{0}", i + 1), typeof(GameObject)) ) as GameObject;
		}

		missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
		missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();
		missionCompass.SetPlayer(player.transform);
		missionCompass.SetTarget(character.transform);
	}
	
	private void OnPlayerDead(){
		MissionFailed();
	}

	public override void OnMissionStarted(){
		base.OnMissionStarted();
		player = GameObject.FindGameObjectWithTag("Player");

		float delay = 9.0f;

		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate(0.0f);
		ShowMissionTitle(I18n.GetString("ui.mission_blood_title"));
		PlacePlayer(new Vector3(211.0f, 0.0f, 31.0f), Quaternion.Euler(0.0f, -80.0f, 0.0f));
		player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		PlayIntro();
	}

	private void PlayIntro(){
		Instantiations();
		cameraForMissions.MoveCamera(camAnchors[0].transform, camAnchors[1].transform, 0.5f, 9.0f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_blood_1"),				0.5f, 4.0f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_blood_2"),				4.6f, 4.0f);
	}

	private void Instantiations(){
		volunteer = Instantiate(Resources.Load("Missions/MissionBlood/NPC-Female-1-M", typeof(GameObject)), new Vector3(180.0f, -0.4f, 150.0f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f))) as GameObject;
		targetArea = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject)), new Vector3(180.0f, -0.3f, 150.0f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f))) as GameObject;
		targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
		// A 4-unit trigger on the first volunteer. The compass tracks this transform, so later
		// moves of the trigger move the compass target too.
		targetArea.GetComponent<MissionTrigger>().SetRadius(4.0f);
		missionCompass.SetTarget(targetArea.transform);
	}

	private void OnPlayerNear(GameObject obj){
		if(obj.tag == "Player"){
			// Each Player entry runs one stage and then deactivates the trigger, so it cannot fire
			// again until that stage's delayed call reactivates and moves it. There is no default
			// case, so entries after stage 2 do nothing.
			switch(progress){
				case 0:{
					progress++;
					PlayIntro2();
					targetArea.SetActive(false);
				}break;
				case 1:{
					progress++;
					PlayIntro3();
					targetArea.SetActive(false);
				}break;
				case 2:{
					progress++;
					PlayIntro4();
					targetArea.SetActive(false);
				}break;
			}
		}
	}

	private void PlayIntro2(){
		SetHate(0.0f);
		PlacePlayer(new Vector3(180.0f, 0.0f, 153.0f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
		float delay = 5.0f;
		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);
		cameraForMissions.MoveCamera(camAnchors[2].transform, camAnchors[3].transform, 0.5f, delay);
		missionDialogs.ShowText(volunteer, I18n.GetString("ui.mission_blood_3"),				0.5f, 4.0f);

		// At 7 s (the 5 s cutscene plus 2) the volunteer is swapped for the next NPC at (105, 34),
		// and the reactivated trigger moves there.
		StartCoroutine(Actions.DelayCall(() => {
			Destroy(volunteer);
			volunteer = Instantiate(Resources.Load("Missions/MissionBlood/NPC-Female-3-M", typeof(GameObject)), new Vector3(105.0f, -0.4f, 34.0f), Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f))) as GameObject;
			targetArea.SetActive(true);
			targetArea.transform.position = new Vector3(105.0f, 0.0f, 34.0f);
		}, delay + 2.0f ));
	}

	private void PlayIntro3(){
		SetHate(0.0f);
		PlacePlayer(new Vector3(105.0f, 0.0f, 30.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f));
		float delay = 5.0f;
		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);
		cameraForMissions.MoveCamera(camAnchors[4].transform, camAnchors[5].transform, 0.5f, delay);
		missionDialogs.ShowText(volunteer, I18n.GetString("ui.mission_blood_4"),				0.5f, 4.0f);
		
		StartCoroutine(Actions.DelayCall(() => {
			Destroy(volunteer);
			volunteer = Instantiate(Resources.Load("Missions/MissionBlood/NPC-Male-2-M", typeof(GameObject)), new Vector3(42.0f, -0.4f, 39.0f), Quaternion.Euler(new Vector3(0.0f, 80.0f, 0.0f))) as GameObject;
			targetArea.SetActive(true);
			targetArea.transform.position = new Vector3(42.0f, 0.0f, 39.0f);
			// Spawning stays locked until MissionPassed or MissionFailed releases it. The compass
			// now tracks the NPC instead of the trigger.
			LockNPCSpawn(true);
			missionCompass.SetTarget(volunteer.transform);
		}, delay + 2.0f ));
	}

	private void PlayIntro4(){
		SetHate(0.0f);
		PlacePlayer(new Vector3(45.0f, 0.0f, 39.0f), Quaternion.Euler(0.0f, -90.0f, 0.0f));
		float delay = 5.0f;
		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);
		cameraForMissions.MoveCamera(camAnchors[6].transform, camAnchors[7].transform, 0.5f, delay);
		missionDialogs.ShowText(volunteer, I18n.GetString("ui.mission_blood_5"),				0.5f, 4.0f);

		// After the 5 s scene the trigger is removed for good, hate goes to 10, coins to 0, and
		// the NPC's AI and physics are switched on. Its death then calls OnEnemyDead.
		StartCoroutine(Actions.DelayCall(() => {
			Destroy(targetArea);
			SetHate(10.0f);
			volunteer.GetComponent<EnemyHealth>().maxCoins = 0;
			PrepareEnemy(true);
			volunteer.GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
		}, delay ));

	}
	/// <summary>
	/// The defeated NPC is replaced by a new copy of the same prefab at the same spot to speak the
	/// closing line. The pass comes after the 5 s cutscene.
	/// </summary>
	private void OnEnemyDead(){
		Destroy(volunteer);
		volunteer = Instantiate(Resources.Load("Missions/MissionBlood/NPC-Male-2-M", typeof(GameObject)), new Vector3(42.0f, -0.4f, 39.0f), Quaternion.Euler(new Vector3(0.0f, 80.0f, 0.0f))) as GameObject;
		SetHate(0.0f);
		PlacePlayer(new Vector3(45.0f, -0.4f, 39.0f), Quaternion.Euler(0.0f, -90.0f, 0.0f));
		float delay = 5.0f;
		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);
		cameraForMissions.MoveCamera(camAnchors[6].transform, camAnchors[7].transform, 0.5f, delay);
		missionDialogs.ShowText(volunteer, I18n.GetString("ui.mission_blood_6"),				0.5f, 4.0f);

		StartCoroutine(Actions.DelayCall(() => {
			MissionPassed();	
		}, delay ));
	}

	/// <summary>
	/// Switches the AI, shooting, animation, sight, child sphere collider, navigation and body
	/// collider together. true adds an upright rigidbody (mass 50, drag 1), and false destroys it.
	/// </summary>
	private void PrepareEnemy(bool value){
		volunteer.GetComponent<DoneEnemyAI>().enabled = value;
		volunteer.GetComponent<DoneEnemyShooting>().enabled = value;
		volunteer.GetComponent<DoneEnemyAnimation>().enabled = value;
		volunteer.GetComponentInChildren<DoneEnemySight>().enabled = value;
		volunteer.GetComponentInChildren<SphereCollider>().enabled = value;

		volunteer.GetComponent<NavMeshAgent>().enabled = value;
		volunteer.GetComponent<CapsuleCollider>().enabled = value;
		if(value == false){
			Destroy(volunteer.rigidbody);
		}
		else {
			volunteer.AddComponent<Rigidbody>();
			volunteer.rigidbody.freezeRotation = true;
			volunteer.rigidbody.mass = 50.0f;
			volunteer.rigidbody.drag = 1.0f;
		}
	}

	protected override void MissionFailed(){
		LockNPCSpawn(false);
		Unsubscribe();
		DestroyAll(0.0f);
		base.MissionFailed();
	}

	protected override void MissionPassed(){
		// The lock is released in both outcomes, since PlayIntro3's callback is its only shown
		// setter.
		LockNPCSpawn(false);
		SetHate(0.0f);
		Unsubscribe();
		float destroyDelay = 5.0f;
		DestroyAll(destroyDelay);
		MissionReward(25);
		base.MissionPassed();
	}

	/// <summary>
	/// Only the anchors are delayed. The giver, volunteer and trigger are destroyed at once.
	/// </summary>
	private void DestroyAll(float destroyDelay){
		Destroy(character);

		foreach(GameObject obj in camAnchors)
			Destroy(obj, destroyDelay);

		Destroy(volunteer);
		Destroy(targetArea);
	}

	private void Unsubscribe(){
		if(targetArea != null){
			targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
		}
		if(player != null){
			player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
		}
		// Removes the death handler from whichever volunteer is current, since OnEnemyDead and the
		// stages replace that object.
		if(volunteer != null){
			volunteer.GetComponent<EnemyHealth>().OnEnemyDead -= OnEnemyDead;
		}
	}
}
