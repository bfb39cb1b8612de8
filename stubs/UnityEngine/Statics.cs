// Stand-in for the Unity engine: Time, Input, PlayerPrefs (in memory), Debug, Application, Resources, SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static int s_frameCount;
		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return EngineLoop.FrameLength; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static HashSet<KeyCode> s_next = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		public static bool MouseButton;

		public static void SetKeyDown(KeyCode k) { s_next.Add(k); }
		public static bool GetKeyDown(KeyCode k) { return s_down.Contains(k); }
		/// <summary>
		/// The button argument is ignored and one flag answers for every button, unlike Unity,
		/// which reports the button asked for.
		/// </summary>
		public static bool GetMouseButton(int button) { return MouseButton; }

		internal static void BeginFrame() { s_down = s_next; s_next = new HashSet<KeyCode>(); }
		internal static void EndFrame() { s_down.Clear(); }
		internal static void Reset() { s_next.Clear(); s_down.Clear(); MouseButton = false; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, float> s_floats = new Dictionary<string, float>();
		public static bool HasKey(string key) { return s_floats.ContainsKey(key); }
		public static void SetFloat(string key, float value) { s_floats[key] = value; }
		public static float GetFloat(string key, float defaultValue) { return s_floats.TryGetValue(key, out float f) ? f : defaultValue; }
		internal static void DeleteAll() { s_floats.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Console.Error.WriteLine(string.Format(format, args)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// This stub always reports Android, unlike Unity, which gives the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static void Quit() { EngineLoop.QuitRequested = true; }
		/// <summary>
		/// Only prints the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}

	public static class Resources
	{
		// Missing art: a blank placeholder image for any path (the untyped Load gives a loaded image's texture).
		public static Object Load(string path) { return new Texture2D(64, 64) { name = System.IO.Path.GetFileName(path) }; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineLoop.PendingScene = sceneName; }
	}
}
