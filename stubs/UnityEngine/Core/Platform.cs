// Stand-in for UnityEngine (Unity 5.4): Time, Input (set by the host), Screen, Application, PlayerPrefs (a file), Debug. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		internal static double sTime, sLevelLoad;
		internal static int sFrame;
		static readonly Stopwatch sClock = new Stopwatch();
		internal static void Reset() { sTime = sLevelLoad = 0; sFrame = 0; sClock.Restart(); }
		public static float time => (float)sTime;
		public static float deltaTime => Engine.DeltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount => sFrame;
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Space = 32,
		B = 98, D = 100, E, F, L = 108, U = 117,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>(), sTapped = new HashSet<KeyCode>();
		static Touch[] sTouches = new Touch[0];
		public static Vector3 mousePosition { get; private set; }
		public static bool touchSupported { get; set; }

		public static bool GetKey(KeyCode key) => sHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => sDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => sUp.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Touch[] touches => (Touch[])sTouches.Clone();
		public static int touchCount => sTouches.Length;
		public static Touch GetTouch(int index) => sTouches[index];

		public static void SetMousePosition(Vector3 position) => mousePosition = position;
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && sHeld.Add(key)) { sDown.Add(key); sUp.Remove(key); }
			else if (!down && sHeld.Remove(key)) { sUp.Add(key); sDown.Remove(key); }
		}
		public static void TapKey(KeyCode key) { SetKey(key, true); sTapped.Add(key); }
		public static void SetTouches(params Touch[] touches) => sTouches = (Touch[])(touches ?? new Touch[0]).Clone();

		internal static void EndFrame()
		{
			sDown.Clear(); sUp.Clear();
			foreach (KeyCode k in sTapped) SetKey(k, false);
			sTapped.Clear();
		}
		internal static void Clear() { sHeld.Clear(); sDown.Clear(); sUp.Clear(); sTapped.Clear(); sTouches = new Touch[0]; mousePosition = Vector3.zero; touchSupported = true; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 here, with no public setter, unlike Unity, which reports the size
		/// of the real window or display.
		/// </summary>
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static float dpi => Engine.ScreenDpi;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		static string sPersistent, sData;
		internal static void SetPaths(string persistent)
		{
			sPersistent = Path.GetFullPath(persistent).TrimEnd(Path.DirectorySeparatorChar);
			// The data path here is the persistent path with "_Data" appended, and it is created
			// on disk. In Unity, dataPath is the game's own data folder and has no link to
			// persistentDataPath.
			sData = sPersistent + "_Data";
			Directory.CreateDirectory(sPersistent);
			Directory.CreateDirectory(sData);
		}
		/// <summary>
		/// Always true here, unlike Unity, which returns false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => Engine.IsEditor;
		public static string persistentDataPath => sPersistent;
		public static string dataPath => sData;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName => SceneManager.GetActiveScene().name;
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
		public static void LoadLevelAdditive(string name) => SceneManager.LoadScene(name, LoadSceneMode.Additive);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		/// <summary>
		/// When no build scene list is set, every name counts as loadable, while Unity accepts only
		/// scenes in the build settings.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.BuildScenes.Count == 0 || Engine.BuildScenes.Contains(levelName);
		/// <summary>
		/// Only records and logs the address and opens nothing, unlike Unity, which passes it to
		/// the system.
		/// </summary>
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> sPrefs = new Dictionary<string, object>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		public static void SetInt(string key, int value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => sPrefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static bool HasKey(string key) => sPrefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (sPrefs.Remove(key)) Save(); }
		public static void DeleteAll() { sPrefs.Clear(); Save(); }
		/// <summary>
		/// Every Set, DeleteKey and DeleteAll rewrites the whole file at once, while Unity keeps
		/// changes in memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { sPrefs[key] = value; Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in sPrefs)
			{
				string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
				string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(val)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			sPrefs.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[0]), val = Unescape(p[2]);
				sPrefs[key] = p[1] == "int" ? int.Parse(val, CultureInfo.InvariantCulture) : p[1] == "float" ? float.Parse(val, CultureInfo.InvariantCulture) : (object)val;
			}
		}

		static string Escape(string key) => key.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string line = kind + ": " + (message is null ? "Null" : message.ToString());
			Engine.Logs.Add(line);
			if (Engine.EchoLogs) Console.WriteLine(line);
		}
		public static void Log(object message) => Write("Log", message);
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Error", exception);
		/// <summary>
		/// Empty body, so nothing is drawn, unlike Unity, which shows the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
