// Stand-in for the NGUI interface library: the camera that dispatches touches; the host sets the current touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch { public Vector2 pos; }

	public static int currentTouchID;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
}
