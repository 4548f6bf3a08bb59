/*
 * Runs a scripted mission. Start spawns the giver NPC and camera anchors and points the compass at
 * the giver. OnMissionStarted places the player, hooks player death and plays an intro in which a
 * car is launched at the giver, whose body is later attached above the player. Reaching a trigger
 * beside two doctor NPCs plays a second cutscene and passes the mission 5 s later, while player
 * death fails it. Both outcomes unsubscribe the handlers before destroying the spawned objects.
 */
using UnityEngine;

public class MissionAccident : Mission {

	private GameObject character;
	private GameObject car;
	private GameObject doc1;
	private GameObject doc2;
	private GameObject player;
	private GameObject camera_;
	/// <summary>
	/// Loaded once in Start. Anchors 1→2 frame the opening scene and 3→4 frame the arrival at the
	/// doctors.
	/// </summary>
	private GameObject camAnch1;
	private GameObject camAnch2;
	private GameObject camAnch3;
	private GameObject camAnch4;
	private GameObject targetArea;
	private MissionCompass missionCompass;
	private MissionDialogs missionDialogs;
	private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
	private DoneHashIDs hash;

	private void Start(){

		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();

		// The giver stands at the mission start point, and the compass points at it until
		// Instantiations retargets the compass to the trigger.
		character = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)), new Vector3(150.0f, -0.3f, 65.0f), Quaternion.Euler(new Vector3(0.0f, 150.0f, 0.0f))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;

		camAnch1 = Instantiate(Resources.Load("Missions/MissionAccident/CameraAnchor-1", typeof(GameObject))) as GameObject;
		camAnch2 = Instantiate(Resources.Load("Missions/MissionAccident/CameraAnchor-2", typeof(GameObject))) as GameObject;
		camAnch3 = Instantiate(Resources.Load("Missions/MissionAccident/CameraAnchor-3", typeof(GameObject))) as GameObject;
		camAnch4 = Instantiate(Resources.Load("Missions/MissionAccident/CameraAnchor-4", typeof(GameObject))) as GameObject;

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
		ShowMissionTitle(I18n.GetString("ui.mission_accident_title"));
		PlacePlayer(new Vector3(152.0f, -0.3f, 60.0f), Quaternion.Euler(0.0f, -60.0f, 0.0f));
		// Removed again in Unsubscribe on both pass and fail, so a death after the mission ends no
		// longer calls MissionFailed.
		player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		PlayIntro();
	}

	private void PlayIntro(){

		Instantiations();

		cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 9.0f);
		
		// The two lines run from 0.5 to 4.5 s and from 4.6 to 8.6 s. MissionDialogs has one label,
		// so the second line starts just after the first clears.
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_accident_1"),				0.5f, 4.0f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_accident_2"),				4.6f, 4.0f);

		// At 2 s the car gets a forward impulse of 100000. The giver gets a heavy upright
		// rigidbody (mass 500, drag 1) and a capsule 2 tall centred 1 unit up, so physics can move
		// it, and its dead animation bool is set.
		StartCoroutine(Actions.DelayCall(() => {
			car.rigidbody.AddForce(car.transform.forward * 100000.0f, ForceMode.Impulse);
			Rigidbody body = character.AddComponent<Rigidbody>(); 
			body.mass = 500.0f;
			body.drag = 1.0f;
			body.freezeRotation = true;
			 CapsuleCollider col = character.AddComponent<CapsuleCollider>(); 
			col.height = 2.0f;
			col.center = Vector3.up;
			character.GetComponent<Animator>().SetBool(hash.deadBool, true);
		
		}, 2.0f ));

		// At 8.5 s, just inside the 9 s intro, the physics parts are removed and the body is
		// parented to the player. Its local y is capsule height minus centre y, so a 2-tall player
		// capsule centred at 1 puts it 1 unit above the player's pivot.
		StartCoroutine(Actions.DelayCall(() => {
			Destroy(character.rigidbody);
			Destroy(character.GetComponent<CapsuleCollider>());
			character.transform.parent = player.transform;
			character.transform.localPosition = new Vector3(0.0f, player.GetComponent<CapsuleCollider>().height - player.GetComponent<CapsuleCollider>().center.y, 0.0f);
		
		}, 8.5f ));

	}

	/// <summary>
	/// Called only from PlayIntro, so the car, both doctors and the trigger exist only once the
	/// mission has started.
	/// </summary>
	private void Instantiations(){

		car = Instantiate(Resources.Load("PROP-Car-9", typeof(GameObject)), new Vector3(150.0f, -0.3f, 76.0f), Quaternion.Euler(new Vector3(0.0f, -180.0f, 0.0f))) as GameObject;
		car.GetComponent<EnemyHealth> ().maxCoins = 100;
		
		doc1 = Instantiate(Resources.Load("Missions/MissionAccident/NPC-Male-6-M", typeof(GameObject)), new Vector3(208.0f, -0.3f, 31.0f), Quaternion.Euler(new Vector3(0.0f, 80.0f, 0.0f))) as GameObject;
		doc2 = Instantiate(Resources.Load("Missions/MissionAccident/NPC-Female-6-M", typeof(GameObject)), new Vector3(208.0f, -0.3f, 33.0f), Quaternion.Euler(new Vector3(0.0f, 100.0f, 0.0f))) as GameObject;

		// A 5-unit trigger beside the doctors. The compass now points at it instead of the giver.
		targetArea = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject)), new Vector3(209.0f, -0.3f, 32.0f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f))) as GameObject;
		targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
		targetArea.GetComponent<MissionTrigger>().SetRadius(5.0f);
		missionCompass.SetTarget(targetArea.transform);

	}

	private void OnPlayerNear(GameObject obj){
		// Only an object tagged Player counts. Destroying the trigger first keeps the second scene
		// from firing twice.
		if(obj.tag == "Player"){
			Destroy(targetArea);
			PlayIntro2();
		}
	}

	private void PlayIntro2(){

		SetHate(0.0f);
		PlacePlayer(new Vector3(211.0f, 0.0f, 31.0f), Quaternion.Euler(0.0f, -80.0f, 0.0f));

		float delay = 5.0f;

		HideHud(delay, true);
		cameraMovement.DelayCameraFollow(delay);

		cameraForMissions.MoveCamera(camAnch3.transform, camAnch4.transform, 0.5f, delay);

		missionDialogs.ShowText(doc1, I18n.GetString("ui.mission_accident_3"),				0.5f, 4.0f);

		// The pass follows the 5 s cutscene.
		StartCoroutine(Actions.DelayCall(MissionPassed, delay));
		
	}

	/// <summary>
	/// Handlers are removed before destruction, and with a delay of 0 every object goes at once.
	/// </summary>
	protected override void MissionFailed(){
		Unsubscribe();
		DestroyAll(0.0f);
		base.MissionFailed();
	}

	/// <summary>
	/// On a pass, the anchors, car and first doctor linger 5 s, while the giver, second doctor and
	/// trigger go at once. By now the giver is a child of the player, so destroying it also removes
	/// it from the player.
	/// </summary>
	protected override void MissionPassed(){
		SetHate(0.0f);
		Unsubscribe();
		float destroyDelay = 5.0f;
		DestroyAll(destroyDelay);
		base.MissionPassed();
	}

	private void DestroyAll(float destroyDelay){
		Destroy(character);
		Destroy(camAnch1, destroyDelay);
		Destroy(camAnch2, destroyDelay);
		Destroy(camAnch3, destroyDelay);
		Destroy(camAnch4, destroyDelay);
		Destroy(car, destroyDelay);
		Destroy(doc1, destroyDelay);
		Destroy(doc2);
		Destroy(targetArea);
	}

	private void Unsubscribe(){
		// Unity's overloaded null check treats destroyed objects as null, so a trigger already
		// removed by OnPlayerNear is skipped.
		if(targetArea != null){
			targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
		}
		if(player != null){
			player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
		}
	}

}
