/*
 * Shows an on-screen stick where a touch lands and turns later drags into a direction vector.
 * OnPress places the background and knob at the press point in UI units and locks onto that touch.
 * OnDrag keeps the knob within maxDist of the press point, and GetDirection reads the offset.
 * Other touches are ignored until release or Reset.
 */
using UnityEngine;

/// <summary>
/// joystick controller
/// </summary>
public class Joystick : MonoBehaviour
{
	public GameObject joystickImage, joystickBG;

	private const int NO_TOUCH = -1;
	private int touchIndex = NO_TOUCH;
	private bool isPressed;
	private float maxDist;

	private float minHeight;
	private Vector3 initialPos;

	private void Awake()
	{
		minHeight = GameObject.Find("UI Root").GetComponent<UIRoot>().minimumHeight;

		joystickImage = GameObject.Find("joystickImage");
		joystickBG = GameObject.Find("joystickBG");
		joystickImage.SetActive(false);
		joystickBG.SetActive(false);
		// The radius is a sixth of the screen height converted to UI units. For example, height
		// 1080 and minHeight 720 give 180 × 0.667 = 120 and a 240×240 background.
		maxDist = (Screen.height / 6) * (minHeight / Screen.height);
		joystickBG.GetComponent<UITexture>().SetDimensions((int)(maxDist * 2), (int)(maxDist * 2));
	}

	/// <summary>
	/// onDrag event
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if(touchIndex!=NO_TOUCH && touchIndex != UICamera.currentTouchID)
		{
			return;
		}
		if(isPressed)
		{
			Vector2 screenDir = UICamera.currentTouch.pos;
			Vector2 center = new Vector2(Screen.width*0.5f,Screen.height*0.5f);
			// Converts the touch's pixel offset from the screen centre into UI units, matching the
			// centred origin of the UI root.
			Vector2 dir = (screenDir - center)*(minHeight / Screen.height);
			// Clamping the offset from the press point keeps the knob inside the background
			// circle.
			joystickImage.transform.localPosition = initialPos - Vector3.ClampMagnitude(initialPos - new Vector3(dir.x, dir.y), maxDist);

		}
	}

	/// <summary>
	/// onPress event handler
	/// </summary>
	void OnPress(bool value)
	{
		if(touchIndex!=NO_TOUCH && touchIndex != UICamera.currentTouchID)
		{
			return;
		}
		isPressed = value;
		if (value)
		{
			touchIndex = UICamera.currentTouchID;
			joystickImage.SetActive(true);
			joystickBG.SetActive(true);
			var screenDir = UICamera.currentTouch.pos;
			var center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			var dir = (screenDir - center) * (minHeight / Screen.height);

			initialPos = new Vector3(dir.x, dir.y);
			joystickImage.transform.localPosition = initialPos;
			joystickBG.transform.localPosition = initialPos;
		}
		else
		{
			touchIndex = NO_TOUCH;
			joystickImage.SetActive(false);
			joystickBG.SetActive(false);
		}
	}

	/// <summary>
	/// gets direction from center
	/// </summary>
	public Vector2 GetDirection()
	{
		if (!isPressed)
			return Vector2.zero;
		// Returns a vector of length 0 to 1 that points from the knob back to the press point, so
		// dragging right gives a negative x.
		return Vector2.ClampMagnitude(initialPos - joystickImage.transform.localPosition, maxDist) / maxDist;
	}

	/// <summary>
	/// set joystick to default state
	/// </summary>
	public void Reset()
	{
		isPressed = false;
		touchIndex = NO_TOUCH;
		joystickImage.SetActive(false);
		joystickBG.SetActive(false);
	}
}
