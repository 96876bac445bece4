using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// A new temp prefs file per test, read after Reset, gives each test an empty device.
	/// </summary>
	static void FreshPrefs()
	{
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
	}

	[Fact]
	public void WalletCountsItemsReportsEachChangeAndLoadsBackWhatItSaved()
	{
		FreshPrefs();
		var changes = new List<(string, int)>();
		Action<InventoryItem, int> onChange = (item, count) => changes.Add((item.id, count));
		Wallet.itemChangedCallback += onChange;
		Wallet.Gain("bunnycoin", 100, "test");
		Wallet.Gain("adfree");
		Wallet.Use("bunnycoin", 30);
		Wallet.itemChangedCallback -= onChange;

		// The callback gets each item's count after the change, so using 30 of 100 reports 70.
		Assert.Equal(new[] { ("bunnycoin", 100), ("adfree", 1), ("bunnycoin", 70) }, changes);
		Assert.Equal(0, Wallet.GetItemCount("star"));
		Wallet.Save();
		// Reset drops the in-memory state, so the counts below come from what Save wrote.
		StandIn.Reset();
		Assert.Equal(70, Wallet.GetItemCount("bunnycoin"));
		// Coins are consumable and the ad-free item is not.
		Assert.Equal(new[] { ("bunnycoin", true), ("adfree", false) }, Wallet.inventory.Select(i => (i.id, i.consumable)));
	}

	[Fact]
	public void RecordSavedBySaveContextIsAttachedAgainAfterReload()
	{
		FreshPrefs();
		DataContainer<Data.Root>.SetPostfix("A");
		DataContainer<Data.Root>.Reload();
		var data = DataContainer<Data.Root>.Data;
		Assert.Equal((true, "NONE", false), (data.packages[1].levels[3].record.locked, data.userdata.record.superPackImpressionTime, data.options.record.notice));

		data.packages[1].levels[3].record.locked = false;
		data.packages[1].levels[3].record.starCount = 2;
		data.packages[1].levels[3].SaveContext();
		// Level 4 is changed without SaveContext, so the reload below loses it.
		data.packages[1].levels[4].record.isClear = true;
		StandIn.Reset();
		DataContainer<Data.Root>.Reload();

		var back = DataContainer<Data.Root>.Data.packages[1].levels;
		Assert.NotSame(data, DataContainer<Data.Root>.Data);
		Assert.Equal((false, 2), (back[3].record.locked, back[3].record.starCount));
		Assert.False(back[4].record.isClear);
	}

	[Fact]
	public void DirectorNumbersLevelsAcrossPackagesAndPicksTheLastUnlocked()
	{
		FreshPrefs();
		DataContainer<Data.Root>.SetPostfix("A");
		DataContainer<Data.Root>.Reload();
		Director.InitLevelNumber();
		var data = DataContainer<Data.Root>.Data;
		// Package 0 holds ten levels, so package 1 numbers its levels from 10 to 29.
		Assert.Equal((1, 10, 29), (data.packages[1].index, data.packages[1].levels[0].levelNumber, data.packages[1].levels[19].levelNumber));

		data.packages[0].record.locked = false;
		data.packages[1].record.locked = false;
		data.packages[1].levels[0].record.locked = false;
		data.packages[1].levels[1].record.locked = false;
		Director.SetCurrentLevel();
		Assert.Same(data.packages[1], data.currentPackage);
		// Of the unlocked levels, the last one, level 1 of package 1, becomes current.
		Assert.Same(data.packages[1].levels[1], data.currentLevel);
	}

	[Fact]
	public void DataFileOfEitherPostfixHoldsPlayableLevels()
	{
		foreach (string postfix in new[] { "A", "B" }) {
			DataContainer<Data.Root>.SetPostfix(postfix);
			DataContainer<Data.Root>.Reload();
			var data = DataContainer<Data.Root>.Data;
			var levels = data.packages.SelectMany(p => p.levels).ToArray();
			// Each postfix gives two packages holding thirty levels in all, plus 27 tutorial
			// levels.
			Assert.Equal((2, 30, 27), (data.packages.Length, levels.Length, data.tutorialLevels.Length));
			Assert.All(data.packages, p => Assert.Equal(Enumerable.Range(0, p.levels.Length), p.levels.Select(l => l.num)));
			Assert.All(levels, l => {
				var c = l.clearCondition;
				// Each level has exactly one clear goal, at least two colours and rising star
				// scores.
				Assert.Equal(1, new[] { c.isAllBurst, c.isBirdRescue, c.isGetCarrot, c.isKillWolf, c.isLeadTheDove }.Count(f => f));
				Assert.True(c.moveCount > 0 && l.boardCondition.color.Length >= 2);
				Assert.True(l.boardCondition.starScore[0] > 0 && l.boardCondition.starScore[0] < l.boardCondition.starScore[1] && l.boardCondition.starScore[1] < l.boardCondition.starScore[2]);
			});
		}
	}
}
