/*
 * Runs a collection mission. Start spawns a mission-giver NPC and two camera anchors, and points
 * the compass at the giver. Once OnMissionStarted runs, a 9-second cutscene plays while a sample
 * and a trigger are placed, and the compass follows that trigger. Each time the player enters the
 * trigger, the shared progress counter advances and the pair moves to the next spot, until the
 * trigger sits on the giver and a final visit plays a closing cutscene and passes the mission.
 * While the mission is active, spawned objects with an Animator get their canVomit flag set, and
 * player death fails the mission.
 */
using UnityEngine;

public class MissionEpidemy : Mission
{
    #region Fields

	private GameObject character;
    private GameObject player;
    private GameObject camera_;
    
    private GameObject[] camAnchors = new GameObject[2];
    
    private GameObject sample;
    
    private GameObject targetArea;
    
    private MissionCompass missionCompass;
    
    private MissionDialogs missionDialogs;

    private CameraMovement cameraMovement;
    private CameraForMissions cameraForMissions;

    private DoneHashIDs hash;

    private SoundController soundController;

    /// <summary>
    /// Counts handled trigger visits in OnPlayerNear. 0 to 2 mean samples still to take, 3 means
    /// returning to the giver, and 4 means the outro has begun; no case handles larger values.
    /// </summary>
    private int progress;
    
    #endregion

	#region Start & destroy

	void Start () 
	{
        soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
  
        hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
        
        player = GameObject.FindGameObjectWithTag("Player");
        
        camera_ = Camera.main.gameObject;
        cameraMovement = camera_.GetComponent<CameraMovement>();
        cameraForMissions = camera_.GetComponent<CameraForMissions>();
      
        // The giver comes from another mission's prefab folder. Its canGiveMission is set true
        // here and false again in OnMissionStarted, and it is tagged MissionStart.
        character = Instantiate(
            Resources.Load("Missions/MissionAccident/NPC-Female-6-M", typeof(GameObject)),
            new Vector3(208f, -0.3f, 33f), Quaternion.Euler(new Vector3(0f, 120f, 0f))) as GameObject;
		character.AddComponent<MissionGiver>().canGiveMission = true;
        character.tag = "MissionStart";
        
        
        // Loads CameraAnchor-1 and CameraAnchor-2 into slots 0 and 1; both the intro and the outro
        // move the camera from slot 1 to slot 0.
        for (int i = 0; i < 2; i++)
        {
            camAnchors[i] = Instantiate(
                Resources.Load(string.Format("Missions/MissionBlood/CameraAnchor-{0}", (i + 1)), typeof(GameObject))) 
                    as GameObject;
        }

        missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
        
        missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();
        missionCompass.SetPlayer(player.transform);
        // Until the mission starts the compass points at the giver; Instantiations later retargets
        // it to the trigger.
        missionCompass.SetTarget(character.transform);
	}
    
	private void OnPlayerDead()
	{
		MissionFailed();
	}

	private void OnDestroy()
	{
		// SpawnPoint.OnObjectSpawned is static, so the handler is removed here as well, keeping a
		// destroyed mission from receiving spawn callbacks.
		SpawnPoint.OnObjectSpawned -= OnObjectSpawned;
	}

    #endregion
    
    #region Mission controlling
    
    public override void OnMissionStarted()
    {
        base.OnMissionStarted();
        // The player is looked up again before the death handler is attached below, so Unsubscribe
        // later detaches from this same object.
        player = GameObject.FindGameObjectWithTag("Player");

        // Matches the 9-second camera move and the delayed SetHate(100) in PlayIntro; these values
        // should change together.
        float duration = 9f;
        
        HideHud(duration, true);
        cameraMovement.DelayCameraFollow(duration);
        
        character.GetComponent<MissionGiver>().canGiveMission = false;
        SetHate(0f);
        ShowMissionTitle(I18n.GetString("ui.mission_epidemy_title"));

        PlacePlayer(new Vector3(211f, 0f, 31f), Quaternion.Euler(0f, -80f, 0f));

        #region Subscriptions

        player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
        
        SpawnPoint.OnObjectSpawned += OnObjectSpawned;
        
        #endregion
        
        LockNPCSpawn(true);
        LockNPCSpawn(false);
        PlayIntro();
    }
    
    #region Subscriptions handlers
    
    /// <summary>
    /// Sets canVomit on any spawned object that has an Animator and ignores objects without one.
    /// The parameter ID comes from the DoneHashIDs component found in Start.
    /// </summary>
    private void OnObjectSpawned(GameObject obj) 
    {
        var animator = obj.GetComponent<Animator>();

        if (animator != null)
        {
            animator.SetBool(hash.canVomit, true);
        }
	}
    #endregion
    
    private void PlayIntro()
    {
        Instantiations();

        cameraForMissions.MoveCamera(camAnchors[1].transform, camAnchors[0].transform, 0.5f, 9f);

        // The second line starts at 4.6, after the first line's 0.5 start plus 4, which keeps both
        // lines inside the 9-second intro.
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_epidemy_1"), 0.5f, 4f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_epidemy_2"), 4.6f, 4f);

        // Hate rises to 100 only after the cutscene, so it stays at the 0 set in OnMissionStarted
        // while the player is held.
        StartCoroutine(Actions.DelayCall(() => { SetHate(100f); }, 9f));
    }

    private void Instantiations()
    {        
        sample = Instantiate(
            Resources.Load("Missions/MissionEpidemy/Sample", typeof(GameObject)),
            new Vector3(203f, -0.3f, 91f), Quaternion.Euler(new Vector3(0f, 0f, 0f))) as GameObject;
        
        targetArea = Instantiate(
            Resources.Load("Missions/MissionCollider", typeof(GameObject)),
            new Vector3(203f, -0.3f, 91f), Quaternion.Euler(new Vector3(0f, 0f, 0f))) as GameObject;

        // The sample and its trigger share a position and OnPlayerNear moves them together; the
        // 2-unit radius means the player must reach the sample itself.
        targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
        targetArea.GetComponent<MissionTrigger>().SetRadius(2f);
        
        missionCompass.SetTarget(targetArea.transform);
    }

	private void OnPlayerNear(GameObject obj)
	{
		// Only an object tagged Player advances progress; anything else entering the trigger is
		// ignored.
		if(obj.tag == "Player")
		{
            // Example: starting at 0, the first visit moves the pair to (163, 94) and the second
            // to (137, 4). The third removes the sample and widens the trigger to 5 around the
            // giver, and the fourth starts PlayIntro2.
            switch (progress)
            {
                case 0:
                    progress++;
                    soundController.PlayPickBonus();
                    
                    sample.transform.position = new Vector3(163f, -0.3f, 94f);
                    targetArea.transform.position = new Vector3(163f, -0.3f, 94f);
                    break;
                case 1:
                    progress++;
                    soundController.PlayPickBonus();
                    
                    sample.transform.position = new Vector3(137f, -0.3f, 4f);
                    targetArea.transform.position = new Vector3(137f, -0.3f, 4f);
                    break;
                case 2:
                    progress++;
                    soundController.PlayPickBonus();
                
                    Destroy(sample);
                
                    // The compass still targets the trigger, so moving the trigger here makes the
                    // arrow lead back to the giver.
                    targetArea.transform.position = character.transform.position;
                    targetArea.GetComponent<MissionTrigger>().SetRadius(5f);
                    break;
                case 3:
                    progress++;
                    PlayIntro2();
                    break;
            }
		}
	}
    #endregion

    #region Mission Complete Actions

    private void PlayIntro2()
    {
        SetHate(0f);
        // Puts the player back at the spot used in OnMissionStarted, so the outro's camera path
        // between the same anchors frames the same scene.
        PlacePlayer(new Vector3(211f, 0f, 31f), Quaternion.Euler(0f, -80f, 0f));
        
        float duration = 5f;
        
        HideHud(duration, true);
        cameraMovement.DelayCameraFollow(duration);
        
        cameraForMissions.MoveCamera(camAnchors[1].transform, camAnchors[0].transform, 0.5f, duration);
        
        
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_epidemy_3"), 0.5f, 4f);

        // MissionPassed runs when the 5-second outro ends, matching the HUD hide and camera delay
        // above.
        StartCoroutine(Actions.DelayCall(() => { MissionPassed(); }, duration));
    }

    #endregion

    #region Mission Actions
    
    protected override void MissionFailed()
    {
        LockNPCSpawn(true);
        LockNPCSpawn(false);
        Unsubscribe();
        // A zero delay removes the camera anchors at once; MissionPassed keeps them for 5 seconds
        // instead.
        DestroyAll(0f);
        
        base.MissionFailed();
    }
    
    protected override void MissionPassed()
    {
        LockNPCSpawn(true);
        LockNPCSpawn(false);
        
        SetHate(0f);
        Unsubscribe();
        
        float duration = 5f;
        
        DestroyAll(duration);
        // Pays a fixed 100 before the base class handles completion.
        MissionReward(100);
        
        base.MissionPassed();
    }

    private void DestroyAll(float destroyDelay)
    {
        // Character, sample and trigger are destroyed at once; only the camera anchors wait for
        // destroyDelay.
        Destroy(character);
        
        foreach (var anchor in camAnchors)
        {
            Destroy(anchor, destroyDelay);
        }

        Destroy(sample);
        Destroy(targetArea);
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

        SpawnPoint.OnObjectSpawned -= OnObjectSpawned;
    }
}
