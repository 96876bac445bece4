using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Facebook.Unity;
using PriveLio;
using UnityEngine;
using Xunit;

// The jobs that reach outside services, booted through the host on their stand-ins.
public class ServiceJobsTests : IDisposable
{
	// The sign-in and the store page stay behind in the stand-ins for the next test.
	public void Dispose()
	{
		// xUnit disposes each test's instance after that test, so every test starts signed out and
		// with no store page directory.
		FB.LogOut();
		StandIn.WwwDir = null;
	}

	/// <summary>
	/// A single new folder for the run, made when the class is first used; all prefs files and
	/// score folders go under it, so tests must use distinct names to stay apart.
	/// </summary>
	static readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

	// A fresh start of the program on a device whose PlayerPrefs file is prefs.
	static GameHost Boot(string prefs)
	{
		// The same prefs name leads to the same file, which is how a test restarts one device.
		var host = HostTests.Boot(prefsFile: Path.Combine(temp, prefs + ".json"));
		host.Execute("wait 120");
		return host;
	}

	// Into a level, as the world map's ready popup starts it.
	static void Play(GameHost host, Data.Level level)
	{
		Director.InitLevelNumber();
		// First throws if no package holds the level.
		DataContainer.Data.currentPackage = DataContainer.Data.packages.First(p => p.levels.Contains(level));
		DataContainer.Data.currentLevel = level;
		Scene.ChangeUnityScene("PlayScene", "PlayScene", new Dictionary<string, object> { { "isEdit", false }, { "addMoveCount", 0 } });
		host.Execute("wait 600");
	}

	[Fact]
	public void CloudSaveOfOneRunComesBackOnTheNextInstall()
	{
		// The cloud scores live under this folder rather than in the prefs, so a boot with a new
		// prefs file still finds them.
		Environment.SetEnvironmentVariable("PLAYTOMIC_DIR", Path.Combine(temp, "playtomic"));
		FB.LogInWithReadPermissions();
		StandIn.PrefsFile = Path.Combine(temp, "first.json");
		Wallet.Gain("adfree");
		// Saved into first.json before the boot, so the ad-free item is part of what the run
		// uploads.
		Wallet.Save();
		var host = Boot("first");
		// Episode 1 played up to its last level, which the player now clears.
		var p0 = DataContainer.Data.packages[0];
		p0.record.locked = false;
		foreach (var level in p0.levels)
			level.record = new Data.LevelRecord { locked = false, isClear = level.num < 9, starCount = 2, bestScore = 500 };
		Play(host, p0.levels[9]);
		UnityEngine.Object.FindObjectOfType<PuzzleCtrl>().onPuzzleClear(new ScoreInfo { score = 900, star = 3 });

		Boot("second");
		p0 = DataContainer.Data.packages[0];
		// The new install has no local records, so these values can only come back from the cloud
		// save.
		Assert.Equal((false, true), (p0.record.locked, p0.record.isClear));
		Assert.Equal((true, 2, 500), (p0.levels[8].record.isClear, p0.levels[8].record.starCount, p0.levels[8].record.bestScore));
		Assert.Equal((true, 3, 900), (p0.levels[9].record.isClear, p0.levels[9].record.starCount, p0.levels[9].record.bestScore));
		Assert.Equal(1, Wallet.GetItemCount("adfree"));

		// A record saved before an update added the episode's last level comes back too.
		string file = Path.Combine(temp, "playtomic", "scores.json");
		// Drops the last comma-separated field inside each "level_..." string, so
		// "level_x":"a,b,c" becomes "level_x":"a,b", giving each record one entry fewer.
		File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "(\"level_\\w+\":\"[^\"]*),[^,\"]*\"", "$1\""));
		Boot("third");
		p0 = DataContainer.Data.packages[0];
		Assert.Equal((true, true, 500), (p0.record.isClear, p0.levels[8].record.isClear, p0.levels[8].record.bestScore));
	}

	[Fact]
	public void OverlaySignInSavesAClearThatANewDeviceGetsBackAfterItsOwnSignIn()
	{
		// Its own folder, so the first test's cloud save is not seen here.
		Environment.SetEnvironmentVariable("PLAYTOMIC_DIR", Path.Combine(temp, "overlay playtomic"));
		StandIn.PrefsFile = Path.Combine(temp, "overlay first.json");
		Wallet.Gain("adfree");
		Wallet.Save();
		// Past level 1, from the title to the world map and its settings overlay.
		GameHost OnTheMap(string prefs)
		{
			var host = Boot(prefs);
			DataContainer.Data.packages[0].levels[0].record.isClear = true;
			// Commands run in order; the last press is the one that signs in, as the next assert
			// on the first device checks.
			HostTests.Run(host, "press OnClickPlay;wait 120;back;wait 60;back;wait 60;press OnClickFacebook");
			return host;
		}
		var host = OnTheMap("overlay first");
		Assert.True(FacebookSync.IsLogin());
		var level = DataContainer.Data.packages[0].levels[1];
		Play(host, level);
		UnityEngine.Object.FindObjectOfType<PuzzleCtrl>().onPuzzleClear(new ScoreInfo { score = 900, star = 3 });
		// A new device: the SDK holds no sign-in.
		FB.LogOut();

		host = OnTheMap("overlay second");
		level = DataContainer.Data.packages[0].levels[1];
		Assert.Equal((true, 3, 900), (level.record.isClear, level.record.starCount, level.record.bestScore));
		// The 3 stars match the one clear made on the first device.
		Assert.Equal((1, 3), (Wallet.GetItemCount("adfree"), Wallet.GetItemCount("star")));
		// A second press signs out.
		host.Execute("press OnClickFacebook");
		Assert.False(FacebookSync.IsLogin());
	}

	[Fact]
	public void BannerShowsWhileNotRichAndTwoInterstitialClosesBringTheRemoveAdsOfferOnTheMap()
	{
		var host = Boot("ads");
		Assert.NotNull(PriveLio.Context.AdManager.BannerInst);
		// The first run's 180 s without interstitials, then one closed each minute.
		host.Execute("wait " + 297 * 60);
		// After this wait exactly one interstitial has been counted.
		Assert.Equal(1, Director.interstitialCount);
		host.Execute("wait 120");
		DataContainer.Data.packages[0].levels[0].record.isClear = true;
		host.Execute("press OnClickPlay");
		host.Execute("wait 120");
		// The offer is the only open popup once the map opens.
		Assert.Equal(new[] { "RemoveAdsPopup" }, Scene.OpenPopups);
		// Unpaid: the purchase fails, the popup stays and so does the banner.
		host.Execute("press OnClickRemoveads");
		Assert.Equal(new[] { "RemoveAdsPopup" }, Scene.OpenPopups);
		Assert.Equal(0, Wallet.GetItemCount("adfree"));
		Assert.NotNull(PriveLio.Context.AdManager.BannerInst);
	}

	[Fact]
	public void AlarmsAreRegisteredOnPauseOrQuitOnlyWhileTheNoticeOptionIsOn()
	{
		var host = Boot("alarms");
		DataContainer.Data.options.record.notice = true;
		// Sends the pause message straight to the Director object, as the platform would on
		// backgrounding.
		GameObject.Find("1.Director").SendMessage("OnApplicationPause", true);
		Assert.Equal(new[] { "Daily12", "Daily19" }, Alarm.Registered.Keys);
		// Registered for tomorrow at 19:00, not today.
		Assert.Equal(DateTime.Today.AddDays(1).AddHours(19), Alarm.Registered["Daily19"]);
		DataContainer.Data.options.record.notice = false;
		// With the option off, quitting leaves the alarm list empty.
		host.Execute("quit");
		Assert.Empty(Alarm.Registered);
	}

	[Fact]
	public void NewerVersionOnTheStorePageOpensTheUpdatePopupOnceADayAndNoPageOpensNothing()
	{
		StandIn.WwwDir = Directory.CreateDirectory(Path.Combine(temp, "www")).FullName;
		string page = Path.Combine(StandIn.WwwDir, "play.google.com_store_apps_details_id_com.privelio.go.bunnypopbubble2_hl_en");
		File.WriteAllText(page, "<div>Current Version<div><span>2.0.0</span></div>");
		var host = Boot("update");
		Assert.Equal(new[] { "UpdatePopup" }, Scene.OpenPopups);
		host.Execute("press OnClickNotNow");
		// A reboot of the same device after Not Now shows nothing.
		Boot("update");
		Assert.Empty(Scene.OpenPopups);
		File.Delete(page);
		Boot("no page");
		Assert.Empty(Scene.OpenPopups);
	}

	/// <summary>
	/// Yields the clip name only while it is playing; a missing channel or a stopped clip both give
	/// null.
	/// </summary>
	static string Music(int channel) => BMSound.Instance.bgm.TryGetValue(channel, out var v) && BMSoundHelper.IsPlaying(v.clip) ? v.clip : null;

	[Fact]
	public void MusicFollowsTheSceneAndPackageUntilTheMenuSettingTurnsItOffForGood()
	{
		var host = Boot("music");
		Assert.Equal("1_mian bgm", Music(0));
		DataContainer.Data.packages[0].levels[0].record.isClear = true;
		DataContainer.Data.packages[1].record.locked = false;
		host.Execute("press OnClickPlay");
		host.Execute("wait 120");
		Assert.Equal("2_level ice bgm", Music(0));

		Play(host, DataContainer.Data.packages[1].levels[0]);
		Assert.Equal("86_play ice bgm", Music(1));
		// The play scene's main track is one of three, so any of them passes.
		Assert.Contains(Music(0), new[] { "6_play scene a bgm", "7_play scene b bgm", "8_play scene c bgm" });
		host.Execute("press OnClickMenu");
		host.Execute("press OnClickBgm");
		host.Execute("wait 60");
		// Turning music off from the menu stops both channels.
		Assert.Equal((null, null), (Music(0), Music(1)));
		host.Execute("quit");
		Boot("music");
		// The setting is saved on quit, so the next boot of this device starts silent.
		Assert.Null(Music(0));
	}
}
