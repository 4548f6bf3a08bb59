/*
 * Tells the linked spawn point it may unspawn once a collider tagged UnspawnTriggerInvoker exits
 * this trigger.
 */
using UnityEngine;

public class Unspawn : MonoBehaviour {
    public SpawnPoint spawnPoint;
    private void OnTriggerExit(Collider other) {
        if (other.tag == "UnspawnTriggerInvoker") {
            spawnPoint.SetCanUnspawn();
        }
    }
}
