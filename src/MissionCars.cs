/*
 * Runs a two-stage combat mission. Start spawns a mission giver, a compass anchor and four camera
 * anchors, and the intro spawns four cars whose EnemyHealth deaths are counted. When the fourth
 * car is destroyed, a second cutscene spawns four enemies that stay frozen until the 9 s cutscene
 * ends; they are then activated and hate is raised to 20. The fourth enemy death passes the
 * mission after 2 s, and player death fails it. Both outcomes unlock NPC spawning, remove handlers
 * and destroy the spawned objects: at once on failure, after 5 s on success.
 */
using UnityEngine;

public class MissionCars : Mission
{
	private GameObject character;
	private GameObject[] cars;
	private GameObject[] enemies;
	private GameObject player;
	private GameObject camera_;
	private GameObject camAnch1;
	private GameObject camAnch2;
	private GameObject camAnch3;
	private GameObject camAnch4;
	private GameObject compassAnchor;
	private MissionCompass missionCompass;
	private MissionDialogs missionDialogs;
	private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
	/// <summary>
	/// Each counter is compared with 4, the size of its array, and only equality advances the
	/// mission, so each stage change fires once.
	/// </summary>
	private int carsDestroyed;
	private int enemiesDead;
	/// <summary>
	/// The giver reuses the police prefab from the revenge mission's resource folder, and the
	/// compass points at the giver until the mission starts.
	/// </summary>
	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();
		character = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)), new Vector3(98f, -0.3f, -2f), Quaternion.Euler(new Vector3(0f, -90f, 0f))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		compassAnchor = Instantiate(Resources.Load("Missions/MissionCars/CompassAnchor", typeof(GameObject))) as GameObject;
		camAnch1 = Instantiate(Resources.Load("Missions/MissionCars/CameraAnchor-1", typeof(GameObject))) as GameObject;
		camAnch2 = Instantiate(Resources.Load("Missions/MissionCars/CameraAnchor-2", typeof(GameObject))) as GameObject;
		camAnch3 = Instantiate(Resources.Load("Missions/MissionCars/CameraAnchor-3", typeof(GameObject))) as GameObject;
		camAnch4 = Instantiate(Resources.Load("Missions/MissionCars/CameraAnchor-4", typeof(GameObject))) as GameObject;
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
		base.OnMissionStarted();
		// The player is looked up again so that the health subscription targets the player object
		// present at mission start.
		player = GameObject.FindGameObjectWithTag("Player");
		// The HUD and camera follow wait 11 s, while the camera moves from anchor 1 to anchor 2
		// over 10.5 s.
		float duration = 11f;
		HideHud(duration, true);
		cameraMovement.DelayCameraFollow(duration);
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate(0f);
		ShowMissionTitle(I18n.GetString("ui.mission_cars_title"));
		PlacePlayer(new Vector3(97f, -0.3f, 0f), Quaternion.Euler(0f, -114f, 0f));
		player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		PlayIntro();
		// NPC spawning stays locked for the whole mission; MissionPassed and MissionFailed both
		// unlock it.
		LockNPCSpawn(true);
	}
	private void PlayIntro()
	{
		Instantiations();
		cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 10.5f);
		// The two lines start at 2 s and 6.1 s and last 4 s each, so both end by 10.1 s, inside
		// the 11 s intro.
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_cars_1"), 2f, 4f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_cars_2"), 6.1f, 4f);
		// The giver is removed 15 s after the intro starts; in the second cutscene, enemies[0] and
		// enemies[3] do the talking.
		Destroy(character, 15f);
	}
	private void Instantiations()
	{
		cars = new GameObject[4];
		cars[0] = Instantiate(Resources.Load("Missions/MissionCars/PROP-Car-3", typeof(GameObject)), new Vector3(92f, -0.3f, -0.5f), Quaternion.Euler(new Vector3(0f, 177f, 0f))) as GameObject;
		cars[1] = Instantiate(Resources.Load("Missions/MissionCars/PROP-Car-8", typeof(GameObject)), new Vector3(90f, -0.3f, -8f), Quaternion.Euler(new Vector3(0f, -131f, 0f))) as GameObject;
		cars[2] = Instantiate(Resources.Load("Missions/MissionCars/PROP-Car-6", typeof(GameObject)), new Vector3(89f, -0.3f, 4f), Quaternion.Euler(new Vector3(0f, -140f, 0f))) as GameObject;
		cars[3] = Instantiate(Resources.Load("Missions/MissionCars/PROP-Car-12", typeof(GameObject)), new Vector3(87f, -0.3f, -4f), Quaternion.Euler(new Vector3(0f, -140f, 0f))) as GameObject;
		// Each car's death raises carsDestroyed, and the compass is then pointed at the anchor
		// near the cars.
		foreach (GameObject car in cars)
		{
			car.GetComponent<EnemyHealth>().OnEnemyDead += OnCarDestroyed;
		}
		missionCompass.SetTarget(compassAnchor.transform);
	}
	private void OnCarDestroyed()
	{
		carsDestroyed++;
		// The second stage starts on exactly the fourth destroyed car; later events do not restart
		// it.
		if (carsDestroyed == 4)
		{
			PlayIntro2();
		}
	}
	private void OnEnemyDead()
	{
		enemiesDead++;
		if (enemiesDead == 4)
		{
			// MissionPassed runs 2 s after the fourth enemy death.
			StartCoroutine(Actions.DelayCall(delegate
			{
				MissionPassed();
			}, 2f));
		}
	}
	/// <summary>
	/// Toggles AI, shooting, animation, sight and the child SphereCollider on every enemy; the
	/// NavMeshAgent, capsule collider and rigidbody keep their prefab state.
	/// </summary>
	private void PrepareEnemies(bool value)
	{
		foreach (GameObject enemy in enemies)
		{
			enemy.GetComponent<DoneEnemyAI>().enabled = value;
			enemy.GetComponent<DoneEnemyShooting>().enabled = value;
			enemy.GetComponent<DoneEnemyAnimation>().enabled = value;
			enemy.GetComponentInChildren<DoneEnemySight>().enabled = value;
			enemy.GetComponentInChildren<SphereCollider>().enabled = value;
		}
	}
	private void PlayIntro2()
	{
		SetHate(0f);
		// Moves the player next to the spot where the enemy group spawns.
		PlacePlayer(new Vector3(94f, 0f, 7f), Quaternion.Euler(0f, -140f, 0f));
		Instantiations2();
		float duration = 9f;
		HideHud(duration, true);
		cameraMovement.DelayCameraFollow(duration);
		cameraForMissions.MoveCamera(camAnch3.transform, camAnch4.transform, 0.5f, duration);
		// The first and fourth enemies speak at 1 s and 5.1 s, 4 s each, within the 9 s cutscene.
		missionDialogs.ShowText(enemies[0], I18n.GetString("ui.mission_cars_3"), 1f, 4f);
		missionDialogs.ShowText(enemies[3], I18n.GetString("ui.mission_cars_4"), 5.1f, 4f);
		// At 9 s, when the cutscene and HUD delay end, the enemies are activated and hate is set
		// to 20, so the fight begins as control returns.
		StartCoroutine(Actions.DelayCall(PrepareEnemies, true, duration));
		StartCoroutine(Actions.DelayCall(SetHate, 20f, duration));
	}
	private void Instantiations2()
	{
		enemies = new GameObject[4];
		enemies[0] = Instantiate(Resources.Load("Missions/MissionCars/NPC-Male-1-M", typeof(GameObject)), new Vector3(90f, -0.3f, 5f), Quaternion.Euler(new Vector3(0f, 80f, 0f))) as GameObject;
		enemies[1] = Instantiate(Resources.Load("Missions/MissionCars/NPC-Male-5-M", typeof(GameObject)), new Vector3(96f, -0.3f, 5f), Quaternion.Euler(new Vector3(0f, -23f, 0f))) as GameObject;
		enemies[2] = Instantiate(Resources.Load("Missions/MissionCars/NPC-Male-1-M", typeof(GameObject)), new Vector3(90f, -0.3f, 6f), Quaternion.Euler(new Vector3(0f, 114f, 0f))) as GameObject;
		enemies[3] = Instantiate(Resources.Load("Missions/MissionCars/NPC-Male-5-M", typeof(GameObject)), new Vector3(90f, -0.3f, 8f), Quaternion.Euler(new Vector3(0f, 94f, 0f))) as GameObject;
		foreach (GameObject enemy in enemies)
		{
			enemy.GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
		}
		// Enemies spawn frozen so they stand still during the cutscene.
		PrepareEnemies(false);
	}
	protected override void MissionFailed()
	{
		LockNPCSpawn(false);
		Unsubscribe();
		// The null checks cover a failure before the cars or enemies were spawned.
		if (enemies != null)
		{
			foreach (GameObject enemy in enemies)
			{
				Destroy(enemy);
			}
		}
		if (cars != null)
		{
			foreach (GameObject car in cars)
			{
				Destroy(car);
			}
		}
		Destroy(character);
		Destroy(camAnch1);
		Destroy(camAnch2);
		Destroy(camAnch3);
		Destroy(camAnch4);
		Destroy(compassAnchor);
		base.MissionFailed();
	}
	protected override void MissionPassed()
	{
		LockNPCSpawn(false);
		SetHate(0f);
		Unsubscribe();
		// Spawned objects stay in the scene for 5 s after the pass before removal; the reward is
		// 75.
		float destroyDelay = 5f;
		foreach (GameObject enemy in enemies)
		{
			Destroy(enemy, destroyDelay);
		}
		foreach (GameObject car in cars)
		{
			Destroy(car, destroyDelay);
		}
		Destroy(character, destroyDelay);
		Destroy(camAnch1, destroyDelay);
		Destroy(camAnch2, destroyDelay);
		Destroy(camAnch3, destroyDelay);
		Destroy(camAnch4, destroyDelay);
		Destroy(compassAnchor, destroyDelay);
		MissionReward(75);
		base.MissionPassed();
	}
	/// <summary>
	/// Enemies and cars already destroyed compare equal to null and are skipped.
	/// </summary>
	private void Unsubscribe()
	{
		foreach (GameObject car in cars)
		{
			if (car != null)
			{
				car.GetComponent<EnemyHealth>().OnEnemyDead -= OnCarDestroyed;
			}
		}
		if (enemies != null)
		{
			foreach (GameObject enemy in enemies)
			{
				if (enemy != null)
				{
					enemy.GetComponent<EnemyHealth>().OnEnemyDead -= OnEnemyDead;
				}
			}
		}
		if (player != null)
		{
			player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
		}
	}
}
