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
		public static float unscaledDeltaTime => Engine.DeltaTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => sFrame;
		public static float realtimeSinceStartup => (float)sClock.Elapsed.TotalSeconds;
		public static float timeSinceLevelLoad => (float)(sTime - sLevelLoad);
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>(), sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>(), sTapped = new HashSet<KeyCode>();
		static Touch[] sTouches = new Touch[0];
		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; } = true;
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

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; }
		public static float dpi => Engine.ScreenDpi;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public static class Application
	{
		static string sPersistent, sData;
		internal static void SetPaths(string persistent)
		{
			sPersistent = Path.GetFullPath(persistent).TrimEnd(Path.DirectorySeparatorChar);
			sData = sPersistent + "_Data";
			Directory.CreateDirectory(sPersistent);
			Directory.CreateDirectory(sData);
		}
		public static bool isPlaying => true;
		public static bool isEditor => Engine.IsEditor;
		public static RuntimePlatform platform => Engine.Platform;
		public static bool isMobilePlatform => Engine.Platform == RuntimePlatform.Android || Engine.Platform == RuntimePlatform.IPhonePlayer;
		public static string persistentDataPath => sPersistent;
		public static string dataPath => sData;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string loadedLevelName => SceneManager.GetActiveScene().name;
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
		public static void LoadLevelAdditive(string name) => SceneManager.LoadScene(name, LoadSceneMode.Additive);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.BuildScenes.Count == 0 || Engine.BuildScenes.Contains(levelName);
		public static bool CanStreamedLevelBeLoaded(int levelIndex) => Engine.BuildScenes.Count == 0 || levelIndex >= 0 && levelIndex < Engine.BuildScenes.Count;
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> sPrefs = new Dictionary<string, object>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => sPrefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => sPrefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => sPrefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => sPrefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (sPrefs.Remove(key)) Save(); }
		public static void DeleteAll() { sPrefs.Clear(); Save(); }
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
		public static bool isDebugBuild => true;
		static void Write(string kind, object message)
		{
			string line = kind + ": " + (message is null ? "Null" : message.ToString());
			Engine.Logs.Add(line);
			if (Engine.EchoLogs) Console.WriteLine(line);
		}
		public static void Log(object message) => Write("Log", message);
		public static void Log(object message, Object context) => Write("Log", message);
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogWarning(object message, Object context) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogError(object message, Object context) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Error", exception);
		public static void LogException(Exception exception, Object context) => Write("Error", exception);
		public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Write("Log", string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => Write("Warning", string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write("Error", string.Format(format, args));
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
