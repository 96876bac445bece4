// Stand-in for Unity's engine: time, input, screen, application, log, PlayerPrefs, Resources, WWW and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		public static float timeScale = 1;
		public static float time => (float)now;
		/// <summary>
		/// Always timeScale/60, e.g. 1/60 s at scale 1, whatever the real frame took; Unity
		/// measures each frame.
		/// </summary>
		public static float deltaTime => timeScale / 60f;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static Vector3 mouse;
		internal static bool button, held, wasHeld;
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static bool multiTouchEnabled;
		public static Vector3 mousePosition => mouse;
		public static bool GetMouseButton(int b) => b == 0 && held;
		public static bool GetMouseButtonDown(int b) => b == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int b) => b == 0 && !held && wasHeld;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// Always 0, so no axis input ever arrives; Unity reads the named input axis.
		/// </summary>
		public static float GetAxis(string axisName) => 0;
		internal static void BeginFrame() { wasHeld = held; held = button; down.UnionWith(pressed); pressed.Clear(); }
		internal static void Reset() { mouse = Vector3.zero; button = held = wasHeld = false; pressed.Clear(); down.Clear(); }
	}

	public static class Screen
	{
		public static int width => 640;
		public static int height => 1136;
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string version => "1.0.0";
		public static int targetFrameRate = -1;
		public static NetworkReachability internetReachability =>
			StandIn.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void Quit() { Debug.Log("Application.Quit"); StandIn.Quit(); }
	}

	public class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> data;
		static Dictionary<string, string[]> Data
		{
			get
			{
				if (data == null)
					data = StandIn.PrefsFile != null && File.Exists(StandIn.PrefsFile)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(StandIn.PrefsFile)) : new Dictionary<string, string[]>();
				return data;
			}
		}
		internal static void Reset() { data = null; }
		static string Get(string key, string kind) => Data.TryGetValue(key, out var v) && v[0] == kind ? v[1] : null;
		public static int GetInt(string key, int defaultValue = 0) => Get(key, "i") is string v ? int.Parse(v) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, "s") ?? defaultValue;
		public static void SetInt(string key, int value) => Data[key] = new[] { "i", value.ToString() };
		public static void SetString(string key, string value) => Data[key] = new[] { "s", value };
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) => Data.Remove(key);
		public static void Save() { if (StandIn.PrefsFile != null) File.WriteAllText(StandIn.PrefsFile, JsonSerializer.Serialize(Data)); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static string BytesFile(string path) => Path.Combine(StandIn.ResourcesDir, path + ".bytes");
		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset))
				return File.Exists(BytesFile(path)) ? new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(BytesFile(path)) } as T : null;
			// Any path without a .bytes file gives a placeholder GameObject, never null; Unity
			// gives null for a missing resource.
			if (!prefabs.TryGetValue(path, out var go) || go == null)
				prefabs[path] = go = new GameObject(Path.GetFileName(path)) { placeholder = true, sceneId = 0 };
			return go as T;
		}
	}

	public class WWW
	{
		public readonly string text = "", error;
		public readonly byte[] bytes = new byte[0];
		/// <summary>
		/// Done in the constructor from a local file; Unity's WWW downloads over the network in the
		/// background.
		/// </summary>
		public WWW(string url)
		{
			string file = StandIn.WwwDir == null || !StandIn.InternetReachable ? null
				: Path.Combine(StandIn.WwwDir, Regex.Replace(Regex.Replace(url, "^[a-zA-Z]+://", ""), "[^A-Za-z0-9._-]", "_"));
			if (file == null) error = "no network";
			else if (!File.Exists(file)) error = "404 Not Found";
			else { bytes = File.ReadAllBytes(file); text = Encoding.UTF8.GetString(bytes); }
		}
	}
}

namespace UnityEngine.UI { internal static class Namespace { } }

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		internal int handle;
	}

	public static class SceneManager
	{
		static int last = 1;
		static Scene active = new Scene { name = "", handle = 1 };
		public static Scene GetActiveScene() => active;
		public static void LoadScene(string sceneName)
		{
			foreach (var g in StandIn.Live().Where(g => g.transform.parent == null && g.sceneId == active.handle).ToArray()) Object.Destroy(g);
			active = new Scene { name = sceneName, handle = ++last };
			// The new scene is active at once; Unity's LoadScene switches scenes in the next
			// frame.
			new GameObject(sceneName) { placeholder = true };
		}
		internal static void Reset() { last = 1; active = new Scene { name = "", handle = 1 }; }
	}
}
