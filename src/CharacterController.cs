/*
 * Moves the player creature each physics step from the NGUI joystick and two buttons. The stick
 * sets forward speed and turning, the jump button jumps from the ground or burns jet time in the
 * air, and the action button spends a vomit shot on a one-second spray coroutine. Vomit shots and
 * jet time are properties that raise change events, are refilled by pickups reported by the
 * HitTrigger child, and are zeroed when DonePlayerHealth reports death.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    /// <summary>
    /// Jet thrust is applied only below this world height; above it the jet still burns time and
    /// shows particles.
    /// </summary>
    private const float MAX_HEIGHT = 15f;
    /// <summary>
    /// When set, the JetTime setter ignores the assigned value and refills to Account.JetTime, so
    /// jet time never runs out.
    /// </summary>
    public bool isIfiniteJet;
    public float currentSpeed;
    public float speed;					// The speed that the player will move at.
    public float rotationSpeed;
    public float jumpForce;
    public float jetForce;
    private bool jumpStarted;
    private bool isVomitStarted;
    private int vomitShots;
    private float jetTime;
    private Joystick joystick;
    private UIButton jumpButton;
    private UIButton actionButton;
    private DecalPainter decalPainter;
    private ParticleSystem vomitParticles;
    private BoxCollider vomitTrigger;
    private ParticleEmitter[] jetParticles;
    private HitTrigger hitTrigger;
    private DonePlayerHealth playerHealth;
    public float soundProbability;
    public AudioClip[] sounds;

    private Animator anim;
    private DoneHashIDs hash;
    private SoundController soundController;

    private Rigidbody cachedRigidbody;
    private Transform cachedTransform;
    private int lastSoundIndex;

    public event Action<int> OnVomitShotsChanged;
    public event Action<float> OnJetTimeChanged;
    public event Action OnJumpDone;

    void Start()
    {
        cachedRigidbody = rigidbody;
        cachedTransform = transform;
        soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
        var HUD = GameObject.Find("HUD").GetComponent<HUD>();
        joystick = HUD.joystick.GetComponent<Joystick>();
        jumpButton = HUD.jumpButton.GetComponent<UIButton>();
        actionButton = HUD.actionButton.GetComponent<UIButton>();
        anim = GetComponent<Animator>();
        hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
        vomitParticles = GameObject.Find(gameObject.name + "VomitParticles").GetComponentInChildren<ParticleSystem>();
        jetParticles = GameObject.Find(gameObject.name + "JetParticles").GetComponentsInChildren<ParticleEmitter>();
        vomitTrigger = GameObject.Find(gameObject.name + "VomitTrigger").GetComponent<BoxCollider>();
        vomitTrigger.enabled = false;
        playerHealth = GetComponent<DonePlayerHealth>();
        playerHealth.OnPlayerDead += OnPlayerDead;
        playerHealth.OnDamageTaken += OnDamageTaken;
        decalPainter = GameObject.FindGameObjectWithTag("GameController").GetComponent<DecalPainter>();
        hitTrigger = GetHitTrigger();
        hitTrigger.OnVomitPicked += OnVomitPicked;
        hitTrigger.OnJetPicked += OnJetPicked;
        hitTrigger.OnDamageDone += OnDamageDone;
        JetTime = 0;
    }

    void FixedUpdate()
    {

        if (playerHealth.PlayerDead)
            return;

        var dir = joystick.GetDirection();

        currentSpeed = dir.magnitude;


        // Pulling the stick down moves forward: dir (0,-1) gives magnitude 1 times -Dot = 1, so
        // full speed forward, while (0,1) moves backward. Vertical velocity is kept so gravity,
        // jumps and jet still act.
        cachedRigidbody.velocity = cachedTransform.forward * dir.magnitude * speed * -Vector2.Dot(dir, Vector2.up) +
                                   new Vector3(0, cachedRigidbody.velocity.y, 0);
        // The horizontal stick turns the body: x = -1 adds rotationSpeed degrees about up each
        // physics step, and x = 1 turns the other way.
        cachedRigidbody.rotation *= Quaternion.Euler(-Vector2.Dot(dir, Vector2.right) * rotationSpeed * Vector3.up);


        anim.SetFloat(hash.speedFloat, currentSpeed);

        ProcessJumpButton();
        ProcessActionButton();
    }

    void UpdateJetTime()
    {
        // Takes one physics step off, since it is called from FixedUpdate only while the jet
        // fires, or once on pickup.
        JetTime -= Time.fixedDeltaTime;
    }

    private void ProcessActionButton()
    {
        // isVomitStarted blocks a new shot until DoVomit finishes, so holding the button spends
        // one shot per second.
        if (actionButton.state == UIButtonColor.State.Pressed && !isVomitStarted && VomitShots > 0)
        {
            VomitShots--;
            isVomitStarted = true;
            StartCoroutine(DoVomit());
            StartCoroutine(Actions.AnimateOnce(anim, hash.attack));
        }
    }

    private void ProcessJumpButton()
    {
        if (jumpButton.state == UIButtonColor.State.Pressed)
        {
            // Counts as grounded when any collider lies within 1.3 units below the pivot.
            bool isGround = Physics.Raycast(new Ray(cachedTransform.position, Vector3.up * -1f), 1.3f);
            if (!isGround && JetTime > 0)
            {
                if (cachedTransform.position.y < MAX_HEIGHT)
                {
                    // Falling adds ten times the fall speed to cancel it, so velocity.y = -3 adds
                    // 30; rising or hovering adds only 2.
                    float forceMultiplier = cachedRigidbody.velocity.y < 0
                                               ? Mathf.Abs(cachedRigidbody.velocity.y)*10
                                               : 2;
                    cachedRigidbody.AddForce(Vector3.up * (jetForce + forceMultiplier), ForceMode.Force);
                }
                UpdateJetTime();
                TurnJetParticles(true);
                soundController.PlayJet();
            } else
            {
                TurnJetParticles(false);
                soundController.StopJet();
            }
            // jumpStarted stays true until the button is released, so a held button gives one jump
            // impulse, not one per step.
            if (isGround && !jumpStarted)
            {
                jumpStarted = true;
                cachedRigidbody.AddForce(Vector3.up*jumpForce, ForceMode.Force);
                soundController.PlayJump();
                if (OnJumpDone != null)
                    OnJumpDone();
            }
        }
        else
        {
            TurnJetParticles(false);
            soundController.StopJet();
            jumpStarted = false;
        }
    }

    void TurnJetParticles(bool value)
    {
        foreach (var emitter in jetParticles)
        {
            if (emitter.emit != value)
            {
                emitter.emit = value;   
            }
        }
    }

    IEnumerator DoVomit()
    {
        // Timeline: particles start at 0 s, the hit trigger turns on with the first splatter at
        // 0.25 s, the second splatter comes at 0.5 s, particles stop at 0.75 s, and the last
        // splatter and trigger off come at 1 s, which frees the action button.
        if (Account.IsSfxEnabled)
            audio.PlayOneShot(soundController.vomit);
        vomitParticles.Play();
        yield return new WaitForSeconds(0.25f);
        vomitTrigger.enabled = true;
        DoVomitSplatters();
        yield return new WaitForSeconds(0.25f);
        DoVomitSplatters();
        yield return new WaitForSeconds(0.25f);
        vomitParticles.Stop();
        yield return new WaitForSeconds(0.25f);
        DoVomitSplatters();
        vomitTrigger.enabled = false;
        isVomitStarted = false;
    }

    void DoVomitSplatters()
    {
        // Aims ahead and down, four parts forward to two down, from the particle origin up to 10
        // units, so decals land in front.
        Ray shotRayForward = new Ray(vomitParticles.transform.position, vomitParticles.transform.forward*4 - vomitParticles.transform.up*2);
        RaycastHit shotHit;
        if (Physics.Raycast(shotRayForward, out shotHit, 10))
        {
            // Trigger volumes are skipped, so decals only land on solid surfaces.
            if (!shotHit.collider.isTrigger)
            {
                var decalColor = Color.white;
                decalPainter.Paint(shotHit.point + shotHit.normal * 1f, decalColor, 5, 1f);   
            }

        }
    }

    void OnVomitPicked()
    {
        VomitShots = Account.VomitShots;
    }

    void OnJetPicked()
    {
        JetTime = Account.JetTime;
        UpdateJetTime();
    }

    public int VomitShots
    {
        get { return vomitShots; }
        set
        {
            vomitShots = value;
            // Raised on every assignment, even when the value is unchanged.
            if (OnVomitShotsChanged != null)
                OnVomitShotsChanged(vomitShots);
        }
    }

    public float JetTime
    {
        get { return jetTime; }
        set
        {
            // In this mode no event is raised, so listeners keep the last value they were given.
            if (isIfiniteJet)
            {
                jetTime = Account.JetTime;
            }else
            {
                jetTime = value;
                if (OnJetTimeChanged != null)
                    OnJetTimeChanged(jetTime);
            }
        }
    }

    public HitTrigger GetHitTrigger()
    {
        // Looked up lazily so callers can reach it before Start; Start then reuses the cached
        // component.
        if (hitTrigger == null)
            hitTrigger = GetComponentInChildren<HitTrigger>();
        return hitTrigger;
    }

    void OnPlayerDead()
    {
        JetTime = 0;
        VomitShots = 0;
    }

    void OnDamageTaken()
    {
        PlayAnimalSound();
    }

    void OnDamageDone(float damage)
    {
        PlayAnimalSound();
    }

    void PlayAnimalSound()
    {
        if (Account.IsSfxEnabled)
        {
            // Skipped when soundProbability exceeds a draw from 0 to 99, so a value of 30 plays
            // about 70% of the time; it also never interrupts a clip already playing.
            if (soundProbability > UnityEngine.Random.Range(0, 100) || audio.isPlaying)
            {
                return;
            }
            var newIndex = 0;
            // Redraws until the index differs from the last one, so no clip repeats twice in a row
            // unless there is only one.
            do
            {
                newIndex = UnityEngine.Random.Range(0, sounds.Length);
            } while (newIndex == lastSoundIndex && sounds.Length > 1);

            lastSoundIndex = newIndex;
            audio.clip = sounds[lastSoundIndex];
            audio.Play();
        }
    }
}
