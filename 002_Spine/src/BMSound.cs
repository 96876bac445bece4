using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What plays where: one clip per music channel, and the effects playing now. There is no audio
/// device, so an effect ends after OneShotTime. A clip never plays on more channels at once than
/// its cap; a further play is skipped.
/// </summary>
public class BMSound : SingletonMonoBehaviour<BMSound>
{
	public class Voice
	{
		public string clip;
		public float end;
	}

	public const float OneShotTime = 0.5f;
	public const float FadeTime = 0.5f;

	public bool warnOnSkip = true;
	public readonly Dictionary<int, Voice> bgm = new Dictionary<int, Voice>();
	public readonly List<Voice> effects = new List<Voice>();
	public readonly Dictionary<string, int> maxChannels = new Dictionary<string, int>();

	/// <summary>The voices sounding now, and except, a music channel's voice about to be replaced.</summary>
	public int Count(string clip, Voice except = null)
	{
		effects.RemoveAll(v => v.end <= Time.time);
		int n = effects.FindAll(v => v.clip == clip).Count;
		foreach (Voice v in bgm.Values)
			if (v != except && v.clip == clip && v.end > Time.time) n++;
		return n;
	}

	/// <summary>A new voice of clip, or null (skipped) when the clip is at its cap.</summary>
	public Voice Begin(string clip, bool loop, Voice replaced = null)
	{
		int max;
		if (maxChannels.TryGetValue(clip, out max) && Count(clip, replaced) >= max) {
			if (warnOnSkip) Debug.LogWarning("BMSound: skipped " + clip + ", already on " + max + " channel(s)");
			return null;
		}
		return new Voice { clip = clip, end = loop ? float.MaxValue : Time.time + OneShotTime };
	}
}
