/*
 * Creates the player from the character prefab chosen by Account.PlayerIndex at a random spawn
 * point. Spawning again resets hate and destroys the old player. At the end of that frame, every
 * root object is sent the PlayerSpawned message.
 */
using UnityEngine;
using System.Collections;

public class SpawnPlayer : MonoBehaviour
{
	private HateController hateController;
	
	public GameObject[] characters;
	public Transform[] spawnPoints;
	
	public GameObject player;
	
	public void Spawn()
	{
		int index = Random.Range(0, spawnPoints.Length);
		
		Spawn(spawnPoints[index].position, spawnPoints[index].rotation, Account.PlayerIndex);
	}
	
	public void Spawn(Vector3 playerPos, Quaternion playerRotation, int charIndex)
	{
		if (player != null) {
			hateController.Hate = 0;
			Destroy(player);
		}
		
		player = Instantiate(characters[charIndex], playerPos, playerRotation) as GameObject;
		StartCoroutine(DelayedMessage());
		
		FlurryController.Instance().LogPlayerSpawned();
	}
	
	private IEnumerator DelayedMessage ()
	{
		// Destroy is deferred, so waiting ensures the old player is gone before receivers look up
		// the object tagged Player.
		yield return new WaitForEndOfFrame();
		GameObject[] gos = (GameObject[])FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gos)
		{
			if (go && go.transform.parent == null)
			{
				go.BroadcastMessage ("PlayerSpawned", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	void Start()
	{
		hateController = GameObject.FindGameObjectWithTag("GameController").GetComponent<HateController>();
		
		Spawn();
	}
}
