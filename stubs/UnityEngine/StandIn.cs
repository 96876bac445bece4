// Stand-in for Unity's engine: the frame runner, host settings and input, coroutines, placeholders and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs MonoBehaviours frame by frame in place of the engine: RunFrame advances the clock,
	/// calls Start once and then Update and LateUpdate by reflection, resumes coroutines after
	/// Update and again at the end of the frame, and carries out due Invoke and Destroy requests.
	/// Reset empties the shared object, coroutine, invoke and destroy lists and the static state
	/// between runs.
	/// </summary>
	public static class StandIn
	{
		static string Env(string name) => Environment.GetEnvironmentVariable(name);
		public static string PrefsFile { get; set; } = Env("UNITY_PREFS_FILE");
		public static string ResourcesDir { get; } = Env("UNITY_RESOURCES_DIR") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static int RandomSeed { get; } = int.TryParse(Env("UNITY_RANDOM_SEED"), out int s) ? s : 0;
		public static string WwwDir { get; set; } = Env("UNITY_WWW_DIR");
		public static bool InternetReachable { get; set; } = Env("UNITY_OFFLINE") != "1";
		public static int Frame { get; private set; }
		// Raised when a component is added, its inspector fields filled and before its Awake: the host lays out what the scenes held.
		public static Action<Component> ComponentAdded;
		const int PlaceholderCount = 10;
		// How many elements the scenes and prefabs give an inspector array, where the code indexes another count.
		static readonly Dictionary<string, int> placeholderCounts = new Dictionary<string, int> {
			{ "BubbleProgress.stars", 3 }, { "BubbleProgress.starEffects", 3 }, { "BubbleProgress.starEffectRoots", 3 }, { "BubbleProgress.starParticle", 3 },
			{ "LevelHandler.star", 3 }, { "LevelHandler.emptyStar", 3 }, { "LightningArrowHandler.effects", 4 }, { "SparkHandler.tripleIdle", 3 },
			{ "MatchAnimationHandler.colorBubbles", 6 }, { "WhiteBubbleFillHandler.materials", 6 },
			{ "SplineDecorator.items", 0 }, { "PuzzleCtrl.directions", 40 }, { "TutorialPuzzleCtrl.directions", 40 } };

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour m, string name, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static readonly List<(Object o, double at)> destroys = new List<(Object, double)>();
		static int phase;

		public static void SetMouse(float x, float y, bool down) { Input.mouse = new Vector3(x, y, 0); Input.button = down; }
		public static void PressKey(KeyCode k) => Input.pressed.Add(k);
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static void RunFrame()
		{
			Frame++;
			// Each frame adds a fixed 1/60 second times timeScale to the clock, unlike Unity,
			// where Time.time follows the real time that passed between frames.
			Time.now += Time.timeScale / 60.0;
			Input.BeginFrame();
			var all = Live().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToArray();
			foreach (var m in all)
				if (Running(m) && !m.started) { m.started = true; if (Call(m, "Start") is IEnumerator e) StartCoroutine(m, e, null); }
			foreach (var m in all) if (Running(m) && m.started) Call(m, "Update");
			Resume(false);
			foreach (var m in all) if (Running(m) && m.started) Call(m, "LateUpdate");
			foreach (var i in invokes.Where(i => i.at <= Time.now + 1e-9).ToArray())
				if (invokes.Remove(i) && !i.m.destroyed) Invoke(i.m, Method(i.m.GetType(), i.name, 0), null);
			Resume(true);
			foreach (var d in destroys.Where(d => d.at <= Time.now + 1e-9).ToArray()) { destroys.Remove(d); DestroyNow(d.o); }
			objects.RemoveAll(g => g.destroyed);
			Input.down.Clear();
		}
		// The application quits: each running MonoBehaviour gets OnApplicationQuit, then PlayerPrefs are written.
		public static bool HasQuit { get; private set; }
		internal static void Quit()
		{
			HasQuit = true;
			foreach (var m in Live().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToArray()) if (Running(m)) Call(m, "OnApplicationQuit");
			PlayerPrefs.Save();
		}
		public static void Reset()
		{
			HasQuit = false;
			foreach (var g in objects) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			Frame = 0; phase = 0; Time.now = 0; Time.timeScale = 1;
			Input.Reset(); Random.Reset(); PlayerPrefs.Reset(); Resources.prefabs.Clear();
			UnityEngine.SceneManagement.SceneManager.Reset();
		}

		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !g.IsAsset);
		static bool Running(MonoBehaviour m) => !m.destroyed && m.on && m.awoken && m.gameObject.activeInHierarchy;

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var mi)) return mi;
			for (var t = type; mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => Math.Abs(x.GetParameters().Length - args)).FirstOrDefault();
			return methods[(type, name, args)] = mi;
		}
		internal static object Invoke(MonoBehaviour m, MethodInfo mi, object[] args)
		{
			if (mi == null) return null;
			try { return mi.Invoke(m, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
		}
		internal static object Call(MonoBehaviour m, string name)
		{
			var mi = Method(m.GetType(), name, 0);
			return mi != null && mi.GetParameters().Length == 0 ? Invoke(m, mi, null) : null;
		}
		internal static void Wake(MonoBehaviour m)
		{
			m.awoken = true;
			Call(m, "Awake");
			if (m.on && !m.destroyed && m.gameObject.activeInHierarchy) Call(m, "OnEnable");
		}
		internal static void Activate(GameObject go, bool on)
		{
			if (go.IsAsset) return;
			foreach (var m in go.comps.OfType<MonoBehaviour>().ToArray())
			{
				if (m.destroyed) continue;
				if (!on) { if (m.awoken && m.on) Call(m, "OnDisable"); StopCoroutines(c => ReferenceEquals(c.owner, m)); }
				else if (!m.awoken) Wake(m);
				else if (m.on) Call(m, "OnEnable");
			}
			foreach (var t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Activate(t.gameObject, on);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!m.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = m, routine = routine, method = method };
			coroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (var c in coroutines.FindAll(match)) { c.done = true; coroutines.Remove(c); }
		}
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex); more = false; }
				if (c.done) return;
				if (!more)
				{
					c.done = true;
					coroutines.Remove(c);
					if (c.parent != null && !c.parent.done) Step(c.parent);
					return;
				}
				object y = c.routine.Current;
				c.wait = y; c.frame = Frame; c.phase = phase;
				if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
				var sub = y as Coroutine ?? (y is IEnumerator e ? StartCoroutine(c.owner, e, null) : null);
				if (sub == null && (y is Coroutine || y is IEnumerator)) continue;
				if (sub != null) { if (sub.done) continue; sub.parent = c; }
				return;
			}
		}
		static void Resume(bool endOfFrame)
		{
			phase++;
			foreach (var c in coroutines.ToArray())
			{
				if (c.done || c.phase == phase || c.wait is Coroutine || c.wait is IEnumerator) continue;
				if (endOfFrame ? c.wait is WaitForEndOfFrame
					: !(c.wait is WaitForEndOfFrame) && c.frame < Frame && !(c.wait is WaitForSeconds && Time.now + 1e-9 < c.until)) Step(c);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject go)
			{
				foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				bool live = go.activeInHierarchy && !go.IsAsset;
				foreach (var c in go.comps.ToArray()) Kill(c, live);
				go.transform.parentT?.children.Remove(go.transform);
				go.destroyed = true;
			}
			else if (o is Component c) { if (!(c is Transform)) { Kill(c, c.gameObject.activeInHierarchy && !c.gameObject.IsAsset); c.gameObject.comps.Remove(c); } }
			else o.destroyed = true;
		}
		static void Kill(Component c, bool live)
		{
			if (c is MonoBehaviour m)
			{
				if (live && m.on && m.awoken) Call(m, "OnDisable");
				StopCoroutines(x => ReferenceEquals(x.owner, m));
				invokes.RemoveAll(i => ReferenceEquals(i.m, m));
				if (m.awoken) Call(m, "OnDestroy");
			}
			c.destroyed = true;
		}

		static bool IsObject(Type t) => typeof(Object).IsAssignableFrom(t);
		static bool Inspector(FieldInfo f) => f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField));
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}
		static readonly HashSet<Type> filling = new HashSet<Type>();
		/// <summary>
		/// Null inspector fields get placeholders here, unlike Unity, which fills them from what
		/// the scene or prefab saved. Object arrays and lists get a fixed number of new elements:
		/// 10, unless the table above names another count. A MonoBehaviour field of the game's own
		/// types takes the first live instance in the owner's scene. Other GameObject or component
		/// fields are served from a new child GameObject.
		/// </summary>
		internal static void Fill(Component c)
		{
			var type = c.GetType();
			if (!filling.Add(type)) return;
			try
			{
				foreach (var f in Fields(type))
					// A hidden field is serialized too, but the scene holds no object in it: only its empty array or list.
					if (Inspector(f) && f.GetValue(c) == null && !(f.IsDefined(typeof(HideInInspector)) && IsObject(f.FieldType)))
						f.SetValue(c, Make(f.FieldType, f.Name, c, placeholderCounts.TryGetValue(f.DeclaringType.Name + "." + f.Name, out int n) ? n : PlaceholderCount));
			}
			finally { filling.Remove(type); }
		}
		static object Make(Type type, string name, Component owner, int count = PlaceholderCount, bool element = false)
		{
			var item = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (item != null)
			{
				if (!IsObject(item)) return type.IsArray ? Array.CreateInstance(item, 0) : Activator.CreateInstance(type);
				var list = type.IsArray ? Array.CreateInstance(item, count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < count; i++) if (type.IsArray) list[i] = Make(item, name + i, owner, element: true); else list.Add(Make(item, name + i, owner, element: true));
				return list;
			}
			if (!IsObject(type) || type.IsAbstract) return null;
			if (!element && typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly && !owner.gameObject.IsAsset)
			{
				int scene = owner.transform.root.gameObject.sceneId;
				var found = Live().Where(g => g.transform.root.gameObject.sceneId == scene).SelectMany(g => g.comps).FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
				if (found != null) return found;
			}
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Activator.CreateInstance(type, true);
			var go = new GameObject(name) { placeholder = true, active = name.IndexOf("curtain", StringComparison.OrdinalIgnoreCase) < 0 };
			go.transform.SetParent(owner.transform, false);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}

		internal static Object Clone(Object original)
		{
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src, map);
			foreach (var (a, b) in map.ToArray())
				if (a is Component ca && !(a is Transform))
				{
					if (ca is Behaviour ba) ((Behaviour)b).on = ba.on;
					foreach (var f in Fields(a.GetType()))
						if (Inspector(f) || f.DeclaringType.Assembly == typeof(Object).Assembly) f.SetValue(b, Copy(f.GetValue(a), map));
				}
			root.name = src.name + "(Clone)";
			if (root.activeInHierarchy) Activate(root, true);
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag, placeholder = src.placeholder, active = src.activeSelf };
			Transform t = go.transform, st = src.transform;
			map[src] = go; map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (var c in src.comps.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go; go.comps.Add(n); map[c] = n;
			}
			foreach (var ch in st.children)
			{
				var ct = CloneTree(ch.gameObject, map).transform;
				ct.parentT = t; t.children.Add(ct);
			}
			return go;
		}
		static object Copy(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (v is Array a && a.Rank == 1)
			{
				var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) r.Add(Copy(x, map));
				return r;
			}
			return v;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal object wait;
		internal double until;
		internal int frame, phase;
		internal Coroutine parent;
	}
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame { }
}
