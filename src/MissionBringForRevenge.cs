/*
 * Runs a scripted revenge mission. Start spawns a police NPC as the mission giver. When the
 * mission begins, an intro cutscene plays while a vomit pickup and a frozen enemy are spawned,
 * with a trigger attached to the enemy. A hit from an object whose name ends in "VomitTrigger"
 * reactivates the enemy and places a 5-unit return zone at the giver. The player entering that
 * zone plays an outro in which the giver shoots a fresh copy of the enemy, and the mission then
 * passes. While subscribed, player death fails the mission, and both end paths remove their
 * handlers through Unsubscribe.
 */
using UnityEngine;

public class MissionBringForRevenge : Mission
{
	private GameObject character;
	private GameObject enemy;
	private GameObject enemyTrigger;
	private GameObject pickVomit;
	private GameObject player;
	private GameObject camera_;
	private GameObject camAnch1;
	private GameObject camAnch2;
	private GameObject targetAreaTrigger;
	private MissionCompass missionCompass;
	private MissionDialogs missionDialogs;
	private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
	/// <summary>
	/// OnMissionStarted and every later stage use the character, anchors, dialog and compass set
	/// here, so they must exist first; the compass starts out pointing at the giver.
	/// </summary>
	private void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
		cameraForMissions = camera_.GetComponent<CameraForMissions>();
		character = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)), new Vector3(135f, -0.63f, -7.5f), Quaternion.Euler(new Vector3(0f, 180f, 0f))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
		camAnch1 = Instantiate(Resources.Load("Missions/MissionBringForRevenge/CameraAnchor-1", typeof(GameObject))) as GameObject;
		camAnch2 = Instantiate(Resources.Load("Missions/MissionBringForRevenge/CameraAnchor-2", typeof(GameObject))) as GameObject;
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
		// The player is looked up again so that the health subscription below targets the player
		// object present at mission start.
		player = GameObject.FindGameObjectWithTag("Player");
		// Intro length, matching the 14.5 s camera move in PlayIntro; the last dialog line runs
		// from 10.1 s to 14.1 s, inside this span.
		float duration = 14.5f;
		HideHud(duration, true);
		cameraMovement.DelayCameraFollow(duration);
		// Keeps the giver from offering this mission again while it runs.
		character.GetComponent<MissionGiver>().canGiveMission = false;
		SetHate(0f);
		ShowMissionTitle(I18n.GetString("ui.mission_revenge_title"));
		PlacePlayer(new Vector3(134f, 0f, -10.5f), Quaternion.Euler(0f, 26f, 0f));
		// Unsubscribe removes this handler, so a death after the mission ends no longer reaches
		// MissionFailed.
		player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		PlayIntro();
	}
	private void PlayIntro()
	{
		Instantiations();
		// The dialog lines start at 1, 5.1 and 10.1 s and each lasts 4 s, so they do not overlap.
		cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 14.5f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_revenge_1"), 1f, 4f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_revenge_2"), 5.1f, 4f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_revenge_3"), 10.1f, 4f);
	}
	private void Instantiations()
	{
		pickVomit = Instantiate(Resources.Load("PICK-Vomit", typeof(GameObject)), new Vector3(138f, -1f, -8f), Quaternion.Euler(new Vector3(0f, 180f, 0f))) as GameObject;
		enemy = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Male-1-M", typeof(GameObject)), new Vector3(116f, -0.3f, 67f), Quaternion.Euler(new Vector3(0f, 180f, 0f))) as GameObject;
		// The enemy spawns frozen, with no AI, shooting, colliders or agent and no rigidbody, so
		// it stands still until hit.
		PrepareEnemy(false);
		// The trigger is parented 1 unit above the enemy's origin, so it moves with the enemy and
		// reports whatever touches it.
		enemyTrigger = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject))) as GameObject;
		enemyTrigger.transform.parent = enemy.transform;
		enemyTrigger.transform.localPosition = new Vector3(0f, 1f, 0f);
		enemyTrigger.GetComponent<MissionTrigger>().OnTriggerEntered += OnVomitDone;
		missionCompass.SetTarget(enemy.transform);
		missionCompass.SetPlayer(player.transform);
		// Gives the player five vomit shots for hitting the enemy.
		player.GetComponent<CharacterController>().VomitShots = 5;
	}
	private void OnVomitDone(GameObject obj)
	{
		// Only objects whose names end with "VomitTrigger" count; anything else entering the
		// trigger is ignored.
		if (obj.name.EndsWith("VomitTrigger"))
		{
			// Once the trigger is destroyed, no further hits are reported, and Unsubscribe skips
			// it after it compares equal to null.
			Destroy(enemyTrigger);
			PrepareEnemy(true);
			targetAreaTrigger = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject))) as GameObject;
			// The return zone sits at the giver's position with radius 5, and the compass switches
			// back to the giver.
			targetAreaTrigger.transform.position = character.transform.position;
			MissionTrigger trigger = targetAreaTrigger.GetComponent<MissionTrigger>();
			trigger.SetRadius(5f);
			trigger.OnTriggerEntered += OnPlayerReturned;
			missionCompass.SetTarget(character.transform);
		}
	}
	/// <summary>
	/// Switches the enemy between a frozen prop (false) and an active hostile (true). Freezing
	/// removes the rigidbody, and activating adds a new one with rotation locked, mass 50 and drag
	/// 1.
	/// </summary>
	private void PrepareEnemy(bool value)
	{
		enemy.GetComponent<DoneEnemyAI>().enabled = value;
		enemy.GetComponent<DoneEnemyShooting>().enabled = value;
		enemy.GetComponent<DoneEnemyAnimation>().enabled = value;
		enemy.GetComponentInChildren<DoneEnemySight>().enabled = value;
		enemy.GetComponentInChildren<SphereCollider>().enabled = value;
		enemy.GetComponent<NavMeshAgent>().enabled = value;
		enemy.GetComponent<CapsuleCollider>().enabled = value;
		if (!value)
		{
			Destroy(enemy.rigidbody);
		}
		else
		{
			enemy.AddComponent<Rigidbody>();
			enemy.rigidbody.freezeRotation = true;
			enemy.rigidbody.mass = 50f;
			enemy.rigidbody.drag = 1f;
		}
	}
	private void OnPlayerReturned(GameObject obj)
	{
		// Only the object tagged Player completes the return.
		if (obj.tag == "Player")
		{
			PlayOutro();
		}
	}
	/// <summary>
	/// Replaces the chased enemy with a fresh frozen copy beside the giver at (133, -0.3, -8), then
	/// stages the execution. The giver's attack animation starts at 14 s, the shot and the enemy's
	/// dead flag come at 14.5 s, and MissionPassed runs at 18 s.
	/// </summary>
	private void PlayOutro()
	{
		Destroy(pickVomit);
		Destroy(targetAreaTrigger);
		Destroy(enemy);
		SetHate(0f);
		PlacePlayer(new Vector3(131f, 0f, -10f), Quaternion.Euler(0f, 26f, 0f));
		character.transform.rotation = Quaternion.Euler(new Vector3(0f, -90f, 0f));
		character.AddComponent<DoneEnemyShooting>();
		enemy.transform.position = new Vector3(133f, -0.3f, -8f);
		enemy.transform.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		enemy = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Male-1-M", typeof(GameObject)), new Vector3(133f, -0.3f, -8f), Quaternion.Euler(new Vector3(0f, 90f, 0f))) as GameObject;
		PrepareEnemy(false);
		float seconds = 16.5f;
		HideHud(seconds, true);
		missionCompass.SetTarget(null);
		cameraMovement.DelayCameraFollow(seconds);
		cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 14.5f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_revenge_4"), 1f, 4f);
		missionDialogs.ShowText(enemy, I18n.GetString("ui.mission_revenge_5"), 5.1f, 4f);
		missionDialogs.ShowText(character, I18n.GetString("ui.mission_revenge_6"), 10.1f, 4f);
		StartCoroutine(Actions.DelayCall(delegate
		{
			if (Account.IsSfxEnabled)
			{
				// The shot sound plays at the giver's position, and only when sound effects are
				// enabled in the account settings.
				AudioSource.PlayClipAtPoint(GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>().shot, character.transform.position);
			}
		}, 14.5f));
		StartCoroutine(Actions.AnimateOnce(character.GetComponent<Animator>(), DoneHashIDs.Instance().canAttackBool, 14f));
		StartCoroutine(Actions.SetBool(enemy.GetComponent<Animator>(), DoneHashIDs.Instance().deadBool, true, 14.5f));
		// The actors and anchors are removed at 25 s, after the 18 s pass call.
		Destroy(enemy, 25f);
		Destroy(character, 25f);
		Destroy(camAnch1, 25f);
		Destroy(camAnch2, 25f);
		StartCoroutine(Actions.DelayCall(MissionPassed, 18f));
	}
	/// <summary>
	/// Handlers are removed before the reward of 50 and the base pass logic run.
	/// </summary>
	protected override void MissionPassed()
	{
		Unsubscribe();
		MissionReward(50);
		base.MissionPassed();
	}
	/// <summary>
	/// Handlers are removed first, then every object this mission may have spawned is destroyed
	/// before the base fail logic.
	/// </summary>
	protected override void MissionFailed()
	{
		Unsubscribe();
		Destroy(enemy);
		Destroy(character);
		Destroy(camAnch1);
		Destroy(camAnch2);
		Destroy(pickVomit);
		Destroy(enemyTrigger);
		Destroy(targetAreaTrigger);
		base.MissionFailed();
	}
	/// <summary>
	/// Each removal is guarded because the enemy trigger and the return zone exist only in certain
	/// stages.
	/// </summary>
	private void Unsubscribe()
	{
		if (enemyTrigger != null)
		{
			enemyTrigger.GetComponent<MissionTrigger>().OnTriggerEntered -= OnVomitDone;
		}
		if (player != null)
		{
			player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
		}
		if (targetAreaTrigger != null)
		{
			targetAreaTrigger.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerReturned;
		}
	}
}
