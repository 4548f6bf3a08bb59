/*
 * Runs a timed coin-collecting mission. Start spawns a motionless mission-giver NPC at a random
 * MissionRandomKill spawn point, with camera anchors for that point and a compass aimed at it.
 * OnMissionStarted plays a short intro; once the intro delay passes, it starts a 120 second timer
 * and counts the positive coin changes reported by Account.OnCoinsChangedDelta. Update runs the
 * countdown and calls MissionPassed at zero, which credits the counted coins a second time. Player
 * death leads to MissionFailed, and both outcomes unsubscribe the handlers and destroy the spawned
 * objects.
 */
using System;
using UnityEngine;

public class MissionDoubleCoins : Mission
{
    private const float MISSION_TIME = 120f;
    private GameObject character;
    private GameObject player;
    private GameObject camera_;
    private GameObject camAnch1;
    private GameObject camAnch2;
    private MissionCompass missionCompass;
    private MissionDialogs missionDialogs;
    private CameraMovement cameraMovement;
    private CameraForMissions cameraForMissions;
    private float currentTime;
    private int coinsCollected;
    /// <summary>
    /// Set only after the intro delay and cleared in Update before MissionPassed, so the countdown
    /// runs once and the pass is not repeated on later frames.
    /// </summary>
    private bool isStarted;
    private UILabel timeLabel;
    private UILabel rewardLabel;

    private void Start()
    {
        rewardLabel = GameObject.Find("rewardLabel").GetComponent<UILabel>();
        timeLabel = GameObject.Find ("missionTimer").GetComponent<UILabel>();
        player = GameObject.FindGameObjectWithTag("Player");
        camera_ = Camera.main.gameObject;
        cameraMovement = camera_.GetComponent<CameraMovement>();
        cameraForMissions = camera_.GetComponent<CameraForMissions>();

        // The NPC and the spawn point are picked independently; randomPos also chooses the camera
        // anchor pair loaded below, so the intro shot matches the spawn point.
        var randomNPC = UnityEngine.Random.Range(0, MissionRandomKill.npc.Length);
        var randomPos = UnityEngine.Random.Range(0, MissionRandomKill.startPosRot.Length);
        character = Instantiate(Resources.Load(MissionRandomKill.npc[randomNPC], typeof(GameObject)), MissionRandomKill.startPosRot[randomPos].Key, Quaternion.Euler(MissionRandomKill.startPosRot[randomPos].Value)) as GameObject;
        character.AddComponent<MissionGiver>().canGiveMission = true;
        character.tag = "MissionStart";
        PrepareNPC(character, false);
        var effect = Instantiate(Resources.Load("Missions/MissionRandomKill/HaloRed", typeof(GameObject))) as GameObject;
        effect.transform.parent = character.transform;
        effect.transform.localPosition = Vector3.up;
        // This sphere is added after PrepareNPC, so it escapes that call's collider disabling and
        // stays active as the giver's trigger.
        var col = character.AddComponent<SphereCollider>();
        col.radius = 1f;
        col.isTrigger = true;
        camAnch1 = Instantiate(Resources.Load(string.Format("Missions/MissionRandomKill/CameraAnchor-{0}-a", randomPos), typeof(GameObject))) as GameObject;
        camAnch2 = Instantiate(Resources.Load(string.Format("Missions/MissionRandomKill/CameraAnchor-{0}-b", randomPos), typeof(GameObject))) as GameObject;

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
        player = GameObject.FindGameObjectWithTag("Player");

        LockCoinsSpawn(false);

        var introDelay = 5.5f;
        HideHud(introDelay, true);
        cameraMovement.DelayCameraFollow(introDelay);
        // Tells the player's hit trigger it has left the giver's sphere before the giver stops
        // offering missions.
        player.GetComponent<CharacterController>().GetHitTrigger().SendMessage("OnTriggerExit", character.GetComponent<SphereCollider>());
        character.GetComponent<MissionGiver>().canGiveMission = false;

        SetHate(0);

        ShowMissionTitle(I18n.GetString("ui.mission_random_kill_title"));

        // The target keeps the NPC's own height, so the NPC turns only about the vertical axis.
        character.transform.LookAt(new Vector3(player.transform.position.x, character.transform.position.y, player.transform.position.z));
        player.GetComponent<DonePlayerHealth>().OnPlayerDead += OnPlayerDead;

        PlayIntro();

        missionCompass.SetPlayer(player.transform);
        missionCompass.gameObject.SetActive(false);

        // The callback waits the same 5.5 s as the HUD hide and camera delay, so coins picked up
        // during the intro are not counted.
        StartCoroutine(Actions.DelayCall(() =>
        {
            isStarted = true;
            currentTime = MISSION_TIME;
            Account.OnCoinsChangedDelta += OnCoinsChanged;

            SetHate(100);

            var p = player.GetComponent<CharacterController>();
            p.VomitShots = Account.VomitShots;
            p.JetTime = Account.JetTime;
            p.GetHitTrigger().DamageTime = Account.QuadDamageTime;
        }, introDelay));
    }

    private void OnCoinsChanged(int delta)
    {
        // Only gains count; a negative delta leaves the tally unchanged.
        if (delta > 0)
        {
            coinsCollected += delta;
        }
    }

    private void PlayIntro()
    {
        cameraForMissions.MoveCamera(camAnch1.transform, camAnch2.transform, 0.5f, 4.5f);
        missionDialogs.ShowText(character, I18n.GetString("ui.mission_random_coins_1"), 1f, 4f);
    }

    /// <summary>
    /// With false, the NPC's AI, nav agent and colliders are disabled and its rigidbody is removed;
    /// true restores them with a new rigidbody (frozen rotation, mass 50, drag 1). This class only
    /// passes false.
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
        if (!value)
        {
            Destroy(npc.rigidbody);
        }
        else
        {
            npc.AddComponent<Rigidbody>();
            npc.rigidbody.freezeRotation = true;
            npc.rigidbody.mass = 50;
            npc.rigidbody.drag = 1;
        }
    }

    protected override void MissionFailed()
    {
        timeLabel.text = string.Empty;
        missionCompass.gameObject.SetActive(true);
        Unsubscribe();
        DestroyAll(0f);
        base.MissionFailed();
    }

    protected override void MissionPassed()
    {
        // Unsubscribing first means that if adding the bonus raises OnCoinsChangedDelta, the bonus
        // is not counted back into coinsCollected.
        Unsubscribe();
        // The coins were already credited as they were picked up, so adding the tally again
        // doubles it; 40 collected shows "40 x 2 = +80".
        Account.Coins += coinsCollected;

        rewardLabel.text = string.Format("{0} x 2 = +{1} " + I18n.GetString("ui.reward.coins"), coinsCollected, coinsCollected * 2);

        var t = rewardLabel.GetComponent<TweenAlpha>();
        t.ResetToBeginning();
        t.PlayForward();
        // The clearing callback runs on the label and finds the label again by name after 5
        // seconds.
        rewardLabel.StartCoroutine(Actions.DelayCall(
            () => { var r = GameObject.Find("rewardLabel").GetComponent<UILabel>(); r.text = string.Empty; }, 5f));
        
        missionCompass.gameObject.SetActive(true);
        SetHate(0);
        const float destroyDelay = 3f;
        DestroyAll(destroyDelay);
        base.MissionPassed();
    }

    private void DestroyAll(float delay)
    {
        Destroy(character, delay);
        Destroy(camAnch1, delay);
        Destroy(camAnch2, delay);
    }

    private void Unsubscribe()
    {
        if (player != null)
        {
            player.GetComponent<DonePlayerHealth>().OnPlayerDead -= OnPlayerDead;
        }
        Account.OnCoinsChangedDelta -= OnCoinsChanged;
    }

    private void Update()
    {
        if (isStarted)
        {
            currentTime -= Time.deltaTime;
            if (currentTime <= 0)
            {
                isStarted = false;
                MissionPassed();
                timeLabel.text = string.Empty;
            }
            else
            {
                // Minutes are floor(t / 60), and seconds are the remainder with two decimals and
                // no zero padding: 75.5 gives "1:15.50", 65.25 gives "1:5.25".
                timeLabel.text = string.Format("{0}:{1}", 
                                               Mathf.Floor(currentTime / 60).ToString("0"), 
                                               (currentTime - Mathf.Floor(currentTime / 60) * 60).ToString("0.00"));
            }
        }
    }
}
