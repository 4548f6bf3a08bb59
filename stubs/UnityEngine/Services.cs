// Stand-in for Unity's engine (UnityEngine), written for this project: application, resources, saved preferences, log, screen, settings and the device bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always true here; in a Unity player it is true only in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.Out.WriteLine(message); }
		/// <summary>
		/// Goes to standard output just like Log, with no error marking or stack trace; Unity logs
		/// it as an error.
		/// </summary>
		public static void LogError(object message) { Console.Out.WriteLine(message); }
	}

	public static class Application
	{
		// PERSISTENT_DATA_PATH if set, else a folder under the user's local application data; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "goat-town");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		/// <summary>
		/// Only logged; Unity opens the address with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public class TextAsset : Object
	{
		readonly string m_Text;

		public TextAsset(string text) { m_Text = text; }

		public string text { get { return m_Text; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// A game object registered here becomes a prefab (see Engine.MakePrefab).
		public static void Register(string path, Object asset)
		{
			var g = asset as GameObject;
			if (g != null && !g.asset) Engine.MakePrefab(g);
			assets[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// Registered assets first, then text files in the Resources folder beside the program.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string extension in new[] { ".json", ".txt" })
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	// Kept in prefs.txt under persistentDataPath, one escaped "key=value" a line, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "prefs.txt");
				if (values != null && path == file) return values;
				file = path;
				values = new Dictionary<string, string>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						int eq = line.IndexOf('=');
						if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
					}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string s;
			int v;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string s;
			return Values.TryGetValue(key, out s) ? s : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		static void Set(string key, string value)
		{
			Values[key] = value;
			// Unity keeps changes in memory until PlayerPrefs.Save or quitting.
			Save();
		}

		public static void Save()
		{
			var lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) lines.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
			File.WriteAllLines(file, lines);
		}
	}

	public static class Screen
	{
		static int w = 1280, h = 720;

		public static int width { get { return w; } }
		public static int height { get { return h; } }

		/// <summary>
		/// The fullscreen argument is ignored, whereas Unity also switches fullscreen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	// The device bridge: every call is written to the log as "Android: <class>.<method>(<args>)".
	public class AndroidJavaObject
	{
		readonly string className;

		/// <summary>
		/// The arguments are dropped and no Java object exists; Unity calls the Java constructor
		/// with them.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
			// Any other field type gives its default value, where Unity reads the Java field.
			return default(T);
		}

		void Log(string methodName, object[] args)
		{
			Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public override string ToString() { return className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
