// Stands in for the engine's (UnityEngine) application services: Application (levels, paths,
// platform), Time (driven by EngineLoop), Screen, Input (no touches or keys), PlayerPrefs (kept in
// a file), SystemInfo, Debug (to the console), Resources (what a host or test puts there) and Profiler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		internal static int s_LoadedLevel;
		private static string s_DataFolder;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static void RegisterLogCallback(LogCallback handler) { logMessageReceived = handler; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h != null) h(condition, stackTrace, type);
		}

		/// <summary>
		/// The build's levels by index. A host sets them (e.g. levelNames = new List&lt;string&gt; { "0Empty", "1AppStartup", ... });
		/// a name loaded that is not listed is added at the end. An index without a name is called "Level{n}".
		/// </summary>
		public static List<string> levelNames { get; set; } = new List<string>();

		internal static string GetLevelName(int index)
		{
			return index >= 0 && index < levelNames.Count ? levelNames[index] : "Level" + index;
		}

		private static int GetLevelIndex(string name)
		{
			int i = levelNames.IndexOf(name);
			if (i >= 0) return i;
			if (name.StartsWith("Level", StringComparison.Ordinal) && int.TryParse(name.Substring(5), out i) && i >= levelNames.Count) return i;
			// A name not listed is appended and becomes loadable, where Unity logs an error and
			// loads nothing; with two names listed, "Level5" gives index 5 without being added,
			// but "Level1" is appended as index 2.
			levelNames.Add(name);
			return levelNames.Count - 1;
		}

		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static string loadedLevelName { get { return GetLevelName(s_LoadedLevel); } }
		public static int levelCount { get { return levelNames.Count; } }
		public static bool isLoadingLevel { get { return EngineLoop.s_PendingLevel >= 0; } }

		/// <summary>Loads the level at the end of the frame: a scene's contents are engine data, so the new scene holds only the objects kept with DontDestroyOnLoad.</summary>
		public static void LoadLevel(int index) { EngineLoop.RequestLevel(index); }
		public static void LoadLevel(string name) { EngineLoop.RequestLevel(GetLevelIndex(name)); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.RequestLevel(index);
			EngineLoop.s_PendingLevelOperation = op;
			return op;
		}
		public static AsyncOperation LoadLevelAsync(string name) { return LoadLevelAsync(GetLevelIndex(name)); }

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Stays false even after platform is set to Android or IPhonePlayer, for which Unity
		/// answers true.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.standin.client";
		public static string identifier { get { return bundleIdentifier; } }
		public static string productName { get; set; } = "Client";
		public static string companyName { get; set; } = "";
		public static string unityVersion { get { return "4.6.0f1"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>The stand-in's data folder: $UNITY_STANDIN_DATA, else &lt;app folder&gt;/standin-data.</summary>
		internal static string DataFolder
		{
			get
			{
				if (s_DataFolder == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
					s_DataFolder = !string.IsNullOrEmpty(env) ? env : Path.Combine(AppContext.BaseDirectory, "standin-data");
				}
				return s_DataFolder;
			}
		}

		private static string SubFolder(string name)
		{
			string path = Path.Combine(DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return SubFolder("persistent"); } }
		public static string temporaryCachePath { get { return SubFolder("cache"); } }
		public static string dataPath { get { return SubFolder("data"); } }
		/// <summary>The app's own streaming assets, shipped in its build folder whatever the data folder is.</summary>
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>
		/// Only logs the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// <summary>Asks the host to end (EngineLoop.QuitRequested).</summary>
		public static void Quit() { EngineLoop.QuitRequested = true; }
	}

	public enum SystemLanguage
	{
		Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Unknown = 42,
		ChineseSimplified = 40, ChineseTraditional = 41
	}

	/// <summary>Time as the frame loop advances it. realtimeSinceStartup also follows the loop (the sum of unscaled frame times).</summary>
	public static class Time
	{
		private static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_UnscaledTime, s_RealTime;
		private static int s_FrameCount;
		internal static float s_LevelLoadTime;
		internal static bool s_InFixedStep;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
		/// <summary>
		/// Not smoothed: it is the last frame's scaled delta, whereas Unity smooths deltaTime over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float time { get { return s_Time; } }
		/// <summary>
		/// Same as time here; Unity gives the time at which the latest fixed step started, which
		/// can trail time by up to fixedDeltaTime.
		/// </summary>
		public static float fixedTime { get { return s_Time; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float realtimeSinceStartup { get { return s_RealTime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static int renderedFrameCount { get { return s_FrameCount; } }

		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			// dt is not capped at maximumDeltaTime, as Unity caps deltaTime: at timeScale 1 a 0.5
			// s frame gives deltaTime 0.5 here, not 0.3333333.
			s_DeltaTime = dt * timeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += dt;
			s_RealTime += dt;
		}

		internal static void Reset()
		{
			s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_RealTime = s_LevelLoadTime = 0f;
			s_FrameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool showCursor { get; set; }
		/// <summary>
		/// Applied at once; Unity switches the resolution only when the current frame ends, so
		/// width and height change then.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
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
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
	}

	public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

	/// <summary>No input device: no touches, keys or buttons.</summary>
	public static class Input
	{
		private static readonly Touch[] s_NoTouches = new Touch[0];

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return s_NoTouches; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool mousePresent { get { return false; } }
		public static bool touchSupported { get { return false; } }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static string inputString { get { return ""; } }
		public static string compositionString { get { return ""; } }
		public static Vector2 compositionCursorPos { get; set; }
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
	}

	/// <summary>Player settings kept in a file, written on each change (prefs.txt in the data folder), one "key\ttype\tvalue" a line (escaped).</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_Values;
		private static readonly object s_Lock = new object();

		private static string FilePath { get { Directory.CreateDirectory(Application.DataFolder); return Path.Combine(Application.DataFolder, "prefs.txt"); } }

		private static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				string path = FilePath;
				if (!File.Exists(path)) return s_Values;
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[0]), text = Unescape(parts[2]);
					switch (parts[1])
					{
						case "i": s_Values[key] = int.Parse(text, CultureInfo.InvariantCulture); break;
						case "f": s_Values[key] = float.Parse(text, CultureInfo.InvariantCulture); break;
						default: s_Values[key] = text; break;
					}
				}
				return s_Values;
			}
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each change goes to the file at once, whereas Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		private static void Set(string key, object value) { lock (s_Lock) { Values[key] = value; Save(); } }

		private static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { lock (s_Lock) { return Values.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (s_Lock) { Values.Remove(key); Save(); } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }

		/// <summary>Writes the settings to the file (every change is also written at once).</summary>
		public static void Save()
		{
			lock (s_Lock)
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> kv in Values)
				{
					string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
					string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
					sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(text)).Append('\n');
				}
				File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
			}
		}

		/// <summary>Forgets the values read (for tests that change the data folder).</summary>
		internal static void Reload() { lock (s_Lock) { s_Values = null; } }
	}

	public static class SystemInfo
	{
		private static string s_DeviceId;

		/// <summary>A generated id, kept in device-id.txt in the data folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId != null) return s_DeviceId;
				Directory.CreateDirectory(Application.DataFolder);
				string path = Path.Combine(Application.DataFolder, "device-id.txt");
				if (File.Exists(path)) s_DeviceId = File.ReadAllText(path).Trim();
				if (string.IsNullOrEmpty(s_DeviceId))
				{
					s_DeviceId = Guid.NewGuid().ToString("N");
					File.WriteAllText(path, s_DeviceId);
				}
				return s_DeviceId;
			}
		}

		public static string deviceModel { get { return "StandIn Device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		/// <summary>
		/// Fixed figures, as are graphicsDeviceName and the supports flags below; Unity reports the
		/// device's own values.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
	}

	/// <summary>Writes to the console (stdout).</summary>
	public static class Debug
	{
		/// <summary>
		/// Always true; Unity answers true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.WriteLine(prefix + text);
			Application.RaiseLog(text, "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Console.WriteLine("[Exception] " + exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}

	/// <summary>Loads what the build's Resources folders hold: here only what whoever stands in for the build (a host
	/// or test) puts under a path with Add, kept out of the scene as an asset is; any other load gives null.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
		public static void Add(string path, Object asset)
		{
			GameObject go = asset is Component ? ((Component)asset).gameObject : asset as GameObject;
			if (go != null) foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) EngineLoop.s_GameObjects.Remove(t.gameObject);
			s_Assets[path] = asset;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance) { Object o; return s_Assets.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Always empty, even under paths given to Add; Unity returns every asset in that Resources
		/// folder.
		/// </summary>
		public static Object[] LoadAll(string path) { return new Object[0]; }
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
		public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
		/// <summary>
		/// Only a Font is given, named by whatever path is passed, so a name Unity lacks still
		/// yields one; other types give null, whereas Unity also has built-in meshes.
		/// </summary>
		public static Object GetBuiltinResource(Type type, string path) { return type == typeof(Font) ? new Font(path) : null; }
		public static T GetBuiltinResource<T>(string path) where T : Object { return (T)GetBuiltinResource(typeof(T), path); }
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Done at once and nothing is freed, while Unity unloads unreferenced assets
		/// asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	/// <summary>Memory figures: taken from the .NET runtime.</summary>
	public static class Profiler
	{
		public static bool enabled { get; set; }
		/// <summary>
		/// Always 0; Unity gives the object's memory size in development builds.
		/// </summary>
		public static int GetRuntimeMemorySize(Object o) { return 0; }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
		public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
