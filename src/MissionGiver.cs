/*
 * One flag that missions set true on their giver at spawn and false once the mission starts.
 */
using UnityEngine;

public class MissionGiver : MonoBehaviour {

	public bool canGiveMission;

}
