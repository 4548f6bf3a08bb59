/*
 * Handles the player's trigger contacts by tag. Enemies take speed-scaled damage and a push, coins
 * and pickups are consumed with a sound and an event, mission start zones report whether a mission
 * can begin, and props only play the attack animation and a hit sound. A picked quad damage sets
 * DamageTime, which FixedUpdate counts down and player death sets to zero; while it is above zero,
 * damage and push are multiplied by four. Awake needs a GameController-tagged object with
 * DoneHashIDs and SoundController, and a parent with Animator, CharacterController and
 * DonePlayerHealth.
 */
using UnityEngine;
using System;

/// <summary>
/// detects collision between player and everything else
/// </summary>
public class HitTrigger : MonoBehaviour
{
	public event Action OnCoinPicked;
	/// <summary>
	/// if player gets vomit in the mouth*
	/// </summary>
	public event Action OnVomitPicked;

	/// <summary>
	/// if player picks up rocket button
	/// </summary>
	public event Action OnJetPicked;

	/// <summary>
	/// Raises the damage picked event.
	/// </summary>
	public event Action OnDamagePicked;

	/// <summary>
	/// Occurs when an enemy was damaged.
	/// </summary>
	public event Action<float> OnDamageDone;

	/// <summary>
	/// Occurs when the damage time changed. damage time - is in seconds for how 
	/// the picked up quad damage would work.
	/// </summary>
	public event Action<float> OnDamageTimeChanged;

	public event Action<bool> OnCanStartMission;
	private float damageTime;

	private void Awake()
	{
		anim = GetComponentInParent<Animator>();
		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
		characterController = GetComponentInParent<CharacterController>();
		playerHealth = GetComponentInParent<DonePlayerHealth>();
		playerHealth.OnPlayerDead += OnPlayerDead;
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
	}

	private void FixedUpdate()
	{
		UpdateDamageTime();
	}

	private void OnTriggerEnter(Collider other)
	{
		// Hits count only while moving faster than 0.1, so standing against an enemy does no
		// damage.
		if (other.tag == "Enemy" && characterController.currentSpeed > 0.1f)
		{
			StartCoroutine(Actions.AnimateOnce(anim, hash.attack));
			// Example: damageForce 10, DamageUpgrade 0.5, speed 2 and quad damage active give (10
			// + 5) × 2 × 4 = 120.
			var damage = (damageForce + damageForce * Account.DamageUpgrade) * characterController.currentSpeed * (DamageTime > 0 ? Account.DAMAGE_MULTIPLIER : 1);
			other.GetComponent<EnemyHealth>().TakeDamage(damage, DamageTime > 0);
			// The push vector is not normalized, so it grows with the distance between the two
			// centres as well as with speed.
			other.rigidbody.AddForce((other.transform.position - this.transform.position) * pushForce * characterController.currentSpeed * (DamageTime > 0 ? Account.DAMAGE_MULTIPLIER : 1));
			if (OnDamageDone != null)
			{
				OnDamageDone(damage);
			}
		}
		else if (other.tag == "Coin")
		{
			Destroy(other.gameObject);
			Account.Coins++;
			soundController.PlayPickCoin();
			if (OnCoinPicked != null)
			{
				OnCoinPicked();
			}
		}
		else if (other.tag == "PickableVomit")
		{
			other.GetComponent<Pickable>().Pick();
			soundController.PlayPickBonus();
			if (OnVomitPicked != null)
				OnVomitPicked();
		}
		else if (other.tag == "PickableJet")
		{
			other.GetComponent<Pickable>().Pick();
			soundController.PlayPickBonus();
			if (OnJetPicked != null)
				OnJetPicked();
		}
		else if (other.tag == "PickableDamage")
		{
			other.GetComponent<Pickable>().Pick();
			soundController.PlayPickBonus();
			// Picking another quad damage restarts the timer at the full Account.QuadDamageTime
			// rather than adding to the time left.
			DamageTime = Account.QuadDamageTime;
			if (OnDamagePicked != null)
				OnDamagePicked();

		}

		else if (other.tag == "MissionStart")
		{
			if (other.GetComponent<MissionGiver>().canGiveMission)
			{
				if (OnCanStartMission != null)
					OnCanStartMission(true);
			}
		}
		else if (other.tag == "Barrel")
		{
			StartCoroutine(Actions.AnimateOnce(anim, hash.attack));
			if (Account.IsSfxEnabled)
				AudioSource.PlayClipAtPoint(soundController.barrelHit, other.transform.position);
		}
		else if (other.tag == "metal")
		{
			StartCoroutine(Actions.AnimateOnce(anim, hash.attack));
			soundController.PlayMetalHit(other.transform.position);
		}
		else if (other.tag == "wood")
		{
			StartCoroutine(Actions.AnimateOnce(anim, hash.attack));
			soundController.PlayWoodHit(other.transform.position);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		// Leaving the zone always reports false, even when entering it did not report true.
		if (other.tag == "MissionStart")
		{
			if (OnCanStartMission != null)
				OnCanStartMission(false);
		}
	}

	/// <summary>
	/// how long does it last
	/// </summary>
	/// <value>The damage time.</value>
	public float DamageTime
	{
		get
		{
			return damageTime;
		}
		set
		{
			damageTime = value;
			if (OnDamageTimeChanged != null)
			{
				OnDamageTimeChanged(damageTime);
			}
		}
	}

	private void UpdateDamageTime()
	{
		// The timer drops in fixed steps, so it can end slightly below zero, and
		// OnDamageTimeChanged fires on every step while it runs.
		if (DamageTime > 0)
		{
			DamageTime -= Time.fixedDeltaTime;
		}
	}

	private void OnPlayerDead()
	{
		DamageTime = 0;
	}

	private CharacterController characterController;
	private DonePlayerHealth playerHealth;
	public float damageForce;
	public float pushForce = 25000;

	private Animator anim;
	private DoneHashIDs hash;
	private SoundController soundController;
}
