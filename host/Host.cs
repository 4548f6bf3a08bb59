// Plays Unity's part for the game: loads level 0 on the engine stand-in, runs the frames and turns input lines into touches and button taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static partial class Host
{
	/// <summary>
	/// A held press: target receives the touch messages, id becomes UICamera.currentTouchID while
	/// it is sent, and pos is the screen point that drag deltas are measured from.
	/// </summary>
	class Touch { public GameObject target; public int id; public Vector2 pos; }

	/// <summary>
	/// Works as a stack: drag and release act on the most recent press still held (see Held).
	/// </summary>
	static readonly List<Touch> touches = new List<Touch>();
	/// <summary>
	/// Only ever incremented, so ids are not reused within a run, even after Start clears the
	/// touches.
	/// </summary>
	static int touchCount;
	/// <summary>
	/// Set by Build and cleared at the start of each Frame; it tells Frame that a level was built
	/// while the frame ran.
	/// </summary>
	static bool loaded;

	public static void Start()
	{
		touches.Clear();
		Engine.RegisterLevel(0, Build);
		Engine.LoadLevel(0);
		Frame();
	}

	// One frame; a level loaded during it (Application.LoadLevel) gets its first frame at once, as after Start.
	static void Frame()
	{
		// Cleared before the frame so that only a Build during this RunFrame causes the extra
		// frame; each nested Frame clears it again, so a chain of loads runs one extra frame per
		// load.
		loaded = false;
		Engine.RunFrame();
		if (loaded)
			Frame();
	}

	public static void Run(string command)
	{
		// A null separator splits on any whitespace and RemoveEmptyEntries drops the empty pieces,
		// so "wait   1" gives two words; blank lines and lines starting with # do nothing.
		string[] a = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return;
		switch (a[0])
		{
			case "wait":
				// Seconds are divided by the 0.02 s frame step and rounded to even: "wait 1" runs
				// 50 frames, "wait 0.05" (2.5) runs 2, and "wait 0.01" or a negative value runs
				// none.
				for (int i = (int)Math.Round(Number(a[1]) / 0.02); i > 0; i--)
					Frame();
				return;
			case "press":
				// Needs at least one name word, so a position takes four or more words: "press
				// Block 5 10 20" presses "Block 5" at (10, 20), while "press Block 5" presses
				// "Block 5" at the screen centre.
				bool at = a.Length >= 4 && IsNumber(a[a.Length - 1]) && IsNumber(a[a.Length - 2]);
				// Initializers run in order, so a failing Find throws before touchCount is
				// incremented or anything is added.
				Touch touch = new Touch { target = Find(Rest(a, 1, at ? a.Length - 2 : a.Length)), id = touchCount++ };
				touch.pos = at ? new Vector2(Number(a[a.Length - 2]), Number(a[a.Length - 1])) : new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
				touches.Add(touch);
				Send(touch, "OnPress", true);
				break;
			case "drag":
				// Example: a touch at (640, 360) dragged to (700, 300) sends the delta (60, -60);
				// pos is updated first, so Send writes the new point into UICamera.
				Touch held = Held();
				Vector2 to = new Vector2(Number(a[1]), Number(a[2]));
				Vector2 delta = to - held.pos;
				held.pos = to;
				Send(held, "OnDrag", delta);
				break;
			case "release":
				Touch released = Held();
				// The touch is taken off the stack before OnPress false is sent, but Send still
				// reports its id and last position.
				touches.Remove(released);
				Send(released, "OnPress", false);
				break;
			// Form: send receiver method [object name…]; the words from the fourth onward name the
			// argument, which is created as a new empty scene object if no object of that name
			// exists.
			case "send":
				GameObject sender = null;
				if (a.Length > 3)
				{
					string name = Rest(a, 3, a.Length);
					sender = GameObject.Find(name) ?? FindInactive(name) ?? new GameObject(name);
				}
				GameObject receiver = Find(a[1]);
				if (sender != null)
					receiver.SendMessage(a[2], sender, SendMessageOptions.DontRequireReceiver);
				else
					receiver.SendMessage(a[2], SendMessageOptions.DontRequireReceiver);
				break;
			case "key":
				// Enum.Parse is case-sensitive and throws ArgumentException for an unknown key
				// name, which Program reports like any other bad command.
				Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
				break;
			case "show":
				Console.Out.Write(Show());
				return;
			default:
				// ArgumentException is what Program catches, so the message goes to standard error
				// and the next line is still read.
				throw new ArgumentException("unknown command: " + command);
		}
		// Every command that reaches this point (press, drag, release, send, key) is followed by
		// one frame; wait and show return before it.
		Frame();
	}

	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		// All() includes inactive objects, so panels are listed with their state, while labels and
		// bars need activeInHierarchy to be listed.
		foreach (GameObject go in All())
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && label.alpha > 0 && go.activeInHierarchy && !string.IsNullOrEmpty(label.text))
				s.AppendLine("label " + go.name + ": " + label.text);
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if (bar != null && go.activeInHierarchy)
				s.AppendLine("bar " + go.name + ": " + Format(bar.value, "0.00"));
			UIPanel panel = go.GetComponent<UIPanel>();
			if (panel != null)
				s.AppendLine("panel " + go.name + ": alpha " + Format(panel.alpha, "0.##") + ", " + (go.activeInHierarchy ? "active" : "inactive"));
		}
		// The tag lookup sees only active objects, so a player that is absent or inactive prints
		// "player: none".
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			Vector3 p = player.transform.position;
			DonePlayerHealth health = player.GetComponent<DonePlayerHealth>();
			s.AppendLine("player: " + player.name + " at (" + Format(p.x, "0.00") + ", " + Format(p.y, "0.00") + ", " + Format(p.z, "0.00") + ") health "
				+ Format(health.Health, "0.##") + "/" + Format(health.fullHealth, "0.##"));
		}
		else
			s.AppendLine("player: none");
		s.AppendLine("coins: " + Account.Coins);
		GameObject gc = GameObject.FindGameObjectWithTag("GameController");
		// Prints "-" when no active object is tagged GameController.
		s.AppendLine("hate: " + (gc != null ? Format(gc.GetComponent<HateController>().Hate, "0.##") : "-"));
		s.AppendLine("timeScale: " + Format(Time.timeScale, "0.##"));
		return s.ToString();
	}

	// An object by name or path: GameObject.Find for active ones, else a walk of the scene for inactive ones.
	public static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name) ?? FindInactive(name);
		if (go == null)
			throw new ArgumentException("no object " + name);
		return go;
	}

	static GameObject FindInactive(string name)
	{
		// The first match in walk order wins; the "/" prefix makes "HUD/Coins" match "UI
		// Root/HUD/Coins" but prevents "oins" from matching "Coins".
		foreach (GameObject go in All())
			if (go.name == name || Path(go.transform).EndsWith("/" + name))
				return go;
		return null;
	}

	// Every scene object, inactive ones too, walked down from the active roots.
	static List<GameObject> All()
	{
		List<GameObject> all = new List<GameObject>();
		foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (go.transform.parent == null)
				Walk(go.transform, all);
		return all;
	}

	static void Walk(Transform t, List<GameObject> all)
	{
		// Pre-order: each parent comes before its children, and children follow in index order.
		all.Add(t.gameObject);
		for (int i = 0; i < t.childCount; i++)
			Walk(t.GetChild(i), all);
	}

	static string Path(Transform t)
	{
		// Builds the slash-joined chain from the root, for example "UI Root/HUD/Coins".
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	static Touch Held()
	{
		// Throwing ArgumentException means a drag or release with nothing held is reported rather
		// than ending the program.
		if (touches.Count == 0)
			throw new ArgumentException("no touch is held");
		return touches[touches.Count - 1];
	}

	static void Send(Touch touch, string message, object value)
	{
		// UICamera's current id and position are set before the message so that handlers reading
		// UICamera see this touch.
		UICamera.currentTouchID = touch.id;
		UICamera.currentTouch.pos = touch.pos;
		touch.target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
	}

	static string Rest(string[] a, int from, int to)
	{
		// Joins words from up to, but not including, to; runs of spaces in the input come back as
		// single spaces.
		return string.Join(" ", a, from, to - from);
	}

	static bool IsNumber(string s)
	{
		float f;
		// Invariant culture makes "0.5" parse the same in every locale; NumberStyles.Float also
		// accepts a sign and an exponent.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
	}

	static float Number(string s)
	{
		return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static string Format(float f, string format)
	{
		return f.ToString(format, CultureInfo.InvariantCulture);
	}
}
