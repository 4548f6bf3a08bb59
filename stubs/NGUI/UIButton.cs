// Stand-in for the NGUI interface library: buttons, whose state follows the press the host sends them.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Pressed }

	public State state;

	protected void OnPress(bool isPressed) { state = isPressed ? State.Pressed : State.Normal; }
}

public class UIButton : UIButtonColor { }
