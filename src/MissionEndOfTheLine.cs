/*
 * Scripts a branching police mission around an 8-anchor camera rig. Start spawns the good cop as
 * the mission giver at (137, 53). Starting the mission places the player there, spawns the evil
 * cop inside a trigger zone and points the compass at him. Entering the zone plays a second scene;
 * from then on, a hate change is taken as the player attacking the evil cop, while leaving the
 * enlarged zone instead brings back the good cop as a 700 HP target. Whichever cop dies, a closing
 * scene poses him as a corpse, and ShowCredits scrolls the credits before calling MissionPassed.
 * Player death calls MissionFailed.
 */
using UnityEngine;

public class MissionEndOfTheLine : Mission
{
    /// <summary>
    /// Anchors are loaded in Start from CameraAnchor-1 to CameraAnchor-8 and stored at indices 0 to
    /// 7, so CameraAnchor-n sits at camAnchors[n - 1].
    /// </summary>
    private const int ANCH_COUNT = 8;
    /// <summary>
    /// Full and current health given to whichever cop becomes the opponent in the late fights: the
    /// respawned good cop, or the evil cop after the good cop is killed.
    /// </summary>
    private const int BOSS_HP = 700;
    private GameObject character;
    private GameObject characterEvil;
    private GameObject player;
    private GameObject camera_;
    private GameObject targetArea;
    private MissionCompass missionCompass;
    private MissionDialogs missionDialogs;
    private CameraMovement cameraMovement;
    private CameraForMissions cameraForMissions;
    /// <summary>
    /// Supplies the animator parameter ID used to pose the closing-scene corpses as dead.
    /// </summary>
    private DoneHashIDs hash;
    private HateController hateController;
    private GameObject[] camAnchors = new GameObject[ANCH_COUNT];

    private void Start()
    {
        hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
        hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();

        player = GameObject.FindGameObjectWithTag("Player");
        camera_ = Camera.main.gameObject;
        cameraMovement = camera_.GetComponent<CameraMovement>();
        cameraForMissions = camera_.GetComponent<CameraForMissions>();

        // The same spot is reused when the good cop is respawned or posed dead, so those scenes
        // line up with the intro anchors.
        character = Instantiate(Resources.Load("Missions/MissionEndOfTheLine/NPC-Police-2-M", typeof(GameObject)), new Vector3(137, -0.3f, 53), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        character.AddComponent<MissionGiver>().canGiveMission = true;
        character.tag = "MissionStart";

        for (var i = 0; i < ANCH_COUNT; i++)
        {
            camAnchors[i] = Instantiate(Resources.Load(string.Format("Missions/MissionEndOfTheLine/CameraAnchor-{0}", (i + 1)), typeof(GameObject))) as GameObject;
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
        // Spawning stays locked for the whole mission and is unlocked again in both MissionPassed
        // and MissionFailed.
        LockNPCSpawn(true);
        LockPropsSpawn(true);

        base.OnMissionStarted();
        player = GameObject.FindGameObjectWithTag("Player");
        // 11 seconds covers the 10 second camera move and the second dialog line, which starts at
        // 5.6 s and lasts 5 s.
        var introDelay = 11f;
        HideHud(introDelay, true);
        cameraMovement.DelayCameraFollow(introDelay);
        character.GetComponent<MissionGiver>().canGiveMission = false;

        SetHate(0);

        ShowMissionTitle(I18n.GetString("ui.mission_endoftheline_title"));

        PlacePlayer(new Vector3(137, 0, 56), Quaternion.Euler(0, -180, 0));
        player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;

        PlayIntro();
    }

    private void PlayIntro()
    {
        Instantiations();
        cameraForMissions.MoveCamera(camAnchors[0].transform, camAnchors[1].transform, 0.5f, 10f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_endoftheline_1"), 0.5f, 5f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_endoftheline_2"), 5.6f, 5f);
    }

    private void Instantiations()
    {
        // The evil cop and the target area share one position, so the compass arrow and the
        // trigger zone point at the same spot.
        characterEvil = Instantiate(Resources.Load("Missions/MissionEndOfTheLine/NPC-Police-3-M2", typeof(GameObject)), new Vector3(176, -0.3f, 125), Quaternion.Euler(new Vector3(0, -180, 0))) as GameObject;
        characterEvil.GetComponent<EnemyHealth>().OnEnemyDead += OnEvilCharDead;
        characterEvil.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        targetArea = Instantiate(Resources.Load("Missions/MissionCollider", typeof(GameObject)), new Vector3(176, -0.3f, 125), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        targetArea.GetComponent<MissionTrigger>().OnTriggerEntered += OnPlayerNear;
        // Radius 5 decides entry; OnPlayerNear enlarges the zone to 10 before watching for exit,
        // so OnPlayerLeft fires only once the player is 10 units away.
        targetArea.GetComponent<MissionTrigger>().SetRadius(5);

        missionCompass.SetTarget(characterEvil.transform);
    }

    private void OnEvilCharDead()
    {
        // One second after the evil cop dies, PlayIntro3a replaces him with a corpse and plays the
        // ending.
        StartCoroutine(Actions.DelayCall(() =>
        {
            PlayIntro3a();
        }, 1f));
    }

    private void OnEvilCharDeadB()
    {
        SetHate(0);
        
        // 13 seconds is the 3 second dialog plus the 10 second credits scene that starts after it.
        var introDelay = 13f;
        HideHud(introDelay, true);
        cameraMovement.DelayCameraFollow(introDelay);
        missionDialogs.ShowText(characterEvil, I18n.GetString("ui.mission_endoftheline_5b"), 0, 3f);
        StartCoroutine(Actions.DelayCall(() =>
        {
            ShowCredits();
        }, 3));
    }

    private void OnGoodCharDead()
    {
        StartCoroutine(Actions.DelayCall(() =>
        {
            PlayIntro3b();
        }, 1f));
    }

    private void OnPlayerNear(GameObject obj)
    {
        // Other objects entering the zone are ignored, and the handler stays subscribed until the
        // player arrives.
        if (obj.tag == "Player")
        {
            // Swapping enter handling for exit handling makes the second scene play once and arms
            // the leave-the-zone branch.
            targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
            targetArea.GetComponent<MissionTrigger>().OnTriggerExited += OnPlayerLeft;
            targetArea.GetComponent<MissionTrigger>().SetRadius(10);
            PlayIntro2();
            missionCompass.gameObject.SetActive(false);
        }
    }

    private void OnPlayerAttackedEvil(float hate)
    {
        // Unsubscribing makes the reaction one-shot; destroying the target area removes the exit
        // trigger, so after attacking, leaving can no longer switch to the good-cop branch.
        hateController.OnHateValueChanged -= OnPlayerAttackedEvil;
        Destroy(targetArea);
        missionCompass.gameObject.SetActive(true);
        missionCompass.SetTarget(characterEvil.transform);
        missionDialogs.ShowText(characterEvil, I18n.GetString("ui.mission_endoftheline_threat"), 0, 3f);
    }

    /// <summary>
    /// Runs on the first hate change after the good cop is respawned and then unsubscribes itself,
    /// so the threat line is spoken once.
    /// </summary>
    private void OnPlayerAttackedGood(float hate)
    {
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_endoftheline_threat"), 0, 3f);
        hateController.OnHateValueChanged -= OnPlayerAttackedGood;
    }

    private void OnPlayerLeft(GameObject obj)
    {
        // Leaving without attacking removes both cops; the good cop returns from a different
        // prefab at his original spot as a 700 HP target whose death leads to PlayIntro3b.
        if (obj.tag == "Player")
        {
            Destroy(targetArea);
            Destroy(characterEvil);
            Destroy(character);

            //respawn good one
            character = Instantiate(Resources.Load("NPC-Police-2", typeof(GameObject)), 
                new Vector3(137, -0.3f, 53), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
            character.GetComponent<EnemyHealth>().fullHealth = BOSS_HP;
            character.GetComponent<EnemyHealth>().health = BOSS_HP;
            character.GetComponent<EnemyHealth>().OnEnemyDead += OnGoodCharDead;
            character.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

            // From here, hate changes reach only the good cop's threat handler.
            hateController.OnHateValueChanged -= OnPlayerAttackedEvil;
            hateController.OnHateValueChanged += OnPlayerAttackedGood;
            missionCompass.gameObject.SetActive(true);
            missionCompass.SetTarget(character.transform);
        }
    }

    private void PlayIntro2()
    {
        // Hate is reset before subscribing, so this SetHate call cannot itself trigger
        // OnPlayerAttackedEvil.
        SetHate(0);
        hateController.OnHateValueChanged += OnPlayerAttackedEvil;
        PlacePlayer(new Vector3(176, 0, 120), Quaternion.Euler(0, 0, 0));

        var introDelay = 6.5f;
        HideHud(introDelay, true);
        cameraMovement.DelayCameraFollow(introDelay);

        cameraForMissions.MoveCamera(camAnchors[3].transform, camAnchors[2].transform, 0.5f, introDelay);
        missionDialogs.ShowText(characterEvil, I18n.GetString("ui.mission_endoftheline_3"), 0.5f, 6f);
    }


    private void PlayIntro3a()
    {
        SetHate(0);
        Destroy(characterEvil);
        // The live evil cop is replaced by a prefab loaded from another mission's folder, with the
        // dead flag set so it lies as a corpse.
        characterEvil = Instantiate(Resources.Load("Missions/MissionBringForRevenge/NPC-Police-3-M", typeof(GameObject)), 
            new Vector3(176, -0.3f, 125), Quaternion.Euler(new Vector3(0, -180, 0))) as GameObject;
        characterEvil.GetComponent<Animator>().SetBool(hash.deadBool, true);
        
        PlacePlayer(new Vector3(176, 0, 120), Quaternion.Euler(0, -30, 0));
        // The good cop is moved beside the corpse for the closing shot.
        character.transform.position = new Vector3(171, -0.3f, 121);
        character.transform.rotation = Quaternion.Euler(new Vector3(0, 30, 0));

        var introDelay = 6.5f;
        // The extra 10 seconds keep the HUD hidden and the camera held past the 6.5 s scene and
        // into the credits, which start at 7 s.
        HideHud(introDelay + 10, true);
        cameraMovement.DelayCameraFollow(introDelay + 10);

        cameraForMissions.MoveCamera(camAnchors[4].transform, camAnchors[5].transform, 0.5f, introDelay);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_endoftheline_4a"), 0.5f, 6f);

        StartCoroutine(Actions.DelayCall(() =>
        {
            ShowCredits();
        }, introDelay + 0.5f));
    }

    private void PlayIntro3b()
    {
        SetHate(0);
        Destroy(character);
        character = Instantiate(Resources.Load("Missions/MissionEndOfTheLine/NPC-Police-2-M", typeof(GameObject)),
            new Vector3(137, -0.3f, 53), Quaternion.Euler(new Vector3(0, 0, 0))) as GameObject;
        character.GetComponent<Animator>().SetBool(hash.deadBool, true);
        // The corpse is the giver's mission prefab with its SphereCollider removed.
        Destroy(character.GetComponent<SphereCollider>());

        PlacePlayer(new Vector3(137, 0, 56), Quaternion.Euler(0, -180, 0));

        // The evil cop appears three units from the body; with 700 HP, and hate set to 100 after 7
        // s, he is the final opponent, and his death leads to OnEvilCharDeadB.
        characterEvil = Instantiate(Resources.Load("Missions/MissionEndOfTheLine/NPC-Police-3-M2", typeof(GameObject)), new Vector3(140, -0.3f, 53), Quaternion.Euler(new Vector3(0, -36, 0))) as GameObject;
        characterEvil.GetComponent<EnemyHealth>().OnEnemyDead += OnEvilCharDeadB;
        characterEvil.GetComponent<EnemyHealth>().fullHealth = BOSS_HP;
        characterEvil.GetComponent<EnemyHealth>().health = BOSS_HP;
        characterEvil.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

        var introDelay = 6.5f;
        HideHud(introDelay, true);
        cameraMovement.DelayCameraFollow(introDelay);

        cameraForMissions.MoveCamera(camAnchors[1].transform, camAnchors[0].transform, 0.5f, introDelay);
        missionDialogs.ShowText(characterEvil, I18n.GetString("ui.mission_endoftheline_4b"), 0.5f, 6f);

        StartCoroutine(Actions.DelayCall(() =>
        {
            SetHate(100);
        }, introDelay + 0.5f));
    }

    private void ShowCredits()
    {

        var sceneDuration = 10f;
        cameraForMissions.MoveCamera(camAnchors[7].transform, camAnchors[6].transform, 0f, sceneDuration);
        
        var goLabel = GameObject.Find("creditsLabel");
        var creditsLabel = goLabel.GetComponent<UILabel>();
        creditsLabel.enabled = true;
        var t = goLabel.GetComponent<TweenPosition>();
        t.duration = sceneDuration;
        // The label starts below its resting local position by half the screen height plus half
        // its own height and ends the same distance above. With Screen.height 800 and a label
        // height of 200, that runs from -500 to +500. Screen.height / 2 is integer division, so an
        // odd height rounds down.
        t.from = goLabel.transform.localPosition + new Vector3(0, -Screen.height /2 + creditsLabel.height/-2f, 0);
        t.to = goLabel.transform.localPosition + new Vector3(0, Screen.height/2 + creditsLabel.height/2f, 0);
        t.PlayForward();

        // The label hides and the mission passes just as the 10 second tween and camera move
        // finish.
        StartCoroutine(Actions.DelayCall(() =>
        {
            creditsLabel.enabled = false;
            MissionPassed();
        }, sceneDuration));

    }

    protected override void MissionFailed()
    {
        LockNPCSpawn(false);
        LockPropsSpawn(false);
        Unsubscribe();
        DestroyAll(0);
        base.MissionFailed();
    }

    protected override void MissionPassed()
    {
        LockNPCSpawn(false);
        LockPropsSpawn(false);

        SetHate(0);
        // Handlers are removed before DestroyAll while the fields still hold the objects.
        Unsubscribe();
        DestroyAll(0);

        MissionReward(300);
        base.MissionPassed();
    }

    private void DestroyAll(float destroyDelay)
    {
        // The good cop is destroyed at once; the evil cop and the anchors use destroyDelay, which
        // both callers pass as 0.
        Destroy(character);
        Destroy(characterEvil, destroyDelay);
        foreach (var a in camAnchors)
        {
            Destroy(a, destroyDelay);
        }
        Destroy(targetArea);
    }

    private void Unsubscribe()
    {
        // Unity's == reports destroyed objects as null, so a zone or character already destroyed
        // in an earlier branch is skipped.
        if (targetArea != null)
        {
            targetArea.GetComponent<MissionTrigger>().OnTriggerEntered -= OnPlayerNear;
        }
        if (targetArea != null)
        {
            targetArea.GetComponent<MissionTrigger>().OnTriggerExited -= OnPlayerLeft;
        }
        if (player != null)
        {
            player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
        }

        // The EnemyHealth check skips an instance that lacks the component.
        if (character != null && character.GetComponent<EnemyHealth>() != null)
        {
            character.GetComponent<EnemyHealth>().OnEnemyDead -= OnGoodCharDead;
        }
        if (characterEvil != null && characterEvil.GetComponent<EnemyHealth>() != null)
        {
            characterEvil.GetComponent<EnemyHealth>().OnEnemyDead -= OnEvilCharDead;
        }

        if (hateController != null)
        {
            hateController.OnHateValueChanged -= OnPlayerAttackedEvil;
            hateController.OnHateValueChanged -= OnPlayerAttackedGood;
        }
    }
}
