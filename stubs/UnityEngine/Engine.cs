// Stand-in for Unity's engine (UnityEngine), written for this project: the scene, the frames, the life cycle, coroutines and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int wait, frame;
		internal double due;
		internal bool done;
	}

	public static class Engine
	{
		const int NextFrame = 0, Seconds = 1, EndOfFrame = 2;
		/// <summary>
		/// Every frame here lasts exactly 0.02 seconds of real time, whatever actually passes;
		/// Unity measures the real length of each frame.
		/// </summary>
		internal const float FrameTime = 0.02f;

		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static bool suspended, inFixedUpdate;
		internal static double time;
		internal static float deltaTime, realtime, timeScale = 1f;
		internal static int frameCount, loadedLevel;

		struct Delayed { public Object obj; public double due; public bool now; }

		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Delayed> destroys = new List<Delayed>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> lifeMethods = new Dictionary<(Type, string), MethodInfo>();
		static int loadRequest = -1;

		public static void RegisterLevel(int index, Action build) { levels[index] = build; }

		public static void KeyDown(KeyCode key) { nextKeys.Add(key); }

		internal static void RequestLoad(int index) { loadRequest = index; }

		public static void LoadLevel(int index)
		{
			Action build;
			if (!levels.TryGetValue(index, out build)) throw new ArgumentException("Level " + index + " is not registered.");
			foreach (GameObject g in scene.ToArray())
				if (g.transform.parentTransform == null) DestroyNow(g);
			scene.Clear();
			starts.Clear();
			coroutines.Clear();
			destroys.Clear();
			Physics.Reset();
			loadRequest = -1;
			loadedLevel = index;
			suspended = true;
			try { build(); }
			finally { suspended = false; }
			foreach (GameObject g in scene.ToArray())
				if (!g.destroyed && !g.asset)
					foreach (Component c in g.components.ToArray())
					{
						var mb = c as MonoBehaviour;
						if (mb != null && g.activeInHierarchy) EnableBehaviour(mb);
					}
		}

		public static void RunFrame()
		{
			frameCount++;
			keys.Clear();
			keys.UnionWith(nextKeys);
			nextKeys.Clear();
			realtime += FrameTime;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			RunStarts();
			// This makes exactly one FixedUpdate pass per frame while timeScale is above zero,
			// whereas Unity runs as many fixed steps as the scaled time calls for, which may be
			// none or several.
			if (timeScale > 0f)
			{
				inFixedUpdate = true;
				CallAll("FixedUpdate");
				Physics.Step(FrameTime * timeScale);
				inFixedUpdate = false;
				RunStarts();
			}
			// LateUpdate is never called here, unlike Unity, which calls it after Update each
			// frame.
			CallAll("Update");
			StepComponents();
			RunCoroutines(false);
			ProcessDestroys();
			// What was added during the frame starts before its end-of-frame coroutines resume, as in Unity.
			RunStarts();
			RunCoroutines(true);
			if (loadRequest >= 0) LoadLevel(loadRequest);
			keys.Clear();
		}

		public static void MakePrefab(GameObject root)
		{
			var all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject g in all)
			{
				g.asset = true;
				foreach (Component c in g.components)
				{
					var mb = c as MonoBehaviour;
					if (mb == null) continue;
					mb.live = false;
					StopCoroutines(mb);
				}
			}
			scene.RemoveAll(g => g.asset);
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform child in g.transform.children) Collect(child.gameObject, all);
		}

		// Life cycle

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (methods.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			found = list.ToArray();
			methods[(type, name)] = found;
			return found;
		}

		static MethodInfo LifeMethod(Type type, string name)
		{
			MethodInfo found;
			if (lifeMethods.TryGetValue((type, name), out found)) return found;
			foreach (MethodInfo m in Methods(type, name))
				if (m.GetParameters().Length == 0) { found = m; break; }
			lifeMethods[(type, name)] = found;
			return found;
		}

		static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				var routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = LifeMethod(mb.GetType(), name);
			if (m != null) Run(mb, m, null);
		}

		static void CallAll(string name)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in scene)
				if (!g.destroyed)
					foreach (Component c in g.components)
					{
						var mb = c as MonoBehaviour;
						if (mb != null && mb.live && mb.started && LifeMethod(mb.GetType(), name) != null) list.Add(mb);
					}
			foreach (MonoBehaviour mb in list)
				if (mb.live && !mb.destroyed) Call(mb, name);
		}

		static void EnableBehaviour(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.live && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.live = true;
				Call(mb, "OnEnable");
				if (!mb.started && !mb.startQueued)
				{
					mb.startQueued = true;
					starts.Add(mb);
				}
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < starts.Count; i++)
			{
				MonoBehaviour mb = starts[i];
				mb.startQueued = false;
				if (!mb.live || mb.started || mb.destroyed) continue;
				mb.started = true;
				Call(mb, "Start");
			}
			starts.Clear();
		}

		internal static void Added(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb != null && !suspended && !c.go.asset && c.go.activeInHierarchy) EnableBehaviour(mb);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (suspended || mb.go == null || mb.go.asset || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
			if (mb.enabled) EnableBehaviour(mb);
			else if (mb.live)
			{
				mb.live = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (suspended || g.asset || g.destroyed || g.activeInHierarchy == was) return;
			if (was) Deactivate(g);
			else Activate(g);
		}

		static void Activate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && g.activeInHierarchy) EnableBehaviour(mb);
			}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (mb.live)
				{
					mb.live = false;
					Call(mb, "OnDisable");
				}
				StopCoroutines(mb);
			}
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.isActive) Deactivate(child.gameObject);
		}

		static void StepComponents()
		{
			var list = new List<Behaviour>();
			foreach (GameObject g in scene)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (Component c in g.components)
						if ((c is NavMeshAgent || c is Animator) && ((Behaviour)c).enabled) list.Add((Behaviour)c);
			foreach (Behaviour b in list)
			{
				var agent = b as NavMeshAgent;
				if (agent != null) agent.Step(deltaTime);
				else ((Animator)b).Update(deltaTime);
			}
		}

		// Messages

		internal static void Message(GameObject g, string method, object value, bool hasValue, SendMessageOptions options, bool broadcast)
		{
			if (!g.activeInHierarchy)
				return;
			if (!Deliver(g, method, value, hasValue, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		internal static bool Deliver(GameObject g, string method, object value, bool hasValue, bool broadcast)
		{
			bool received = false;
			foreach (Component c in g.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				MethodInfo one = null, none = null;
				foreach (MethodInfo m in Methods(mb.GetType(), method))
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 0) none = none ?? m;
					else if (one == null && (!hasValue || (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))) one = m;
				}
				MethodInfo chosen = hasValue ? one ?? none : none ?? one;
				if (chosen == null) continue;
				received = true;
				object[] args = null;
				if (chosen == one)
				{
					Type pt = one.GetParameters()[0].ParameterType;
					args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
				}
				Run(mb, chosen, args);
			}
			if (broadcast)
				foreach (Transform child in g.transform.children.ToArray())
					if (child.gameObject.isActive && Deliver(child.gameObject, method, value, hasValue, true)) received = true;
			return received;
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!suspended && (mb.go == null || mb.go.asset || !mb.go.activeInHierarchy))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines)
				if (ReferenceEquals(c.owner, mb)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			c.frame = frameCount;
			// Any yielded value other than WaitForSeconds or WaitForEndOfFrame resumes on the next
			// frame, and that includes a yielded Coroutine; Unity instead waits for a yielded
			// Coroutine to finish.
			var w = y as WaitForSeconds;
			if (w != null)
			{
				c.wait = Seconds;
				c.due = time + w.seconds;
			}
			else c.wait = y is WaitForEndOfFrame ? EndOfFrame : NextFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				GameObject g = c.owner.go;
				if (c.owner.destroyed || g == null || g.destroyed || g.asset || !g.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (endOfFrame != (c.wait == EndOfFrame)) continue;
				if (!endOfFrame && (c.frame >= frameCount || (c.wait == Seconds && time < c.due - 1e-5))) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// Objects

		internal static void Destroy(Object obj, float t)
		{
			if (Object.Alive(obj)) destroys.Add(new Delayed { obj = obj, due = time + t, now = t <= 0f });
		}

		static void ProcessDestroys()
		{
			if (destroys.Count == 0) return;
			var due = new List<Object>();
			destroys.RemoveAll(d =>
			{
				if (!d.now && d.due > time + 1e-5) return false;
				due.Add(d.obj);
				return true;
			});
			foreach (Object o in due)
			{
				var g = o as GameObject;
				var c = o as Component;
				if (g != null) DestroyNow(g);
				else if (c != null) DestroyComponent(c);
				else o.destroyed = true;
			}
			scene.RemoveAll(g => g.destroyed);
		}

		static void DestroyNow(GameObject root)
		{
			if (root.destroyed) return;
			var all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject g in all)
				foreach (Component c in g.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || !mb.live) continue;
					mb.live = false;
					Call(mb, "OnDisable");
				}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null)
					{
						StopCoroutines(mb);
						if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
					}
					c.destroyed = true;
				}
				g.destroyed = true;
			}
			Transform p = root.transform.parentTransform;
			if (p != null)
			{
				p.children.Remove(root.transform);
				root.transform.parentTransform = null;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed || c is Transform) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb);
				if (mb.live)
				{
					mb.live = false;
					Call(mb, "OnDisable");
				}
				if (mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).gameObject;
			if (source == null) throw new ArgumentException("Only game objects and components can be instantiated.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasSuspended = suspended;
			GameObject clone;
			suspended = true;
			try
			{
				clone = Clone(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			finally { suspended = wasSuspended; }
			clone.transform.localPosition = placed ? position : source.transform.position;
			clone.transform.localRotation = placed ? rotation : source.transform.rotation;
			if (!suspended && clone.activeInHierarchy) Activate(clone);
			return map[original];
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the source's exact name, whereas Unity appends (Clone) to it.
			var g = new GameObject(source.name);
			g.tag = source.tag;
			g.isActive = source.isActive;
			Transform st = source.transform, t = g.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			map[source] = g;
			map[st] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children) Clone(child.gameObject, t, map);
			return g;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
			{
				bool own = type.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			var o = value as Object;
			if ((object)o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			var array = value as Array;
			if (array != null && array.Rank == 1)
			{
				var copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
					for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		internal static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			bool rooted = path.StartsWith("/");
			foreach (GameObject g in scene)
			{
				if (g.destroyed || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform.parentTransform;
				int i = parts.Length - 2;
				for (; i >= 0 && parts[i].Length > 0; i--)
				{
					if (t == null || t.name != parts[i]) break;
					t = t.parentTransform;
				}
				if ((i < 0 || parts[i].Length == 0) && (!rooted || t == null)) return g;
			}
			return null;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject g in scene)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) list.Add(g);
				foreach (Component c in g.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			var array = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(array);
			return array;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.inFixedUpdate ? fixedDeltaTime : Engine.deltaTime; } }
		/// <summary>
		/// Here this is fixed and read-only, while Unity lets fixedDeltaTime be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
		/// <summary>
		/// This grows by the fixed frame time once per frame instead of following the clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.realtime; } }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		/// <summary>
		/// Only keys fed in through Engine.KeyDown count as down, and only during the next frame
		/// that runs.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
	}
}
