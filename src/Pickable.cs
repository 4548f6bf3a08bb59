/*
 * Sets its child spawn point to respawn at once; on Pick, it switches the point to
 * respawnAfterPickDelay and marks it for unspawn.
 */
using UnityEngine;

public class Pickable : MonoBehaviour 
{
	
	public float respawnAfterPickDelay;
	
	private Unspawn unspawn;
	
	private void Start () 
	{
		unspawn = GetComponentInChildren<Unspawn>();
		if (unspawn != null)
		{
			unspawn.spawnPoint.spawnDelay = 0;
		}
	}
	
	public void Pick()
	{
		if (unspawn != null)
		{
			GetComponentInChildren<Unspawn>().spawnPoint.spawnDelay = respawnAfterPickDelay;
			GetComponentInChildren<Unspawn>().spawnPoint.SetCanUnspawn();
		}
	}
}
