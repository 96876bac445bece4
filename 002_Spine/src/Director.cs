/*
 * Sets up the game once at launch on an object that survives scene loads. Awake picks data set A
 * or B, applies it to the tutorial data, and initializes the platform, Facebook, scene
 * transitions, Playtomic and reward video ads. Start starts the music, subscribes to wallet and ad
 * events, creates or removes the banner, sets the sound limits, loads MainScene behind a splash,
 * and prices a costume by install version. Static helpers limit the review popup through
 * PlayerPrefs, manage the banner, and number and select packages and levels in the JSON data.
 */
using System;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using BMCommon;

using JsonDB = DataContainer<Data.Root>;

public class Director : MonoBehaviour
{
	/// <summary>
	/// Upper bound on how many times IsValidReviewPopup returns true within one calendar day.
	/// </summary>
	public static int TOTAL_REVIEW = 2;

	void Awake ()
	{				
		// Keeps Director alive after MainScene loads, so its pause, quit, item-change and ad-close
		// handlers keep firing.
		DontDestroyOnLoad (gameObject);

		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;

		// An index below 5 selects data set A and any other index selects B. The postfix must be
		// set here, before PostProcessForDataSet reads it back.
		var num = PriveLio.BMCommon.BMTool.GetUniqueIndex( 10 ); // 퍼센트 50 의미
		if( num < 5 ) JsonDB.SetPostfix( "A" );
		else JsonDB.SetPostfix( "B" );

		PostProcessForDataSet();

		PriveLio.Platform.Init ();

		// ActivateApp needs an initialized SDK, so when Init is still needed it is called from
		// Init's completion callback.
		if( Facebook.Unity.FB.IsInitialized ) {
			Facebook.Unity.FB.ActivateApp();
		} else {
			Facebook.Unity.FB.Init( () => {
				Facebook.Unity.FB.ActivateApp();
			});
		}

		Scene.TransitionName = "Delay";
		Scene.SceneChangeTime = 0.6f;
		Scene.EnableAndroidEscapeEvent = true;		
		Application.targetFrameRate = 60;
		
		string privateAccessToken = "_private"; // 테스트
		string serverURL = "http://playtomic.example:3000/";

		// The second argument is the app ID with the local suffix appended.
		Playtomic.Playtomic.Initialize(Context.BMPlatform.appID, (Context.BMPlatform.appID + privateAccessToken), serverURL);

		// Resets the roulette flag and, if the stored reward date is not today, zeroes the daily
		// continue-video count.
		RewardVideoAd.Init();
	}

	/// <summary>
	/// Read by BGMSetting. Start sets it back to the main clip on every launch; other code can
	/// change it before calling BGMSetting.
	/// </summary>
	[HideInInspector]
	public static string bgmName = "1_mian bgm";

	
	void Start() {
		bgmName = "1_mian bgm";
		BGMSetting ();		

		// OnChangedItem lets a purchase made later in the session remove the banner.
		// OnCloseInterstitial feeds interstitialCount.
		Wallet.itemChangedCallback += OnChangedItem;
		Context.AdManager.OnClosed += OnCloseInterstitial;
		// Users who count as rich get no banner and no interstitial delay.
		if (!PriveLio.Store.UncleBill.IsRich) {
			BannerCreate ();
			// 최초 실행 시 3분 이후부터 인터스티셜이 보이도록 처리
			if( Context.BMPlatform.isFirstRun ) Context.AdManager.SkipInterstitial( 180 );
		}
		else
			BannerDestroy ();

		SetSound ();

		// 로딩 화면
		Scene.ChangeUnityScene( "MainScene", "MainScene", null, "Loading_Splash" );

		// Installs from version 1.1.7 (score 10107) onward pay 2000 coins. Earlier versions, and
		// any unparseable version (score -1), pay 200.
		if( GetVersionScore( Profile.InstallVersion ) >= 10107 ) Costume.costume3NeedCoin = 2000;
		else Costume.costume3NeedCoin = 200;
	}

	/// <summary>
	/// Registers a channel cap of 1 or 2 for each listed clip name.
	/// </summary>
	private void SetSound() {
		BMSound.Instance.warnOnSkip = false;

		BMSoundHelper.SetMaxChannelForClip( "5_mission wolf down", 1 );
		BMSoundHelper.SetMaxChannelForClip( "9_bubble pop a", 2 );
		BMSoundHelper.SetMaxChannelForClip( "10_bubble pop b", 2 );
		BMSoundHelper.SetMaxChannelForClip( "11_bubble pop c", 2 );
		BMSoundHelper.SetMaxChannelForClip( "12_bubble bounce", 1 );
		BMSoundHelper.SetMaxChannelForClip( "13_bubble switch", 1 );
		BMSoundHelper.SetMaxChannelForClip( "14_bubble fall", 2 );
		BMSoundHelper.SetMaxChannelForClip( "15_charging booster bubble", 1 );
		BMSoundHelper.SetMaxChannelForClip( "16_charging Booster max", 1 );
		BMSoundHelper.SetMaxChannelForClip( "17_charging booster hold", 1 );
		BMSoundHelper.SetMaxChannelForClip( "18_Charging bubble burster", 1 );
		BMSoundHelper.SetMaxChannelForClip( "19_charging carrot missile", 1 );
		BMSoundHelper.SetMaxChannelForClip( "20_charging carrot explosion", 1 );
		BMSoundHelper.SetMaxChannelForClip( "21_charging bubble beam", 1 );
		BMSoundHelper.SetMaxChannelForClip( "22_aid spark", 1 );
		BMSoundHelper.SetMaxChannelForClip( "23_aid firecracker", 1 );
		BMSoundHelper.SetMaxChannelForClip( "24_aid magic", 2 );
		BMSoundHelper.SetMaxChannelForClip( "26_aid triple spark", 1 );
		BMSoundHelper.SetMaxChannelForClip( "27_item rainbow paint", 1 );
		BMSoundHelper.SetMaxChannelForClip( "28_item twinkle bomb", 1 );
		BMSoundHelper.SetMaxChannelForClip( "29_item line burster", 1 );
		BMSoundHelper.SetMaxChannelForClip( "30_1_blocker stone", 1 );
		BMSoundHelper.SetMaxChannelForClip( "30_blocker stone", 1 );
		BMSoundHelper.SetMaxChannelForClip( "31_blocker frozen", 1 );
		BMSoundHelper.SetMaxChannelForClip( "34_clear pop a", 2 );
		BMSoundHelper.SetMaxChannelForClip( "35_clear pop b", 2 );
		BMSoundHelper.SetMaxChannelForClip( "36_clear pop c", 2 );
		BMSoundHelper.SetMaxChannelForClip( "37_clear pop d", 2 );
		BMSoundHelper.SetMaxChannelForClip( "38_clear pop e", 2 );
		BMSoundHelper.SetMaxChannelForClip( "40_clear firework a", 2 );
		BMSoundHelper.SetMaxChannelForClip( "40_clear firework b", 2 );
		BMSoundHelper.SetMaxChannelForClip( "42_clear firework c", 2 );
		BMSoundHelper.SetMaxChannelForClip( "43_clear firework d", 2 );
		BMSoundHelper.SetMaxChannelForClip( "48_mission carrot", 1 );
		BMSoundHelper.SetMaxChannelForClip( "49_mission wolf", 1 );
		BMSoundHelper.SetMaxChannelForClip( "51_mission pigeon a", 1 );
		BMSoundHelper.SetMaxChannelForClip( "52_mission pigeon b", 1 );
		BMSoundHelper.SetMaxChannelForClip( "53_mission pigeon stuck", 1 );
		BMSoundHelper.SetMaxChannelForClip( "54_common fill", 2 );
		BMSoundHelper.SetMaxChannelForClip( "65_mission boss", 1 );
		BMSoundHelper.SetMaxChannelForClip( "70_bubble up", 1 );
		BMSoundHelper.SetMaxChannelForClip( "73_mission flying", 1 );
		BMSoundHelper.SetMaxChannelForClip( "74_wolf_hit", 1 );
		BMSoundHelper.SetMaxChannelForClip( "75_pigeon complete", 1 );
		BMSoundHelper.SetMaxChannelForClip( "76_get star", 1 );
		BMSoundHelper.SetMaxChannelForClip( "81_item twinkle bomb_shoot", 1 );
		BMSoundHelper.SetMaxChannelForClip( "83_water stream", 1 );
		BMSoundHelper.SetMaxChannelForClip( "88_spike bubble turn", 2 );
	}

	/// <summary>
	/// Each true result counts as one shown popup, so call it only when about to show one. Trace:
	/// the first call stores today with count 1 and returns true. A second call the same day raises
	/// the count to 2 and returns true. A third returns false because 2 is not below TOTAL_REVIEW.
	/// On any later date the record resets to count 1 and returns true.
	/// </summary>
	public static bool IsValidReviewPopup()
	{
		bool isPresent = false;

		string timeText = PlayerPrefs.GetString("REVIEW_TIME", "NONE");

		int count = PlayerPrefs.GetInt("REVIEW_COUNT", 0);

		if (timeText.Equals("NONE"))
		{
			PlayerPrefs.SetString("REVIEW_TIME", System.DateTime.Now.ToString("yyyy/MM/dd"));
			PlayerPrefs.SetInt("REVIEW_COUNT", 1);
			PlayerPrefs.Save();

			isPresent = true;
		}
		else
		{
			// The stored date parses to midnight, so any time on a later calendar day gives Days
			// of at least 1.
			if ((System.DateTime.Now - System.DateTime.Parse(timeText)).Days > 0)
			{
				PlayerPrefs.SetString("REVIEW_TIME", System.DateTime.Now.ToString("yyyy/MM/dd"));
				PlayerPrefs.SetInt("REVIEW_COUNT", 1);
				PlayerPrefs.Save();

				isPresent = true;
			}
			else
			{
				if (count < TOTAL_REVIEW)
				{
					PlayerPrefs.SetInt("REVIEW_COUNT", ++count);
					PlayerPrefs.Save();

					isPresent = true;
				}
			}
		}

		return isPresent;
	} 


	/// <summary>
	/// Safe to call repeatedly: if BGM is enabled and bgmName is already playing, it does nothing.
	/// If BGM is disabled, it stops all BGM.
	/// </summary>
	public static void BGMSetting() {
		if( BMSoundHelper.EnableBGM ) {			
			if (BMSoundHelper.IsPlaying (bgmName) == false) {
                BMSoundHelper.PlayBGM( bgmName, 0, true, true );
			}
		} else {
			BMSoundHelper.StopBGMAll (true);
		}
	}

	private static bool sendTokenToAppsFlyer = false;
	/// <summary>
	/// Counts closed interstitials, but only while isExposedRemoveAdsPopup is false.
	/// </summary>
	public static int interstitialCount = 0;
	public static bool isShowReviewPopup = false;
    public static TextMeshEx textMeshEx = null;
    /// <summary>
    /// While true, OnCloseInterstitial returns early and interstitials are not counted.
    /// </summary>
    public static bool isExposedRemoveAdsPopup = false;

    /// <summary>
    /// The changed item and count are ignored; any inventory change triggers a recheck of ad-free
    /// status.
    /// </summary>
    void OnChangedItem(InventoryItem item, int count)
	{
		if (Store.UncleBill.IsRich) {
			BannerDestroy ();
		}
	}

	void OnCloseInterstitial(PriveLio.AdManager.AdType adType) {

        if (isExposedRemoveAdsPopup)
            return;

        if (adType != AdManager.AdType.INTERSTITIAL) return;
		
		interstitialCount++;
	}

	
	public static void BannerCreate() {
		Context.AdManager.Run (273);
	}

	/// <summary>
	/// Clears BannerAnchor.BannerActive as well as stopping the ad manager.
	/// </summary>
	public static void BannerDestroy() {
		Context.AdManager.Stop ();
		BannerAnchor.BannerActive = false;
	}

	/// <summary>
	/// Alarms are registered when the app goes to the background and on quit; resuming does
	/// nothing.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if( paused ) {
			BunnyPopAlarm.RegisterAlarm();
		}
	}

	void OnApplicationQuit() {
		BunnyPopAlarm.RegisterAlarm();
	}

	/// <summary>
	/// Must run after the postfix is set in Awake, since it selects the tutorial data from it.
	/// </summary>
	public static void PostProcessForDataSet() { 
		bool isDataSetB = JsonDB.GetPostfix().Equals( "B" );
		TutorialInfo.SetTutorialData( isDataSetB );
	}

	/// <summary>
	/// Numbers levels across all packages in array order. For example, packages of 3 and 2 levels
	/// get indexes 0 and 1 and level numbers 0–2 and 3–4.
	/// </summary>
	public static void InitLevelNumber() {
		int levelNumber = 0;
		for (int i = 0, n = JsonDB.Data.packages.Length; i < n; i ++) {
			JsonDB.Data.packages[i].index = i;
			for (int j = 0, m = JsonDB.Data.packages[i].levels.Length; j < m; j ++) {
				JsonDB.Data.packages[i].levels[j].levelNumber = levelNumber ++;
			}
		}
	}
	
	/// <summary>
	/// Sets the current package first, then takes the last level in it whose record is unlocked.
	/// That level's num is used as the index into levels. If no level is unlocked, the first level
	/// is chosen.
	/// </summary>
	public static void SetCurrentLevel() {
		SetCurrentPackage ();
		int lastUnlockedNum = 0;
		for (int i = 0; i < JsonDB.Data.currentPackage.levels.Length; i ++) {
			if (JsonDB.Data.currentPackage.levels [i].record.locked == false) {
				lastUnlockedNum = JsonDB.Data.currentPackage.levels [i].num;
			}
		}

		JsonDB.Data.currentLevel = JsonDB.Data.currentPackage.levels [lastUnlockedNum];

		Debugger.Assert (JsonDB.Data.currentLevel != null);
	}

	/// <summary>
	/// Picks the last unlocked package in array order and asserts that at least one package is
	/// unlocked.
	/// </summary>
	public static void SetCurrentPackage() {
		Data.Package currentPackage = null;		
		for (int i = 0, n = JsonDB.Data.packages.Length; i < n; ++ i) {
			if (JsonDB.Data.packages[i].record.locked == false) {
				currentPackage = JsonDB.Data.packages[i];
			}
		}
		Debugger.Assert (currentPackage != null);
		JsonDB.Data.currentPackage = currentPackage;
	}

	public static int GetVersionScore(string versionText) {
		int[] values = new int[3];
		var arr = versionText.Split('.');
		int score = -1;
		if (arr.Length >= 3 &&
			int.TryParse(arr[0], out values[0]) &&
			int.TryParse(arr[1], out values[1]) &&
			int.TryParse(arr[2], out values[2])) {
				score = values[0] * 10000 + values[1] * 100 + values[2];
		}
		return score;
	}
}
