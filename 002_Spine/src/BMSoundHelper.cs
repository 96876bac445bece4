/*
 * Routes the game's sound calls to the BMSound singleton, which only tracks voices: every play
 * goes through Begin, so a clip at its cap is skipped, and stopping shortens a voice's end time
 * instead of removing it.
 */
using UnityEngine;

/// <summary>
/// The game's sound calls: effects by clip name, music on numbered channels.
/// </summary>
public static class BMSoundHelper
{
	/// <summary>The player's music setting, kept in PlayerPrefs.</summary>
	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("BMSound.EnableBGM", 1) == 1; }
		set { PlayerPrefs.SetInt("BMSound.EnableBGM", value ? 1 : 0); }
	}

	public static void Play(string clip, bool loop = false, float volume = 1f)
	{
		BMSound.Voice v = BMSound.Instance.Begin(clip, loop);
		if (v != null) BMSound.Instance.effects.Add(v);
	}

	public static void PlayBGM(string clip, int channel, bool loop, bool fadeIn = false)
	{
		BMSound.Voice old;
		BMSound.Instance.bgm.TryGetValue(channel, out old);
		// Passing the channel's current voice lets a clip replace itself: with a cap of 1,
		// replaying it on the same channel still succeeds.
		BMSound.Voice v = BMSound.Instance.Begin(clip, loop, old);
		if (v != null) BMSound.Instance.bgm[channel] = v;
	}

	public static void StopBGM(int channel, bool fade, float fadeTime)
	{
		BMSound.Voice v;
		// Mathf.Min never lengthens a voice; a fade keeps it sounding fadeTime seconds more.
		if (BMSound.Instance.bgm.TryGetValue(channel, out v))
			v.end = Mathf.Min(v.end, Time.time + (fade ? fadeTime : 0f));
	}

	public static void StopBGMAll(bool fade = false)
	{
		foreach (int channel in BMSound.Instance.bgm.Keys)
			StopBGM(channel, fade, BMSound.FadeTime);
	}

	public static bool IsPlaying(string clip)
	{
		return BMSound.Instance.Count(clip) > 0;
	}

	public static void SetMaxChannelForClip(string clip, int max)
	{
		BMSound.Instance.maxChannels[clip] = max;
	}
}
