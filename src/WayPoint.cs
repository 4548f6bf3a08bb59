/*
 * A point of the walkers' paths (tagged WayPoint); next holds the points a walker may go on to.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour
{
	public WayPoint[] next;
}
