/*
 * Runs a randomized mission to collect three items. Start draws an NPC prefab and a start spot
 * from MissionRandomKill's static tables, freezes the NPC, marks it with a red halo and a trigger
 * sphere, and loads the camera anchors that belong to that spot. Once the mission starts, a short
 * intro plays and a single trigger follows each item in turn. Each item is placed at a target spot
 * not yet used in this mission. Three pickups pass the mission with a random reward, and player
 * death fails it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionRandomCollect : Mission
{
    #region Fields
    
	private GameObject character;
    private GameObject item;
    private GameObject targetArea;
    private GameObject player;
    private GameObject camera_;    
    private GameObject camAnch1;
    private GameObject camAnch2;

    private MissionCompass missionCompass;
    private MissionDialogs missionDialogs;
    private CameraMovement cameraMovement;
    private CameraForMissions cameraForMissions;

    private int progress;

    /// <summary>
    /// Holds indices into MissionRandomKill.targetPosRot that are already used, so no spot repeats
    /// within one mission.
    /// </summary>
    private List<int> usedNumbers = new List<int>();

	private SoundController soundController;

    #endregion

	#region Start & destroy
	void Start () 
    {
        soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();

        player = GameObject.FindGameObjectWithTag("Player");

        camera_ = Camera.main.gameObject;
		cameraMovement = camera_.GetComponent<CameraMovement>();
        cameraForMissions = camera_.GetComponent<CameraForMissions>();
        
        // The int overload of Random.Range excludes the upper bound, so every index drawn here is
        // valid for its array.
        int randNpc = Random.Range(0, MissionRandomKill.npc.Length);
        int randPos = Random.Range(0, MissionRandomKill.startPosRot.Length);

        character = Instantiate(
            Resources.Load(MissionRandomKill.npc[randNpc], typeof(GameObject)),
            MissionRandomKill.startPosRot[randPos].Key, Quaternion.Euler(MissionRandomKill.startPosRot[randPos].Value)) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
        character.tag = "MissionStart";
        // Turns off combat, movement and physics so the NPC stands still as a giver; this runs
        // before the trigger sphere below is added.
        PrepareNPC(character, false);

        GameObject halo = Instantiate(Resources.Load("Missions/MissionRandomKill/HaloRed", typeof(GameObject))) as GameObject;
        halo.transform.parent = character.transform;
        halo.transform.localPosition = Vector3.up;

        // A 1-unit trigger sphere on the giver, added after PrepareNPC has already disabled the
        // other colliders.
        SphereCollider hitCollider = character.AddComponent<SphereCollider>();
        hitCollider.radius = 1f;
        hitCollider.isTrigger = true;

        // Anchor names carry randPos so the camera anchors match the start spot; for example,
        // randPos 2 loads CameraAnchor-2-a and CameraAnchor-2-b.
        camAnch1 = Instantiate(
            Resources.Load(string.Format("Missions/MissionRandomKill/CameraAnchor-{0}-a", randPos), typeof(GameObject))) as GameObject;
        camAnch2 = Instantiate(
            Resources.Load(string.Format("Missions/MissionRandomKill/CameraAnchor-{0}-b", randPos), typeof(GameObject))) as GameObject;
        
        missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
        
        missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();
        missionCompass.SetPlayer(player.transform);
        missionCompass.SetTarget(character.transform);
	}

    #region Event handlers
    private void OnPlayerDead()
    {
        MissionFailed();
    }
    #endregion
    #endregion
    
    #region Mission controlling

    public override void OnMissionStarted()
    {
        base.OnMissionStarted();
        player = GameObject.FindGameObjectWithTag("Player");

        float duration = 5.5f;

        HideHud(duration, true);
        cameraMovement.DelayCameraFollow(duration);
        
        // Sends OnTriggerExit to the player's hit trigger with the giver's sphere, as if the
        // player had just left it.
        player.GetComponent<CharacterController>().GetHitTrigger().SendMessage(
            "OnTriggerExit", character.GetComponent<SphereCollider>());
        character.GetComponent<MissionGiver>().canGiveMission = false;
        SetHate(0f);
        ShowMissionTitle(I18n.GetString("ui.mission_random_kill_title"));

        // Turns the giver toward the player on the horizontal plane only; keeping its own y keeps
        // it upright.
        character.transform.LookAt(new Vector3(player.transform.position.x, character.transform.position.y, player.transform.position.z));

        player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
		
		PlayIntro();
    }


    private void PlayIntro()
    {
        Instantiations();

        // The camera move and the dialog line both fall inside the 5.5-second HUD hide set in
        // OnMissionStarted.
        cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 4.5f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_random_collect_1"), 1f, 4f);
    }

    private void Instantiations()
    {
        targetArea = Instantiate(
            Resources.Load("Missions/MissionCollider", typeof(GameObject))) as GameObject;

        // One 1-unit trigger is reused for every item; PlaceNewItem moves it onto each new item.
        targetArea.GetComponent<MissionTrigger>().SetRadius(1f);
        targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;

        PlaceNewItem();
        
        missionCompass.SetPlayer(player.transform); 
    }

    private void PlaceNewItem()
    {
		int randPos = 0;
        
        // Redraws until the index is not in usedNumbers. For example, with 0 and 3 used, draws of
        // 3 or 0 are rejected and a draw of 1 is kept.
        do
        {
			randPos = Random.Range(0, MissionRandomKill.targetPosRot.Length);
        } while (usedNumbers.Exists(x => x == randPos));

        usedNumbers.Add(randPos);

        item = Instantiate(
			Resources.Load("Missions/MissionEpidemy/Sample", typeof(GameObject)),
			MissionRandomKill.targetPosRot[randPos].Key, Quaternion.Euler(MissionRandomKill.targetPosRot[randPos].Value)) as GameObject;
        
        // The compass and the trigger both follow the new item, so they point at the current
        // pickup.
        missionCompass.SetTarget(item.transform);
        targetArea.transform.position = item.transform.position;
    }
    
    #region Event handlers

	private void OnPlayerNear(GameObject obj)
	{
		if(obj.tag == "Player")
		{
            // progress is incremented before the switch, so the first pickup is case 1; values
            // above 3 match no case.
            progress++;

            switch (progress)
            {
                case 1:
                    soundController.PlayPickBonus();
                    Destroy(item);
                    PlaceNewItem();
                    break;
                case 2:
                    soundController.PlayPickBonus();
                    Destroy(item);
                    PlaceNewItem();
                    break;
                case 3:
                    soundController.PlayPickBonus();
                    Destroy(item);
                    // No new item is placed after the third pickup; MissionPassed runs 0.5 s
                    // later.
                    StartCoroutine(Actions.DelayCall(() => { MissionPassed(); }, 0.5f));
                    break;
            }
		}
	}
    
    /// <summary>
    /// With false, disables AI, shooting, animation, sight, the first SphereCollider found,
    /// navigation and the capsule, then removes the Rigidbody. With true, re-enables them and adds
    /// a new Rigidbody with frozen rotation, mass 50 and drag 1.
    /// </summary>
    private void PrepareNPC(GameObject npc, bool value)
    {
        npc.GetComponent<DoneEnemyAI>().enabled = value;
        npc.GetComponent<DoneEnemyShooting>().enabled = value;
        npc.GetComponent<DoneEnemyAnimation>().enabled = value;
        npc.GetComponentInChildren<DoneEnemySight>().enabled = value;
        npc.GetComponentInChildren<SphereCollider>().enabled = value;
        npc.GetComponent<NavMeshAgent>().enabled = value;
        npc.GetComponent<CapsuleCollider>().enabled = value;

        if ( value == false )
        {
            Destroy(npc.rigidbody);
        }
        else
        {
            npc.AddComponent<Rigidbody>();
            npc.rigidbody.freezeRotation = true;
            npc.rigidbody.mass = 50f;
            npc.rigidbody.drag = 1f;
        }
    }
	#endregion

    #endregion

    #region Mission Actions

    protected override void MissionFailed()
    {   
        Unsubscribe();
        DestroyAll(0f);
		
		base.MissionFailed();
	}
    
    protected override void MissionPassed()
    {
        SetHate(0f);
        Unsubscribe();

        float duration = 3f;

        // On success the objects remain for 3 seconds; MissionFailed passes 0 so they go at once.
        DestroyAll(duration);
        // The int overload of Random.Range excludes the maximum, so the reward is 100 to 249.
        MissionReward(Random.Range(100, 250));
        
        base.MissionPassed();
    }

    private void DestroyAll(float delay)
    {
        Destroy(character, delay);
        Destroy(item, delay);
        Destroy(targetArea, delay);
        Destroy(camAnch1, delay);
        Destroy(camAnch2, delay);
    }
    #endregion

    private void Unsubscribe()
    {
        // These checks skip objects that are already destroyed, which Unity's equality operator
        // reports as null.
        if (targetArea != null)
        {
            targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
        }
        if (player != null)
        {
            player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
        }
    }
}
