using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelFlowPopupTests
{
	static void FreshPrefs()
	{
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
	}

	[Fact]
	public void VideoContinueStopsAtTheDailyCapAndCountsTowardIt()
	{
		FreshPrefs();
		RewardVideoAd.Init();
		PlayerPrefs.SetInt("REWARD_COUNT", 9);
		var results = new System.Collections.Generic.List<object>();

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
		DataContainer<Data.Root>.SetPostfix("A");
		DataContainer<Data.Root>.Reload();
		var data = DataContainer<Data.Root>.Data;
		data.currentPackage = data.packages[0];
		data.currentLevel = data.packages[0].levels[0];
		var play = new GameObject("PlayScene").AddComponent<PlaySceneHandler>();
		float sizeX = Coordinate.sizeX, sizeY = Coordinate.sizeY;
		play.DoDataExchange();
		// The board's cell size is a static the other tests read.
		Coordinate.sizeX = sizeX;
		Coordinate.sizeY = sizeY;
		var records = new System.Collections.Generic.List<(int, int, int)>();

		foreach (var (score, star) in new[] { (500, 2), (300, 3), (900, 1) }) {
			Scene.Invoke(play, "OnClear", new object[] { new ScoreInfo { score = score, star = star } });
			var r = data.currentLevel.record;
			records.Add((r.bestScore, r.starCount, PriveLio.Wallet.GetItemCount("star")));
		}
		// Each clear queues its ribbon, which closes itself and queues ClearPopup behind the others.
		StandIn.RunFrames(3 * 150);

		Assert.Equal(new[] { (500, 2, 2), (500, 3, 3), (900, 3, 3) }, records);
		Assert.Equal(new[] { "ClearPopup" }, Scene.OpenPopups);
		Assert.Equal("Best 900", ((ClearPopupHandler)Scene.TopHandler).bestScore.text);
	}
}
