/*
 * Drives one episode's world map. On entry it takes a four-element argument array and lays out the
 * background, gates and level buttons for the chosen package from the shared
 * DataContainer<Data.Root> data. It then builds the shop offer buttons and plays the episode
 * music. A coroutine chain places the bunny on the player's progress, runs either the episode
 * reward and unlock flow or the daily reward, and can walk the bunny to the next level and open
 * the ready popup. Popups are queued through Scene, and their close callbacks call back into this
 * class, most often SetButton, which rebuilds the rotating and slide-out offer buttons from
 * timestamps kept in user data; changing episode reloads the map by swapping between two Unity
 * scenes, while the nested PackageItem computes level positions along a spline and keeps the
 * pooled level buttons in sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

public class WorldMapSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
#region Properties
    //-----------------------------------------------------
    // Properties
    //-----------------------------------------------------
    [SerializeField] Camera cam;
    /// <summary>
    /// Raised while the left-side panel slides and dropped again in each slide animation's
    /// callback.
    /// </summary>
    [SerializeField] GameObject curtain;

    /// <summary>
    /// Raised while a level flow is under way: the ready popup, the star animation and the reward
    /// animation. OnEscape does nothing while it is active.
    /// </summary>
    public GameObject levelCurtain;
    public tk2dSprite bgSprite1;
    public tk2dSprite bgSprite2;
    public tk2dSprite bgSprite3;
    public tk2dSprite bgSprite4;
    public GameObject bunny;
    public GameObject gateUp;
    public GameObject gateDown;
    public GameObject cloudsTop;
    /// <summary>
    /// Main map scroll. Awake may rescale it, SetBG sets its ContentLength, and its Value moves the
    /// view; 0 is used for the first levels and 1 for the reward flow at the last level.
    /// </summary>
    public tk2dUIScrollableArea scroll;
    public tk2dUIScrollableArea leftScroll;
    public WorldMapTheme themeObj;

    public GameObject roulette;
    public GameObject beginnerPack;
    public GameObject subscription;
    public GameObject superPack;
    public GameObject weekendPack;
    public GameObject specialPack;

    public GameObject iconX2;
    public GameObject slideBeginnerPack;
    public GameObject slideSubscription;
    public GameObject slideSuperPack;
    public GameObject slideWeekendPack;
    public GameObject slideSpecialPack;
    public tk2dTextMesh subscriptionLimit;
    public tk2dTextMesh beginnerTimer;
    public tk2dTextMesh specialTimer;
    public tk2dTextMesh weekendTimer;
    public tk2dTextMesh superTimer;

    //-----------------------------------------------------
    public static int packageIndex = 0;
    /// <summary>
    /// Created on the first MakeThemeItems call and reused on re-entry, so its levelItems list
    /// keeps the pooled level buttons between calls.
    /// </summary>
    PackageItem packageItem;

    /// <summary>
    /// Open position of form for the left-side panel, set in Awake. Opening tweens form to it;
    /// closing and InitLeftSideBtnPosition put form back at x = 0 with the same y and z.
    /// </summary>
    Vector3 leftSidePosition;
    public GameObject form;
    public GameObject slideForm;
    public GameObject leftSide;
    public GameObject bigLeftSideClose;
    public GameObject comingsoon;

    /// <summary>
    /// Becomes true only in the open animation's callback; SetButton and LeftSideOpenAnimation
    /// branch on it.
    /// </summary>
    public bool isLeftSideOpened = false;

    /// <summary>
    /// Offer buttons that CoRolling shows one at a time in the top slot. Every SetButton call
    /// clears the list and refills it in the order the Set… methods run.
    /// </summary>
    private List<GameObject> rollingObjs = new List<GameObject>();
    /// <summary>
    /// Slide-out copies of the same offers, stacked in a column by SetSlideObject while the left
    /// side is open.
    /// </summary>
    private List<GameObject> slideObjs = new List<GameObject>();
    private Sequence seq;
    private bool isMoveToCharacter = false;
    private bool isReadyPopup = false;
    /// <summary>
    /// Stars earned on the level just finished, taken from args[3]; CoMoveCharacter uses it for the
    /// star animation and its wait time.
    /// </summary>
    private int nowGainStarCount = -1;
    private int starCount = -1;
    /// <summary>
    /// Set when a Set…Pack method queues its first-impression popup during a SetButton pass. Pack
    /// checks that run after that hide their button for the rest of the pass, so at most one such
    /// popup is queued per pass; SetButton resets the flag first.
    /// </summary>
    private bool isShowSpecialSalePopup = false;
#endregion

#region IBaseHandler
    private void Awake()
    {
        // Only screens wider than the threshold are rescaled. For 1080×1800, camAspect is 0.6 and
        // mulScale is 0.6 / 0.56338 ≈ 1.065, so the scroll is scaled up by that and
        // VisibleAreaLength becomes 18 / 1.065 ≈ 16.9. A 1080×1920 screen gives 0.5625 and stays
        // unscaled.
        float camAspect = (float)cam.pixelWidth / cam.pixelHeight;
        float designAspect = 360f / 639f;
        if(camAspect > 0.56338f)
        {
            // This takes the larger of the two ratios, which is never below 1. Inside this branch
            // that is always camAspect / designAspect.
            float mulScale = camAspect / designAspect > designAspect / camAspect ? camAspect / designAspect : designAspect / camAspect;
            scroll.transform.localScale = new Vector3(mulScale, mulScale, 1f);
            scroll.VisibleAreaLength = 18f / mulScale;
        }

        leftSidePosition = new Vector3(8.0f, 0f, 0f);
    }
    public void DoDataExchange()
    {
    }
    /// <summary>
    /// Expects param to be an object[] of {int packageIndex, bool isMoveToCharacter, bool
    /// isReadyPopup, int nowGainStarCount}; any other shape throws on the casts. ChangeTheme,
    /// StarChange and OnClickCheatLevel build this array with false, false and 0.
    /// </summary>
    public void OnEnterScene(object param)
    {
        object[] args = (object[])param;
        packageIndex = (int)args[0];
        isMoveToCharacter = (bool)args[1];
        isReadyPopup = (bool)args[2];
        nowGainStarCount = (int)args[3];

        starCount = DataContainer<Data.Root>.Data.StarCount();

        levelCurtain.SetActive(false);
        // Stops the carousel and the four offer timers before SetButton starts the ones still
        // valid. This way re-entering in place, as StarChange and the cheat path do, does not
        // leave duplicate coroutines running.
        StopCoroutine("CoRolling");
        StopCoroutine();

        bunny.gameObject.SetActive(false);

        // Order matters here. SetBG moves gateUp before SetGateUI toggles it, and MakeThemeItems
        // must fill packageItem.levelItems before ScrollMoveToCharacter and CoUpdateLevel index
        // into it.
        SetBG();
        SetGateUI();
        MakeThemeItems();
        SetButton();
        ShowRemoveAdsPopup();

        InitLeftSideBtnPosition();

        PlayBGM();

        ScrollMoveToCharacter();
        // While the costume tutorial has not been opened and the player holds at least 50 stars,
        // isReadyPopup is cleared, so CoMoveCharacter will not open the ready popup for the next
        // level.
        if (DataContainer<Data.Root>.Data.tutorialdata.record.isOpenCostumeTutorial == false &&
            Wallet.GetItemCount("star") >= 50)
        {
            isReadyPopup = false;
        }
        // GetUnLockEpisodeIndex yields packageIndex or -1, which selects the reward path or the
        // normal path inside CoUpdateLevel.
        StartCoroutine(CoUpdateLevel(GetUnLockEpisodeIndex()));
        
        Scene.ShowOverlay("SettingOverlay");
    }

    public void OnDidEnterScene()
    {
        // When PriveLio.Store.UncleBill.IsRich is true, the banner is destroyed once the scene has
        // been entered.
        if (PriveLio.Store.UncleBill.IsRich == true)
        {
            Director.BannerDestroy();
        }
    }

    /// <summary>
    /// Undoes what entry started: it kills seq, closes the overlay opened in OnEnterScene, stops
    /// all BGM and stops the carousel. The offer timers are stopped by the next OnEnterScene
    /// instead.
    /// </summary>
    public void OnLeaveScene()
    {
        if (seq != null)
        {
            seq.Kill();
        }
        levelCurtain.SetActive(false);
        Scene.CloseOverlay("SettingOverlay");
        BMSoundHelper.StopBGMAll(true);
        StopCoroutine("CoRolling");
    }
    #endregion IBaseHandler

    void PlayBGM()
    {
        // Picks the track by packageIndex. For indexes above 3, Director.bgmName keeps its
        // previous value before BGMSetting runs.
        if (packageIndex == 0)
            Director.bgmName = "1_mian bgm";
        else if (packageIndex == 1)
            Director.bgmName = "2_level ice bgm";
        else if (packageIndex == 2)
            Director.bgmName = "3_level lava bgm";
        else if (packageIndex == 3)
            Director.bgmName = "4_level mysterious bgm";

        Director.BGMSetting();
    }

    /// <summary>
    /// The down gate shows on every package except the first. The up gate is hidden on the last
    /// package; elsewhere it shows only when cheats are on or the shown package is cleared.
    /// </summary>
    void SetGateUI()
    {

        if(packageIndex == 0)
        {
            gateDown.SetActive(false);
        } else
        {
            gateDown.SetActive(true);
        }

        if(packageIndex == DataContainer<Data.Root>.Data.PackageLength() - 1)
        {
            gateUp.SetActive(false);
        }
        else if (Profile.IsEnableCheat || DataContainer<Data.Root>.Data.packages[packageIndex].record.isClear == true)
        {
            gateUp.SetActive(true);
        } else {
            gateUp.SetActive(false);
        }
    }

    /// <summary>
    /// SetThemePath recomputes and stores the level positions on themeObj, Setup binds the package,
    /// and Update places and fills the level buttons from those positions. The three calls must
    /// keep this order.
    /// </summary>
    void MakeThemeItems()
    {
        if (packageItem == null)
        {
            packageItem = new PackageItem();
        }

        packageItem.SetThemePath(themeObj, DataContainer<Data.Root>.Data.packages[packageIndex]);
        packageItem.Setup(themeObj, DataContainer<Data.Root>.Data.packages[packageIndex], starCount);
        packageItem.Update();
    }

    /// <summary>
    /// Package 0 uses a short map (ContentLength 22) with the first background sprite only. Other
    /// packages use the tall map with the clouds and gate moved up, and the last package gets 2.5
    /// more units of length for the coming-soon object.
    /// </summary>
    void SetBG()
    {
        if(packageIndex == 0)
        {
            bgSprite1.spriteName = "worldmap01_1";
            bgSprite2.gameObject.SetActive(false);
            bgSprite3.gameObject.SetActive(false);
            scroll.ContentLength = 22f;
            cloudsTop.transform.localPosition = new Vector3(0f, 21.5f, -1f);
            gateUp.transform.localPosition = new Vector3(-2.3f, 17.53f, 0f);
            comingsoon.SetActive(false);
        } else
        {
            bgSprite2.gameObject.SetActive(true);
            // Sprite names cycle every four packages. For example, packageIndex 5 gives 1 + 5 % 4
            // = 2, which selects worldmap02_1 and worldmap02_2.
            bgSprite1.spriteName = "worldmap0" + (1 + packageIndex % 4) + "_1";
            bgSprite2.spriteName = "worldmap0" + (1 + packageIndex % 4) + "_2";
            bgSprite3.spriteName = "worldmap0" + (1 + packageIndex % 4) + "_1";
            cloudsTop.transform.localPosition = new Vector3(0f, 52.7f, -1f);
            gateUp.transform.localPosition = new Vector3(-2.3f, 48.8f, 0f);
            if (packageIndex == DataContainer<Data.Root>.Data.PackageLength() - 1)
            {
                scroll.ContentLength = 55.5f;
                comingsoon.SetActive(true);
            } else
            {
                scroll.ContentLength = 53f;
                comingsoon.SetActive(false);
            }
        }

        bgSprite4.spriteName = "worldmap0" + (1 + packageIndex % 4) + "_deco";
    }

    /// <summary>
    /// Returns the highest-index package whose record is not locked, or null when all are locked.
    /// It scans every package instead of stopping at the first locked one.
    /// </summary>
    Package GetPlayedPackage()
    {
            Package lastPackage = null;
            for (int i = 0, cnt = DataContainer<Data.Root>.Data.PackageLength(); i < cnt; i++)
            {
                if (DataContainer<Data.Root>.Data.packages[i].record.locked != true)
                {
                    lastPackage = DataContainer<Data.Root>.Data.packages[i];
                }
            }
            return lastPackage;
    }

    /// <summary>
    /// 마지막으로 플레이 했던 레벨 (마지막 레벨)
    /// </summary>
    Dictionary<string, object> LastClearLevel()
    {
        Dictionary<string, object> ReturnValue = new Dictionary<string, object>();

        Package package = GetPlayedPackage();
        Level level = null;
        // If the furthest unlocked package has no cleared first level, progress is read from the
        // package before it. Package 0 has no earlier package, so null is returned there.
        if (package.levels[0].record.isClear != true)
        {
            if (package.index == 0)
                return null;

            package = DataContainer<Data.Root>.Data.packages[package.index - 1];
        }
        // Keeps the last level of the leading run of cleared levels. With clear flags T, T, F, T
        // the result is levels[1]; it stays null only when levels[0] is not cleared.
        for (int k = 0, cnt = package.levels.Length; k < cnt; k++)
        {
            if (package.levels[k].record.isClear == true)
            {
                level = package.levels[k];
            }
            else
            {
                break; // You can't show level when not oepned
            }
        }
        // Callers read these entries by the keys "package" and "level" and cast them back.
        ReturnValue.Add("package", package);
        ReturnValue.Add("level", level);

        return ReturnValue;
    }

    /// <summary>
    /// 플레이 한거 중에서 안 깬 레벨단계
    /// </summary>
    Dictionary<string, object> LastLockedLevel()
    {
        Dictionary<string, object> ReturnValue = new Dictionary<string, object>();
        Package package = GetPlayedPackage();
        Level level = null;
        // Same walk as in LastClearLevel, but over unlocked levels: the result is the last level
        // of the leading unlocked run, or null when levels[0] is locked.
        for (int k = 0, cnt = package.levels.Length; k < cnt; k++)
        {
            if (package.levels[k].record.locked != true)
            {
                level = package.levels[k];
            }
            else
            {
                break; // You can't show level when not oepned
            }
        }
        ReturnValue.Add("package", package);
        ReturnValue.Add("level", level);
        return ReturnValue;
    }

    /// <summary>
    /// 맵 진입시 거부니 위치 조정
    /// </summary>
    void SetBunnyPosition()
    {
        // Only the else branch places the bunny. When isMoveToCharacter is true, CoMoveCharacter
        // places it later, after the popups have closed.
        if (isMoveToCharacter == true)
        {
            Dictionary<string, object> lastClearInfo = LastClearLevel();
            Package clearPackage = (Package)lastClearInfo["package"];
            Level clearLevel = (Level)lastClearInfo["level"];
        }
        else
        {
            bool isRewarded = false;

            Dictionary<string, object> lastLevelInfo = LastLockedLevel();
            Package lastPackage = (Package)lastLevelInfo["package"];
            Level lastLevel = (Level)lastLevelInfo["level"];

            // Handles a package that has been reached while its first level is still locked. When
            // this map shows that package, level 0 plays its open animation and CoShowRatePopup
            // runs for it.
            if (lastPackage != null && lastLevel == null)
            {
                lastLevel = lastPackage.levels[0];
                if (lastLevel.record.locked == true && packageIndex == lastPackage.index)
                {
                    packageItem.levelItems[0].ShowOpenState();
                    StartCoroutine(CoShowRatePopup(lastLevel));
                }
            }

            if (lastPackage != null && lastLevel != null)
            {
                Level nextLevel = LevelInfo.NextLevel(lastPackage, lastLevel);
                // A cleared level followed by a locked one plays the next level's unlock
                // animation on that episode's map, and the character stands on that next level.
                if (packageIndex == lastPackage.index && nextLevel != null && lastLevel.record.isClear == true && nextLevel.record.locked == true)
                {
                    packageItem.levelItems[nextLevel.num].ShowOpenState();
                    lastLevel = nextLevel;
                }
            }

            // The bunny is shown only on the map of the furthest reached package. Once that
            // package is cleared it stands at the up gate, offset 10 units along -z; otherwise it
            // stands on its level's stored position, offset 5 units along -z.
            if (packageIndex == lastPackage.index)
            {
                if(lastPackage.record.isClear == true)
                {
                 
                    bunny.transform.position = gateUp.transform.position + Vector3.back * 10f;
                    bunny.gameObject.SetActive(true);
                } else
                {
                    bunny.transform.localPosition = packageItem.root.transform.localPosition + packageItem.root.levelPositions[lastLevel.num] + Vector3.back * 5f;
                    bunny.gameObject.SetActive(true);
                }
            }
            else
            {
                bunny.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Keeps scrolling off for 1.5 seconds while the open animation plays. Then, only for
    /// levelNumber 10 or 40, it queues the review popup and sets Director.isShowReviewPopup, which
    /// stops the check from passing again while that flag stays set.
    /// </summary>
    IEnumerator CoShowRatePopup(Level level)
    {
        scroll.enabled = false;
        yield return new WaitForSeconds(1.5f);

        scroll.enabled = true;

        if(level.levelNumber == 10 || level.levelNumber == 40)
        {
            if (Director.isShowReviewPopup == false &&
                Director.IsValidReviewPopup() == true &&
                DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReview == false &&
                DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReviewMail == false)
            {
                Director.isShowReviewPopup = true;
                // The popup's close message is cast to string and handed to OnCloseHavingFunPopup,
                // whose every branch ends in CoSetCharacter.
                Scene.QueuePopup("HavingFunPopup", null, delegate (object message) { OnCloseHavingFunPopup((string)message); });  
            }
        }
    }
    /// <summary>
    /// 언락된 에피소드 인덱스 구해옴
    /// </summary>
    int GetUnLockEpisodeIndex() 
    {
        // Returns packageIndex when the shown package is cleared but its reward has not been
        // taken, else -1. After the reward popup saves isGainReward, later entries take the normal
        // path.
        int unLockEpisodeIndex = -1;
        Package package = DataContainer<Data.Root>.Data.packages[packageIndex];
        if (package != null &&
            package.record.isClear == true &&
            package.record.isGainReward == false)
        {
            unLockEpisodeIndex = packageIndex;
        }

        return unLockEpisodeIndex;
    }
    /// <summary>
    /// The reward flow uses DataContainer's currentPackage, not packageIndex, and rewardLevel is
    /// the button of that package's last level. On the reward path the view scrolls to Value 1 and
    /// levelCurtain stays up during the treasure animation. The RewardPopup close then saves the
    /// reward before OnCloseRewardPopup offers the next episode.
    /// </summary>
    IEnumerator CoUpdateLevel(int unLockEpisodeIndex)
    {
        SetBunnyPosition();
        Package currentPackage = DataContainer<Data.Root>.Data.currentPackage;
        LevelHandler rewardLevel = packageItem.levelItems[currentPackage.levels.Length-1];
        if (unLockEpisodeIndex >= 0)
        {
            scroll.Value = 1f;
            levelCurtain.gameObject.SetActive(true);
            yield return StartCoroutine(rewardLevel.coTresureAnimation(currentPackage.rewardCoin));
            currentPackage.isRewardAnimation = false;

            levelCurtain.gameObject.SetActive(false);
            object[] objs = new object[] { currentPackage.rewardCoin, currentPackage.name };
            Scene.QueuePopup("RewardPopup", objs, delegate(object close) {
                currentPackage.record.isGainReward = true;
                currentPackage.SaveContext();
                ShowUpdatePopup();
                OnCloseRewardPopup(rewardLevel);
            });
        } else
        {
            // With no pending reward, the daily reward check runs and CoSetCharacter then waits
            // until every queued popup has closed.
            ShowRewardPopup();
            ShowUpdatePopup();

            StartCoroutine(CoSetCharacter());
        }
        yield return null;
    }

    /// <summary>
    /// Keeps daily reward bookkeeping in PlayerPrefs: REWARD_START is the first day of the current
    /// run, and DAILY_REWARD_INDEX is -1 for a new run. The first call on a device creates both.
    /// </summary>
    void ShowRewardPopup()
    {
        if (PlayerPrefs.GetString("REWARD_START", "NONE").Equals("NONE"))
        {
            PlayerPrefs.SetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd"));
            PlayerPrefs.SetInt("DAILY_REWARD_INDEX", -1);
            PlayerPrefs.Save();
        }

        string rewardStart = PlayerPrefs.GetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd"));
        int dailyRewardIndex = PlayerPrefs.GetInt("DAILY_REWARD_INDEX", -1);
        // The run restarts when the date went backwards, when more than one day passed beyond the
        // stored index, or on day 7 or later. For example, a start 3 days ago with index 2 keeps
        // the run, while a start 5 days ago with index 2 restarts it.
        TimeSpan timeSpan = DateTime.Today - DateTime.Parse(rewardStart);
        if(timeSpan.Days < 0 || timeSpan.Days > (dailyRewardIndex + 1) || timeSpan.Days > 6)
        {
            PlayerPrefs.SetString("REWARD_START", DateTime.Today.ToString("yyyy/MM/dd"));
            PlayerPrefs.SetInt("DAILY_REWARD_INDEX", -1);
            PlayerPrefs.Save();
            dailyRewardIndex = -1;
        }
        // The popup is queued when the elapsed day count differs from the stored index. After a
        // restart the index is -1, so the popup is queued unless timeSpan.Days is itself -1.
        if(timeSpan.Days != dailyRewardIndex)
        {
            // Its close callback rebuilds the offer buttons through SetButton.
            Scene.QueuePopup("DailyPopup", true, delegate (object result) {
                ShowUpdatePopup();
                SetButton();
            });
        }
    }
    void ShowUpdatePopup()
    {
    }

    // 에피소드 보상 이벤트
    void OnCloseRewardPopup(LevelHandler rewardLevel)
    {
        // Runs after the episode reward popup. If the map shows a package other than the furthest
        // cleared one, the bunny is hidden. Otherwise the up gate is refreshed, which now shows
        // for a cleared package, and the bunny is placed on it.
        Dictionary<string, object> lastClearInfo = LastClearLevel();
        Package clearPackage = (Package)lastClearInfo["package"];
        Level clearLevel = (Level)lastClearInfo["level"];

        if (packageIndex != clearPackage.index)
        {
            bunny.gameObject.SetActive(false);
            return;
        }
        else
        {
            SetGateUI();
            bunny.transform.position = gateUp.transform.position + Vector3.back * 10f;
            bunny.gameObject.SetActive(true);
        }

        // No unlock offer follows the last package.
        if (clearPackage.index + 1 == DataContainer<Data.Root>.Data.PackageLength())
        {
            return;
        }

        // EpisodeUnlockPopup receives {this package, next package}. Scrolling stays off until it
        // closes, and a true result moves to the next episode through ChangeTheme.
        object[] objs = new object[2];
        objs[0] = DataContainer<Data.Root>.Data.packages[packageIndex];
        objs[1] = DataContainer<Data.Root>.Data.packages[packageIndex + 1];
        scroll.enabled = false;
        Scene.ShowPopup("EpisodeUnlockPopup", objs, delegate (object isOK) {
            if ((bool)isOK)
            {
                BMSoundHelper.Play("66_common open epi");
                ChangeTheme(packageIndex + 1);
            }
            scroll.enabled = true;
            }); 
    }

    void OnCloseHavingFunPopup(string message)
    {
       // "Rate" and "FeedBack" each open a follow-up popup and, on a true result, a completion
       // popup. Every branch ends by starting CoSetCharacter.
       if(message.Equals("Rate"))
        {
            Scene.QueuePopup("RatePopup", null, delegate (object isOk) {         
                if ((bool)isOk == true)
                {
                    Scene.QueuePopup("HavingFunCompletePopup", null, delegate (object close) {

                        StartCoroutine(CoSetCharacter());
                    });
                }
                else
                {
                    StartCoroutine(CoSetCharacter());
                }
            });
        }
        else if(message.Equals("FeedBack"))
        {
            Scene.QueuePopup("FeedBackPopup", null, delegate (object isOk) {
                if ((bool)isOk == true)
                {
                    Scene.QueuePopup("HavingFunCompletePopup", null, delegate (object close) {

                         StartCoroutine(CoSetCharacter());
                    });
                }
                else
                {
                    StartCoroutine(CoSetCharacter());
                }
            });
        }
        else
        {

            StartCoroutine(CoSetCharacter());
        }
            

    }
    IEnumerator CoSetCharacter()
    {
        // Polls once per frame until no popup is open, so the bunny's move, and the ready popup it
        // may open, start only after the queued popups are gone.
        while (Scene.IsPopupOpen() == true)
        {
            yield return new WaitForEndOfFrame();
        }

        if (isMoveToCharacter == true)
        {
            MoveCharacter();
        }
    }

    public void OnClickLevel(Package clickpackage, Level clicklevel)
    {
        // Records the chosen package and level as current in the shared data, raises levelCurtain
        // and asks for confirmation through ReadyPopup. The curtain is lowered again only if the
        // player declines.
        levelCurtain.SetActive(true);
        DataContainer<Data.Root>.Data.currentPackage = clickpackage;
        DataContainer<Data.Root>.Data.currentLevel = clicklevel;
        ReadyPopup(clicklevel);
    }

    public void OnEpisodeUnlock(Package package)
    {
        // Sets both flags before running CoUpdateLevel's reward path with package.index, so
        // SetBunnyPosition skips its placement branch.
        isReadyPopup = true;
        isMoveToCharacter = true;
        StartCoroutine(CoUpdateLevel(package.index));
    }

    void ReadyPopup(Level currentLevel)
    {
        // The close result is a dictionary holding "isPlay" and "addMoveCount". On play, that same
        // dictionary is cleared and refilled as the PlayScene parameters. UnityEngine.Random.Range
        // with int bounds excludes the upper one, so costumeIndex is 0, 1 or 2.
        Scene.QueuePopup("ReadyPopup", currentLevel, delegate (System.Object _parm)
        {
            Dictionary<string, object> param = (Dictionary<string, object>)_parm;
            if ((bool)param["isPlay"] == true)
            {
                int addMove = (int)param["addMoveCount"];
                param.Clear();
                param.Add("isEdit", false);
                param.Add("addMoveCount", addMove);
                param.Add("costumeIndex", UnityEngine.Random.Range(0, 3));
                Scene.ChangeUnityScene("PlayScene", "PlayScene", param);
            }
            else
            {
                levelCurtain.SetActive(false);
            }
        });
    }

    void MoveCharacter()
    {
        StartCoroutine(CoMoveCharacter());
    }

    IEnumerator CoMoveCharacter()
    {
        // Plays the finish sequence on the last cleared level, opens the following level and drops
        // the bunny onto it. When the final package is cleared, the bunny is only positioned and
        // kept hidden.
        Dictionary<string, object> lastClearInfo = LastClearLevel();
        Package clearPackage = (Package)lastClearInfo["package"];
        Level clearLevel = (Level)lastClearInfo["level"];

        // Checks only the clear flag of the very last package.
        if (DataContainer<Data.Root>.Data.packages[DataContainer<Data.Root>.Data.PackageLength() - 1].record.isClear)
        {
            bunny.transform.position = packageItem.levelItems[clearLevel.num].transform.position + Vector3.back * 5f;
            bunny.gameObject.SetActive(false);

            yield break;
        }

        Package nextPackage;
        Level nextLevel;
        
        // The next level is the following one in the same package, or level 0 of the next package
        // when the last cleared level is its package's last.
        if (clearLevel.num < clearPackage.levels.Length - 1)
        {
            nextPackage = clearPackage;
            nextLevel = clearPackage.levels[clearLevel.num + 1];
        }
        else
        {
            nextPackage = DataContainer<Data.Root>.Data.packages[clearPackage.index + 1];
            nextLevel = nextPackage.levels[0];
        }

        scroll.enabled = false;
        levelCurtain.SetActive(true);
        packageItem.levelItems[clearLevel.num].InactiveStar();

        yield return new WaitForSeconds(0.5f);
        packageItem.levelItems[clearLevel.num].ShowClearStageStar(nowGainStarCount);

        // The wait scales with the stars earned. Three stars give (35 + 15) / 30 ≈ 1.67 s, plus 1
        // s more. With the default of -1 it is 30 / 30 = 1 s, plus 1 s.
        float animationTime = (35 + nowGainStarCount * 5) / 30.0f;
        yield return new WaitForSeconds(animationTime + 1.0f);

        //nextLevel open
        packageItem.levelItems[nextLevel.num].ShowOpenState();

        //move
        Vector3 prevPos = packageItem.levelItems[nextLevel.num].transform.position + Vector3.back * 5;
        bunny.transform.position = prevPos;
        prevPos.y -= 0.5f;

        bunny.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
        bunny.gameObject.SetActive(true);
        // Scale grows from 0.1 to 1 while HOTween.From moves the bunny from 0.5 below its target
        // up to it, both over 0.3 s with an overshooting ease. The 0.3 s wait lets both finish
        // before the curtain drops and scrolling returns.
        TweenParms parms = new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        HOTween.To(bunny.transform, 0.3f, parms);

        parms = new TweenParms().Prop("position", prevPos).Ease(EaseType.EaseOutBack);
        HOTween.From(bunny.transform, 0.3f, parms);

        yield return new WaitForSeconds(0.3f);
        levelCurtain.SetActive(false);
       
        scroll.enabled = true;

        // With isReadyPopup set, OnClickLevel makes the newly opened level current and opens its
        // ready popup.
        if(isReadyPopup == true)
        {
            OnClickLevel(nextPackage, nextLevel);
        }
    }
    void ScrollMoveToCharacter()
     {
        // Scroll Value runs from 0 to 1 over ContentLength - VisibleAreaLength. For example, a
        // level button at y = -20 on a map with ContentLength 53 and VisibleAreaLength 18 gives 20
        // / 35 ≈ 0.57. Levels 0 to 4, and any package other than the current one, keep the view at
        // 0.
        if(packageIndex == DataContainer<Data.Root>.Data.currentPackage.index)
        {
            if (DataContainer<Data.Root>.Data.currentLevel.num >= 0 && DataContainer<Data.Root>.Data.currentLevel.num < 5)
            {
                scroll.Value = 0f;
            }
            else
            {
                scroll.Value = 0f;
                float value = Mathf.Abs(packageItem.levelItems[DataContainer<Data.Root>.Data.currentLevel.num].transform.position.y);
                scroll.Value = value / (scroll.ContentLength - scroll.VisibleAreaLength);
            }
        
        } else
        {
            scroll.Value = 0f;
        }
    }

    //-------------------------------------------------------------------
    // Cheat Event
    //-------------------------------------------------------------------
    public void OnClickCheatLevel(Package clickpackage, Level clicklevel)
    {
        // Cheat path: unlocks the clicked package and level, then walks back through earlier
        // levels and packages, marking them unlocked and cleared. Finally it re-enters the map and
        // opens ReadyPopup for the clicked level.
        clickpackage.record.locked = false;
        clickpackage.SaveContext();

        clicklevel.record.locked = false;
        clicklevel.SaveContext();

        int nowpackageIndex = clickpackage.index;

        int fromLevel = 0;
        // Example: clicking level num 5 of package 1 when levels 0 to 2 are cleared marks levels 4
        // and 3 cleared with 0 stars and 0 best score, then stops at 2. It then marks package 0
        // cleared and walks its levels from the last one back to its latest cleared one.
        for (int i = nowpackageIndex; i >= 0; i--)
        {
            if (i == clickpackage.index)
            {
                fromLevel = clicklevel.num - 1;
            }
            else
            {
                DataContainer<Data.Root>.Data.packages[i].record.locked = false;
                DataContainer<Data.Root>.Data.packages[i].record.isClear = true;
                DataContainer<Data.Root>.Data.packages[i].SaveContext();
                fromLevel = DataContainer<Data.Root>.Data.packages[i].levels.Length - 1;
            }

            for (int j = fromLevel; j >= 0; j--)
            {
                if (DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear == true)
                {
                    break;
                }
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.locked = false;
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.starCount = 0;
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.bestScore = 0;
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear = true;
                DataContainer<Data.Root>.Data.packages[i].levels[j].SaveContext();
            }
            OnSync(DataContainer<Data.Root>.Data.packages[i]);
        }
        {
            // Re-entry keeps the current packageIndex with both flags false and 0 stars. The
            // clicked level is made current first, so ReadyPopup opens on it.
            object[] objs = new object[4];
            objs[0] = packageIndex;
            objs[1] = false;
            objs[2] = false;
            objs[3] = 0;
            
            DataContainer<Data.Root>.Data.currentPackage = clickpackage;
            DataContainer<Data.Root>.Data.currentLevel = clicklevel; 

            OnEnterScene(objs);
            ReadyPopup(DataContainer<Data.Root>.Data.currentLevel);
        }
    }

    void StarChange()
    {
        // Tops up one level per call. The first cleared level with fewer than 3 stars, in package
        // then level order, gets the missing stars added to the Wallet and its count set to 3; for
        // example, starCount 1 grants 2 stars. That level also becomes current.
        int changedPackageIndex = -1;
        for (int i = 0, pcnt = DataContainer<Data.Root>.Data.PackageLength(); i < pcnt; i++)
        {
            for (int j = 0, lcnt = DataContainer<Data.Root>.Data.packages[i].levels.Length; j < lcnt; j++)
            {
                if (DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear == true &&
                    DataContainer<Data.Root>.Data.packages[i].levels[j].record.starCount != 3)
                {
                    int missingStars = 3 - DataContainer<Data.Root>.Data.packages[i].levels[j].record.starCount;
                    Wallet.Gain("star", missingStars);
                    Wallet.Save();

                    DataContainer<Data.Root>.Data.packages[i].levels[j].record.starCount = 3;
                    DataContainer<Data.Root>.Data.packages[i].levels[j].SaveContext();

                    {
                        DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[i];
                        DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.packages[i].levels[j];
                        changedPackageIndex = i;
                    }
                    break;
                }
            }
            if (changedPackageIndex > -1)
            break;
        }

        if (changedPackageIndex == -1)
        {
            return;
        }

        // The package of that level is then shown, through the scene swap when another package is
        // open, or otherwise by leaving and re-entering this map in place.
        if (packageIndex != changedPackageIndex)
        {
            ChangeTheme(changedPackageIndex);
        }
        else
        {
            OnLeaveScene();

            object[] objs = new object[4];
            objs[0] = changedPackageIndex;
            objs[1] = false;
            objs[2] = false;
            objs[3] = 0;
            OnEnterScene(objs);

            OnSync(DataContainer<Data.Root>.Data.packages[changedPackageIndex]);
        }
    }

    void OnSync(Package package)
    {
    }

    //-------------------------------------------------------------------
    // Local Event
    //-------------------------------------------------------------------
    void OnEscape()
    {
        // Ignored while levelCurtain is up, which covers the ready popup, the star animation and
        // the reward animation.
        if(levelCurtain.activeSelf == true)
        {
            return;
        }
        Scene.ChangeUnityScene("MainScene", "MainScene");
    }

    void OnClickGateUP()
    {
        int nextIndex = packageIndex + 1;

        BMSoundHelper.Play("64_common button");
        // A locked next package goes through the same EpisodeUnlockPopup that OnCloseRewardPopup
        // uses; an unlocked one is shown directly.
        if (DataContainer<Data.Root>.Data.packages[nextIndex].record.locked == true)
        {
            object[] objs = new object[2];
            objs[0] = DataContainer<Data.Root>.Data.packages[packageIndex];
            objs[1] = DataContainer<Data.Root>.Data.packages[nextIndex];
            scroll.enabled = false;
            Scene.ShowPopup("EpisodeUnlockPopup", objs, delegate (object isOK) {
                if ((bool)isOK)
                {
                    BMSoundHelper.Play("66_common open epi");
                    ChangeTheme(packageIndex + 1);
                }
                scroll.enabled = true;
                });
        }
        else
        {
            ChangeTheme(nextIndex);
        }
    }
    void OnClickGateDown()
    {
        int nextIndex = packageIndex - 1;
        
        // Without cheats, a locked previous package blocks the move silently, with no sound.
        if (Profile.IsEnableCheat == false)
        {
            if (DataContainer<Data.Root>.Data.packages[nextIndex].record.locked == true)
            {
                return;
            }
        }
        BMSoundHelper.Play("64_common button");
        ChangeTheme(nextIndex);
    }

    void InitLeftSideBtnPosition()
    {
        // Resets the panel to its closed state, shows the roulette and restarts the carousel with
        // the current rollingObjs.
        isLeftSideOpened = false;
        form.transform.localPosition = new Vector3(0f, leftSidePosition.y, leftSidePosition.z);
        bigLeftSideClose.SetActive(false);
        leftSide.SetActive(false);
        roulette.SetActive(true);
        StopCoroutine("CoRolling");
        StartCoroutine("CoRolling");
    }
    void LeftSideOpenAnimation(tk2dUIItem item)
    {
        // Toggles the slide-out panel. Opening also closes the settings overlay, which the close
        // callback reopens.
        Debugger.Assert(item != null, "item is null");

        BMSoundHelper.Play("64_common button");
        if (isLeftSideOpened)
        {
            LeftSideBtnCloseAnimation();
        }
        else
        {
            Scene.CloseOverlay("SettingOverlay");
            LeftSideBtnOpenAnimation();
        } 
    }
    void LeftSideBtnOpenAnimation()
    {
        StartCoroutine(CoLeftSideBtnOpenAnimation(delegate ()
        {
            curtain.SetActive(false);
            isLeftSideOpened = true;
        }));
    }
    IEnumerator CoLeftSideBtnOpenAnimation(Action end)
    {
        // During the 0.5 s slide the curtain is up. The roulette, the subscription and every
        // rolling button are hidden with their tweens killed, and the slide column is laid out.
        // The callback then drops the curtain and sets isLeftSideOpened.
        curtain.SetActive(true);
        bigLeftSideClose.SetActive(true);
        leftSide.SetActive(true);
        roulette.SetActive(false);
        subscription.SetActive(false);
        StopCoroutine("CoRolling");
        for (int i = 0, cnt = rollingObjs.Count; i< cnt; i++)
        {
            HOTween.Kill(rollingObjs[i].transform);
            rollingObjs[i].SetActive(false);
        }
        SetSlideObject();
        HOTween.To(form.transform, 0.5f, new TweenParms().Prop("localPosition", leftSidePosition).Ease(EaseType.Linear));

        yield return new WaitForSeconds(0.5f);
        
        if (end != null)
        {
            end();
        }
    }
    void LeftSideBtnCloseAnimation()
    {
        BMSoundHelper.Play("64_common button");
        StartCoroutine(CoLeftSideBtnCloseAnimation(delegate () {
            Scene.ShowOverlay("SettingOverlay");
            curtain.SetActive(false);      
            InitLeftSideBtnPosition();
            SetButton();
        }));
    }

    IEnumerator CoLeftSideBtnCloseAnimation(Action end)
    {
        // Slides form back to x = 0 over 0.3 s. The callback then restores the overlay, resets the
        // panel and rebuilds the buttons.
        Debugger.Assert(end != null, "Callback is null");
        curtain.SetActive(true);

        HOTween.To(form.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0f, leftSidePosition.y, leftSidePosition.z)).Ease(EaseType.Linear));
        yield return new WaitForSeconds(0.3f);

        if (end != null)
        {
            end();
        }
    }

    void ChangeTheme(int newPackageIndex)
    {
        // Makes the new package and its level 0 current, then reloads the map by switching to
        // whichever of WorldMapScene1 and WorldMapScene2 is not active. It passes the OnEnterScene
        // arguments with both flags false and 0 stars, after calling Scene.Lock.
        Scene.Lock();

        UnityEngine.SceneManagement.Scene activeScene = SceneManager.GetActiveScene();
        DataContainer<Data.Root>.Data.currentPackage = DataContainer<Data.Root>.Data.packages[newPackageIndex];
        DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[0];

        object[] objs = new object[4];
        objs[0] = newPackageIndex;
        objs[1] = false;
        objs[2] = false;
        objs[3] = 0;
        if (activeScene.name.Equals("WorldMapScene1") == true)
        {
            Scene.ChangeUnityScene("WorldMapScene2", "WorldMapScene", objs); 
        } else
        {
            Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", objs);
        }
    }

    void SetBeginnerPack()
    {
        // The pack is hidden once another pack has queued its popup this pass, or when the player
        // owns a beginner item. It first appears 12 hours after install, when the impression time
        // is saved and the popup queued; after that it stays up for 2 days from that time.
        if (isShowSpecialSalePopup == true || Wallet.GetItemCount("beginner") > 0)
        {
            beginnerPack.SetActive(false);
            return;
        }

        if(DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime.Equals("NONE"))
        {
            DateTime installTime = PriveLio.Profile.InstallTime;
            TimeSpan timeSpan = DateTime.Now - installTime;
            // Example: 13 hours after install gives Days 0 and Hours 13, so the pack appears;
            // after 11 hours it does not; any whole day also passes.
            if (timeSpan.Days > 0 || timeSpan.Hours >= 12)
            {
                beginnerPack.SetActive(true);
                rollingObjs.Add(beginnerPack);
                slideObjs.Add(slideBeginnerPack);
                DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                DataContainer<Data.Root>.Data.userdata.SaveContext();

                isShowSpecialSalePopup = true;
                StartCoroutine("CoBeginnerTimer");

                Scene.QueuePopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.BEGINNER_PACK, delegate (object close)
                {
                    // The close callback runs SetBeginnerPack alone rather than SetButton.
                    SetBeginnerPack();
                });
            } else
            {
                beginnerPack.SetActive(false);
            }
        } else
        {
            DateTime limitTime = (DateTime.Parse(DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime)).AddDays(2);
            TimeSpan remain = limitTime - DateTime.Now;
            // This test passes only while at least one whole second remains. A negative TimeSpan
            // has no positive component, and with less than a second left every component is 0.
            if (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
            {
                beginnerPack.SetActive(true);
                rollingObjs.Add(beginnerPack);
                slideObjs.Add(slideBeginnerPack);
                StartCoroutine("CoBeginnerTimer");
            } else
            {
                beginnerPack.SetActive(false);
            }
        }
    }
    void SetSuperPack()
    {
        // Needs the beginner pack to have been shown and IsRich to be false. The pack first
        // appears 2.5 days after the beginner impression, which is 12 hours after the beginner
        // pack's 2 days end, and then stays up for 1 day from its own impression.
        if (isShowSpecialSalePopup == true || PriveLio.Store.UncleBill.IsRich == true)
        {
            superPack.SetActive(false);
            return;
        }

        if (DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime.Equals("NONE"))
        {
            superPack.SetActive(false);
            return;
        }

        if (DataContainer<Data.Root>.Data.userdata.record.superPackImpressionTime.Equals("NONE"))
        {
            DateTime limitTime = (DateTime.Parse(DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime)).AddDays(2).AddHours(12);
            // Here remain is the time elapsed since the limit, so the test passes once at least a
            // whole second has gone past it.
            TimeSpan remain = DateTime.Now - limitTime;

            if (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
            {
                superPack.SetActive(true);
                rollingObjs.Add(superPack);
                slideObjs.Add(slideSuperPack);
                DataContainer<Data.Root>.Data.userdata.record.superPackImpressionTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                DataContainer<Data.Root>.Data.userdata.SaveContext();

                isShowSpecialSalePopup = true;
                StartCoroutine("CoSuperTimer");
                Scene.QueuePopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.SUPER_PACK, delegate (object close)
                {
                    SetButton();
                });
            } else
            {
                superPack.SetActive(false);
            }
        } else
        {
            DateTime limitTime = DateTime.Parse(DataContainer<Data.Root>.Data.userdata.record.superPackImpressionTime).AddDays(1);
            TimeSpan remain = limitTime - DateTime.Now;

            if (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
            {
                superPack.SetActive(true);
                rollingObjs.Add(superPack);
                slideObjs.Add(slideSuperPack);
                StartCoroutine("CoSuperTimer");
            }
            else
            {
                superPack.SetActive(false);
            }
        }
    }
    void SetWeekendPack()
    {
        if (isShowSpecialSalePopup == true)
        {
            weekendPack.SetActive(false);
            return;
        }

        // The weekend runs from Friday 18:00 through Sunday. limitTime is that weekend's Friday at
        // 00:00, and its formatted text is the key stored in weekendPackImpressionTime. Example:
        // on Saturday the key is the previous day's midnight.
        DateTime limitTime;
        DayOfWeek today = DateTime.Now.DayOfWeek;
        if (today == DayOfWeek.Friday)
        {
            if(DateTime.Now.Hour >= 18)
            {
                limitTime = DateTime.Today;
            } else
            {
                weekendPack.SetActive(false);
                return;
            }
        }
        else if (today == DayOfWeek.Saturday)
        {
            limitTime = (DateTime.Today).AddDays(-1);
        }
        else if (today == DayOfWeek.Sunday)
        {
            limitTime = (DateTime.Today).AddDays(-2);
        }
        else
        {
            weekendPack.SetActive(false);
            return;
        }

        string weekendPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.weekendPackImpressionTime;
        // A new key means the first visit this weekend, so the pack is shown, the key saved and
        // the popup queued. With the key already stored, the pack stays up unless
        // weekendPurchasedTime holds the same key.
        if (weekendPackImpressionTime != limitTime.ToString("yyyy/MM/dd HH:mm:ss"))
        {
            weekendPack.SetActive(true);
            rollingObjs.Add(weekendPack);
            slideObjs.Add(slideWeekendPack);
            weekendPackImpressionTime = limitTime.ToString("yyyy/MM/dd HH:mm:ss");
            DataContainer<Data.Root>.Data.userdata.record.weekendPackImpressionTime = weekendPackImpressionTime;
            DataContainer<Data.Root>.Data.userdata.SaveContext();

            isShowSpecialSalePopup = true;
            StartCoroutine("CoWeekendTimer");
            Scene.QueuePopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.WEEKEND_PACK, delegate (object close)
            {
                SetButton();
            });
        } else
        {
            if(DataContainer<Data.Root>.Data.userdata.record.weekendPurchasedTime == limitTime.ToString("yyyy/MM/dd HH:mm:ss"))
            {
                weekendPack.SetActive(false);
            } else
            {
                weekendPack.SetActive(true);
                rollingObjs.Add(weekendPack);
                slideObjs.Add(slideWeekendPack);
                StartCoroutine("CoWeekendTimer");
            }
        }
    }
    void SetSpecialPack()
    {
        // The pack is hidden while another popup was queued this pass, or when the costume04 item
        // is owned. It first appears when rouletteCount reaches 7 and then lasts 6 hours.
        if (isShowSpecialSalePopup == true || Wallet.GetItemCount("costume04") > 0)
        {
            specialPack.SetActive(false);
            return;
        }

        int rouletteCount = DataContainer<Data.Root>.Data.userdata.record.rouletteCount;
        string specialPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.specialPackImpressionTime;
        if (specialPackImpressionTime.Equals("NONE"))
        {
            if (rouletteCount >= 7)
            {
                specialPack.SetActive(true);
                rollingObjs.Add(specialPack);
                slideObjs.Add(slideSpecialPack);
                DataContainer<Data.Root>.Data.userdata.record.specialPackImpressionTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                DataContainer<Data.Root>.Data.userdata.SaveContext();

                isShowSpecialSalePopup = true;
                StartCoroutine("CoSpecialTimer");
                Scene.QueuePopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.SPECIAL_PACK, delegate (object close)
                {
                    SetButton();
                });
            } else
            {
                specialPack.SetActive(false);
            }
        } else
        {
            DateTime limitTime = DateTime.Parse(specialPackImpressionTime).AddHours(6);
            TimeSpan remain = limitTime - DateTime.Now;
            if (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
            {
                specialPack.SetActive(true);
                rollingObjs.Add(specialPack);
                slideObjs.Add(slideSpecialPack);
                StartCoroutine("CoSpecialTimer");
            }
            else
            {
                // On expiry both the impression time and rouletteCount are reset, so 7 more counts
                // are needed before the pack appears again.
                DataContainer<Data.Root>.Data.userdata.record.specialPackImpressionTime = "NONE";
                DataContainer<Data.Root>.Data.userdata.record.rouletteCount = 0;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
                specialPack.SetActive(false);
            }
        }
    }
    void SetSubscription()
    {
        // The subscription button is always active. If the item is not owned, the button joins the
        // rotation as an offer with the x2 icon. If it is owned, the first call sets the end date
        // 27 days ahead, and the button shows the days left in a fixed spot outside the rotation.
        if (Wallet.GetItemCount("subscription") > 0)
        {
            string subscriptionLimitTime = DataContainer<Data.Root>.Data.userdata.record.subscriptionLimitTime;
            if (subscriptionLimitTime.Equals("NONE"))
            {
                subscriptionLimitTime = DateTime.Today.AddDays(27).ToString("yyyy/MM/dd");
                DataContainer<Data.Root>.Data.userdata.record.subscriptionLimitTime = subscriptionLimitTime;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
            }
            DateTime limitTime = DateTime.Parse(subscriptionLimitTime);
            TimeSpan remain = limitTime - DateTime.Today;
            // Days left counts whole days from today. On the end date it is 0 and the subscription
            // still counts; the next day it is -1 and the subscription expires.
            int result = remain.Days;

            if (result< 0)
            {
                // Using the full count empties the item, so GetItemCount returns 0 on the next
                // pass and the button stays an offer.
                Wallet.Use("subscription", Wallet.GetItemCount("subscription"));
                iconX2.SetActive(true);
                subscriptionLimit.gameObject.SetActive(false);
                DataContainer<Data.Root>.Data.userdata.record.subscriptionLimitTime = "NONE";
                DataContainer<Data.Root>.Data.userdata.SaveContext();
                subscription.SetActive(true);
                rollingObjs.Add(subscription);
                slideObjs.Add(slideSubscription);
            } else
            {
                iconX2.SetActive(false);
                subscriptionLimit.gameObject.SetActive(true);
                subscriptionLimit.text = result.ToString();
                subscription.SetActive(true);

                subscription.transform.localPosition = new Vector3(-1.77f, -4.9f, 1f);
            }
        } else
        {
            subscriptionLimit.gameObject.SetActive(false);
            iconX2.SetActive(true);
            subscription.SetActive(true);
            rollingObjs.Add(subscription);
            slideObjs.Add(slideSubscription);
        }



    }

    void SetSlideObject()
    {
        // Stacks the listed slide copies 3.6 units apart from y = -2.7 and sizes the scroll to
        // fit. Three offers give ContentLength 3 × 3.6 + 0.8 = 11.6 and positions -2.7, -6.3 and
        // -9.9. Every slide copy is hidden first, so only those in slideObjs show.
        leftScroll.ContentLength = slideObjs.Count * 3.6f + 0.8f;
        Vector3 pos = new Vector3(0.0f, -2.7f, -1f);
        slideBeginnerPack.SetActive(false);
        slideSubscription.SetActive(false);
        slideSuperPack.SetActive(false);
        slideWeekendPack.SetActive(false);
        slideSpecialPack.SetActive(false);

        for (int i = 0, cnt = slideObjs.Count; i< cnt; i++)
        {
            slideObjs[i].transform.localPosition = pos;
            slideObjs[i].SetActive(true);
            pos.y += -3.6f;
        }
    }

    void SetButton()
    {
        // Rebuilds the offers from scratch in the order special, beginner, super, weekend,
        // subscription. Only the first pack needing a first-impression popup queues it, because it
        // sets isShowSpecialSalePopup and the later pack checks then hide their buttons.
        isShowSpecialSalePopup = false;
        slideObjs.Clear();
        rollingObjs.Clear();
        SetSpecialPack();
        SetBeginnerPack();
        SetSuperPack();
        SetWeekendPack();
        SetSubscription();

        // rollingObjs is empty only when no pack is shown and the subscription is active, since
        // every other subscription case adds it. In that case the roulette takes the top slot, the
        // subscription moves below it and an open panel is closed. Otherwise the roulette moves
        // down, leaving the top slot to the carousel, or the panel is refilled if it is open.
        if (rollingObjs.Count == 0)
        {
            roulette.transform.localPosition = new Vector3(-1.77f, 0.54f, 1f);
            subscription.transform.localPosition = new Vector3(-1.77f, -2.18f, 1f);
            slideForm.SetActive(false);
            if (isLeftSideOpened == true)
            {
                LeftSideBtnCloseAnimation();
            }
        } else
        {
            slideForm.SetActive(true);
            roulette.transform.localPosition = new Vector3(-1.77f, -2.18f, 1f);
            if (isLeftSideOpened == true)
            {
                roulette.SetActive(false);
                subscription.SetActive(false);
                StopCoroutine("CoRolling");
                for (int i = 0, cnt = rollingObjs.Count; i < cnt; i++)
                {
                    HOTween.Kill(rollingObjs[i].transform);
                    rollingObjs[i].SetActive(false);
                }
                SetSlideObject();
            } else
            {
                StopCoroutine("CoRolling");
                StartCoroutine("CoRolling");
            }
        }
    }

    IEnumerator CoRolling()
    {
        // Shows rollingObjs[0] in the top slot and hides the rest. With two or more buttons it
        // loops until stopped by name, every 3 s sliding the shown button out to x = 1.77 over 0.5
        // s and then sliding the next one in from there over 1 s.
        if (rollingObjs.Count == 0)
        {
            yield break;
        }

        HOTween.Kill(rollingObjs[0].transform);
        rollingObjs[0].SetActive(true);
        rollingObjs[0].transform.localPosition = new Vector3(-1.77f, 0.54f, 3f);

        for (int i = 1, cnt = rollingObjs.Count; i < cnt; i ++)
        {
            HOTween.Kill(rollingObjs[i].transform);
            rollingObjs[i].SetActive(false);
        }

        if (rollingObjs.Count == 1)
        {
            yield break;
        }
        int index = 1;
        int objCount = rollingObjs.Count;
        int prevIndex = 0;

        yield return new WaitForSeconds(1.0f);

        while (true)
        {
            rollingObjs[prevIndex].transform.localPosition = new Vector3(-1.77f, 0.54f, 3f);
            HOTween.To(rollingObjs[prevIndex].transform, 0.5f, "localPosition", new Vector3(1.77f, 0.54f, 3f));
            for (int i = 0; i < objCount; i++)
            {
                if(i == prevIndex)
                {
                    rollingObjs[i].SetActive(true);
                } else
                {
                    rollingObjs[i].SetActive(false);
                }
            }

            yield return new WaitForSeconds(0.5f);
            rollingObjs[index].transform.localPosition = new Vector3(1.77f, 0.54f, 3f);
            HOTween.To(rollingObjs[index].transform, 1.0f, "localPosition", new Vector3(-1.77f, 0.54f, 3f));
            rollingObjs[index].SetActive(true);


            yield return new WaitForSeconds(2.5f);

            prevIndex = index;
            // The index wraps with modulo, so three buttons rotate 0, 1, 2, 0 and so on.
            index = (index + 1) % (objCount);
        }
    }

    void ShowRemoveAdsPopup()
    {
        // The popup is shown at most once while Director.isExposedRemoveAdsPopup stays set. It
        // appears when the interstitial count reaches a threshold kept in PlayerPrefs, default 2,
        // which then rises by 2; for example, it shows at 2 interstitials and the next threshold
        // is 4.
        if (Director.isExposedRemoveAdsPopup)
            return;

        int showAdsCount = PlayerPrefs.GetInt("IMPR_REMOVEADSPOPUP", 2);
        if (Director.interstitialCount >= showAdsCount)
        {
            Scene.QueuePopup("RemoveAdsPopup");
            PlayerPrefs.SetInt("IMPR_REMOVEADSPOPUP", (showAdsCount + 2));
            Director.isExposedRemoveAdsPopup = true;
        }
    }

    void OnClickBeginnerPack(tk2dUIItem item)
    {
        // Each offer button plays the click sound, opens its popup and rebuilds all offers with
        // SetButton when the popup closes.
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.BEGINNER_PACK, delegate (object close)
        {
            SetButton();
        });
    }

    void OnClickRoulette(tk2dUIItem item)
    {
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("ItemRoulettePopup", null, delegate (object close)
        {
            SetButton();
        });
    }

    void OnClickSubscription(tk2dUIItem item)
    {
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("SubscriptionPopup", SubscriptionPopupHandler.TYPE.DEAL, delegate (object close)
        {
            SetButton();
        });
    }

    void OnClickSpecialPack(tk2dUIItem item)
    {
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.SPECIAL_PACK, delegate (object close)
        {
            SetButton();
        });
    }

    void OnClickWeekendPack(tk2dUIItem item)
    {
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.WEEKEND_PACK, delegate (object close)
        {
            SetButton();
        });
    }

    void OnClickSuperPack(tk2dUIItem item)
    {
        BMSoundHelper.Play("64_common button");
        Scene.ShowPopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.SUPER_PACK, delegate (object close)
        {
            SetButton();
        });
    }

    void StopCoroutine()
    {
        // This parameterless overload stops the four offer countdowns by name. OnEnterScene calls
        // it before SetButton restarts the ones still valid.
        StopCoroutine("CoBeginnerTimer");
        StopCoroutine("CoSpecialTimer");
        StopCoroutine("CoWeekendTimer");
        StopCoroutine("CoSuperTimer");
    }

    IEnumerator CoBeginnerTimer()
    {
        // Counts down to 2 days after the beginner impression, refreshing the label once a second
        // while at least a whole second remains. Days are folded into hours, so 1 day 3:05:09
        // shows as 27:05:09.
        string beginnerPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.beginnerPackImpressionTime;
        DateTime limitTime = DateTime.Parse(beginnerPackImpressionTime).AddDays(2);
        TimeSpan remain = limitTime - DateTime.Now;
        while (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
        {
            remain = limitTime - DateTime.Now;
            if (remain.Days > 0)
            {
                beginnerTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Days * 24 + remain.Hours, remain.Minutes, remain.Seconds);
            }
            else
            {
                beginnerTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            }
            beginnerTimer.Commit();
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator CoSpecialTimer()
    {
        // Same countdown for the special pack, ending 6 hours after its impression.
        string specialPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.specialPackImpressionTime;
        DateTime limitTime = DateTime.Parse(specialPackImpressionTime).AddHours(6);
        TimeSpan remain = limitTime - DateTime.Now;
        while (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
        {
            remain = limitTime - DateTime.Now;
            if (remain.Days > 0)
            {
                specialTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Days * 24 + remain.Hours, remain.Minutes, remain.Seconds);
            }
            else
            {
                specialTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            }
            specialTimer.Commit();
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator CoWeekendTimer()
    {
        // Same countdown for the weekend pack. Its stored key is Friday 00:00, so adding 3 days
        // ends it at Monday 00:00.
        string weekendPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.weekendPackImpressionTime;
        DateTime limitTime = DateTime.Parse(weekendPackImpressionTime).AddDays(3);
        TimeSpan remain = limitTime - DateTime.Now;
        while (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
        {
            remain = limitTime - DateTime.Now;
            if (remain.Days > 0)
            {
                weekendTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Days * 24 + remain.Hours, remain.Minutes, remain.Seconds);
            }
            else
            {
                weekendTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            }
            weekendTimer.Commit();
            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator CoSuperTimer()
    {
        // Same countdown for the super pack, ending 1 day after its impression.
        string superPackImpressionTime = DataContainer<Data.Root>.Data.userdata.record.superPackImpressionTime;
        DateTime limitTime = DateTime.Parse(superPackImpressionTime).AddDays(1);
        TimeSpan remain = limitTime - DateTime.Now;
        while (remain.Seconds > 0 || remain.Minutes > 0 || remain.Hours > 0 || remain.Days > 0)
        {
            remain = limitTime - DateTime.Now;
            if (remain.Days > 0)
            {
                superTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Days * 24 + remain.Hours, remain.Minutes, remain.Seconds);
            }
            else
            {
                superTimer.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remain.Hours, remain.Minutes, remain.Seconds);
            }
            superTimer.Commit();
            yield return new WaitForSeconds(1);
        }
    }

    class PackageItem
    {
        /// <summary>
        /// Holds the per-map level layout: root is the theme, and levelItems are the pooled
        /// LevelHandler buttons reused across calls.
        /// </summary>
        public Package package;
        public WorldMapTheme root;
        public BezierSpline path;
        public List<LevelHandler> levelItems = new List<LevelHandler>();

        public void SetThemePath(WorldMapTheme themeRoot, Package package)
        {
            Debugger.Assert(package != null);
            Debugger.Assert(themeRoot != null);
            root = themeRoot;

            // Package 0 uses path1 and every other package uses path2.
            if (package.index == 0)
                path = themeRoot.path1;
            else
                path = themeRoot.path2;

            root.Init();
            Debugger.Assert(path != null);
            
            string msg = string.Empty;

            Vector3 delta = new Vector3(0f, 0.2f, -3f);
            int levelCount = package.levels.Length;
            // Each level's spot is sampled at an even fraction of the spline. With 21 levels gap
            // is 1/20, so the points sit at 0, 0.05, … 1.
            float gap = 1.0f / (levelCount - 1);
            int count = 0;
            for (int k = 0; k < package.levels.Length; k++)
            {
                // A pooled button is placed at the world point plus delta and read back as a local
                // position under root, which converts the spline point into root space. The button
                // goes back to the pool right after.
                LevelHandler levelItem = BMPool.GetItem<LevelHandler>("Level", root.transform);
                Vector3 pos = path.GetPointByDistance(count * gap);
                levelItem.transform.position = pos + delta;

                // Each coordinate is rounded to two decimals by formatting with N2 and parsing
                // back; these rounded values are what get compared with levelPositions below.
                float posx = float.Parse(levelItem.transform.localPosition.x.ToString("N2"));
                float posy = float.Parse(levelItem.transform.localPosition.y.ToString("N2"));
                float posz = float.Parse(levelItem.transform.localPosition.z.ToString("N2"));
                root.levelPositionsForEditor.Add(new Vector3(posx, posy, posz));
                msg += "new Vector3(" + posx + "f," + posy + "f," + posz + "f),";

                BMPool.Abandon(levelItem.gameObject);
                count++;
            }

            // levelPositions is replaced by the computed list only when its length or any entry
            // differs.
            bool isSameLayout = true;
            if(root.levelPositions.Length != root.levelPositionsForEditor.Count)
            {
                isSameLayout = false;
            }

            for (int i = 0, cnt = root.levelPositions.Length; isSameLayout == true && i < cnt; i ++)
            {
                if (root.levelPositions[i] != root.levelPositionsForEditor[i])
                {
                    isSameLayout = false;
                }    
            }

            if (isSameLayout == false)
            {
                root.levelPositions = root.levelPositionsForEditor.ToArray();
            }
        }

        public void Setup(WorldMapTheme themeRoot, Package package, int starCount)
        {
            // Binds the package and writes its index into the theme before Init. The assert
            // requires SetThemePath to have filled levelPositions first.
            Debugger.Assert(package != null);
            Debugger.Assert(themeRoot != null);
            this.package = package;
            root = themeRoot;
            root.index = package.index;
            root.Init();
            Debugger.Assert(root.levelPositions.Length > 0);
        }

        public void Update()
        {
            // Grows levelItems from the pool as needed, then gives each level its spline fraction,
            // its stored position and its data. Example: 21 levels give splinePos k / 20.
            int levelCount = package.levels.Length;
            float gap = 1.0f / (levelCount - 1);

            for (int k = 0, cnt = package.levels.Length; k < cnt; k++)
            {
                if (k >= levelItems.Count)
                {
                    LevelHandler levelItem = BMPool.GetItem<LevelHandler>("Level", root.transform);
                    levelItems.Add(levelItem);
                }

                levelItems[k].splinePos = k * gap;
                levelItems[k].transform.localPosition = root.levelPositions[k];
                levelItems[k].SetData(package.index, package, package.levels[k]);
            }
        }
    }
}
