/*
 * An enemy that sees the player within range while hate is up fires once every interval seconds:
 * the attack pulse, the shot sound and damage to the player. Without a DoneEnemySight in its
 * children it never fires.
 */
using UnityEngine;

public class DoneEnemyShooting : MonoBehaviour
{
	public float range = 15f;
	public float interval = 1f;
	public float damage = 10f;

	private Animator anim;
	private DoneHashIDs hash;
	private SoundController soundController;
	private HateController hateController;
	private EnemyHealth enemyHealth;
	private DoneEnemySight sight;
	private float aimTime;

	void Awake()
	{
		anim = GetComponent<Animator>();
		hash = GameObject.FindGameObjectWithTag("GameController").GetComponent<DoneHashIDs>();
		soundController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SoundController>();
		hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
		enemyHealth = GetComponent<EnemyHealth>();
		sight = GetComponentInChildren<DoneEnemySight>();
	}

	void Update()
	{
		if (sight == null || !sight.playerInSight || enemyHealth == null || enemyHealth.health <= 0 || !hateController.HasHate())
			return;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null || (player.transform.position - transform.position).magnitude > range)
			return;
		aimTime += Time.deltaTime;
		if (aimTime < interval)
			return;
		aimTime = 0;
		if (anim != null)
			StartCoroutine(Actions.AnimateOnce(anim, hash.canAttackBool));
		if (Account.IsSfxEnabled)
			AudioSource.PlayClipAtPoint(soundController.shot, transform.position);
		player.GetComponent<DonePlayerHealth>().TakeDamage(damage);
	}
}
