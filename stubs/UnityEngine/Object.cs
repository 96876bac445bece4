// Stand-in for Unity's engine: Object, GameObject, Component, Transform, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		internal bool destroyed;
		string objName = "";
		public string name
		{
			get => this is Component c ? c.gameObject.objName : objName;
			set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
		}
		public int GetInstanceID() => id;
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => id;

		public static void Destroy(Object obj, float t = 0) { if (obj != null) StandIn.destroys.Add((obj, Time.now + t)); }
		public static void DestroyImmediate(Object obj) => StandIn.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject.sceneId = -1;
		public static T Instantiate<T>(T original) where T : Object => (T)StandIn.Clone(original);
		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object =>
			StandIn.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal int sceneId;
		internal bool placeholder;
		internal bool active = true;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			sceneId = UnityEngine.SceneManagement.SceneManager.GetActiveScene().handle;
			comps.Add(new Transform { go = this });
			StandIn.objects.Add(this);
		}
		public GameObject gameObject => this;
		public Transform transform => (Transform)comps[0];
		internal bool IsAsset => transform.root.gameObject.sceneId == 0;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) StandIn.Activate(this, !was);
		}
		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			StandIn.Fill(c);
			StandIn.ComponentAdded?.Invoke(c);
			if (c is MonoBehaviour m && activeInHierarchy && !IsAsset) StandIn.Wake(m);
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			var c = comps.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
			// A missing component on a placeholder (from Resources.Load or LoadScene) is added and
			// returned; Unity's GetComponent never adds one and gives null.
			if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) c = AddComponent(type);
			return c;
		}
		public T[] GetComponentsInChildren<T>()
		{
			if (!activeInHierarchy) return new T[0];
			return comps.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
		}
		public void SendMessage(string methodName, object value = null)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (var m in comps.OfType<MonoBehaviour>().ToArray())
				{
					var mi = StandIn.Method(m.GetType(), methodName, value == null ? 0 : 1);
					if (mi == null) continue;
					found = true;
					StandIn.Invoke(m, mi, mi.GetParameters().Length == 1 ? new[] { value } : null);
				}
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// Matches the whole name only; Unity's Find also takes a path with '/' through the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => StandIn.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag nothing carries gives null, and so does one never defined, unlike Unity, which
		/// throws for an undefined tag.
		/// </summary>
		public static GameObject FindWithTag(string tag) => StandIn.Live().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentT;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root => parentT == null ? this : parentT.root;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			if (p == null && parentT != null) go.sceneId = parentT.root.gameObject.sceneId;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (was != go.activeInHierarchy) StandIn.Activate(go, !was);
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentT == null ? p : parentT.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m && m.awoken && go.activeInHierarchy && !destroyed) StandIn.Call(m, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) => StandIn.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName)
		{
			var mi = StandIn.Method(GetType(), methodName, 0);
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StandIn.StartCoroutine(this, (IEnumerator)StandIn.Invoke(this, mi, mi.GetParameters().Length == 1 ? new object[1] : null), methodName);
		}
		public void StopCoroutine(string methodName) => StandIn.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.method == methodName);
		public void StopCoroutine(IEnumerator routine) => StandIn.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.routine == routine);
		public void StopCoroutine(Coroutine routine) => StandIn.StopCoroutines(c => ReferenceEquals(c, routine));
		public void StopAllCoroutines() => StandIn.StopCoroutines(c => ReferenceEquals(c.owner, this));
		public void Invoke(string methodName, float time) => StandIn.invokes.Add((this, methodName, Time.now + time));
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
}
