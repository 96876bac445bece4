/*
 * Drives the game from its title through to the world map and checks the popups it raises, the
 * prefs and records they write, and the wallet they change. Most tests go through EnterMap. Until
 * then escapes queued popups down to the one under test. Press calls a handler method by name on
 * the top handler or a given object. Tap sends a press command through the host for buttons the
 * game laid out. Both wait 30 frames afterwards. The host and the data root are static, so
 * EnterMap must run before Tap.
 */
using System;
using System.IO;
using System.Linq;
using PriveLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldMapPopupTests
{
	/// <summary>
	/// Expression-bodied, so DataContainer is read on every access and records written after a boot
	/// go to whatever root it holds then.
	/// </summary>
	static Data.Root data => DataContainer<Data.Root>.Data;
	static GameHost host;

	// Boots from the title and plays on to the world map, as a player would: prefs before the boot,
	// records before Play.
	static void EnterMap(Action prefs = null, Action records = null)
	{
		// The test's prefs action is invoked after the two defaults below, so its values overwrite
		// them before the game reads them.
		host = HostTests.Boot(prefs: () => {
			// The daily reward of today is claimed, unless a test says otherwise.
			PlayerPrefs.SetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd"));
			PlayerPrefs.SetInt("DAILY_REWARD_INDEX", 0);
			prefs?.Invoke();
		});
		StandIn.RunFrames(60);
		// Every entry starts with the first level of the first episode cleared; a test's records
		// action runs after this and can add more.
		data.packages[0].levels[0].record.isClear = true;
		records?.Invoke();
		Press("OnClickPlay");
		StandIn.RunFrames(60);
	}

	static void Press(string button, MonoBehaviour target = null)
	{
		target = target ?? Scene.TopHandler;
		// Tries the method first with no arguments, then with one null argument, so handlers with
		// either signature can be pressed; the assert message is the button name, so a failure
		// says which method was not found.
		Assert.True(Scene.Invoke(target, button, null) || Scene.Invoke(target, button, new object[] { null }), button);
		StandIn.RunFrames(30);
	}

	// Taps the n-th of the buttons the game laid out (the cards, the minimap items), through the host.
	static void Tap(string button, int n)
	{
		// For example, Tap("OnClickWear", 3) sends "press OnClickWear 3".
		host.Execute("press " + button + " " + n);
		StandIn.RunFrames(30);
	}

	/// <summary>
	/// Returns the first active object of type T, or null when none is loaded.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// Backs out of the popups queued on entry (a weekend's pack, the daily reward) down to name.
	static void Until(string name)
	{
		// At most six rounds: escape only while a popup is open, then wait 200 frames for the next
		// queued popup to appear. With name null, the loop ends once no popup is open, since
		// LastOrDefault of an empty list is null.
		for (int i = 0; i < 6 && Scene.OpenPopups.LastOrDefault() != name; i++) {
			if (Scene.IsPopupOpen())
				Press("OnEscape");
			StandIn.RunFrames(200);
		}
		// Fails if six rounds did not bring the named popup to the top.
		Assert.Equal(name, Scene.OpenPopups.LastOrDefault());
	}

	/// <summary>
	/// Trace of the first row: the streak started 2 days ago with index 1 claimed. Day 2 is due and
	/// shows as "Day 3", the index becomes 2, and REWARD_START stays two days back.
	/// </summary>
	[Theory]
	[InlineData(2, 1, 2)]	// the third day of a streak
	[InlineData(3, 1, 0)]	// a day skipped: the streak restarts today
	[InlineData(7, 6, 0)]	// the week is over: it restarts
	public void DailyRewardPaysTheStreaksDayAndRecordsItClaimed(int startedDaysAgo, int claimed, int day)
	{
		EnterMap(() => {
			PlayerPrefs.SetString("REWARD_START", DateTime.Today.AddDays(-startedDaysAgo).ToString("yyyy/MM/dd"));
			PlayerPrefs.SetInt("DAILY_REWARD_INDEX", claimed);
		});
		Until("DailyPopup");
		// The day is counted from zero, but the popup shows it counting from one.
		Assert.Equal("Day " + (day + 1), Find<DailyPopupHandler>().dayText.text);

		int coins = Wallet.GetItemCount("bunnycoin");
		Press("OnClickClaim");
		Press("OnClickClaim");

		Assert.Empty(Scene.OpenPopups);
		Assert.Equal(day, PlayerPrefs.GetInt("DAILY_REWARD_INDEX"));
		// REWARD_START ends up today minus the claimed day, so a restarted streak (day 0) starts
		// today.
		Assert.Equal(DateTime.Today.AddDays(-day), DateTime.Parse(PlayerPrefs.GetString("REWARD_START")));
		Assert.Equal(coins + new DailyItem(day).GetRewardCount(), Wallet.GetItemCount("bunnycoin"));
	}

	[Fact]
	public void ReviewPromptRatesOnceWhenTheSecondEpisodeOpens()
	{
		EnterMap(records: () => data.packages[1].record.locked = false);
		StandIn.RunFrames(120);
		Until("HavingFunPopup");

		// The first Rate swaps the prompt for RatePopup, and the second replaces that with
		// HavingFunCompletePopup.
		Press("OnClickRate");
		Assert.Equal(new[] { "RatePopup" }, Scene.OpenPopups);
		Press("OnClickRate");
		Assert.Equal(new[] { "HavingFunCompletePopup" }, Scene.OpenPopups);
		Press("OnClickOk");

		Assert.Empty(Scene.OpenPopups);
		Assert.True(data.tutorialdata.record.isOpendReview);
	}

	[Fact]
	public void EpisodeRewardIsDoubledByAVideoOnlineThenOpensTheNextEpisodesUnlock()
	{
		EnterMap(records: () => {
			foreach (var l in data.packages[0].levels) l.record.isClear = true;
			data.packages[0].record.isClear = true;
		});
		Until("RewardPopup");
		// With no connection, the video press raises an alert over RewardPopup instead of paying;
		// reachability is restored before the retry.
		StandIn.InternetReachable = false;
		Press("OnClickRewardVideo");
		StandIn.InternetReachable = true;
		Assert.Equal(new[] { "RewardPopup", "AlertPopup" }, Scene.OpenPopups);
		Press("OnClickOk");

		Press("OnClickRewardVideo");
		Press("OnClickOk");
		StandIn.RunFrames(200);
		// The doubled reward leaves exactly 200 coins and marks the episode's reward as taken.
		Assert.Equal((200, true), (Wallet.GetItemCount("bunnycoin"), data.packages[0].record.isGainReward));
		Assert.Equal(new[] { "EpisodeUnlockPopup" }, Scene.OpenPopups);
	}

	[Fact]
	public void ReviewPromptIsAllowedTwiceADay()
	{
		// A fresh, uniquely named prefs file keeps earlier tests' REVIEW_TIME and counts out of
		// this one.
		StandIn.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		StandIn.Reset();
		// Three checks in one day give true, true, false; moving REVIEW_TIME back a day allows it
		// again.
		var allowed = Enumerable.Range(0, 3).Select(i => Director.IsValidReviewPopup()).ToList();
		PlayerPrefs.SetString("REVIEW_TIME", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd"));
		allowed.Add(Director.IsValidReviewPopup());

		Assert.Equal(new[] { true, true, false, true }, allowed);
	}

	[Theory]
	[InlineData(13, null, true, true)]	// 12 hours after install: offered, with its popup
	[InlineData(11, null, false, false)]	// too early
	[InlineData(13, 47, true, false)]	// within its 2 days: shown, no popup again
	[InlineData(13, 49, false, false)]	// its 2 days are over
	public void BeginnerPackShowsFromHalfADayAfterInstallForTwoDays(int installedHoursAgo, int? shownHoursAgo, bool shown, bool popup)
	{
		// Trace of row (13, 47): installed 13 hours ago and first shown 47 hours ago, within its
		// 48, so the badge shows but the popup is not raised again.
		EnterMap(() => PlayerPrefs.SetString("INSTALL_TIME", DateTime.Now.AddHours(-installedHoursAgo).ToString("yyyy/MM/dd HH:mm:ss")), () => {
			if (shownHoursAgo != null)
				data.userdata.record.beginnerPackImpressionTime = DateTime.Now.AddHours(-shownHoursAgo.Value).ToString("yyyy/MM/dd HH:mm:ss");
		});

		Assert.Equal(shown, Find<WorldMapSceneHandler>().beginnerPack.activeSelf);
		Assert.Equal(popup, Scene.OpenPopups.FirstOrDefault() == "SpecialSalePopup" && Find<SpecialSalePopupHandler>().title.text == "Beginner Pack");
	}

	[Fact]
	public void ShopOffersStayUnboughtAndTheRouletteCountsItsSpin()
	{
		EnterMap();
		Until(null);
		var map = Find<WorldMapSceneHandler>();
		// Total count of every inventory item, compared after both offers are closed to show
		// nothing was granted.
		int items = Wallet.inventory.Sum(i => Wallet.GetItemCount(i.id));

		Press("OnClickSuperPack", map);
		Press("OnClickBuy");
		Assert.Equal(new[] { "SpecialSalePopup" }, Scene.OpenPopups);
		Press("OnClickClose");
		Press("OnClickSubscription", map);
		Press("OnClickBuy");
		Assert.Equal(new[] { "SubscriptionPopup" }, Scene.OpenPopups);
		Press("OnClickClose");
		Assert.Equal(items, Wallet.inventory.Sum(i => Wallet.GetItemCount(i.id)));

		Press("OnClickRoulette", map);
		Press("OnClickSpin");
		StandIn.RunFrames(150);
		// After the spin settles, the success popup sits above the roulette.
		Assert.Equal(new[] { "ItemRoulettePopup", "RewardSuccessPopup" }, Scene.OpenPopups);
		Assert.Equal(1, data.userdata.record.rouletteCount);
		Assert.True(Wallet.inventory.Sum(i => Wallet.GetItemCount(i.id)) > items);
	}

	[Theory]
	[InlineData(1, "1.0.0", "star", 50)]
	[InlineData(2, "1.1.7", "bunnycoin", 2000)]
	[InlineData(2, "1.1.6", "bunnycoin", 200)]	// installed before the price rose
	public void CostumeCardCostsItsPriceAndIsWornOnceBought(int index, string installVersion, string currency, int price)
	{
		EnterMap(() => {
			PlayerPrefs.SetString("INSTALL_TIME", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			PlayerPrefs.SetString("INSTALL_VERSION", installVersion);
		});
		Until(null);
		var settings = Find<SettingOverlayHandler>();
		Press("OnClickCostume", settings);
		var card = UnityEngine.Object.FindObjectsOfType<Costume>().Single(c => c.index == index);
		// One short of the price, so the first Buy leaves BuyingCostumePopup open; adding one
		// makes the price exact and the wallet ends at zero.
		Wallet.Gain(currency, price - 1);

		// The laid-out wear buttons are tapped at index + 1.
		Tap("OnClickWear", index + 1);
		Press("OnClickBuy");
		Assert.Equal("BuyingCostumePopup", Scene.OpenPopups.Single());
		Wallet.Gain(currency, 1);
		Press("OnClickBuy");

		Assert.Empty(Scene.OpenPopups);
		// The currency is spent to zero, one of the card's item is held, and its index is the
		// selected costume.
		Assert.Equal((0, 1, index), (Wallet.GetItemCount(currency), Wallet.GetItemCount(card.key), data.userdata.record.selectedCostume));
	}

	[Fact]
	public void SettingsTurnMusicAndNoticesAndOpenTheLikeAndPrivacyPopups()
	{
		EnterMap();
		Until(null);
		var settings = Find<SettingOverlayHandler>();
		// The music setting is static, so it is restored at the end to keep it from leaking into
		// later tests.
		bool music = BMSoundHelper.EnableBGM;
		int coins = Wallet.GetItemCount("bunnycoin");

		Press("OnClickBgm", settings);
		Press("OnClickNotice", settings);
		Press("OnClickFacebookLike", settings);
		Press("OnClickOpenLike");
		Assert.Equal(new[] { "FacebookResultPopup" }, Scene.OpenPopups);
		Press("OnClosePopup");
		Press("OnClickPrivacy", settings);
		Assert.Equal(new[] { "GDPRPopup" }, Scene.OpenPopups);

		// Liking pays 40 coins.
		Assert.Equal((!music, true, coins + 40), (BMSoundHelper.EnableBGM, data.options.record.notice, Wallet.GetItemCount("bunnycoin")));
		Assert.False(settings.btnFacebookLike.activeSelf);
		BMSoundHelper.EnableBGM = music;
	}

	[Fact]
	public void MinimapTakesThePlayerToAnotherEpisode()
	{
		// Episode 2 is open and reviewed (no review prompt over the map).
		EnterMap(records: () => { data.packages[1].record.locked = false; data.tutorialdata.record.isOpendReview = true; });
		Until(null);
		Press("OnClickMinimap", Find<SettingOverlayHandler>());
		Tap("OnClickButton", 1);
		StandIn.RunFrames(60);

		// The episode shown is the current one, whose levels the map lays out.
		Assert.Equal(("WorldMapScene", 0, 0), (Scene.CurrentSceneName, WorldMapSceneHandler.packageIndex, data.currentPackage.index));
		// The Unity scene actually loaded is WorldMapScene2, while the game's own scene name stays
		// WorldMapScene.
		Assert.Equal("WorldMapScene2", SceneManager.GetActiveScene().name);
	}
}
