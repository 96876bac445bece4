/*
 * Runs the play scene of the bubble puzzle: it sizes the board to the screen, loads the current
 * level into puzzleCtrl, drives the item buttons, music, tutorials and popups, and records results
 * and analytics when a level ends. OnEnterScene reads the entry parameters, runs Init and
 * subscribes to puzzleCtrl's events, and OnLeaveScene removes the same handlers. After entry,
 * control mostly arrives through those events: OnPuzzleReady shows the ready popup that starts
 * play, OnMoveLeft and OnRemainCount update the counters, and OnClear or OnFail lead through
 * chained popups to a replay, the next level, the editor or the world map. currentlevel, the BGM
 * coroutine with its bgmName, and the isVaildOpenExitPopup flag are shared by all of these paths.
 * The static isProgressLevel lets each DwattStart be followed by at most one stage-end report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using PriveLio.Store;
using Holoville.HOTween;

/// <summary>
/// Every puzzleCtrl and Wallet subscription made in OnEnterScene is undone in OnLeaveScene, so a
/// handler added to one list must also be added to the other.
/// </summary>
public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    [SerializeField]
    Camera cam;

    [SerializeField]
    GameObject curtain;

    /// <summary>
    /// Static, so it outlives this handler. DwattStart sets it and DwattEnd clears it, so only the
    /// first DwattEnd after a start sends the stage-end and quality logs.
    /// </summary>
    private static bool isProgressLevel = false;

    /// <summary>
    /// False while a fail, clear or exit popup is in use, so that OnApplicationPause does not queue
    /// an exit popup on top of it. LoadLevel and a dismissed exit popup set it back to true.
    /// </summary>
    private bool isVaildOpenExitPopup = true;

    public PuzzleCtrl puzzleCtrl;

    public GameObject line, board, top;

    public GameObject shooter;

    public GameObject leftLine;

    public GameObject rightLine;

    public tk2dTextMesh remainCount;

    public tk2dSprite lineBurster;

    public tk2dSprite twinkleBomb;

    public tk2dSprite rainbow;

    public tk2dSprite lineBursterCountBg;

    public tk2dSprite twinkleBombCountBg;

    public tk2dSprite rainbowCountBg;

    public tk2dSprite hatFront;

    public tk2dSprite hatBack;

    public tk2dSprite centerBg;

    public tk2dSprite bottomBg;

    public tk2dSprite boosterStandBG;

    public Transform hatRoot;

    public tk2dTextMesh lineBursterCount;

    public tk2dTextMesh twinkleBombCount;

    public tk2dTextMesh rainbowCount;

    public GameObject addMove;

    public GameObject bottom;

    public GameObject missionTutorialPosition;

    public GameObject boxTutorialPosition;

    public GameObject itemUseEffectLineBurster;

    public GameObject itemUseEffectTwinkleBomb;

    public GameObject itemUseEffectRainbow;

    public GameObject bubbleSwap;

    Data.Level currentlevel;

    bool isEdit;

    /// <summary>
    /// Rotation pool for CoPlayBGM. Each name has its own wait branch there; a name with no branch
    /// would make the loop run without ever yielding.
    /// </summary>
    string[] bgmNames = new string[] { "6_play scene a bgm", "7_play scene b bgm", "8_play scene c bgm" };
    /// <summary>
    /// Name of the track this scene treats as playing. It is cleared before each restart of
    /// CoPlayBGM and set to the last-moves track by OnMoveLeft, which also checks it to decide
    /// whether to restart the rotation.
    /// </summary>
    string bgmName = string.Empty;

    bool isPlay;

    /// <summary>
    /// Seconds accumulated by Update while isPlay is true.
    /// </summary>
    float playTime;

    int ballChangeCount;

    int addMoveCount;

    int extraMoveUsingCount;

    /// <summary>
    /// Highest grid Y captured in OnPuzzleReady on lead-the-dove levels. The fallback fail branch
    /// of SendLevelQualityLog divides the dove's current y by it.
    /// </summary>
    int doveTargetHight;

    public GameObject rainbowLockIcon;

    public GameObject lineBursterLockIcon;

    public GameObject twinkleBombLockIcon;

    public GameObject rainbowFreeIcon;

    public GameObject lineBursterFreeIcon;

    public GameObject twinkleBombFreeIcon;

    public GameObject rainbowPlusIcon;

    public GameObject lineBursterPlusIcon;

    public GameObject twinkleBombPlusIcon;

    public BoxCollider rainbowCollider;

    public BoxCollider lineBursterCollider;

    public BoxCollider twinkleBombCollider;

    void Update()
    {
        if (isPlay == true)
        {
            playTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Stops all music and, when BGM is enabled, starts the package track. Edit mode uses the ice
    /// track; otherwise the track follows package index 1, 2 or 3, and any other index plays none.
    /// It then loops: pick one of the three rotation tracks at random, wait that track's fixed time
    /// (30, 26 or 36 seconds), stop it with a 0.5 fade and pick again. If BGM is off at the top of
    /// a pass, it stops the channel and ends. Callers start and stop it by its name string, which
    /// StopCoroutine needs in order to find it.
    /// </summary>
    IEnumerator CoPlayBGM()
    {
        BMSoundHelper.StopBGMAll();

        if (BMSoundHelper.EnableBGM)
        {
            if (isEdit)
            {
                BMSoundHelper.PlayBGM("86_play ice bgm", 1, true);
            }
            else
            {
                if (DataContainer<Data.Root>.Data.currentPackage.index == 1)
                {
                    BMSoundHelper.PlayBGM("86_play ice bgm", 1, true);
                }
                else if (DataContainer<Data.Root>.Data.currentPackage.index == 2)
                {
                    BMSoundHelper.PlayBGM("87_play lava bgm", 1, true);
                }
                else if (DataContainer<Data.Root>.Data.currentPackage.index == 3)
                {
                    BMSoundHelper.PlayBGM("88_play mysterious bgm", 1, true);
                }
            }
        }
        
        while (true)
        {
            if (BMSoundHelper.EnableBGM)
            {
                // Random.Range with int bounds excludes the upper bound, so the index is 0, 1 or
                // 2.
                bgmName = bgmNames[UnityEngine.Random.Range(0, 3)];
                BMSoundHelper.PlayBGM(bgmName, 0, true);

                if (bgmName.Equals("6_play scene a bgm"))
                {
                    yield return new WaitForSeconds(30.0f);
                }
                else if (bgmName.Equals("7_play scene b bgm"))
                {
                    yield return new WaitForSeconds(26.0f);
                }
                else if (bgmName.Equals("8_play scene c bgm"))
                {
                    yield return new WaitForSeconds(36.0f);
                }
                
                BMSoundHelper.StopBGM(0, true, 0.5f);
            }
            else
            {
                BMSoundHelper.StopBGM(0, true, 0.5f);
                yield break;
            }
        }
    }

    /// <summary>
    /// Sets currentlevel from the data root and sizes the board from the screen. A cell starts as
    /// screen width divided by Coordinate.width, and a row is 0.866 of a cell. Example with width
    /// 10, height 12 and a 20 by 20 screen: cellSize 2 gives 2 × 0.866 × 12 = 20.78, which exceeds
    /// 20 − 4 = 16, so cellSize becomes 16 / 10.39 ≈ 1.54, sizeX 1.54 and sizeY ≈ 1.33. Because
    /// Init reads currentlevel, a level change must call this before Init.
    /// </summary>
    public void DoDataExchange()
    {
        currentlevel = DataContainer<Data.Root>.Data.currentLevel;

        var size = BunnyBannerAnchor.GetScreenSize();
        var cellSize = size.x / Coordinate.width;
        if (cellSize * 0.866f * Coordinate.height > (size.y - 4))
        { // 게임 높이가 (스크린 높이 - 베너 높이) 보다 길이 cellsize 를 재계산
            cellSize = (size.y - 4) / (0.866f * Coordinate.height);
        }
        Coordinate.sizeX = 1 * cellSize;
        Coordinate.sizeY = 0.866f * cellSize;

        line.transform.localScale = new Vector3(cellSize, cellSize, 1);

        // The side lines sit half the board width from the centre. With sizeX 1.54 and width 10
        // that is ±7.7.
        leftLine.transform.localPosition = Vector3.left * (Coordinate.sizeX * Coordinate.width * 0.5f);
        rightLine.transform.localPosition = Vector3.right * (Coordinate.sizeX * Coordinate.width * 0.5f);

        // The shooter sits 14 row heights below the origin, for example at −18.7 when sizeY is
        // 1.333.
        shooter.transform.localPosition = new Vector3(0, -(Coordinate.sizeY * 14), 0);
    }

    /// <summary>
    /// Resets the scene for currentlevel. OnEnterScene, RePlay and the edit-mode next-level path
    /// all call it. Because LoadLevel is inside, every call also restarts the music and opens a new
    /// analytics stage. extraMoveUsingCount is zeroed so the quality log counts only this attempt's
    /// continues.
    /// </summary>
    void Init()
    {

        this.SetBgPosition();

        this.LoadLevel();

        this.SetItem();

        SetItemCounts();

        addMove.SetActive(false);

        bubbleSwap.SetActive(false);

        extraMoveUsingCount = 0;

        // The counter starts from the level's base move count. Later values arrive through
        // OnRemainCount and OnClearRemainCount.
        remainCount.text = currentlevel.clearCondition.moveCount + string.Empty;
    }

    public void OnEnterScene(object param)
    {
        // param must be a Dictionary<string, object> holding bool "isEdit" and int "addMoveCount",
        // plus int "costumeIndex" in edit mode. A missing key throws at the lookup, and a wrong
        // type throws at the cast.
        Dictionary<string, object> argDic = (Dictionary<string, object>)param;

        isEdit = (bool)argDic["isEdit"];

        addMoveCount = (int)argDic["addMoveCount"];

        if (isEdit)
        {
            puzzleCtrl.costumeIndex = (int)argDic["costumeIndex"];
            if (puzzleCtrl.costumeIndex == -1) // -1이 에딧 환경에서의 플레이씬 들어옴. 에딧중에 랜덤으로
            {
                // Range(0, 3) picks costume 0, 1 or 2, never 3 or 4.
                puzzleCtrl.costumeIndex = UnityEngine.Random.Range(0, 3);
            }
            puzzleCtrl.minComboLevel = -1; //에디트는 콤보 무조건 가능
            puzzleCtrl.isEdit = true; //에디트 처리(점수기록 등등)
        }
        else
        {
            puzzleCtrl.costumeIndex = DataContainer<Data.Root>.Data.userdata.record.selectedCostume;
            // Outside the editor the combo threshold is 21, rather than the editor's -1.
            puzzleCtrl.minComboLevel = 21;
            puzzleCtrl.isEdit = false;
        }

        // The hat sprites depend on costumeIndex, so this call must follow its assignment above.
        SetHatUI();

        // Init runs before the subscriptions below. Any event puzzleCtrl raises while loading
        // therefore does not reach these handlers on first entry, but it does on replays.
        this.Init();

        this.puzzleCtrl.onPuzzleClear += this.OnClear;

        this.puzzleCtrl.onPuzzleFail += this.OnFail;

        this.puzzleCtrl.onMoveCount += this.OnMoveCount;

        this.puzzleCtrl.onRemainCount += this.OnRemainCount;

        this.puzzleCtrl.onMoveLeft += this.OnMoveLeft;

        this.puzzleCtrl.onClearRemainCount += this.OnClearRemainCount;

        this.puzzleCtrl.onPuzzleReady += this.OnPuzzleReady;

        this.puzzleCtrl.onItemReset += this.SetItemActive;

        this.puzzleCtrl.onUseItem += this.OnUseItem;

        // Wallet's callback is static. OnLeaveScene removes it so that later wallet changes stop
        // calling into this handler once the scene is gone.
        PriveLio.Wallet.itemChangedCallback += OnChangedItem;

        // This runs after the subscriptions, so any counter events it raises reach OnRemainCount
        // and OnMoveLeft.
        this.puzzleCtrl.InitAddMove(addMoveCount);
    }

    public void OnDidEnterScene()
    {        
        // When UncleBill.IsRich is true, the banner is destroyed once the scene has been shown.
        if (UncleBill.IsRich == true)
        {
            Director.BannerDestroy();
        }
    }

    void SetHatUI()
    {
        // Maps costumeIndex 0 to 4 to a front and back sprite pair. Any other index leaves the
        // previous sprites in place.
        switch (puzzleCtrl.costumeIndex)
        {
            case 0:
                this.hatFront.spriteName = "blue_bblbox_01_top";
                this.hatBack.spriteName = "blue_bblbox_01_btm";
                break;
            case 1:
                this.hatFront.spriteName = "winter_bblbox_02_top";
                this.hatBack.spriteName = "winter_bblbox_02_btm";
                break;
            case 2:
                this.hatFront.spriteName = "adv_bblbox_03_top";
                this.hatBack.spriteName = "adv_bblbox_03_btm";
                break;
            case 3:
                this.hatFront.spriteName = "pilot_bblbox_04_top";
                this.hatBack.spriteName = "pilot_bblbox_04_btm";
                break;
            case 4:
                this.hatFront.spriteName = "fairy_bblbox_05_top";
                this.hatBack.spriteName = "fairy_bblbox_05_btm";
                break;
        }
    }

    public void OnLeaveScene()
    {
        // Unsubscribes everything OnEnterScene added and stops the music. It then returns an item
        // bubble still loaded in the shooter to the wallet.
        this.puzzleCtrl.onPuzzleClear -= this.OnClear;

        this.puzzleCtrl.onPuzzleFail -= this.OnFail;

        this.puzzleCtrl.onMoveCount -= this.OnMoveCount;

        this.puzzleCtrl.onRemainCount -= this.OnRemainCount;

        this.puzzleCtrl.onMoveLeft -= this.OnMoveLeft;

        this.puzzleCtrl.onClearRemainCount -= this.OnClearRemainCount;

        this.puzzleCtrl.onPuzzleReady -= this.OnPuzzleReady;

        this.puzzleCtrl.onItemReset -= this.SetItemActive;

        this.puzzleCtrl.onUseItem -= this.OnUseItem;

        PriveLio.Wallet.itemChangedCallback -= OnChangedItem;

        StopCoroutine("CoPlayBGM");
        BMSoundHelper.StopBGMAll();
        // Levels 8, 24 and 29 are skipped for rainbow, lineburster and twinklebomb respectively.
        // On those levels SetItemCounts shows the free icon, and the click handlers load the item
        // without Wallet.Use, so nothing was spent.
        if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.Rainbow)
        {
            if(currentlevel.levelNumber != 8)
            {
                Wallet.Gain("rainbow", 1);
            }            
        }
        else if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.LineBurster)
        {
            if(currentlevel.levelNumber != 24)
            {
                Wallet.Gain("lineburster", 1);
            }            
        }
        else if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.TwinkleBomb)
        {
            if(currentlevel.levelNumber != 29)
            {
                Wallet.Gain("twinklebomb", 1);
            }            
        }
    }

    void SetBgPosition()
    {
        // All three sprites use the suffix 1 + index % 4, so packages cycle through four looks.
        // Index 1 gives "bg_02", index 3 gives "bg_04", index 4 wraps to "bg_01" and index 5 gives
        // "bg_02".
        centerBg.spriteName = "bg_0" + (1 + DataContainer<Data.Root>.Data.currentPackage.index % 4);
        bottomBg.spriteName = "worldmap0" + (1 + DataContainer<Data.Root>.Data.currentPackage.index % 4) + "_deco";
        // The decoration copies the centre background's scale so both stretch alike.
        bottomBg.transform.localScale = this.centerBg.transform.localScale;
        boosterStandBG.spriteName = "img_booster_stand0" + (1 + DataContainer<Data.Root>.Data.currentPackage.index % 4);
    }

    private Bounds GetRenderBound(GameObject go)
    {
        // Starts as a zero-size box at the object's position and grows over each child renderer's
        // world bounds. The position is always inside the result, and with no renderers the result
        // is that point.
        Bounds bounds = new Bounds(go.transform.position, Vector3.zero);

        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            bounds.Encapsulate(r.bounds);
        }

        return bounds;
    }

    void OnClickBallChange()
    {
        // Counts swaps for the BallChangeCount event logged in DwattEnd. LoadLevel resets the
        // count.
        ballChangeCount++;

        puzzleCtrl.BallChange();

        // With more than one bubble left, the swap effect is switched off and on so its
        // enable-time behaviour runs again, even if it was still active from the previous swap.
        if(puzzleCtrl.RemainCount > 1)
        {
            bubbleSwap.SetActive(false);
            bubbleSwap.SetActive(true);
        }
    }

    void BallNormal()
    {
        // Cancels a selected item by hiding all three item effects before calling
        // puzzleCtrl.BallNormal. The item click handlers use it when the loaded item's own button
        // is pressed again.
        itemUseEffectLineBurster.SetActive(false);
        itemUseEffectTwinkleBomb.SetActive(false);
        itemUseEffectRainbow.SetActive(false);
        puzzleCtrl.BallNormal();
    }

    void OnClickLineBurster()
    {
        // 발사대 동작 중 버튼 클릭 무시
        if (puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        // 버튼 이벤트는 볼이 교체 중에만 제외
        if (puzzleCtrl.ballChangeState != BallChangeState.None)
            return;

        // IsActive is false while a different item is loaded, so one item cannot replace another.
        if (IsActive(BubbleType.LineBurster) == false)
            return;

        BMSoundHelper.Play("84_select_item");

        // A second press on the loaded line burster cancels it. Otherwise the shooter must hold a
        // normal bubble with no forced item bubble. The item then loads for free when the free
        // icon shows (level 24), or from the wallet when it holds any; failing both, the store
        // opens on LineBurster.
        if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.LineBurster)
        {
            BallNormal();
        }
        else
        {
            // 상점팝업 말고 다른것이 사용된경우 무시한다
            if (puzzleCtrl.shooter.bubbleInfo.t != (int)BubbleType.Normal)
                return;

            // 강제 발사 중이면 Continue 타사용 방지
            if (this.puzzleCtrl.hasItemBubble == true)
            {
                return;
            }

            if (lineBursterFreeIcon.activeSelf == true)
            {
                puzzleCtrl.BallLineBurster();
                itemUseEffectLineBurster.SetActive(true);
            }
            else if (Wallet.GetItemCount("lineburster") > 0)
            {
                puzzleCtrl.BallLineBurster();
                // The effect is switched on after Wallet.Use. If Use raises itemChangedCallback,
                // OnChangedItem runs SetItemActive, which hides all three effects.
                Wallet.Use("lineburster");
                itemUseEffectLineBurster.SetActive(true);
            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", ItemBooster.LineBurster);
            }
        }
    }

    /// <summary>
    /// Same guards and flow as OnClickLineBurster, for the twinkle bomb, whose free icon shows on
    /// level 29.
    /// </summary>
    void OnClickTwinkleBomb()
    {
        // 발사대 동작 중 버튼 클릭 무시
        if (puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        // 버튼 이벤트는 볼이 교체 중에만 제외
        if (puzzleCtrl.ballChangeState != BallChangeState.None)
            return;

        if (IsActive(BubbleType.TwinkleBomb) == false)
            return;

        BMSoundHelper.Play("84_select_item");

        if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.TwinkleBomb)
        {
            BallNormal();
        }
        else
        {
            // 상점팝업 말고 다른것이 사용된경우 무시한다
            if (puzzleCtrl.shooter.bubbleInfo.t != (int)BubbleType.Normal)
                return;

            // 강제 발사 중이면 Continue 타사용 방지
            if (this.puzzleCtrl.hasItemBubble == true)
            {
                return;
            }

            if (twinkleBombFreeIcon.activeSelf == true)
            {
                puzzleCtrl.BallTwinkleBomb();
                itemUseEffectTwinkleBomb.SetActive(true);
            }
            else if (Wallet.GetItemCount("twinklebomb") > 0)
            {
                puzzleCtrl.BallTwinkleBomb();
                Wallet.Use("twinklebomb");
                itemUseEffectTwinkleBomb.SetActive(true);
            }
            else
            {
                Scene.QueuePopup("ItemStorePopup", ItemBooster.TwinkleBomb);
            }
        }
    }

    /// <summary>
    /// Same flow for the rainbow, which is free on level 8. Here the cancel branch returns early
    /// instead of nesting the rest in an else, with the same result.
    /// </summary>
    void OnClickRainbow()
    {
        // 발사대 동작 중 버튼 클릭 무시
        if (puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        // 버튼 이벤트는 볼이 교체 중에만 제외
        if (puzzleCtrl.ballChangeState != BallChangeState.None)
            return;

        if (IsActive(BubbleType.Rainbow) == false)
            return;

        BMSoundHelper.Play("84_select_item");

        if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.Rainbow)
        {
            BallNormal();
            return;
        }
        else
        {
            // 상점팝업 말고 다른것이 사용된경우 무시한다
            if (puzzleCtrl.shooter.bubbleInfo.t != (int)BubbleType.Normal)
                return;
        }

        // 강제 발사 중이면 Continue 타사용 방지
        if (this.puzzleCtrl.hasItemBubble == true)
        {
            return;
        }

        if (rainbowFreeIcon.activeSelf == true)
        {
            puzzleCtrl.BallRainbow();
            itemUseEffectRainbow.SetActive(true);
        }
        else if (Wallet.GetItemCount("rainbow") > 0)
        {
            puzzleCtrl.BallRainbow();
            Wallet.Use("rainbow");
            this.itemUseEffectRainbow.SetActive(true);
        }
        else
        {
            Scene.QueuePopup("ItemStorePopup", ItemBooster.Rainbow);
        }
    }

    void OnClickComboItem()
    {
        // Has no shooter or state guard. The charging-booster tutorial calls it directly when its
        // popup closes.
        puzzleCtrl.BallComboItem();
    }

    void OnClickAddMove()
    {
        // 발사대 동작 중 버튼 클릭 무시
        if (this.puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        BMSoundHelper.Play("64_common button");

        // Only when the shooter is idle. A true result from MoreBubblesPopup continues with five
        // extra moves, which are counted in extraMoveUsingCount.
        Scene.QueuePopup("MoreBubblesPopup", null, isOk =>
        {
            if ((bool)isOk)
            {
                this.Continue(5);
            }
        });
    }

    void OnClickMenu()
    {
        // 발사대 동작 중 버튼 클릭 무시
        if (this.puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        // 버튼으로 팝업 진입하는곳이면 State를 넘어 검사해줘야 한다
        if (this.puzzleCtrl.State != GAMESTATE.PLAY)
            return;

        BMSoundHelper.Play("64_common button");
        // Requires both an idle shooter and the PLAY state, so the menu cannot open outside active
        // play.
        Scene.QueuePopup("MenuPopup", "PlayScene");
    }

    public void OnClickExit()
    {
        this.ShowExitPopup();
    }

    bool IsActive(BubbleType type)
    {
        // While an item bubble (line burster, twinkle bomb or rainbow) is loaded, only that item's
        // button counts as active. With any other bubble, every button is active. Example: with a
        // rainbow loaded, Rainbow gives true and LineBurster and TwinkleBomb give false.
        if (puzzleCtrl.CurrentBubbleType() == (int)BubbleType.LineBurster || 
            puzzleCtrl.CurrentBubbleType() == (int)BubbleType.TwinkleBomb || 
            puzzleCtrl.CurrentBubbleType() == (int)BubbleType.Rainbow)
        {
            if (puzzleCtrl.CurrentBubbleType() == (int)type)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    void SetItemActive()
    {
        // Hides all item effects, gives each button that IsActive rejects a 0.5 grey tint, and
        // restores full white on the rest. puzzleCtrl.onItemReset, LoadLevel and wallet changes
        // all call it.
        itemUseEffectLineBurster.SetActive(false);
        itemUseEffectTwinkleBomb.SetActive(false);
        itemUseEffectRainbow.SetActive(false);

        if (IsActive(BubbleType.LineBurster) == false)
        {
            lineBurster.color = new Color(0.5f, 0.5f, 0.5f, 1);
            lineBursterCountBg.color = new Color(0.5f, 0.5f, 0.5f, 1);
            lineBursterCount.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            lineBurster.color = new Color(1, 1, 1, 1);
            lineBursterCountBg.color = new Color(1, 1, 1, 1);
            lineBursterCount.color = new Color(1, 1, 1, 1);
        }

        if (IsActive(BubbleType.TwinkleBomb) == false)
        {
            twinkleBomb.color = new Color(0.5f, 0.5f, 0.5f, 1);
            twinkleBombCountBg.color = new Color(0.5f, 0.5f, 0.5f, 1);
            twinkleBombCount.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            twinkleBomb.color = new Color(1, 1, 1, 1);
            twinkleBombCountBg.color = new Color(1, 1, 1, 1);
            twinkleBombCount.color = new Color(1, 1, 1, 1);
        }

        if (IsActive(BubbleType.Rainbow) == false)
        {
            rainbow.color = new Color(0.5f, 0.5f, 0.5f, 1);
            rainbowCountBg.color = new Color(0.5f, 0.5f, 0.5f, 1);
            rainbowCount.color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        else
        {
            rainbow.color = new Color(1, 1, 1, 1);
            rainbowCountBg.color = new Color(1, 1, 1, 1);
            rainbowCount.color = new Color(1, 1, 1, 1);

        }
    }

    void SetItemCounts()
    {
        // For each item, its free level (8, 24 or 29) shows the free icon and hides the count and
        // plus icons. On other levels the count shows when the wallet holds any of the item, and
        // the plus icon shows when it holds none.
        if (this.currentlevel.levelNumber == 8)
        {
            rainbowFreeIcon.SetActive(true);
            rainbowCount.gameObject.SetActive(false);
            rainbowPlusIcon.SetActive(false);

            // On the free level, one item tagged "Tutorial" is granted only if the unlock flag is
            // unset and the level is not yet cleared. The wallet and the flag are both saved, so
            // the grant happens once per user.
            if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbow && !currentlevel.record.isClear)
            {
                Wallet.Gain("rainbow", 1, "Tutorial");
                Wallet.Save();
                DataContainer<Data.Root>.Data.userdata.record.isUnlockRainbow = true;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
            }            
        }
        else
        {
            rainbowFreeIcon.SetActive(false);
            if (Wallet.GetItemCount("rainbow") > 0)
            {
                rainbowCount.gameObject.SetActive(true);
                rainbowCount.text = Wallet.GetItemCount("rainbow") + string.Empty;
                rainbowPlusIcon.gameObject.SetActive(false);
            }
            else
            {
                rainbowCount.gameObject.SetActive(false);
                rainbowPlusIcon.gameObject.SetActive(true);
            }
        }

        if (this.currentlevel.levelNumber == 24)
        {
            lineBursterFreeIcon.SetActive(true);
            lineBursterCount.gameObject.SetActive(false);
            lineBursterPlusIcon.SetActive(false);

            if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockLineBurster && !currentlevel.record.isClear)
            {
                Wallet.Gain("lineburster", 1, "Tutorial");
                Wallet.Save();
                DataContainer<Data.Root>.Data.userdata.record.isUnlockLineBurster = true;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
            }
            
        }
        else
        {
            lineBursterFreeIcon.SetActive(false);
            if (Wallet.GetItemCount("lineburster") > 0)
            {
                lineBursterCount.gameObject.SetActive(true);
                lineBursterCount.text = Wallet.GetItemCount("lineburster") + string.Empty;
                lineBursterPlusIcon.gameObject.SetActive(false);
            }
            else
            {
                lineBursterCount.gameObject.SetActive(false);
                lineBursterPlusIcon.gameObject.SetActive(true);
            }
        }

        if (this.currentlevel.levelNumber == 29)
        {
            twinkleBombFreeIcon.SetActive(true);
            twinkleBombCount.gameObject.SetActive(false);
            twinkleBombPlusIcon.SetActive(false);

            if (!DataContainer<Data.Root>.Data.userdata.record.isUnlockTwinkleBomb && !currentlevel.record.isClear)
            {
                Wallet.Gain("twinklebomb", 1, "Tutorial");
                Wallet.Save();
                DataContainer<Data.Root>.Data.userdata.record.isUnlockTwinkleBomb = true;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
            }
            
        }
        else
        {
            twinkleBombFreeIcon.SetActive(false);
            if (Wallet.GetItemCount("twinklebomb") > 0)
            {
                twinkleBombCount.gameObject.SetActive(true);
                twinkleBombCount.text = Wallet.GetItemCount("twinklebomb") + string.Empty;
                twinkleBombPlusIcon.gameObject.SetActive(false);
            }
            else
            {
                twinkleBombCount.gameObject.SetActive(false);
                twinkleBombPlusIcon.gameObject.SetActive(true);
            }
        }
    }

    void SetItem()
    {
        // Buttons unlock by level number: rainbow from 8, line burster from 24 and twinkle bomb
        // from 29. Below its threshold a button's collider is disabled and a lock icon replaces
        // its count background. Example: level 10 unlocks only the rainbow.
        if (this.currentlevel.levelNumber >= 8)
        {
            rainbowCollider.enabled = true;
            rainbowLockIcon.SetActive(false);
            rainbowCountBg.gameObject.SetActive(true);
        }
        else
        {
            rainbowCollider.enabled = false;
            rainbowLockIcon.SetActive(true);
            rainbowCountBg.gameObject.SetActive(false);
        }

        if (this.currentlevel.levelNumber >= 24)
        {
            lineBursterCollider.enabled = true;
            lineBursterLockIcon.SetActive(false);
            lineBursterCountBg.gameObject.SetActive(true);
        }
        else
        {
            lineBursterCollider.enabled = false;
            lineBursterLockIcon.SetActive(true);
            lineBursterCountBg.gameObject.SetActive(false);
        }

        if (this.currentlevel.levelNumber >= 29)
        {
            twinkleBombCollider.enabled = true;
            twinkleBombLockIcon.SetActive(false);
            twinkleBombCountBg.gameObject.SetActive(true);
        }
        else
        {
            twinkleBombCollider.enabled = false;
            twinkleBombLockIcon.SetActive(true);
            twinkleBombCountBg.gameObject.SetActive(false);
        }
    }

    void OnClear(ScoreInfo scoreInfo)
    {
        // Kill-wolf levels always report 3 stars.
        if (currentlevel.clearCondition.isKillWolf == true)
        {
            scoreInfo.star = 3;
        }

        bgmName = string.Empty;
        StopCoroutine("CoPlayBGM");
        BMSoundHelper.StopBGMAll();

        bool isMove = false;
        // isMove is read before record.isClear is set below, so it is true only on the first
        // clear. It travels through the popups into the world map data.
        if (this.currentlevel.record.isClear == false)
        {
            isMove = true;
        }

        if (!isEdit)
        {
            // Only stars above the stored best are paid out. Stored 1 and scored 3 gains 2 "star";
            // stored 3 and scored 2 gains none and keeps 3. The best score follows the same max
            // rule.
            if (this.currentlevel.record.starCount < scoreInfo.star)
            {
                int starCount = scoreInfo.star - this.currentlevel.record.starCount;
                Wallet.Gain("star", starCount);
                Wallet.Save();
            }

            this.currentlevel.record.isClear = true;
            this.currentlevel.record.starCount = this.currentlevel.record.starCount < scoreInfo.star ? scoreInfo.star : this.currentlevel.record.starCount;
            this.currentlevel.record.bestScore = this.currentlevel.record.bestScore < scoreInfo.score ? scoreInfo.score : this.currentlevel.record.bestScore;

            this.currentlevel.SaveContext();
        }
        // Marks the package as cleared when the finished level is its last: with 15 levels, num 14
        // gives 15 >= 15. This check runs in edit mode too.
        if (DataContainer<Data.Root>.Data.currentLevel.num + 1 >= DataContainer<Data.Root>.Data.currentPackage.levels.Length
            && DataContainer<Data.Root>.Data.currentPackage.record.isClear == false)
        {
            DataContainer<Data.Root>.Data.currentPackage.record.isClear = true;
            DataContainer<Data.Root>.Data.currentPackage.SaveContext();
        }

        BMSoundHelper.Play("39_clear bgm");
        // The clear ribbon comes first, and closing it chains to ClearPopup through
        // OnCloseClearRibbonPopup.
        Scene.QueuePopup("ClearRibbonPopup", currentlevel, isOk =>
        {
            this.OnCloseClearRibbonPopup(isMove, scoreInfo);
        });

        // Labels add one to levelNumber, so levelNumber 0 is logged as Level_1. The same offset is
        // used in every stage label and tutorial lookup.
        DWATTHelper.logEvent("ClearMoveCount", puzzleCtrl.MoveCount.ToString(), string.Format("Level_{0}", currentlevel.levelNumber + 1));
        DWATTHelper.logEvent("ClearScore", scoreInfo.score.ToString(), string.Format("Level_{0}", currentlevel.levelNumber + 1));

        // The stage end with its stars is sent only if a stage is open. OnSync then pushes the new
        // progress.
        DwattEnd(true, scoreInfo.star);

        OnSync();
    }

    void OnFail()
    {
        // Stops the music and gives ContinuePopup the ads count. STOP leads to NoContinue. Any
        // other result counts a try and continues with five moves, and an AD result also counts an
        // ad.
        BMSoundHelper.StopBGMAll();
        Scene.QueuePopup("ContinuePopup", puzzleCtrl.adsCount, result =>
        {
            ContinuePopupHandler.CONTINUEPOPUP_RESULT contResult = (ContinuePopupHandler.CONTINUEPOPUP_RESULT)result;

            if (contResult == ContinuePopupHandler.CONTINUEPOPUP_RESULT.STOP)
            {
                this.NoContinue();
            }
            else
            {
                this.puzzleCtrl.tryCount++;

                if (contResult == ContinuePopupHandler.CONTINUEPOPUP_RESULT.AD)
                {
                    this.puzzleCtrl.adsCount++;
                    Continue(5);
                }
                else
                {
                    this.Continue(5);
                }
            }
        });
    }

    void Continue(int addMoveCount)
    {
        // Restarts the music rotation, resumes puzzleCtrl and then adds the moves.
        // extraMoveUsingCount totals every continue, and SendLevelQualityLog halves a win's value
        // whenever it is above zero.
        BMSoundHelper.Play("61_play additional move");

        bgmName = string.Empty;
        StopCoroutine("CoPlayBGM");
        StartCoroutine("CoPlayBGM");

        this.puzzleCtrl.ContinueGame();
        this.puzzleCtrl.AddMove(addMoveCount);

        extraMoveUsingCount += addMoveCount;
    }

    void NoContinue()
    {
        BMSoundHelper.Play("60_common fail");
        // Blocks the exit popup while FailPopup is shown. Closing FailPopup ends the stage log as
        // a failure. A true result replays; anything else, null included, returns to the editor or
        // to the world map with no move and zero stars.
        isVaildOpenExitPopup = false;
        Scene.QueuePopup("FailPopup", this.currentlevel, isRePlay =>
        {
            DwattEnd(false);

            if (isRePlay != null && (bool)isRePlay == true)
            {
                this.RePlay();
            }
            else
            {
                if (this.isEdit)
                {
                    Scene.ChangeTo("EditScene", this.currentlevel);
                }
                else
                {
                    object[] data = { DataContainer<Data.Root>.Data.currentPackage.index, false, false, 0 };
                    Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", data, "Loading");
                }
            }
        });
    }

    void RePlay()
    {
        // Reloads through Init without touching the subscriptions, which stay in place from
        // OnEnterScene.
        this.Init();
    }

    void LoadLevel()
    {
        // Restarts the music rotation, resets the swap count and re-allows the exit popup before
        // puzzleCtrl loads the level. DwattStart runs last, so each load, replays included, opens
        // a new analytics stage.
        bgmName = string.Empty;
        StopCoroutine("CoPlayBGM");
        StartCoroutine("CoPlayBGM");

        this.ballChangeCount = 0;
        isVaildOpenExitPopup = true;
        this.puzzleCtrl.LoadLevel(this.currentlevel);

        // The bottom bar is placed at the banner anchor and then dropped 4 units. OnPuzzleReady
        // tweens it back up the same 4 units over 0.5 seconds.
        BunnyBannerAnchor.SetBottomPosition(bottom);
        bottom.transform.position = bottom.transform.position + Vector3.down * 4;
        this.SetItemActive();

        DwattStart();
    }

    public void GameStart()
    {

        this.puzzleCtrl.GameStart();

    }

    void OnPuzzleReady()
    {
        object missionValue;

        // Picks one mission value for the ready ribbon, and the first matching condition wins.
        // All-burst uses the remaining normal bubbles, dove uses the highest grid Y (also kept in
        // doveTargetHight), then bird count, then carrot count, and otherwise 1.
        if (this.currentlevel.clearCondition.isAllBurst)
        {
            missionValue = this.puzzleCtrl.grid.GetRemainNormalBubbleCount();
        }
        else if (this.currentlevel.clearCondition.isLeadTheDove)
        {
            missionValue = this.puzzleCtrl.grid.GetHighY();
            doveTargetHight = (int)missionValue;
        }
        else if (this.currentlevel.clearCondition.isBirdRescue)
        {
            missionValue = this.currentlevel.clearCondition.getBirdCount;
        }
        else if (this.currentlevel.clearCondition.isGetCarrot)
        {
            missionValue = this.currentlevel.clearCondition.getCarrotCount;
        }
        else
        {
            missionValue = 1;
        }

        // Play starts only when this popup closes.
        Scene.ShowPopup("ReadyRibbonPopup", missionValue, isOk =>
        {
            // 시작
            this.GameStart();
        });


        HOTween.To(bottom.transform, 0.5f, new TweenParms().Prop("position", bottom.transform.position + Vector3.up * 4));
    }

    void OnMoveCount(int moveCount)
    {
        // Acts only at move count 0. It queues the level's action tutorial when that is enabled
        // outside the editor, then starts the tutorial chain at step 1.
        if (moveCount != 0)
            return;

        TutorialInfo.Tutorial actionTutorial = TutorialInfo.GetActionTutorial(this.currentlevel.levelNumber + 1);

        if (actionTutorial != null && actionTutorial.enabled && !isEdit)
        {
            Scene.QueuePopup("TutorialActionPopup", new object[] { actionTutorial }, isOk =>
            {

            });
        }

        ShowTutorial(1);
    }

    void ShowTutorial(int step)
    {
        TutorialInfo.Tutorial tutorial;

        // Steps 1 and 2 look up the level's tutorials, and any other step ends the chain, so at
        // most two tutorial popups follow each other.
        if (step == 1)
        {
            tutorial = TutorialInfo.GetTutorial(this.currentlevel.levelNumber + 1);
        }
        else if (step == 2)
        {
            tutorial = TutorialInfo.GetTutorialStep2(this.currentlevel.levelNumber + 1);
        }
        else
        {
            return;
        }

        if (tutorial != null && tutorial.enabled && !isEdit)
        {
            GameObject[] arrowPoints = null;
            // arrowType selects the arrow target: grid points, a fixed marker, the booster stand
            // or an item button. An unrecognised type leaves arrowPoints null.
            if (tutorial.arrowType.Equals("point"))
            {
                arrowPoints = this.puzzleCtrl.GetGridPointsGameObject(tutorial.points).ToArray();
            }
            else if (tutorial.arrowType.Equals("mission"))
            {
                arrowPoints = new GameObject[] { missionTutorialPosition };
            }
            else if (tutorial.arrowType.Equals("box"))
            {
                arrowPoints = new GameObject[] { boxTutorialPosition };
            }
            else if (tutorial.arrowType.Equals("chargingBooster"))
            {
                arrowPoints = new GameObject[] { boosterStandBG.gameObject };
            }
            else if (tutorial.arrowType.Equals("rainbow"))
            {
                arrowPoints = new GameObject[] { rainbow.gameObject };
            }
            else if (tutorial.arrowType.Equals("lineBurster"))
            {
                arrowPoints = new GameObject[] { lineBurster.gameObject };
            }
            else if (tutorial.arrowType.Equals("twinkleBomb"))
            {
                arrowPoints = new GameObject[] { twinkleBomb.gameObject };
            }
            

            Scene.QueuePopup("TutorialPopup", new object[] { tutorial, cam, arrowPoints }, (isOk) =>
            {
                // On close, the box, charging-booster and item tutorials perform the action they
                // pointed at, and then step + 1 is shown.
                if (tutorial.arrowType.Equals("box"))
                {
                    this.OnClickBallChange();
                }
                else if (tutorial.arrowType.Equals("chargingBooster"))
                {
                    this.OnClickComboItem();
                }
                else if (tutorial.arrowType.Equals("rainbow"))
                {
                    this.OnClickRainbow();
                }
                else if (tutorial.arrowType.Equals("lineBurster"))
                {
                    this.OnClickLineBurster();
                }
                else if (tutorial.arrowType.Equals("twinkleBomb"))
                {
                    this.OnClickTwinkleBomb();
                }

                this.ShowTutorial(step + 1);
            });

        }
    }

    void OnRemainCount(int count)
    {
        remainCount.text = count + string.Empty;
    }

    void OnMoveLeft(int count)
    {
        // Counts 1 to 5 show the add-move button with a sound. A count of 0 or above 5 hides it
        // and restarts the rotation if the last-moves track is current. At exactly 5 the rotation
        // also stops, the last-moves track is handed to Director and the ribbon shows. Example: 3
        // only shows the button, 5 does everything, and 8 hides the button.
        if(count <=5 && count != 0)
        {
            BMSoundHelper.Play("70_bubble up");
            addMove.SetActive(true);
        }
        else
        {
            addMove.SetActive(false);
            if (bgmName.Equals("91_last bgm"))
            {
                StopCoroutine("CoPlayBGM");
                StartCoroutine("CoPlayBGM");
            }
        }        
        if (count == 5)
        {
            StopCoroutine("CoPlayBGM");
            bgmName = "91_last bgm";
            Director.bgmName = bgmName;
            Director.BGMSetting();
            Scene.ShowPopup("MoveLeftRibbonPopup", null,null);
        }
    }

    void OnClearRemainCount(int count)
    {
        remainCount.text = count + string.Empty;
    }

    void OnCloseClearRibbonPopup(bool isMove, ScoreInfo scoreInfo)
    {
        // Passes the level and score to ClearPopup and blocks the exit popup. The popup's result
        // is cast to ClearType for OnCloseClearPopup.
        object[] data = { currentlevel, scoreInfo };
        isVaildOpenExitPopup = false;
        Scene.QueuePopup("ClearPopup", data, type => this.OnCloseClearPopup((ClearType)type, isMove));
    }

    void OnCloseClearPopup(ClearType type, bool isMove)
    {
        if (isEdit)
        {
            // In the editor, on the package's last level every result returns to the editor: with
            // 10 levels, num 9 gives 9 >= 9. Otherwise Next advances currentLevel and rebuilds
            // with DoDataExchange and then Init, Close returns to the editor, and Replay restarts.
            if (DataContainer<Data.Root>.Data.currentLevel.num >= DataContainer<Data.Root>.Data.currentPackage.levels.Length - 1)
            {
                Scene.ChangeTo("EditScene", currentlevel);
            }
            else if (type == ClearType.Next)
            {
                DataContainer<Data.Root>.Data.currentLevel = DataContainer<Data.Root>.Data.currentPackage.levels[DataContainer<Data.Root>.Data.currentLevel.num + 1];
                this.DoDataExchange();
                this.Init();
            }
            else if (type == ClearType.Close)
            {
                Scene.ChangeTo("EditScene", currentlevel);
            }
            else if (type == ClearType.Replay)
            {
                this.RePlay();
            }
        }
        else
        {
            this.MoveLevel(type, isMove);
        }
    }

    void MoveLevel(ClearType type, bool isMove)
    {
        // Next and Close both go to the world map with the package index, isMove and the stored
        // stars. They differ only in the third entry, which is true for Next. Replay restarts
        // here, and any other type does nothing.
        if (type == ClearType.Next)
        {
            object[] data = { DataContainer<Data.Root>.Data.currentPackage.index, isMove, true, this.currentlevel.record.starCount };
            Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", data, "Loading");
        }
        else if (type == ClearType.Close)
        {
            object[] data = { DataContainer<Data.Root>.Data.currentPackage.index, isMove, false, this.currentlevel.record.starCount };
            Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", data, "Loading");
        }
        else if (type == ClearType.Replay)
        {
            this.RePlay();
        }
    }

    void OnChangedItem(PriveLio.InventoryItem item, int count)
    {
        // Ignores which item changed and refreshes every count and button.
        this.SetItemCounts();
        this.SetItemActive();
    }

    private void OnUseItem(string item, bool isCombo)
    {
        // Logs item use under Use_Item, or under Combo_Item when isCombo is true.
        if (isCombo == false)
        {
            DWATTHelper.logEvent("Use_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
        else
        {
            DWATTHelper.logEvent("Combo_Item", item, string.Format("Level_{0}", currentlevel.levelNumber + 1));
        }
    }

    // Datt Log
    void DwattStart()
    {
        // Opens an analytics stage under the one-based level label and marks it open for DwattEnd.
        DWATTHelper.startStageEvent(string.Format("Level_{0}", currentlevel.levelNumber + 1));
        PlaySceneHandler.isProgressLevel = true;
    }

    void DwattEnd(bool isSuccess, int starCount = -1)
    {
        // A second call before the next DwattStart sends neither the quality log nor the stage
        // end. BallChangeCount is logged on every call. starCount defaults to -1 and is used only
        // on success.
        if (PlaySceneHandler.isProgressLevel == true)
        {
            this.SendLevelQualityLog(isSuccess);

            if (isSuccess)
            {
                DWATTHelper.endStageEvent(true, starCount);
            }
            else
            {
                DWATTHelper.endStageEvent(false);
            }

            PlaySceneHandler.isProgressLevel = false;
        }

        DWATTHelper.logEvent("BallChangeCount", string.Format("Level_{0}", currentlevel.levelNumber + 1), ballChangeCount);
    }

    // LevelQuality Log
    void SendLevelQualityLog(bool isWin)
    {
        // The label joins the package index and the one-based level, so package 2 with levelNumber
        // 4 gives "2_5".
        string level = DataContainer<Data.Root>.Data.currentPackage.index + "_" + (currentlevel.levelNumber + 1);

        int goalMove = this.currentlevel.clearCondition.moveCount + this.extraMoveUsingCount;
        
        int saveMove = this.puzzleCtrl.RemainCount - 1; // 현재 버블 하나 차감

        float val = 0;
        // On a win the value is the share of the move budget left. A base of 30 moves plus 5
        // continued gives 35; RemainCount 8 gives saveMove 7, so 7 / 35 × 100 = 20, halved to 10
        // because continues were used.
        if (isWin)
        {
            val = (((float)saveMove / (float)goalMove) * 100);
            if (extraMoveUsingCount > 0)
            {
                val = val * 0.5f;
            }
            DWATTHelper.logEvent("LevelQuality", level, 1, val, extraMoveUsingCount);
        }
        else
        {
            // On a loss the value is minus the share of the goal still open, checked in this
            // order. Example: 10 of 40 bubbles left gives −25. Levels that match none of these use
            // the dove ratio against doveTargetHight from OnPuzzleReady.
            if (this.currentlevel.clearCondition.isAllBurst)
            {
                int totalBubbleCount = this.currentlevel.bubbles.Length;
                int remainBubbleCount = this.puzzleCtrl.grid.GetRemainBubbles().Count;

                val = (((float)remainBubbleCount / (float)totalBubbleCount) * (-100));
            }
            else if (this.currentlevel.clearCondition.isBirdRescue)
            {
                int targetCount = this.currentlevel.clearCondition.getBirdCount;
                int remainCount = this.puzzleCtrl.grid.GetRemainBirdCount();

                val = (((float)remainCount / (float)targetCount) * (-100));
            }
            else if (this.currentlevel.clearCondition.isKillWolf)
            {
                int totalLife = this.currentlevel.clearCondition.wolfLife;
                int remainLife = this.puzzleCtrl.WolfLife;

                val = (((float)remainLife / (float)totalLife) * (-100));
            }
            else if (this.currentlevel.clearCondition.isGetCarrot)
            {
                int carrotTotalCount = this.currentlevel.clearCondition.carrotTotalCount;
                int remainCarrotCount = this.puzzleCtrl.grid.GetRemainCarrotCount();

                val = (((float)remainCarrotCount / (float)carrotTotalCount) * (-100));
            }
            else
            {
                int targetValue = this.doveTargetHight;
                int currentValue = this.puzzleCtrl.grid.GetDovePoint().y;

                val = (((float)currentValue / (float)targetValue) * (-100));
            }

            DWATTHelper.logEvent("LevelQuality", level, 0, val, extraMoveUsingCount);
        }
        
    }

    void OnSync()
    {
        // Package clear info is saved on both the changed and the unchanged success results, and
        // user data is saved when its sync reports true. Other results save nothing.
        FacebookSync.SyncPackageLevelClearInfo(DataContainer<Data.Root>.Data.currentPackage, (sync, _package) =>
        {
            if (sync == SYNC_MESSAGE.SUCCESS_CHANGED)
            {
                FacebookSync.SavePackageLevelClearInfo(DataContainer<Data.Root>.Data.currentPackage);
            }
            else if (sync == SYNC_MESSAGE.SUCCESS_NOTCHANGED)
            {
                FacebookSync.SavePackageLevelClearInfo(DataContainer<Data.Root>.Data.currentPackage);
            }
        });

        FacebookSync.SyncUserDataInfo(sync =>
        {
            if (sync == true)
            {
                FacebookSync.SaveUserDataInfo();
            }
        });
    }

    void OnApplicationPause(bool pause)
    {
        // Unity calls this on pause and on resume. It acts only during PLAY with an idle shooter,
        // and only on resume. Time scale returns to 1, and with no popup open the aim is disabled
        // and the exit popup is offered unless isVaildOpenExitPopup blocks it.
        if (puzzleCtrl.shooterState != ShooterState.Stay)
            return;

        if (puzzleCtrl.State != GAMESTATE.PLAY)
            return;

        if (pause == false)
        {
            Time.timeScale = 1.0f;

            if (Scene.IsPopupOpen() == false
            && Scene.CurrentScene() != null
            && puzzleCtrl.shooterState == ShooterState.Stay)
            {
                this.puzzleCtrl.SetAimDisable();

                if (isVaildOpenExitPopup == true)
                {
                    this.ShowExitPopup();
                }
            }
        }
    }

    void OnEscape()
    {
        // Offers the exit popup during PLAY with an idle shooter. Unlike the resume path, it
        // checks neither isVaildOpenExitPopup nor open popups.
        if (puzzleCtrl.State != GAMESTATE.PLAY)
            return;

        if (puzzleCtrl.shooterState == ShooterState.Stay)
        {
            this.puzzleCtrl.SetAimDisable();
            this.ShowExitPopup();
        }
    }

    void ShowExitPopup()
    {
        // The flag is cleared first so that resumes while this popup is queued or shown do not add
        // another one.
        isVaildOpenExitPopup = false;
        Scene.QueuePopup("ExitPopup", null, result => this.OnCloseExitPopup((ExitPopupHandler.EXIT_RESULT)result));
    }

    void OnCloseExitPopup(ExitPopupHandler.EXIT_RESULT exitResult)
    {
        // QUIT and RETRY both end the stage log as a failure. QUIT leaves for the editor or the
        // world map, and RETRY replays, which reopens the flag and the stage in LoadLevel. Any
        // other result only reopens the flag.
        if (exitResult == ExitPopupHandler.EXIT_RESULT.QUIT)
        {
            DwattEnd(false);

            if (this.isEdit)
            {
                Scene.ChangeTo("EditScene", this.currentlevel);
            }
            else
            {
                object[] data = { DataContainer<Data.Root>.Data.currentPackage.index, false, false, 0 };
                Scene.ChangeUnityScene("WorldMapScene1", "WorldMapScene", data, "Loading");
            }
        }
        else if (exitResult == ExitPopupHandler.EXIT_RESULT.RETRY)
        {
            DwattEnd(false);

            this.RePlay();
        }
        else
        {
            isVaildOpenExitPopup = true;
        }
    }

    public void OnClickSettingBgm()
    {
        // Applies the BGM setting. When enabled, it restarts the rotation from a cleared name;
        // when disabled, it stops the rotation and all music.
        if (BMSoundHelper.EnableBGM)
        {
            bgmName = string.Empty;
            StopCoroutine("CoPlayBGM");
            StartCoroutine("CoPlayBGM");
        }
        else
        {
            bgmName = string.Empty;
            StopCoroutine("CoPlayBGM");
            BMSoundHelper.StopBGMAll();
        }
    }
}
