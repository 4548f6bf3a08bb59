/*
 * Spawns one object near the player from a list weighted by curves evaluated at normalized hate.
 * Each spawn gets a "Spawnable" resource child whose Unspawn component points back here. After
 * SetCanUnspawn, the next Update destroys the object and starts the respawn cooldown.
 */
using UnityEngine;
using System.Linq;
using System;

[Serializable]
public class SpawnObject
{
	public GameObject objectToSpawn;
	public AnimationCurve spawnProbability;
}

public class SpawnPoint : MonoBehaviour
{
	public static event Action<GameObject> OnObjectSpawned;
	
	public SpawnObject[] spawnObjects;

	public bool playerNear;

	public float spawnDelay;

	public bool IsSpawnBlocked = false;

	/// <summary>
	/// Starts at zero, so the first spawn happens as soon as the player is near.
	/// </summary>
	private float currentSpawnDelay;
	
	private WayPoint nearestWaypoint;

	private float[] currentSpawnProbability;

	private bool spawned = false;

	private bool canUnspawn = false;
	
	private GameObject objToUnspawn;
	
	private HateController hateController;

	void Awake()
	{
		currentSpawnProbability = new float[spawnObjects.Length];
		hateController = GameObject.FindGameObjectWithTag ("GameController").GetComponent<HateController>();
	}

	void Update ()
	{
		if (currentSpawnDelay <= 0)
		{
			if (playerNear && !spawned && !IsSpawnBlocked)
			{
				Spawn();
			}
		} else
		{
			currentSpawnDelay -= Time.deltaTime;
		}

		if (canUnspawn)
		{
			this.Unspawn();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "SpawnTriggerInvoker")
		{
			playerNear = true;
		}
	}

	/// <summary>
	/// UpdateProbability builds cumulative weights. For weights 1 and 3 that gives [1, 4], and r in
	/// [0, 4) picks the first entry when below 1, otherwise the second. If all weights are 0, r is
	/// 0, nothing matches, and nothing spawns.
	/// </summary>
	void Spawn()
	{
		UpdateProbability();
		
		float r = UnityEngine.Random.Range(0f, currentSpawnProbability[currentSpawnProbability.Length -1 ]);
		for(int i=0; i < currentSpawnProbability.Length; i++)
		{
			if (r < currentSpawnProbability[i])
			{
				GameObject unspawn = Instantiate(Resources.Load("Spawnable")) as GameObject;
				unspawn.GetComponent<Unspawn>().spawnPoint = this;

				GameObject enemy = Instantiate(spawnObjects[i].objectToSpawn, transform.position, transform.rotation) as GameObject;
				objToUnspawn = enemy;
				
				unspawn.transform.parent = enemy.transform;
				unspawn.transform.localPosition = Vector3.zero;
				
				if (enemy.GetComponent<DoneEnemyAI>() != null)
				{
					if (nearestWaypoint == null)
					{
						GameObject[] waypoints = GameObject.FindGameObjectsWithTag("WayPoint");
										
						// Caches the nearest object tagged WayPoint other than this one. First()
						// throws if there is none.
						nearestWaypoint= waypoints.Where(point => point != gameObject).OrderBy(point => (transform.position - point.transform.position).sqrMagnitude).First().GetComponent<WayPoint>();
					}
					enemy.GetComponent<DoneEnemyAI>().wayPoint = nearestWaypoint;
				}
				spawned = true;
				
				if (OnObjectSpawned != null)
						OnObjectSpawned(objToUnspawn);
				
				break;
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "SpawnTriggerInvoker")
		{
			playerNear = false;
		}
	}

	/// <summary>
	/// Clearing spawned and reloading the delay lets Update spawn again after spawnDelay seconds,
	/// if the player is still near.
	/// </summary>
	public void Unspawn()
	{
		canUnspawn = false;
		
		Destroy(objToUnspawn);
		spawned = false;
		currentSpawnDelay = spawnDelay;
	}

	/// <summary>
	/// Only flags the request. The destroy happens in the next Update.
	/// </summary>
	public void SetCanUnspawn()
	{
		canUnspawn = true;
	}
	
	private void UpdateProbability()
	{
		float probabilitySum = 0;
		for(int i=0; i < spawnObjects.Length; i++)
		{
			probabilitySum += spawnObjects[i].spawnProbability.Evaluate(hateController.GetHateNormalized());
			currentSpawnProbability[i] = probabilitySum;
		}
	}

}
