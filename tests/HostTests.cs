using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of the start, played through the host's own loop and commands.
public class HostTests
{
	// A fresh start of the program through the host: on the device whose PlayerPrefs file is prefsFile
	// (a new one when null), after prefs has written what the device already held.
	internal static GameHost Boot(TextWriter log = null, string prefsFile = null, Action prefs = null)
	{
		// Passing the same file again lets a test boot twice on one device.
		StandIn.PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
		// prefs runs after Reset and before Reload, so the game reads its values at start.
		prefs?.Invoke();
		if (log != null) Console.SetOut(log);
		// The session's statics as a new process holds them.
		DataContainer<Data.Root>.Reload();
		AutoSync.isFinish = false;
		Director.isShowReviewPopup = Director.isExposedRemoveAdsPopup = false;
		Director.interstitialCount = 0;
		PriveLio.Wallet.itemChangedCallback = null;
		// OnClosed is private, so it is cleared by reflection.
		typeof(PriveLio.Context.AdManager).GetField("OnClosed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var host = new GameHost(log ?? TextWriter.Null);
		host.Boot();
		return host;
	}

	internal static void Run(GameHost host, string script)
	{
		// Commands run in order, and Execute's result is ignored here.
		foreach (var line in script.Split(';')) host.Execute(line);
	}

	// Play from the title into level 1, past its ready ribbon and tutorials.
	internal const string IntoLevel1 = "wait 40;press OnClickPlay;wait 300;press OnClickClose;wait 30;press OnClickClose;wait 30;press OnClickClose;wait 30";

	/// <summary>
	/// Finds the first text mesh with that name; First throws when none exists.
	/// </summary>
	static string Text(string name) => UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().First(t => t.name == name).text;

	[Fact]
	public void BootShowsTheSplashThenTheTitle()
	{
		var host = Boot(new StringWriter());
		Assert.NotNull(GameObject.Find("1.Director"));
		Assert.NotNull(GameObject.Find("Loading_Splash"));
		Run(host, "wait 40");
		Assert.Null(GameObject.Find("Loading_Splash"));
		Assert.Equal("MainScene", Scene.CurrentSceneName);
		Assert.True(UnityEngine.Object.FindObjectOfType<MainSceneHandler>().form.activeSelf);
	}

	[Fact]
	public void PlayOpensLevel1UntilItIsClearedThenTheWorldMap()
	{
		var host = Boot(new StringWriter());
		Run(host, "wait 40;press OnClickPlay;wait 60");
		Assert.Equal("PlayScene", Scene.CurrentSceneName);
		// Level numbers count from 0, so 0 is the first level of package 0.
		Assert.Equal(0, DataContainer<Data.Root>.Data.currentLevel.levelNumber);

		host = Boot(new StringWriter());
		// With level 1 cleared, the same press goes to the world map instead.
		DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear = true;
		Run(host, "wait 40;press OnClickPlay;wait 60");
		Assert.Equal("WorldMapScene", Scene.CurrentSceneName);
	}

	[Fact]
	public void TheTitlesBackKeyAsksBeforeQuitting()
	{
		var log = new StringWriter();
		var host = Boot(log);
		Run(host, "wait 40;back;wait 20");
		Assert.Equal(new[] { "ExitPopup" }, Scene.OpenPopups);
		// A second back closes the popup without quitting.
		Run(host, "back;wait 5");
		Assert.Empty(Scene.OpenPopups);
		Assert.DoesNotContain("Application.Quit", log.ToString());
		// A third back reopens the popup, and its OK quits.
		Run(host, "back;wait 20");
		Assert.False(host.Execute("press OnClickOk"));
		Assert.Contains("Application.Quit", log.ToString());
	}

	[Fact]
	public void AShotPopsAMatchScoresAndUsesAMove()
	{
		var log = new StringWriter();
		var host = Boot(log);
		Run(host, "wait 40;press OnClickPlay;wait 150");
		Assert.Contains("ReadyRibbonPopup", Scene.OpenPopups);
		Run(host, "wait 150;press OnClickClose;wait 30;press OnClickClose;wait 30;press OnClickClose;wait 30");
		// Level 1 starts with score 0, mission text 32 and 20 moves.
		Assert.Equal(("0", "32", "20"), (Text("scoreText"), Text("missionText"), Text("remainCount")));

		// Touch, drag and release aim and fire one shot; the wait lets the match pop and the texts
		// settle.
		Run(host, "touch 320 600;drag 330 600;wait 5;release;wait 180");

		Assert.Equal("19", Text("remainCount"));
		Assert.True(int.Parse(Text("scoreText")) > 0);
		Assert.True(int.Parse(Text("missionText")) < 32);
	}

	[Fact]
	public void AButtonTakingItsItemGetsTheClickedItem()
	{
		var log = new StringWriter();
		var host = Boot(log, prefs: () => { PlayerPrefs.SetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd")); PlayerPrefs.SetInt("DAILY_REWARD_INDEX", 0); });
		Run(host, "wait 40");
		DataContainer<Data.Root>.Data.packages[0].levels[0].record.isClear = true;
		Run(host, "press OnClickPlay;wait 120;press LeftSideOpenAnimation;wait 60");
		Assert.True(UnityEngine.Object.FindObjectOfType<WorldMapSceneHandler>().isLeftSideOpened);
		// No "Error:" in the log shows the press ran the button method without a logged error.
		Assert.DoesNotContain("Error:", log.ToString());
	}

	[Fact]
	public void TheSwapButtonSwapsTheTwoShooters()
	{
		var host = Boot(new StringWriter());
		Run(host, IntoLevel1);
		var puzzle = UnityEngine.Object.FindObjectOfType<PuzzleCtrl>();
		// Swapping exchanges the two shooters' bubbles, checked by their c values.
		var (now, next) = (puzzle.shooter.bubbleInfo.c, puzzle.nextShooter.bubbleInfo.c);
		Run(host, "press OnClickBallChange;wait 60");
		Assert.Equal((next, now), (puzzle.shooter.bubbleInfo.c, puzzle.nextShooter.bubbleInfo.c));
	}

	[Fact]
	public void BackDuringPlayOffersRetryAndQuit()
	{
		var host = Boot(new StringWriter());
		Run(host, IntoLevel1 + ";touch 320 600;drag 330 600;wait 5;release;wait 180");
		Assert.Equal("19", Text("remainCount"));
		Run(host, "back;wait 20");
		Assert.Equal(new[] { "ExitPopup" }, Scene.OpenPopups);
		Run(host, "press OnClickRetry;wait 300");
		// Retry reloads level 1: the moves are back to 20 and the score to 0.
		Assert.Equal(("PlayScene", "20", "0"), (Scene.CurrentSceneName, Text("remainCount"), Text("scoreText")));
		// Past the ribbon and tutorials again, back and OK leave the level for the world map.
		Run(host, "press OnClickClose;wait 30;press OnClickClose;wait 30;press OnClickClose;wait 30;back;wait 20;press OnClickOk;wait 80");
		Assert.Equal("WorldMapScene", Scene.CurrentSceneName);
	}
}
