/*
 * Drives the game host with scripted command strings ("press", "wait", touch, drag, release) and
 * checks the popups, scenes, records and wallet that result. Most tests start from Map, which
 * boots, marks level 1 cleared and today's reward claimed, lets a callback edit records, then
 * enters the world map. The static data root, PlayerPrefs, Wallet and the Scene popup stack carry
 * state across these steps, so records must be edited before the press that reads them. The last
 * two tests skip the host: they call handlers through Scene.Invoke and advance time with
 * StandIn.RunFrames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PriveLio;
using UnityEngine;
using Xunit;

// The level flow's popups, played through the host's loop; then the rules they rest on.
public class LevelFlowPopupTests
{
	/// <summary>
	/// The body runs on every access, so after SetPostfix or Reload this returns the current root,
	/// not the one loaded first.
	/// </summary>
	static Data.Root data => DataContainer<Data.Root>.Data;
	// A shot aimed by dx from straight up; the game ignores an aim the same as the last shot's.
	static string Shot(int dx = 0) => string.Format("touch 320 600;drag {0} 601;wait 5;release;wait 600", 320 + dx);

	/// <summary>
	/// Points prefs at a fresh temporary file before Reset, so keys such as REWARD_COUNT are not
	/// read from another test's file.
	/// </summary>
	static void FreshPrefs()
	{
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
	}

	// Boots and plays on to the world map: level 1 cleared, today's daily reward claimed.
	static GameHost Map(Action records = null)
	{
		// The 40-frame wait lets the title scene finish loading before prefs and records are
		// edited.
		var host = HostTests.Boot(new StringWriter());
		HostTests.Run(host, "wait 40");
		PlayerPrefs.SetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd"));
		PlayerPrefs.SetInt("DAILY_REWARD_INDEX", 0);
		data.packages[0].levels[0].record.isClear = true;
		// Runs after level 1 is marked clear and before Play is pressed, so its edits are in place
		// when the map reads the records.
		records?.Invoke();
		HostTests.Run(host, "press OnClickPlay;wait 120");
		return host;
	}

	// Taps the level on the map, its episode's level items being laid out in level order.
	static void Tap(GameHost host, Data.Level level)
	{
		// The item index is num plus one, so a level whose num is 0 is pressed as item 1.
		HostTests.Run(host, "press OnClick_Self " + (level.num + 1) + ";wait 30");
	}

	// Plays the level from its ready popup, past its ribbon and tutorial.
	static void Play(GameHost host, Data.Level level)
	{
		Tap(host, level);
		// After Play and 300 frames in the play scene, the first Close dismisses the ribbon and
		// the second dismisses the tutorial, each given 30 frames.
		HostTests.Run(host, "press OnClickPlay;wait 300;press OnClickClose;wait 30;press OnClickClose;wait 30");
	}

	// One shot clears it: a pair of colour 0 at the top, and colour 0 to shoot.
	static void OneShotBoard(Data.Level level)
	{
		// The pair sits at columns 5 and 6 of row 0, so one landed bubble of colour 0 makes three
		// of a colour.
		level.bubbles = new[] { new Data.Bubble { x = 5, y = 0, c = 0 }, new Data.Bubble { x = 6, y = 0, c = 0 } };
		// All three opening shooter colours are 0, so the first shot matches whichever comes
		// first.
		level.boardCondition.startColor = new[] { 0, 0, 0 };
	}

	/// <summary>
	/// Only active meshes count, so a popup's label is found even if an inactive mesh shares its
	/// name. First throws if none matches.
	/// </summary>
	static string Text(string name) => UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>().First(t => t.name == name && t.gameObject.activeInHierarchy).text;

	[Fact]
	public void ReadyPopupShowsTheMissionTakesTheWornCostumeAndAVideoAddsFiveMoves()
	{
		// costume03 is gained inside the records callback, so the ready popup lists it as
		// wearable.
		var host = Map(() => Wallet.Gain("costume03"));
		Tap(host, data.packages[0].levels[1]);
		Assert.Equal(("ReadyPopup", "Level 2", "Clear All the Bubbles!"), (Scene.OpenPopups.Single(), Text("levelNumber"), Text("missionText")));
		HostTests.Run(host, "press OnClickWear 3");
		// Pressing wear button 3 leaves the costume with index 2 "Wearing" and index 0 "Change".
		// Index 2 is the costumeIndex the puzzle reports below.
		Assert.Equal(new[] { "Change", "Wearing" }, UnityEngine.Object.FindObjectsOfType<Costume>().Where(c => c.index != 1 && c.index < 3).OrderBy(c => c.index).Select(c => c.buttonName.text));

		// Offline, the video only tells so; online it adds its moves.
		StandIn.InternetReachable = false;
		HostTests.Run(host, "press OnClickVideo");
		StandIn.InternetReachable = true;
		Assert.Equal(new[] { "ReadyPopup", "AlertPopup" }, Scene.OpenPopups);
		// OK closes the alert. The second video press adds five moves, so 20 moves become the 25
		// read in the play scene.
		HostTests.Run(host, "press OnClickOk;wait 30;press OnClickVideo;press OnClickPlay;wait 300");

		Assert.Equal(("PlayScene", "25", 2), (Scene.CurrentSceneName, Text("remainCount"), UnityEngine.Object.FindObjectOfType<PuzzleCtrl>().costumeIndex));
		// The hat's top half is in front of the shooter, as every costume's is.
		Assert.Equal("adv_bblbox_03_top", UnityEngine.Object.FindObjectOfType<PlaySceneHandler>().hatFront.spriteName);
	}

	[Fact]
	public void ClearSavesTheRecordAndItsPopupsReplayOrGoOnToTheMap()
	{
		// The one-shot board is set in the records callback, so level 2 loads it when played.
		var host = Map(() => OneShotBoard(data.packages[0].levels[1]));
		Play(host, data.packages[0].levels[1]);
		HostTests.Run(host, Shot());
		Assert.Equal(new[] { "ClearPopup" }, Scene.OpenPopups);
		var record = data.packages[0].levels[1].record;
		// The first clear with 3 stars pays all 3 into the wallet as "star" items.
		Assert.Equal((true, 3, 3), (record.isClear, record.starCount, Wallet.GetItemCount("star")));

		// Replay needs only one Close, since no ribbon or tutorial appears again here. Shot(-1)
		// aims differently from the last shot, which an identical aim would not repeat.
		HostTests.Run(host, "press OnClickReplay;wait 300;press OnClickClose;wait 30;" + Shot(-1));
		Assert.Equal(new[] { "ClearPopup" }, Scene.OpenPopups);
		HostTests.Run(host, "press OnClickNext;wait 300");

		// Only a first clear walks the character on to the next level's ready popup.
		Assert.Equal(("WorldMapScene", 0), (Scene.CurrentSceneName, Scene.OpenPopups.Count));
	}

	[Fact]
	public void NextAfterAFirstClearWalksOnToTheNextLevelsReadyPopup()
	{
		var host = Map(() => OneShotBoard(data.packages[0].levels[1]));
		Play(host, data.packages[0].levels[1]);
		HostTests.Run(host, Shot() + ";press OnClickNext;wait 300");

		// This clear is the first of level 2, so Next walks on to level 3's ready popup.
		Assert.Equal(("WorldMapScene", "ReadyPopup", "Level 3"), (Scene.CurrentSceneName, Scene.OpenPopups.Single(), Text("levelNumber")));
		Assert.False(data.packages[0].levels[2].record.locked);
	}

	[Fact]
	public void FailOffersAVideoContinueThenStopOpensFailPopupWhoseRetryReplays()
	{
		var host = HostTests.Boot(new StringWriter());
		HostTests.Run(host, "wait 40");
		// With one move, the first shot ends the level and offers ContinuePopup.
		data.packages[0].levels[0].clearCondition.moveCount = 1;
		HostTests.Run(host, HostTests.IntoLevel1 + ";" + Shot());
		Assert.Equal(new[] { "ContinuePopup" }, Scene.OpenPopups);

		// A tap on the popup does not reach the board behind it.
		HostTests.Run(host, Shot(10) + ";press OnClickVideo;wait 200");
		Assert.Equal(("5", 1), (Text("remainCount"), PlayerPrefs.GetInt("REWARD_COUNT")));
		// dx runs 10, 20 and on to 50, and the last board shot had dx 0, so each of the five moves
		// is a new aim that uses a move.
		for (int i = 1; i <= 5; i++)
			HostTests.Run(host, Shot(10 * i));
		// Closing the continue popup a second time stops the level and opens FailPopup.
		HostTests.Run(host, "press OnClickClose;wait 30");
		Assert.Equal(new[] { "FailPopup" }, Scene.OpenPopups);
		HostTests.Run(host, "press OnClickRetry;wait 300");

		// Retry reloads the level from its start: one move and a score of 0.
		Assert.Equal(("PlayScene", "1", "0"), (Scene.CurrentSceneName, Text("remainCount"), Text("scoreText")));
	}

	[Fact]
	public void BoosterWithAnEmptyWalletOpensTheStoreWhosePurchaseStaysUnpaid()
	{
		// Level 10 is unlocked in the records callback, so its ready popup offers boosters.
		var host = Map(() => data.packages[0].levels[9].record.locked = false);
		Play(host, data.packages[0].levels[9]);
		HostTests.Run(host, "press OnClickRainbow;wait 30");
		Assert.Equal(("ItemStorePopup", "Rainbow Paint"), (Scene.OpenPopups.Single(), Text("itemName")));

		HostTests.Run(host, "press OnClickBuy;wait 5");
		// The purchase does not complete here: the rainbow count stays 0, the store stays open and
		// the scene is not left locked.
		Assert.Equal(("ItemStorePopup", 0, false), (Scene.OpenPopups.Single(), Wallet.GetItemCount("rainbow"), Scene.IsLocked));
		HostTests.Run(host, "press OnClickClose;wait 30");
		Assert.Empty(Scene.OpenPopups);
	}

	[Fact]
	public void FiveMovesLeftShowsTheRibbonAndMoreBubblesAddsNoneUnpaid()
	{
		// Six moves, so one shot leaves exactly 5 and the ribbon appears.
		var host = Map(() => data.packages[0].levels[1].clearCondition.moveCount = 6);
		Play(host, data.packages[0].levels[1]);
		// The wait is cut to 60 frames so the ribbon is still open when its message is read.
		HostTests.Run(host, Shot().Replace("wait 600", "wait 60"));
		Assert.Equal(("MoveLeftRibbonPopup", "5 Moves Left!"), (Scene.OpenPopups.Single(), Text("message")));
		// The 200-frame wait lets the ribbon close before More Bubbles opens the store, whose Buy
		// adds nothing.
		HostTests.Run(host, "wait 200;press OnClickAddMove;wait 30;press OnClickBuy;wait 5;press OnClickClose;wait 30");

		Assert.Equal((0, "5"), (Scene.OpenPopups.Count, Text("remainCount")));
	}

	[Fact]
	public void Level1ShowsItsDemoThenItsArrowStepsInTurn()
	{
		var host = HostTests.Boot(new StringWriter());
		HostTests.Run(host, "wait 40;press OnClickPlay;wait 300");
		Assert.Equal("TutorialActionPopup", Scene.OpenPopups.Single());
		// The demo puzzle runs behind the action popup.
		Assert.True(UnityEngine.Object.FindObjectOfType<TutorialPuzzleCtrl>().gameObject.activeInHierarchy);
		var steps = new List<(string, int)>();
		for (int i = 0; i < 3; i++) {
			HostTests.Run(host, "press OnClickClose;wait 30");
			// After each Close, records the open popup names and how many arrow clones exist.
			steps.Add((string.Join(",", Scene.OpenPopups), UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == "arrow(Clone)")));
		}

		// Arrows drop from 2 to 1 as the tutorial steps, then both popup and arrows are gone.
		Assert.Equal(new[] { ("TutorialPopup", 2), ("TutorialPopup", 1), ("", 0) }, steps);
	}

	// A demo board's cells and the bubbles in them (type, colour); "dove" while the dove is at the top.
	static Dictionary<string, (int, int)> DemoCells(TutorialPuzzleCtrl demo)
	{
		// Reads the private grid field by reflection, so renaming that field breaks this helper.
		var grid = (BubbleHandler[,])typeof(TutorialPuzzleCtrl).GetField("grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(demo);
		var cells = new Dictionary<string, (int, int)>();
		// Keys are "x,y" and empty grid cells are skipped, so a cell that empties drops out of the
		// dictionary.
		foreach (var b in grid) if (b != null) cells[b.bubbleInfo.x + "," + b.bubbleInfo.y] = (b.bubbleInfo.t, b.bubbleInfo.c);
		// Only a dove parented to this demo's board counts, not one on the real board.
		var dove = UnityEngine.Object.FindObjectsOfType<BubbleHandler>().FirstOrDefault(b => b.name == "Dove" && b.transform.parent == demo.board.transform);
		// "At the top" means local y within 0.01 of 0. The (0, 0) value only marks that the dove
		// is there.
		if (dove != null && Mathf.Abs(dove.transform.localPosition.y) < 0.01f) cells["dove"] = (0, 0);
		return cells;
	}

	[Fact]
	public void EachLevelsDemoPopsOrMovesWhatItShows()
	{
		// By level: the cells its demo's shots pop or change (README: the demo boards), and the dove's flight.
		var shows = new Dictionary<int, string> {
			{ 1, "2,2 3,2" }, { 3, "4,2 5,2" }, { 4, "3,2" }, { 5, "3,2 3,1 3,0" }, { 6, "2,2 3,2" }, { 7, "3,2 5,4" }, { 8, "3,2" },
			{ 9, "3,2" }, { 10, "2,2 5,2" }, { 12, "3,2 3,1 4,0 dove" }, { 17, "3,2" }, { 20, "3,2" }, { 25, "1,3 2,3 4,3 5,3" }, { 30, "3,2 4,1 5,2" } };
		// Play numbers the levels and opens level 1; each level is then opened as its ready popup does.
		var log = new StringWriter();
		// The log is kept so the end can assert that no "Error" was written across all demos.
		var host = HostTests.Boot(log);
		HostTests.Run(host, "wait 40;press OnClickPlay;wait 60");
		var missed = new List<string>();
		foreach (var (number, cells) in shows) {
			// Numbers count across packages in order, so level 12 is the twelfth level overall,
			// not the twelfth of one package.
			data.currentLevel = data.packages.SelectMany(p => p.levels).ElementAt(number - 1);
			data.currentPackage = data.packages.First(p => p.levels.Contains(data.currentLevel));
			// Opens the play scene directly with no extra moves, skipping the ready popup.
			Scene.ChangeUnityScene("PlayScene", "PlayScene", new Dictionary<string, object> { { "isEdit", false }, { "addMoveCount", 0 } });
			// Waits up to 600 frames for the demo popup, then one more frame before the starting
			// board is read.
			for (int i = 0; i < 600 && !Scene.OpenPopups.Contains("TutorialActionPopup"); i++) host.Execute("wait 1");
			host.Execute("wait 1");
			var demo = UnityEngine.Object.FindObjectOfType<TutorialPuzzleCtrl>();
			var start = DemoCells(demo);
			var changed = new HashSet<string>();
			for (int i = 0; i < 420; i++) {
				host.Execute("wait 1");
				var now = DemoCells(demo);
				// Any key added, removed or changed against the start counts. Changes are unioned
				// over all 420 frames, so a cell that changes and changes back still counts.
				changed.UnionWith(start.Keys.Union(now.Keys).Where(k => !start.ContainsKey(k) || !now.ContainsKey(k) || start[k] != now[k]));
			}
			// Each expected cell not seen changing is reported as "level: cell", so one failure
			// lists every miss.
			missed.AddRange(cells.Split(' ').Where(c => !changed.Contains(c)).Select(c => number + ": " + c));
			host.Execute("press OnClickClose");
		}
		Assert.Empty(missed);
		Assert.DoesNotContain("Error", log.ToString());
	}

	[Fact]
	public void TheLevelMenuLeadsToTheExitPrompt()
	{
		var host = HostTests.Boot(new StringWriter());
		HostTests.Run(host, HostTests.IntoLevel1 + ";press OnClickMenu;wait 30");
		Assert.Equal("MenuPopup", Scene.OpenPopups.Single());
		// The menu opened inside a level shows its Exit button.
		Assert.True(UnityEngine.Object.FindObjectOfType<MenuPopupHandler>().btnExit.activeSelf);

		HostTests.Run(host, "press OnClickExit;wait 30");
		Assert.Equal("ExitPopup", Scene.OpenPopups.Single());
		HostTests.Run(host, "press OnClickOk;wait 120");
		Assert.Equal("WorldMapScene", Scene.CurrentSceneName);
	}

	[Fact]
	public void EpisodeUnlockWithTooFewStarsTellsHowManyMoreItNeeds()
	{
		var host = Map(() => {
			foreach (var l in data.packages[0].levels) l.record.isClear = true;
			// Package 0 is cleared with its reward taken, so the gate offers the next episode's
			// unlock.
			data.packages[0].record.isClear = data.packages[0].record.isGainReward = true;
			Wallet.Gain("star", 4);
		});
		HostTests.Run(host, "press OnClickGateUP;wait 30;press OnClickOk;wait 30");
		Assert.Equal(new[] { "EpisodeUnlockPopup", "NeedMoreStarPopup" }, Scene.OpenPopups);
		// Four stars held and 6 more needed means the unlock costs 10 stars.
		Assert.Equal("You need 6 more Stars!\nClear levels to earn Stars.", UnityEngine.Object.FindObjectOfType<NeedMoreStarPopupHandler>().message.text);
		HostTests.Run(host, "press OnClickOk;wait 30;press OnClickClose;wait 30");
		Assert.Empty(Scene.OpenPopups);

		// The locked episode's own map: its first level offers the same unlock.
		Scene.ChangeUnityScene("WorldMapScene2", "WorldMapScene", new object[] { 1, false, false, 0 });
		HostTests.Run(host, "wait 120");
		// The first level of package 1, tapped on its own map, shows the same unlock flow.
		Tap(host, data.packages[1].levels[0]);
		HostTests.Run(host, "press OnClickOk;wait 30");
		Assert.Equal(new[] { "EpisodeUnlockPopup", "NeedMoreStarPopup" }, Scene.OpenPopups);
		// Failing for stars leaves the episode locked.
		Assert.True(data.packages[1].record.locked);
	}

	[Fact]
	public void CheatsSwitchTheDataSetOnTheTitleAndOpenAnyLevelOnTheMap()
	{
		// Cheats are read from the environment at boot. The finally clears the variable even when
		// an assertion fails, so later boots run without cheats.
		Environment.SetEnvironmentVariable("GAME_CHEAT", "1");
		try {
			var host = HostTests.Boot(new StringWriter());
			HostTests.Run(host, "wait 40");
			var title = UnityEngine.Object.FindObjectOfType<MainSceneHandler>();
			Assert.True(title.btnDataSetB.activeSelf);
			HostTests.Run(host, "press OnClickDataSetB");
			// Data set B is loaded in place: its postfix is "B", level 1 allows 25 moves, and the
			// button to return to A appears.
			Assert.Equal(("B", 25, true), (DataContainer<Data.Root>.GetPostfix(), data.packages[0].levels[0].clearCondition.moveCount, title.btnDataSetA.activeSelf));

			// Set A is chosen again before Map, so the map below reads set A's data.
			HostTests.Run(host, "press OnClickDataSetA");
			host = Map();
			Tap(host, data.packages[0].levels[5]);
			Assert.Equal(("ReadyPopup", "Level 6"), (Scene.OpenPopups.Single(), Text("levelNumber")));
			// Opening level 6 by cheat marks all five levels before it cleared.
			Assert.All(data.packages[0].levels.Take(5), l => Assert.True(l.record.isClear));
		} finally {
			Environment.SetEnvironmentVariable("GAME_CHEAT", null);
		}
	}

	[Fact]
	public void VideoContinueStopsAtTheDailyCapAndCountsTowardIt()
	{
		FreshPrefs();
		RewardVideoAd.Init();
		// One view below the daily cap of 10, so one more video is allowed and the next is
		// refused.
		PlayerPrefs.SetInt("REWARD_COUNT", 9);
		var results = new List<object>();

		// Gone offline once the popup shows, the video button only tells so.
		Scene.QueuePopup("ContinuePopup", 0, r => results.Add(r));
		StandIn.RunFrames(30);
		StandIn.InternetReachable = false;
		Scene.Invoke(Scene.TopHandler, "OnClickVideo", null);
		StandIn.InternetReachable = true;
		Assert.Equal(new[] { "ContinuePopup", "AlertPopup" }, Scene.OpenPopups);
		// OK closes the alert and Close stops the continue. Clearing results keeps that STOP out
		// of the check.
		Scene.Invoke(Scene.TopHandler, "OnClickOk", null);
		Scene.Invoke(Scene.TopHandler, "OnClickClose", null);
		results.Clear();

		// The first round's video is allowed at count 9 and raises it to 10 (AD). The second round
		// is at the cap, so its Close gives STOP.
		for (int i = 0; i < 2; i++) {
			Scene.QueuePopup("ContinuePopup", 0, r => results.Add(r));
			StandIn.RunFrames(30);
			Scene.Invoke(Scene.TopHandler, "OnClickVideo", null);
			Scene.Invoke(Scene.TopHandler, "OnClickClose", null);
		}

		Assert.Equal(new object[] { ContinuePopupHandler.CONTINUEPOPUP_RESULT.AD, ContinuePopupHandler.CONTINUEPOPUP_RESULT.STOP }, results);
		Assert.Equal(10, PlayerPrefs.GetInt("REWARD_COUNT", 0));
	}

	[Fact]
	public void ClearRecordKeepsTheBestScoreAndStarsAndPaysOnlyNewStars()
	{
		FreshPrefs();
		// Reloads data set A so the record starts from the loaded file, not from earlier edits.
		DataContainer<Data.Root>.SetPostfix("A");
		DataContainer<Data.Root>.Reload();
		data.currentPackage = data.packages[0];
		data.currentLevel = data.packages[0].levels[0];
		var play = new GameObject("PlayScene").AddComponent<PlaySceneHandler>();
		// Binds the handler to the current level before OnClear is invoked.
		play.DoDataExchange();
		var records = new List<(int, int, int)>();

		// Traced: (500,2) stores 500, 2 stars and pays 2. (300,3) keeps 500, raises stars to 3 and
		// pays 1 more. (900,1) raises the best to 900, keeps 3 stars and pays nothing.
		foreach (var (score, star) in new[] { (500, 2), (300, 3), (900, 1) }) {
			Scene.Invoke(play, "OnClear", new object[] { new ScoreInfo { score = score, star = star } });
			var r = data.currentLevel.record;
			records.Add((r.bestScore, r.starCount, Wallet.GetItemCount("star")));
		}
		// Each clear queues its ribbon, which closes itself and queues ClearPopup behind the others.
		StandIn.RunFrames(3 * 150);

		Assert.Equal(new[] { (500, 2, 2), (500, 3, 3), (900, 3, 3) }, records);
		Assert.Equal(new[] { "ClearPopup" }, Scene.OpenPopups);
		// The popup shows the best score after all three clears, 900.
		Assert.Equal("Best 900", ((ClearPopupHandler)Scene.TopHandler).bestScore.text);
	}
}
