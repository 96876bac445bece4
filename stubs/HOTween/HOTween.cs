// Small working replacement of HOTween (Holoville.HOTween): the static entry points, parameters, enums and the frame runner.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseOutBack }
	public enum LoopType { Restart, Yoyo }
	public enum PathType { Linear, Curved, Curve = Curved }

	public static class HOTween
	{
		internal static List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
		static HOTweenRunner runner;

		internal static void Add(ABSTweenComponent c)
		{
			if (runner == null)
			{
				tweens.Clear();
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<HOTweenRunner>();
			}
			tweens.Add(c);
		}

		internal static void Update(float dt)
		{
			foreach (ABSTweenComponent c in tweens.ToArray())
				if (c.playing && tweens.Contains(c)) c.Advance(dt);
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener t = new Tweener(p_target, p_duration, p_parms, false);
			Add(t);
			return t;
		}

		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		// The given values are where the target starts; it tweens back to the values it has now.
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener t = new Tweener(p_target, p_duration, p_parms, true);
			Add(t);
			t.Goto(0);
			return t;
		}

		// A string names a tween's id, anything else a target (a sequence counts when one of its tweens has that target).
		static List<ABSTweenComponent> Filter(object p_target)
		{
			return tweens.FindAll(c => p_target is string ? c.id == (string)p_target : c.Linked(p_target));
		}

		// Jumps to the end and calls OnComplete (an endless loop cannot be completed).
		public static int Complete(object p_target)
		{
			int n = 0;
			foreach (ABSTweenComponent c in Filter(p_target))
				if (c.Complete()) n++;
			return n;
		}

		// Stops without completing.
		public static int Kill(object p_target)
		{
			List<ABSTweenComponent> list = Filter(p_target);
			foreach (ABSTweenComponent c in list) c.Kill();
			return list.Count;
		}

		public static bool IsTweening(object p_target)
		{
			return Filter(p_target).Exists(c => c.playing);
		}
	}

	public class TweenParms
	{
		internal List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float overshoot = 1.70158f;
		internal TweenDelegate.TweenCallback onStart, onComplete;

		public TweenParms Prop(string p_propName, object p_endVal) { props.Add(new KeyValuePair<string, object>(p_propName, p_endVal)); return this; }
		public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
		public TweenParms Ease(EaseType p_easeType, float p_overshoot) { ease = p_easeType; overshoot = p_overshoot; return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallback p_function) { onStart = p_function; return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
	}

	public class SequenceParms
	{
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onComplete;

		public SequenceParms Id(string p_id) { id = p_id; return this; }
		public SequenceParms Loops(int p_loops) { loops = p_loops; return this; }
		public SequenceParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	// The hidden object that advances every tween once a frame.
	internal class HOTweenRunner : MonoBehaviour
	{
		void Update() { HOTween.Update(Time.deltaTime); }
	}
}

namespace Holoville.HOTween.Core.Easing
{
	internal static class Ease
	{
		// t runs from 0 to 1; s is the overshoot of EaseOutBack.
		internal static float At(EaseType e, float t, float s)
		{
			switch (e)
			{
				case EaseType.EaseInSine: return 1 - (float)System.Math.Cos(t * System.Math.PI / 2);
				case EaseType.EaseInOutSine: return (1 - (float)System.Math.Cos(t * System.Math.PI)) / 2;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return t * (2 - t);
				case EaseType.EaseOutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
				default: return t;
			}
		}
	}
}
