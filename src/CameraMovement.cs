/*
 * Camera follow that stays idle until PlayerSpawned caches the player and the CameraAnchor. While
 * the player lives, it keeps the default rotation and glides to the first unblocked spot of two.
 * After death, it moves above and behind the player and turns to face him. DelayCameraFollow
 * pauses following for a time.
 */
using UnityEngine;
using System.Collections;

public class CameraMovement : MonoBehaviour {

    #region Fields

    public float smooth = 1.5f;
    public float smoothDead = 1.5f;
    
    // height of raycast from player position
    private float relCameraPosMag;
    private Vector3 newPos;
    private Vector3 relCameraPos;
    
    // we will find them in the game
    private Transform player;
    private Transform cameraAnchor;
    private Quaternion defaultRotation;
    #endregion

    private void Awake() {
        defaultRotation = transform.localRotation;
    }

    /// <summary>
    /// relCameraPosMag is the anchor distance minus 0.5; an anchor 5 units away gives 4.5, used as
    /// both ray length and fallback height.
    /// </summary>
    private void PlayerSpawned() {
        // init all needed things in this method
		player = GameObject.FindGameObjectWithTag("Player").transform;
		cameraAnchor = GameObject.Find ("CameraAnchor").transform;
        relCameraPos = cameraAnchor.position - player.position;
        // height of raycasting ray
        relCameraPosMag = relCameraPos.magnitude - 0.5f;
    }
	
	void FixedUpdate() {
		if(player == null) {
			return;
		}

		// player.position plus this offset is simply cameraAnchor.position, so staticPos follows
		// the anchor.
		relCameraPos = cameraAnchor.position - player.position;
       
        // create position
		Vector3 staticPos = player.position + relCameraPos;
        
        // create the pos that on the stretch upon player
		Vector3 oppositePos = player.position + Vector3.up * relCameraPosMag - player.forward * 1f;
		
        // Order sets priority: the anchor spot is tried first and the overhead spot only if it is
        // blocked.
        Vector3[] checkPoints = new Vector3[] {
            staticPos,
            oppositePos,
        };
		
		// Looks up the component every step, so the player object must carry DonePlayerHealth.
		if(player.gameObject.GetComponent<DonePlayerHealth>().PlayerDead) {
            //now position on player's back, facing him

            newPos = oppositePos;

            SmoothLookAt();

            transform.position = Vector3.Lerp(transform.position, newPos, smoothDead * Time.deltaTime);

        } else {
            transform.localRotation = defaultRotation;

            // If both spots are blocked, newPos keeps its last value, which is Vector3.zero before
            // any spot has passed.
            for (int i = 0; i < checkPoints.Length; i++) {
                if (ViewingPosCheck(checkPoints[i])) {
                    break;
                }
            }

            // Moves a fraction of the remaining distance each step; smooth 1.5 with a 0.02 s step
            // covers 3%.
            transform.position = Vector3.Lerp(transform.position, newPos, smooth * Time.deltaTime);
        }
        
	}
	
	/// <summary>
	/// Casts from the player toward checkPos for relCameraPosMag units, not the true distance. Only
	/// a non-trigger hit counts as blocked. A pass also stores checkPos in newPos as a side effect.
	/// </summary>
	bool ViewingPosCheck(Vector3 checkPos) {
        RaycastHit hit;

        if (Physics.Raycast(player.position, checkPos - player.position, out hit, relCameraPosMag)
            && hit.transform != null
			&& !hit.collider.isTrigger) {
            return false;
        } else {
            newPos = checkPos;
			return true;
        }
	}

    void SmoothLookAt()
    {
        Vector3 relPlayerPosition = player.position - transform.position;
        Quaternion lookAtRotation = Quaternion.LookRotation(relPlayerPosition, Vector3.up);
        // Turns only part of the way each step, so the camera eases onto the player.
        transform.rotation = Quaternion.Lerp(transform.rotation, lookAtRotation, smoothDead * Time.deltaTime);
    }

    public void DelayCameraFollow(float delay)
    {
        // Stops FixedUpdate; the coroutine still runs because disabling a behaviour does not stop
        // its coroutines.
        enabled = false;
        StartCoroutine(DelayCameraFollowRoutine(delay));
    }

    private IEnumerator DelayCameraFollowRoutine(float duration)
    {
		yield return new WaitForSeconds(duration);
        enabled = true;
    }
}
