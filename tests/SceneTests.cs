/*
 * Checks the scene layer with frames driven through StandIn: boot into MainScene, the escape-key
 * back handling of the popup stack and queue, the object pool's reuse of abandoned items, and the
 * per-clip channel cap for sounds. The constructor gives each test its own prefs file and a reset
 * state. Back presses Escape and runs one frame, so each popup close in these tests happens inside
 * that frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests
{
	public SceneTests()
	{
		// xUnit builds a new instance for each test, so this runs before every test.
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
	}

	static void Back()
	{
		StandIn.PressKey(KeyCode.Escape);
		StandIn.RunFrame();
	}

	[Fact]
	public void BootEntersMainSceneAndBackOpensExitPopupWhoseBackGivesStayToTheOpener()
	{
		SceneManager.LoadScene("MainScene");
		// The handler is added by hand to the loaded scene's root object.
		GameObject.Find("MainScene").AddComponent<MainSceneHandler>();
		StandIn.RunFrames(60);
		Assert.Equal("MainScene", Scene.CurrentScene().name);
		Assert.False(Scene.IsLocked);

		Back();
		Assert.Equal(new[] { "ExitPopup" }, Scene.OpenPopups);
		// The opener casts the result to EXIT_RESULT: a missing result would throw there.
		Back();
		Assert.Empty(Scene.OpenPopups);
		Assert.Equal("MainScene", Scene.CurrentScene().name);
	}

	[Fact]
	public void ShownPopupStacksOverQueuedOneAndTheNextQueuedOpensWhenNoneIsLeft()
	{
		// Back relies on escape events being enabled.
		Scene.EnableAndroidEscapeEvent = true;
		var results = new List<string>();
		// Each callback tags its result with the popup's name, and a null result prints "null".
		Action<object> log(string name) => r => results.Add(name + " " + (r ?? "null"));
		Scene.QueuePopup("GDPRPopup", null, log("GDPR"));
		Scene.QueuePopup("FeedBackPopup", null, log("FeedBack"));
		// Shown popups stack over the open queued one, while FeedBackPopup waits in the queue.
		Scene.ShowPopup("AlertPopup", null, log("Alert"));
		Assert.Equal(new[] { "GDPRPopup", "AlertPopup" }, Scene.OpenPopups);

		Back();
		Assert.Equal(new[] { "GDPRPopup" }, Scene.OpenPopups);
		Back();
		Assert.Equal(new[] { "FeedBackPopup" }, Scene.OpenPopups);
		Assert.True(Scene.IsPopupOpen("FeedBackPopup"));
		Back();
		// Alert and GDPR are closed by Back with null. FeedBack's handler passes False.
		Assert.Equal(new[] { "Alert null", "GDPR null", "FeedBack False" }, results);
		Assert.False(Scene.IsPopupOpen());
	}

	[Fact]
	public void PoolGivesTheSameInstanceBackAfterAbandonAndAbandoningTwiceIsHarmless()
	{
		var a = BMPool.GetItem<LineBursterBubbleHandler>("LineBursterBubble", null);
		StandIn.RunFrames(30);
		a.name = "renamed";
		BMPool.Abandon(a.gameObject);
		// The second Abandon of the same object changes nothing more.
		BMPool.Abandon(a.gameObject);
		Assert.False(a.gameObject.activeSelf);
		Assert.Empty(BMPool.GetUsingItems("LineBursterBubble"));

		var b = BMPool.GetItem<LineBursterBubbleHandler>("LineBursterBubble", null);
		var c = BMPool.GetItem<LineBursterBubbleHandler>("LineBursterBubble", null);
		// The abandoned instance is handed out first; the second request makes a new one.
		Assert.Same(a, b);
		Assert.NotSame(a, c);
		// OnEnable played the clip again from its start.
		Assert.Equal(0f, b.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		Assert.Equal(2, BMPool.GetUsingItems("LineBursterBubble").Count);
	}

	[Fact]
	public void ClipPlaysOnNoMoreChannelsThanItsCapUntilOneEnds()
	{
		// Caps this clip at one channel.
		BMSoundHelper.SetMaxChannelForClip("12_bubble bounce", 1);
		BMSoundHelper.Play("12_bubble bounce");
		// The clip already fills its one channel, so the BGM on channel 1 is refused.
		BMSoundHelper.PlayBGM("12_bubble bounce", 1, true);
		Assert.False(BMSound.Instance.bgm.ContainsKey(1));
		Assert.Equal(1, BMSound.Instance.Count("12_bubble bounce"));

		StandIn.RunFrames(60);
		Assert.False(BMSoundHelper.IsPlaying("12_bubble bounce"));
		BMSoundHelper.PlayBGM("12_bubble bounce", 1, true);
		// Playing the same BGM again on channel 1 takes no second channel.
		BMSoundHelper.PlayBGM("12_bubble bounce", 1, true);
		Assert.Equal("12_bubble bounce", BMSound.Instance.bgm[1].clip);
		Assert.Equal(1, BMSound.Instance.Count("12_bubble bounce"));
	}
}
