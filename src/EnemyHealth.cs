/*
 * Handles health, reactions and death for a townsperson, soldier or car. TakeDamage lowers health,
 * plays a hit clip and raises hatred. At zero it runs the death path once: death clip, spawn point
 * delay, death animation, delayed unspawn, kill hatred, coin drops and death events. Vomit hits
 * set an animator flag for five seconds, and a throttled Update plays or stops the vomit particles
 * from an animator float.
 */
using System;
using System.Collections;
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class EnemyHealth : MonoBehaviour

{
    private Animator anim;
    /// <summary>
    /// Set true when this enemy's health reaches zero, then passed to the animator's dead flag.
    /// </summary>
    private bool isDead;
    private DoneHashIDs hash;

    private HateController hateController;
    private ParticleSystem vomitParticles;
    private SoundController soundController;

    public int maxCoins;

    public float health;
    
    public float fullHealth;

    public EnemyType enemyType;
    public bool isImmortal;
    public bool isMale;
    private float updateReduce;

    public float unspawnDelay = 5;

    public float respawnAfterDeathDelay = 5;

    public event Action OnEnemyDead;

    /// <summary>
    /// Static, so one subscriber hears the deaths of every enemy.
    /// </summary>
    public static event Action<EnemyType> OnEnemyOfTypeDead;

    public enum EnemyType
    {
        civilian,
        soldier,
        car
    };

    // Use this for initialization
    public void Awake()
    {
        soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
        hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
        anim = GetComponent<Animator>();
        hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
        vomitParticles = GetComponentInChildren<ParticleSystem>();
    }

    void Start()
    {
        if (GetComponentInChildren<Unspawn>() != null)
        {
            // A living enemy's spawn point gets no delay; TakeDamage raises it to
            // respawnAfterDeathDelay on death.
            GetComponentInChildren<Unspawn>().spawnPoint.spawnDelay = 0;
        }
    }

    void Update()
    {
        // Runs the vomit check about four times a second rather than every frame.
        if (updateReduce < 0.25f)
        {
            updateReduce += Time.deltaTime;
            return;
        }
        updateReduce = 0;

        UpdateVomit();
    }

    private void UpdateVomit()
    {
        if (anim == null)
        {
            return;
        }
        float vomitValue = anim.GetFloat(hash.vomit);
        // Particles and clip start once when the float rises above 0.5 and stop when it falls
        // back, so repeated checks do not restart them.
        if (vomitValue > 0.5f)
        {
            if (!vomitParticles.isPlaying)
            {
                if (Account.IsSfxEnabled)
                    audio.PlayOneShot(soundController.vomit);
                vomitParticles.Play();
            }
        }
        else
        {
            if (!vomitParticles.isStopped)
            {
                vomitParticles.Stop();
            }
        }
    }

    public void TakeDamage(float amount, bool isX4Damage)
    {
        // Enemies that are already dead ignore further hits, so the death path runs only once.
        if (health <= 0)
        {
            return;
        }

        // Immortal enemies keep their health but still play hit sounds and raise punch hatred.
        if (!isImmortal)
        {
            health -= amount;
        }
        DamageSound(isX4Damage);
        if (health <= 0)
        {
            DeathSound();
            isDead = true;
            var unspawn = GetComponentInChildren<Unspawn>();
            if (unspawn != null)
            {
                // Replaces the zero delay set in Start before the delayed unspawn runs.
                unspawn.spawnPoint.spawnDelay = respawnAfterDeathDelay;
            }
            DeathAnimation();
            StartCoroutine(CallUnspawn());
            AddHateKill();
            GainCoin();
            if (OnEnemyDead != null)
                OnEnemyDead();
            if (OnEnemyOfTypeDead != null)
                OnEnemyOfTypeDead(enemyType);
        } else
        {
            AddHatePunch();
        }
    }

    void DamageSound(bool isX4Damage)
    {
        // Cars get a random car clip; people get the x4 clip when isX4Damage is set and a random
        // human clip otherwise.
        if (enemyType == EnemyType.car)
        {
            if (Account.IsSfxEnabled)
                audio.PlayOneShot(soundController.hitsCars[UnityEngine.Random.Range(0, soundController.hitsCars.Length)]);
        }else
        {
            if (isX4Damage)
            {
                if (Account.IsSfxEnabled)
                    audio.PlayOneShot(soundController.x4DamageHits);
            }else
            {
                if (Account.IsSfxEnabled)
                    audio.PlayOneShot(soundController.hitsHumans[UnityEngine.Random.Range(0, soundController.hitsHumans.Length)]);   
            }
        }
    }

    void DeathSound()
    {
        if (enemyType == EnemyType.car)
        {
            if (Account.IsSfxEnabled)
                audio.PlayOneShot(soundController.deathsCars[UnityEngine.Random.Range(0, soundController.deathsCars.Length)]);
        }else
        {
            if (isMale)
            {
                if (Account.IsSfxEnabled)
                    audio.PlayOneShot(soundController.deathsMale[UnityEngine.Random.Range(0, soundController.deathsMale.Length)]);
            }else
            {
                if (Account.IsSfxEnabled)
                    audio.PlayOneShot(soundController.deathsFemale[UnityEngine.Random.Range(0, soundController.deathsFemale.Length)]);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.name.EndsWith("VomitTrigger"))
            TakeVomit();
    }

    public void TakeVomit()
    {
        // Cars ignore vomit.
        if (enemyType == EnemyType.civilian || enemyType == EnemyType.soldier)
        {
            AddHatePunch();
            StartCoroutine(AnimateVomit());
        }
    }

    IEnumerator AnimateVomit()
    {
        // The flag stays on five seconds; overlapping calls each clear it five seconds after their
        // own start.
        anim.SetBool(hash.canVomit, true);
        yield return new WaitForSeconds(5);
        anim.SetBool(hash.canVomit, false);
    }

    void DeathAnimation()
    {
        if (enemyType == EnemyType.car)
        {
            TweenRotation rotation = GetComponent<TweenRotation>();
            rotation.PlayForward();

            var emitter = GetComponentInChildren<ParticleEmitter>();
            emitter.Emit(20);
        }else
        {
            // Direction 2 lays the capsule along Z and moves its centre back, matching a body
            // lying down.
            GetComponent<CapsuleCollider>().direction = 2;
            GetComponent<CapsuleCollider>().center = new Vector3(0, 1.5f, -0.5f);
            anim.SetBool(hash.deadBool, isDead);
        }
    }

    void AddHatePunch()
    {
        // Cars raise no hatred when hit, only when destroyed.
        switch (enemyType)
        {
            case EnemyType.civilian:
                hateController.PunchCivilian();
                break;
            case EnemyType.soldier:
                hateController.PunchSoldier();
                break;
        }
    }

    void AddHateKill()
    {
        switch (enemyType)
        {
            case EnemyType.civilian:
                hateController.KillCivilian();
                break;
            case EnemyType.soldier:
                hateController.KillSoldier();
                break;
            case EnemyType.car:
                hateController.KillCar();
                break;
        }
    }

    void GainCoin()
    {
        StartCoroutine(SpawnCoins());
    }

    IEnumerator CallUnspawn()
    {
        // Waits unspawnDelay seconds after death before telling the spawn point it may unspawn.
        yield return new WaitForSeconds(unspawnDelay);
        var unspawn = GetComponentInChildren<Unspawn>();
        if (unspawn != null)
        { 
            unspawn.spawnPoint.SetCanUnspawn();
        }
    }

    IEnumerator SpawnCoins()
    {
        int count = 0;
        int coinsCount = UnityEngine.Random.Range(1, maxCoins + 1);
        while (count < coinsCount)
        {
            var prefab = Resources.Load("Coin") as GameObject;
            var coin = Instantiate(prefab) as GameObject;
            coin.transform.position = transform.position;


            // Each coin rises 4 units from the body, then flies to the Player-tagged object; on
            // arrival the tween calls OnPlayerReached on the coin itself, which credits it.
            coin.GetComponent<TweenPosition>().from = transform.position;
            coin.GetComponent<TweenPosition>().to = transform.position + Vector3.up * 4;
            coin.GetComponent<TweenTransform>().to = GameObject.FindGameObjectWithTag("Player").transform;
            coin.GetComponent<TweenTransform>().eventReceiver = coin;
            coin.GetComponent<TweenTransform>().callWhenFinished = "OnPlayerReached";

            // Coins leave a quarter second apart.
            yield return new WaitForSeconds(0.25f);
            count++;
        }
    }
}
