/*
 * Checks the reward-video daily cap kept in PlayerPrefs, and Facebook cloud sync, where a saved
 * package record is merged back into worse local records. Each test gets its own prefs file
 * through the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	public ServicesTests()
	{
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
	}

	[Fact]
	public void ContinueVideosStopAtTenADayOnlyContinueViewsCountAndANewDayStartsAfresh()
	{
		RewardVideoAd.Init();
		var watched = new List<bool>();
		for (int i = 0; i < 10; i++) {
			Assert.True(RewardVideoAd.IsPossibleToContinueShowVideo());
			// Each view marked as a continue raises REWARD_COUNT by one, to 10 after the loop.
			RewardVideoAd.ShowVideo(true, watched.Add);
		}
		Assert.False(RewardVideoAd.IsPossibleToContinueShowVideo());
		// A view not marked as a continue is still watched, but REWARD_COUNT does not rise: 10
		// counted, 11 watched.
		RewardVideoAd.ShowVideo(false, watched.Add);
		Assert.Equal((10, 11), (PlayerPrefs.GetInt("REWARD_COUNT"), watched.FindAll(w => w).Count));

		// A REWARD_DATE from yesterday makes the next check start a new day and reset the count to
		// 0.
		PlayerPrefs.SetString("REWARD_DATE", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd 00:00:00"));
		Assert.True(RewardVideoAd.IsPossibleToContinueShowVideo());
		Assert.Equal(0, PlayerPrefs.GetInt("REWARD_COUNT"));
	}

	[Fact]
	public void CloudSyncBringsBackTheBetterOfSavedAndLocalProgress()
	{
		// A new directory per run, so the sync store starts empty.
		Environment.SetEnvironmentVariable("PLAYTOMIC_DIR", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		DataContainer<Data.Root>.SetPostfix("A");
		DataContainer<Data.Root>.Reload();
		var package = DataContainer<Data.Root>.Data.packages[0];
		var levels = package.levels;
		FB.LogInWithReadPermissions();
		bool login = false;
		FacebookSync.LogIn(ok => login = ok);
		Assert.True(login);

		package.record.locked = false;
		package.record.isClear = true;
		levels[0].record.locked = false;
		levels[0].record.isClear = true;
		levels[0].record.starCount = 3;
		levels[0].record.bestScore = 5000;
		// Saves the good record: level 1 clear, 3 stars, 5000.
		FacebookSync.SavePackageLevelClearInfo(package);

		package.record.isClear = false;
		levels[0].record.isClear = false;
		levels[0].record.starCount = 1;
		levels[0].record.bestScore = 100;
		levels[1].record.locked = false;
		levels[1].record.starCount = 2;
		SYNC_MESSAGE result = SYNC_MESSAGE.FAIL;
		FacebookSync.SyncPackageLevelClearInfo(package, (message, p) => result = message);
		FB.LogOut();

		Assert.Equal(SYNC_MESSAGE.SUCCESS_CHANGED, result);
		// Level 1 gets the saved values back, and level 2 keeps its local 2 stars.
		Assert.Equal((false, true, 3, 5000), (levels[0].record.locked, levels[0].record.isClear, levels[0].record.starCount, levels[0].record.bestScore));
		Assert.Equal((false, 2), (levels[1].record.locked, levels[1].record.starCount));
		Assert.True(package.record.isClear);
	}
}
