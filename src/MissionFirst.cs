/*
 * Runs the opening mission, which starts without a giver interaction. Awake waits for the first
 * HUD unpause, which builds the scene and calls OnMissionStarted directly. A 17.5-second intro
 * follows, then the compass leads to an enemy. Entering the enemy's child trigger plays a 5-second
 * cutscene, after which the enemy is activated and hate is raised. The enemy's death places a
 * return trigger on the police NPC; entering it plays the outro and passes the mission 6 seconds
 * later, while player death at any point fails it and removes the spawned objects.
 */
using UnityEngine;

public class MissionFirst : Mission
{
    #region Fields

    private GameObject character;
    private GameObject enemy;

    private GameObject enemyTrigger;
    private GameObject player;
    private GameObject camera_;
    private GameObject camAnch1;
    private GameObject camAnch2;
    private GameObject camAnch3;
    private GameObject camAnch4;
    private GameObject targetAreaTrigger;

    private MissionCompass missionCompass;
    private MissionDialogs missionDialogs;
    private CameraMovement cameraMovement;
	private CameraForMissions cameraForMissions;
    
    #endregion
    
    #region Start & destroy
    
    private void Awake()
    {
        // Subscribed in Awake so that the setup in OnPauseChanged waits until the game leaves
        // pause.
        HUD.OnPauseChanged += OnPauseChanged;    
    }
    
    private void OnDestroy()
    {
        HUD.OnPauseChanged -= OnPauseChanged;
    }

	/// <summary>
	/// Pause events carrying true are ignored. The first false one detaches this handler, so the
	/// setup below and the mission start run only once.
	/// </summary>
	private void OnPauseChanged(bool value)
    {
        if ( value ) 
        {
            return;
        }
        
        HUD.OnPauseChanged -= OnPauseChanged;
        player = GameObject.FindGameObjectWithTag("Player");
        // Player death is attached here because this handler is where the player is first looked
        // up.
        player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;
        
        camera_ = Camera.main.gameObject;
        cameraMovement = camera_.GetComponent<CameraMovement>();
        cameraForMissions = camera_.GetComponent<CameraForMissions>();
        
        character = Instantiate(
            Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)),
            new Vector3(224.5f, -0.63f, 38.5f), 
                Quaternion.Euler(new Vector3(0f, -64f, 0f))) as GameObject;
        // canGiveMission is set true here and then false by OnMissionStarted within the same call,
        // because the mission starts immediately.
        character.AddComponent<MissionGiver>().canGiveMission = true;
        
        camAnch1 = Instantiate(
            Resources.Load("Missions/MissionFirst/CameraAnchor-1", typeof(GameObject))) as GameObject;
        camAnch2 = Instantiate(
            Resources.Load("Missions/MissionFirst/CameraAnchor-2", typeof(GameObject))) as GameObject;
        camAnch3 = Instantiate(
            Resources.Load("Missions/MissionFirst/CameraAnchor-3", typeof(GameObject))) as GameObject;
        camAnch4 = Instantiate(
            Resources.Load("Missions/MissionFirst/CameraAnchor-4", typeof(GameObject))) as GameObject;
        
        missionDialogs = GameObject.Find("missionDialogLabel").GetComponent<MissionDialogs>();
        missionCompass = GameObject.Find("compassArrow").GetComponent<MissionCompass>();

        // Called directly, so the mission begins as soon as play first resumes.
        OnMissionStarted();
    }

	private void OnPlayerDead()
    {
        MissionFailed();
    }

    #endregion
    
    #region Mission controlling
    
    public override void OnMissionStarted()
    {
        base.OnMissionStarted();

        // Covers the dialog in PlayIntro: the last line starts at 13.1 and runs 4, ending at 17.1,
        // just inside this window.
        float duration = 17.5f;

        HideHud(duration, true);
        cameraMovement.DelayCameraFollow(duration);
        
        character.GetComponent<MissionGiver>().canGiveMission = false;
        SetHate(0f);
        ShowMissionTitle(I18n.GetString("ui.mission_first_title"));

        PlacePlayer( new Vector3(222f, -0.63f, 39.5f), Quaternion.Euler(0f, 118f, 0f));
        PlayIntro();
    }

    private void PlayIntro()
    {
        Instantiations();

        // The camera move occupies 0.5 to 5 s of the intro; the later dialog lines fill the rest.
        cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 5f);
    
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_first_1"), 4f, 4f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_first_2"), 8.1f, 4f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_first_3"), 13.1f, 4f);
    }

    private void Instantiations()
    {
        enemy = Instantiate(
            Resources.Load("Missions/MissionFirst/NPC-Male-3-M", typeof(GameObject)),
            new Vector3(210f, -0.3f, 8f), Quaternion.Euler(new Vector3(0f, 0f, 0f))) as GameObject;

        // The trigger is parented to the enemy 1 unit above its origin so it moves with the enemy.
        // The 10-unit radius starts the confrontation before the player is close.
        enemyTrigger = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject))) as GameObject;

        enemyTrigger.transform.parent = enemy.transform;
        enemyTrigger.transform.localPosition = new Vector3(0f, 1f, 0f);
        enemyTrigger.GetComponent<MissionTrigger>().SetRadius(10f);
        enemyTrigger.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNearEnemy;
        
        missionCompass.SetTarget(enemy.transform);
        // Start never gave the compass a player in this mission, so it is set here along with the
        // enemy target.
        missionCompass.SetPlayer(player.transform);
    }

    #region Eventhandlers

    private void OnPlayerNearEnemy(GameObject obj)
    {
        if (obj.tag == "Player")
        {
            // Destroying the trigger makes the confrontation fire once; later entries cannot call
            // PlayIntro2 again.
            Destroy(enemyTrigger);
            PlayIntro2();
        }
    }

    /// <summary>
    /// Toggles AI, shooting, animation, sight and the child SphereCollider together; this file only
    /// calls it with true, after the cutscene.
    /// </summary>
    private void PrepareEnemy(bool value)
    {
        enemy.GetComponent<DoneEnemyAI>().enabled = value;
        enemy.GetComponent<DoneEnemyShooting>().enabled = value;
        enemy.GetComponent<DoneEnemyAnimation>().enabled = value;
        enemy.GetComponentInChildren<DoneEnemySight>().enabled = value;
        enemy.GetComponentInChildren<SphereCollider>().enabled = value;
    }
    
    private void OnPlayerReturned(GameObject obj)
    {
        if (obj.tag == "Player")
        {
            PlayOutro();
        }
    }
    #endregion
    
    #endregion

    #region Mission Complete Actions

    private void PlayIntro2()
    {
        SetHate(0f);
        PlacePlayer( new Vector3(211f, 0f, 11f), Quaternion.Euler(0f, -180f, 0f));
        
        float duration = 5f;
        
        HideHud(duration, true);
        cameraMovement.DelayCameraFollow(duration);
        
        cameraForMissions.MoveCamera(camAnch3.transform, camAnch4.transform, 0.5f, duration);
        
        missionDialogs.ShowText(enemy, I18n.GetString("ui.mission_first_4"), 1f, 4f);

        // Both calls run when the 5-second cutscene ends, so the enemy turns active at the same
        // moment hate is set to 5.
        StartCoroutine(Actions.DelayCall(PrepareEnemy, true, duration));
        StartCoroutine(Actions.DelayCall(SetHate, 5f, duration));

        // Subscribed here so the return trigger appears only after the player has reached the
        // enemy.
        enemy.GetComponent<EnemyHealth>().OnEnemyDead += OnEnemyDead;
    }

    private void OnEnemyDead()
    {
        // The return trigger is a separate MissionCollider placed on the police NPC with a 5-unit
        // radius.
        targetAreaTrigger = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject))) as GameObject;

        targetAreaTrigger.transform.position = character.transform.position;
        MissionTrigger trigger = targetAreaTrigger.GetComponent<MissionTrigger>();
        trigger.SetRadius(5f);
        trigger.OnTriggerEntered += OnPlayerReturned;

        missionCompass.SetTarget(character.transform);
	}

    private void PlayOutro()
    {
        // Unsubscribe runs before the Destroy calls, while the trigger and enemy are still live,
        // so their handlers are detached.
        Unsubscribe();
        
        Destroy(targetAreaTrigger);
        Destroy(enemy);

        SetHate(0f);
        PlacePlayer(new Vector3(222f, -0.63f, 39.5f), Quaternion.Euler(0f, 118f, 0f));
        
        float duration = 5f;
        
        HideHud(duration, true);
        missionCompass.SetTarget(null);
        cameraMovement.DelayCameraFollow(duration);
        
        // Both anchors are camAnch2, so the camera holds one position instead of moving.
        cameraForMissions.MoveCamera(camAnch2.transform, camAnch2.transform, 0.5f, duration);
        
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_first_5"), 1f, 4f);
        

        // These objects outlast both the 5-second outro and the 6-second MissionPassed delay and
        // are removed after 10 seconds.
        Destroy(character, 10f);
        Destroy(camAnch1, 10f);
        Destroy(camAnch2, 10f);
        Destroy(camAnch3, 10f);
        Destroy(camAnch4, 10f);
        
        // Runs one second after the HUD and camera delays end.
        StartCoroutine(Actions.DelayCall(() => { MissionPassed(); }, duration + 1f));
    }
    #endregion

    #region Mission Actions
    
    protected override void MissionPassed()
    {
        MissionReward(50);
        base.MissionPassed();
    }

    /// <summary>
    /// Unlike the pass path, failure destroys the enemy, the NPC, all anchors and both triggers at
    /// once.
    /// </summary>
    protected override void MissionFailed()
    {
        Destroy(enemy);
        
        Unsubscribe();
        
        Destroy(character);
        Destroy(camAnch1);
        Destroy(camAnch2);
        Destroy(camAnch3);
        Destroy(camAnch4);
        
        Destroy(enemyTrigger);
        Destroy(targetAreaTrigger);
        
        base.MissionFailed();
    }
    #endregion
    
    private void Unsubscribe()
    {
        // Also detaches the pause handler in case it is still attached.
        HUD.OnPauseChanged -= OnPauseChanged;
        
        if (enemyTrigger != null)
        {
            enemyTrigger.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNearEnemy;
        }
        
        if (player != null)
        {
            player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
        }
        
        if (targetAreaTrigger != null)
        {
            targetAreaTrigger.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerReturned;
        }
        
        if (enemy != null)
        {
            enemy.GetComponent<EnemyHealth>().OnEnemyDead -= OnEnemyDead;
        }
    }
}
