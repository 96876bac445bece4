// Small working replacement of HOTween (Holoville.HOTween): tweeners and sequences, played over the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public abstract class ABSTweenComponent
	{
		internal string id;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onStart, onComplete;
		internal bool playing, started, complete, killed;
		internal float elapsed;

		internal abstract float Duration { get; }
		internal abstract bool Linked(object target);
		internal abstract bool Dead { get; }
		internal abstract void Render(float t);
		internal virtual void Rewind() { }

		internal void Goto(float t)
		{
			if (!started) { started = true; if (onStart != null) onStart(); }
			Render(t);
		}

		float Pos(int n, float t) { return loopType == LoopType.Yoyo && n % 2 == 1 ? Duration - t : t; }

		internal void Advance(float dt)
		{
			if (Dead) { Kill(); return; }
			elapsed += dt;
			float d = Duration;
			if (d <= 0 || loops >= 0 && elapsed >= d * loops) { Finish(); return; }
			int n = (int)(elapsed / d);
			if (n != loop)
			{
				Goto(Pos(loop, d));
				if (loopType == LoopType.Restart) Rewind();
				loop = n;
			}
			Goto(Pos(n, elapsed - n * d));
		}

		void Finish()
		{
			Goto(Pos(Math.Max(loops - 1, 0), Duration));
			complete = true;
			HOTween.tweens.Remove(this);
			if (onComplete != null) onComplete();
		}

		internal bool Complete()
		{
			if (loops < 0 || complete || killed) return false;
			if (!Dead) Finish();
			return true;
		}

		public void Play() { if (!killed) playing = true; }

		public void Kill() { killed = true; playing = false; HOTween.tweens.Remove(this); }

		public IEnumerator WaitForCompletion()
		{
			while (!complete && !killed) yield return null;
		}
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly float duration;
		readonly bool isFrom;
		readonly EaseType ease;
		readonly float overshoot;
		readonly List<KeyValuePair<MemberInfo, ABSTweenPlugin>> props = new List<KeyValuePair<MemberInfo, ABSTweenPlugin>>();
		bool inited;

		internal Tweener(object p_target, float p_duration, TweenParms p_parms, bool p_isFrom)
		{
			target = p_target;
			duration = p_duration;
			isFrom = p_isFrom;
			playing = true;
			ease = p_parms.ease;
			overshoot = p_parms.overshoot;
			onStart = p_parms.onStart;
			onComplete = p_parms.onComplete;
			foreach (KeyValuePair<string, object> p in p_parms.props)
			{
				MemberInfo m = Array.Find(target.GetType().GetMember(p.Key, BindingFlags.Public | BindingFlags.Instance), x => x is PropertyInfo || x is FieldInfo);
				if (m == null) { UnityEngine.Debug.Log("HOTween: " + target.GetType().Name + " has no " + p.Key); continue; }
				props.Add(new KeyValuePair<MemberInfo, ABSTweenPlugin>(m, p.Value as ABSTweenPlugin ?? new PlugValue(p.Value)));
			}
		}

		internal override float Duration { get { return duration; } }
		internal override bool Linked(object t) { return target == t; }
		internal override bool Dead { get { return target is UnityEngine.Object && (UnityEngine.Object)target == null; } }

		internal override void Render(float t)
		{
			if (Dead) return;
			foreach (KeyValuePair<MemberInfo, ABSTweenPlugin> p in props)
			{
				PropertyInfo pi = p.Key as PropertyInfo;
				FieldInfo fi = p.Key as FieldInfo;
				if (!inited) p.Value.Init(pi != null ? pi.GetValue(target) : fi.GetValue(target), isFrom);
				float f = Core.Easing.Ease.At(p.Value.ease ?? ease, duration > 0 ? t / duration : 1, overshoot);
				if (pi != null) pi.SetValue(target, p.Value.At(f)); else fi.SetValue(target, p.Value.At(f));
			}
			inited = true;
		}
	}

	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();
		float duration, prev;

		public Sequence() : this(new SequenceParms()) { }

		public Sequence(SequenceParms p_parms)
		{
			id = p_parms.id;
			loops = p_parms.loops;
			loopType = p_parms.loopType;
			onComplete = p_parms.onComplete;
			HOTween.Add(this);
		}

		public float Append(ABSTweenComponent p_twMember) { return Insert(duration, p_twMember); }

		public float AppendInterval(float p_duration) { return duration += p_duration; }

		// The member leaves HOTween's own list: from now on only this sequence plays it.
		public float Insert(float p_time, ABSTweenComponent c)
		{
			HOTween.tweens.Remove(c);
			int i = items.FindLastIndex(x => x.Key <= p_time) + 1;
			items.Insert(i, new KeyValuePair<float, ABSTweenComponent>(p_time, c));
			duration = Math.Max(duration, p_time + c.Duration);
			return duration;
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			Insert(p_time, new Tweener(null, 0, new TweenParms().OnComplete(p_callback), false));
		}

		internal override float Duration { get { return duration; } }
		internal override bool Linked(object t) { return items.Exists(x => x.Value.Linked(t)); }
		internal override bool Dead { get { return items.Exists(x => x.Value.Dead); } }

		internal override void Rewind()
		{
			prev = 0;
			foreach (KeyValuePair<float, ABSTweenComponent> x in items) x.Value.complete = false;
		}

		// Members whose time span the step from the last position to t crosses are set, in time order
		// (reversed when going back), so each property ends at the latest member's value.
		internal override void Render(float t)
		{
			bool fwd = t >= prev;
			float lo = Math.Min(prev, t), hi = Math.Max(prev, t);
			prev = t;
			for (int k = 0; k < items.Count; k++)
			{
				KeyValuePair<float, ABSTweenComponent> x = items[fwd ? k : items.Count - 1 - k];
				ABSTweenComponent c = x.Value;
				if (x.Key > hi || x.Key + c.Duration < lo) continue;
				float local = Math.Clamp(t - x.Key, 0, c.Duration);
				c.Goto(local);
				if (fwd && local >= c.Duration && !c.complete)
				{
					c.complete = true;
					if (c.onComplete != null) c.onComplete();
				}
			}
		}
	}
}
