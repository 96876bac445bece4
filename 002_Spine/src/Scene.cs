using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Scenes, popups and overlays. One named X is handled by the class XHandler on its root object.
/// Popups open from Resources prefabs of their name; ShowPopup stacks at once, QueuePopup waits
/// until no popup is open and opens one at a time.
/// </summary>
public static class Scene
{
	public static string TransitionName;
	public static float SceneChangeTime;
	public static bool EnableAndroidEscapeEvent;
	public static float LoadingProgress { get; private set; }
	/// <summary>True while Lock holds or a scene change runs: input to buttons is ignored.</summary>
	public static bool IsLocked { get { return S.locked || S.changes.Count > 0; } }
	const float PopupTransitionTime = 0.3f;

	internal class Wnd
	{
		public string name;
		public object param;
		public Action<object> onClose;
		public GameObject root;
		public MonoBehaviour handler;
	}

	// Loading screens are not named after their handlers: the splash shows the load progress,
	// the one between scenes a tip.
	static readonly Dictionary<string, string> loadingHandlers = new Dictionary<string, string>() {
		{ "Loading_Splash", "LoadingHandler" },
		{ "Loading", "LoadingBySceneHandler" },
	};

	/// <summary>The hidden per-frame driver. When it has died (everything destroyed), the state goes with it.</summary>
	public class Driver : SingletonMonoBehaviour<Driver>
	{
		internal readonly List<Wnd> popups = new List<Wnd>();
		internal readonly Queue<Wnd> queue = new Queue<Wnd>();
		internal readonly List<Wnd> overlays = new List<Wnd>();
		internal readonly Queue<object[]> changes = new Queue<object[]>();
		internal GameObject current;
		internal MonoBehaviour sceneHandler;
		internal bool locked;

		void Update()
		{
			if (EnableAndroidEscapeEvent && !IsLocked && Input.GetKeyDown(KeyCode.Escape))
				Scene.Invoke(TopHandler, "OnEscape", null);
		}
	}

	static Driver S { get { return Driver.Instance; } }

	//--- scenes

	public static void ChangeUnityScene(string unityScene, string sceneName, object param = null, string loadingName = null)
	{
		S.changes.Enqueue(new object[] { unityScene, sceneName, param, loadingName });
		if (S.changes.Count == 1) S.StartCoroutine(CoChange());
	}

	public static void ChangeTo(string sceneName, object param)
	{
		ChangeUnityScene(sceneName, sceneName, param);
	}

	static IEnumerator CoChange()
	{
		while (S.changes.Count > 0) {
			object[] c = S.changes.Peek();
			string unityScene = (string)c[0], sceneName = (string)c[1], loadingName = (string)c[3];
			IGameScene old = S.sceneHandler as IGameScene;
			if (old != null) old.OnLeaveScene();
			GameObject loading = null;
			if (loadingName != null) {
				loading = Create(loadingName);
				AddHandler(loading, loadingHandlers[loadingName]);
				Object.DontDestroyOnLoad(loading);
			}
			LoadingProgress = 0f;
			float half = SceneChangeTime / 2f;
			for (float t = 0f; t < half; t += Time.deltaTime) {
				LoadingProgress = t / half;
				yield return null;
			}
			foreach (Wnd w in S.popups.Concat(S.overlays)) Object.Destroy(w.root);
			S.popups.Clear(); S.queue.Clear(); S.overlays.Clear();
			SceneManager.LoadScene(unityScene);
			yield return null;
			LoadingProgress = 1f;
			Unlock();
			S.current = GameObject.Find(unityScene);
			S.current.name = sceneName;
			S.sceneHandler = AddHandler(S.current, sceneName + "Handler");
			IGameScene scene = S.sceneHandler as IGameScene;
			if (scene != null) {
				scene.DoDataExchange();
				scene.OnEnterScene(c[2]);
			}
			if (loading != null) Object.Destroy(loading);
			yield return new WaitForSeconds(half);
			Invoke(S.sceneHandler, "OnDidEnterScene", null);
			S.changes.Dequeue();
		}
	}

	public static GameObject CurrentScene()
	{
		return S.current;
	}

	public static string CurrentSceneName { get { return S.current != null ? S.current.name : null; } }

	public static GameObject FindSceneRoot(GameObject child)
	{
		return child.transform.root.gameObject;
	}

	// No scene history is kept: nothing goes back through it.
	public static void ClearHistory()
	{
	}

	//--- popups

	public static void ShowPopup(string name, object param = null, Action<object> onClose = null)
	{
		Open(new Wnd { name = name, param = param, onClose = onClose });
	}

	public static void QueuePopup(string name, object param = null, Action<object> onClose = null)
	{
		S.queue.Enqueue(new Wnd { name = name, param = param, onClose = onClose });
		Pump();
	}

	static void Pump()
	{
		if (S.popups.Count == 0 && S.queue.Count > 0) Open(S.queue.Dequeue());
	}

	static void Open(Wnd w)
	{
		w.root = Create(w.name);
		w.handler = AddHandler(w.root, w.name + "Handler");
		S.popups.Add(w);
		IPopupWnd popup = w.handler as IPopupWnd;
		if (popup != null) {
			popup.DoDataExchange();
			popup.OnEnterPopup(w.param);
		}
		S.StartCoroutine(CoDidEnterPopup(w));
	}

	static IEnumerator CoDidEnterPopup(Wnd w)
	{
		yield return new WaitForSeconds(PopupTransitionTime);
		if (S.popups.Contains(w)) Invoke(w.handler, "OnDidEnterPopup", null);
	}

	public static void ClosePopup(string name, object result = null)
	{
		Wnd w = S.popups.FindLast(p => p.name == name);
		if (w == null) return;
		S.popups.Remove(w);
		IPopupWnd popup = w.handler as IPopupWnd;
		if (popup != null) popup.OnLeavePopup();
		Object.Destroy(w.root);
		if (w.onClose != null) w.onClose(result);
		Pump();
	}

	/// <summary>True while a popup is open or queued.</summary>
	public static bool IsPopupOpen()
	{
		return S.popups.Count > 0 || S.queue.Count > 0;
	}

	public static bool IsPopupOpen(string name)
	{
		return S.popups.Exists(p => p.name == name);
	}

	/// <summary>The open popups' names, bottom first.</summary>
	public static List<string> OpenPopups { get { return S.popups.Select(p => p.name).ToList(); } }

	/// <summary>The top popup's handler, else the scene's: where the back key and buttons go.</summary>
	public static MonoBehaviour TopHandler { get { return S.popups.Count > 0 ? S.popups[S.popups.Count - 1].handler : S.sceneHandler; } }

	//--- overlays

	public static void ShowOverlay(string name)
	{
		if (S.overlays.Exists(o => o.name == name)) return;
		Wnd w = new Wnd { name = name, root = Create(name) };
		w.handler = AddHandler(w.root, name + "Handler");
		S.overlays.Add(w);
		IUIOverlay overlay = w.handler as IUIOverlay;
		if (overlay != null) {
			overlay.DoDataExchange();
			overlay.OnEnterUIOveray(null);
		}
	}

	public static void CloseOverlay(string name)
	{
		Wnd w = S.overlays.Find(o => o.name == name);
		if (w == null) return;
		S.overlays.Remove(w);
		IUIOverlay overlay = w.handler as IUIOverlay;
		if (overlay != null) overlay.OnLeaveUIOveray();
		Object.Destroy(w.root);
	}

	//--- input and messages

	public static void Lock(string indicator = null)
	{
		S.locked = true;
	}

	public static void Unlock()
	{
		S.locked = false;
	}

	/// <summary>Calls method on the open scene, popup or overlay handler of type T, if there is one.</summary>
	public static void SendMessage<T>(string method, object[] args = null)
	{
		foreach (MonoBehaviour h in S.popups.Concat(S.overlays).Select(w => w.handler).Concat(new[] { S.sceneHandler }))
			if (h is T && h != null) {
				Invoke(h, method, args);
				return;
			}
	}

	/// <summary>Calls a method of that name and argument count, private ones too.</summary>
	public static bool Invoke(MonoBehaviour target, string method, object[] args)
	{
		if (target == null) return false;
		int n = args == null ? 0 : args.Length;
		MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == n);
		if (m == null) return false;
		m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		return true;
	}

	/// <summary>A root object named name, from the prefab of that name.</summary>
	static GameObject Create(string name)
	{
		GameObject go = Object.Instantiate(Resources.Load<GameObject>(name));
		go.name = name;
		return go;
	}

	static MonoBehaviour AddHandler(GameObject go, string handlerName)
	{
		Type t = typeof(Scene).Assembly.GetType(handlerName);
		if (t == null) {
			Debug.LogWarning("Scene: no class " + handlerName);
			return null;
		}
		return (MonoBehaviour)go.GetComponent(t);
	}
}
