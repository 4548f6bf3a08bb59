/*
 * Walks the enemy through its NavMeshAgent from wayPoint to a random one of its next at
 * patrolSpeed. One whose DoneEnemyShooting is enabled and whose sight sees the player while hate is
 * up chases him at chaseSpeed. A dead enemy, or one with no waypoint and nobody to chase, stands still.
 */
using UnityEngine;

public class DoneEnemyAI : MonoBehaviour
{
	private const float WAYPOINT_REACHED = 1f;

	public WayPoint wayPoint;
	public float patrolSpeed = 2f;
	public float chaseSpeed = 5f;

	private NavMeshAgent nav;
	private EnemyHealth enemyHealth;
	private DoneEnemySight sight;
	private DoneEnemyShooting shooting;
	private HateController hateController;
	private GameObject player;

	void Awake()
	{
		nav = GetComponent<NavMeshAgent>();
		enemyHealth = GetComponent<EnemyHealth>();
		sight = GetComponentInChildren<DoneEnemySight>();
		shooting = GetComponent<DoneEnemyShooting>();
		hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
	}

	void Update()
	{
		if (nav == null || !nav.enabled)
			return;
		if (enemyHealth != null && enemyHealth.health <= 0)
		{
			MoveTo(transform.position, 0);
		}
		else if (shooting != null && shooting.enabled && sight != null && sight.playerInSight && hateController.HasHate())
		{
			if (player == null)
				player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
				MoveTo(player.transform.position, chaseSpeed);
		}
		else if (wayPoint != null)
		{
			Vector3 offset = wayPoint.transform.position - transform.position;
			offset.y = 0;
			if (offset.magnitude < WAYPOINT_REACHED && wayPoint.next != null && wayPoint.next.Length > 0)
				wayPoint = wayPoint.next[Random.Range(0, wayPoint.next.Length)];
			MoveTo(wayPoint.transform.position, patrolSpeed);
		}
		else
		{
			MoveTo(transform.position, 0);
		}
	}

	private void MoveTo(Vector3 destination, float speed)
	{
		nav.speed = speed;
		nav.destination = destination;
	}
}
