// Stand-in for Unity 4's Application, Time, Debug, Screen, Resources, SystemInfo and QualitySettings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static int loadedLevelIndex = -1;
		internal static string loadedLevelNameValue = "";
		/// <summary>Set by the host's build flavour.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isWebPlayer;
		public static string absoluteURL = "";
		public static string srcValue = "";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool runInBackground;
		/// <summary>What the scripts asked of the outside: URLs opened, page scripts evaluated, screenshots.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static readonly List<string> ExternalCalls = new List<string>();

		public static int loadedLevel { get { return loadedLevelIndex; } }
		public static string loadedLevelName { get { return loadedLevelNameValue; } }
		public static int levelCount { get { return Host.Scenes.Count; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		public static void LoadLevel(int index) { Host.RequestLoad(index); }
		public static void LoadLevel(string name) { Host.RequestLoad(Host.Scenes.FindIndex(s => s.name == name)); }
		public static bool CanStreamedLevelBeLoaded(int index) { return index >= 0 && index < Host.Scenes.Count; }
		public static bool CanStreamedLevelBeLoaded(string name) { return Host.Scenes.Exists(s => s.name == name); }
		public static float GetStreamProgressForLevel(int index) { return CanStreamedLevelBeLoaded(index) ? 1f : 0f; }

		public static void OpenURL(string url)
		{
			// The URL is only recorded and printed; Unity opens it in the browser.
			OpenedURLs.Add(url);
			Host.Print("OpenURL: " + url);
		}
		public static void ExternalEval(string script)
		{
			// The script is only recorded and printed; Unity runs it in the hosting web page.
			ExternalCalls.Add(script);
			Host.Print("ExternalEval: " + script);
		}
		public static void CaptureScreenshot(string filename, int superSize) { Host.Print("CaptureScreenshot: " + filename + " (nothing is drawn here)"); }
		/// <summary>Quits at the end of the frame.</summary>
		public static void Quit() { Host.RequestQuit(); }
	}

	public static class Time
	{
		internal static float timeValue, deltaTimeValue, realtime, levelLoadTime;
		internal static int frameCountValue;
		public static float time { get { return timeValue; } }
		public static float deltaTime { get { return deltaTimeValue; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get { return frameCountValue; } }
		/// <summary>
		/// This advances by the fixed frame time in Host.Frame, not by the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return realtime; } }
		public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); }
		public static void LogException(Exception e) { Host.LogException(e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Screen
	{
		/// <summary>
		/// These are writable fields holding a fixed start size, unlike Unity's read-only
		/// properties, which report the real screen.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
		public static bool showCursor = true;
	}

	public static class Resources
	{
		public static Object Load(string path) { return Host.LoadAsset(path); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o = Host.LoadAsset(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
		/// <summary>
		/// Nothing is unloaded here, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values, unlike Unity's, which describe the running device.
		/// </summary>
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return "Desktop PC"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int graphicsPixelFillrate { get { return 10000; } }
		public static int systemMemorySize { get { return 8192; } }
	}

	public static class QualitySettings
	{
		static int level = 3;
		public static int GetQualityLevel() { return level; }
	}
}
