// Stand-in for Unity's engine: camera, animator, particles, renderer, box collider, audio listener and physics rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 9, nearClipPlane = 0.3f;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		/// <summary>
		/// Falls back to any active Camera when none is tagged MainCamera; Unity's Camera.main
		/// gives null then.
		/// </summary>
		public static Camera main => (Camera)GameObject.FindWithTag("MainCamera")?.GetComponent(typeof(Camera)) ?? Object.FindObjectOfType<Camera>();
		float Unit => 2 * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / Unit + Screen.width / 2f, (w.y - c.y) / Unit + Screen.height / 2f, w.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
	}

	public class Animator : Behaviour
	{
		double start;
		public void Play(string stateName) { start = Time.now; }
		/// <summary>
		/// Length is fixed at 1 and normalizedTime is seconds since Play, whatever the state; Unity
		/// reads both from the playing clip.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = 1, normalizedTime = (float)(Time.now - start) };
	}

	public struct AnimatorStateInfo
	{
		public float length, normalizedTime;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;
		public Color startColor = Color.white;
		public void Play() { }
		public void Stop() { }
	}

	public class Material : Object { }

	public class Renderer : Component
	{
		public Material material;
		/// <summary>
		/// Zero-size box at the transform position, unlike Unity, whose bounds enclose the rendered
		/// mesh.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Component
	{
		public bool enabled = true;
		public Vector3 center, size = Vector3.one;
	}

	public class AudioListener : Behaviour { }

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			foreach (var box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled) continue;
				Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = box.transform.TransformPoint(box.center + Vector3.Scale(box.size / 2, new Vector3(i & 1, i >> 1 & 1, i >> 2 & 1) * 2 - Vector3.one));
					lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
					hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
				}
				float near = 0, far = float.MaxValue;
				for (int a = 0; a < 3 && near <= far; a++)
				{
					float o = ray.origin[a], d = ray.direction[a], l = lo[a], h = hi[a];
					if (Math.Abs(d) < 1e-8f) { if (o < l || o > h) near = float.MaxValue; continue; }
					float t1 = (l - o) / d, t2 = (h - o) / d;
					near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far) hits.Add(new RaycastHit { collider = box, distance = near });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
