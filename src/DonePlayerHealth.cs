/*
 * The player's health. Awake grows fullHealth by the shop's HP upgrade. At zero the player dies and
 * a countdown of reviveTime seconds starts; Revive ends it, and when it runs out SpawnPlayer puts a
 * new player at a spawn point.
 */
using System;
using UnityEngine;

public class DonePlayerHealth : MonoBehaviour
{
	public float fullHealth = 100f;
	public float reviveTime = 10f;

	public float Health { get; private set; }
	public bool PlayerDead { get; private set; }
	public int ReviveCountInRow { get; private set; }

	public event Action OnPlayerDead;
	public event Action OnDamageTaken;
	public event Action<float> OnHPChanged;
	public event Action<float> OnDeathTimeChanged;

	private float deathTime;
	private Animator anim;
	private DoneHashIDs hash;

	void Awake()
	{
		fullHealth = fullHealth + fullHealth * Account.HPUpgrade;
		Health = fullHealth;
		anim = GetComponent<Animator>();
		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
	}

	void Update()
	{
		if (!PlayerDead || deathTime <= 0)
			return;
		deathTime -= Time.deltaTime;
		if (OnDeathTimeChanged != null)
			OnDeathTimeChanged(Mathf.Clamp(deathTime, 0, reviveTime));
		if (deathTime <= 0)
			GameObject.FindGameObjectWithTag("GameController").GetComponent<SpawnPlayer>().Spawn();
	}

	public void TakeDamage(float amount)
	{
		if (PlayerDead)
			return;
		Health = Mathf.Clamp(Health - amount, 0, fullHealth);
		if (OnDamageTaken != null)
			OnDamageTaken();
		if (OnHPChanged != null)
			OnHPChanged(Health);
		if (Health <= 0)
		{
			PlayerDead = true;
			deathTime = reviveTime;
			anim.SetBool(hash.deadBool, true);
			if (OnPlayerDead != null)
				OnPlayerDead();
		}
	}

	public void Revive()
	{
		deathTime = 0;
		Health = fullHealth;
		PlayerDead = false;
		ReviveCountInRow++;
		anim.SetBool(hash.deadBool, false);
		if (OnHPChanged != null)
			OnHPChanged(Health);
	}
}
