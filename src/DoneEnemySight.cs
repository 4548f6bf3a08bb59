/*
 * Sits on a child of an enemy with a trigger SphereCollider whose radius is the sight range. The
 * player is in sight while he is inside it, alive, and within half of fieldOfViewAngle of the
 * enemy's forward, checked each physics step, so the enemy's Update acts on the way it faces now.
 * Each change moves HateController.SightCount by one; losing the player, or being disabled or
 * destroyed, gives the count back.
 */
using UnityEngine;

public class DoneEnemySight : MonoBehaviour
{
	public float fieldOfViewAngle = 110f;
	public bool playerInSight;

	private GameObject player;
	private Transform body;
	private HateController hateController;

	void Awake()
	{
		body = transform.parent != null ? transform.parent : transform;
		hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
	}

	void FixedUpdate()
	{
		SetInSight(player != null && !player.GetComponent<DonePlayerHealth>().PlayerDead
			&& Vector3.Angle(body.forward, player.transform.position - body.position) < fieldOfViewAngle * 0.5f);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			player = other.gameObject;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject == player)
		{
			player = null;
			SetInSight(false);
		}
	}

	void OnDisable()
	{
		player = null;
		SetInSight(false);
	}

	void OnDestroy()
	{
		SetInSight(false);
	}

	private void SetInSight(bool value)
	{
		if (playerInSight == value)
			return;
		playerInSight = value;
		hateController.SightCount += value ? 1 : -1;
	}
}
