/*
 * Runs one level of a bubble-shooting puzzle in Unity: it builds the board, lets the player aim
 * and fire, resolves matches, drops and scoring, and reports progress through the public Action
 * callbacks. Update polls touch input while shooterState is Stay, launches the flight while Move,
 * and on Park spends the move and installs matchPump; the CoPump coroutine then replaces Pump with
 * Pump.Next() once per frame while State is PLAY or BONUS. Match collects step lists through
 * GetMatchArea, and CoMatch destroys, scores and chains special bubbles before dropping the ones
 * left unattached. The shooter slots, remainCount, scoreInfo and parkingStateInfo are shared by
 * the input, shooting and matching code, and LoadLevel must run before GameStart moves State to
 * PLAY.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PriveLio.Diagnostics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Data;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Spine;

/// <summary>
/// Per-level scoring state. InitInfo replaces the whole instance for each level, while
/// InitComboScore clears only the per-shot fields (popScore, dropScore, both position lists and
/// matchBubbles) after every Park.
/// </summary>
[System.Serializable]
public class ScoreInfo
{
	public int popCountLimit = 20;
	/// <summary>
	/// Charge of the combo gauge. CoMatch adds one per popped bubble on a comboable shot, capped at
	/// comboCount, and BallComboItem adds a fifth of comboCount. Reaching comboCount starts
	/// CoCreateComboShooter, which sets it back to 0.
	/// </summary>
	public int popCount;

	/// <summary>
	/// Sum of GetPopScore over every bubble that GetMatchArea newly registers during the current
	/// shot; CoPopComboAnimation multiplies it by the combo multiplier to get the bonus.
	/// </summary>
	public int popScore;
	/// <summary>
	/// Sum of GetDropScore for the bubbles CoDropBubble drops this shot. CoDropComboAnimation uses
	/// it only to choose a praise banner; the drop points themselves reach score through each
	/// drop's callback.
	/// </summary>
	public int dropScore;

	/// <summary>
	/// This is the pop-combo multiplier for each combo step: step n takes entry n - 1. SetPopCombo
	/// caps the step at 6, the last entry.
	/// </summary>
	public int[] popComboMultiple = {1, 4, 7, 10, 15, 30};
	/// <summary>
	/// Number of scoring shots in a row. SetPopCombo sets it back to 0 after a shot with no
	/// popScore. For example three scoring shots in a row leave it at 3, which selects a multiplier
	/// of 7.
	/// </summary>
	public int popCombo;

	/// <summary>
	/// World positions of the bubbles popped this shot; GetComboPosition centers the combo label on
	/// their x range and places it below the lowest one.
	/// </summary>
	public List<Vector3> popComboPositions = new List<Vector3>();
	/// <summary>
	/// Landing positions of the bubbles dropped this shot, filled by CoDropBubble and emptied on
	/// every Park.
	/// </summary>
	public List<Vector3> dropComboPositions = new List<Vector3>();
	/// <summary>
	/// Bubbles whose pop, drop or effect is still playing. IsAllBubbleStable reports true only when
	/// this is empty, so every completion callback that finishes a bubble removes it from here.
	/// </summary>
	public List<BubbleHandler> matchBubbles = new List<BubbleHandler>();

	/// <summary>
	/// Running level score shown in scoreText; pop, drop, combo, stone, ice, white and clear
	/// callbacks all add to it.
	/// </summary>
	public int score;
	public int star;
}

/// <summary>
/// Where the current shot lands: destPoint in grid coordinates and destPosition in world space.
/// SetDestPosition or MouseTouchForTwinkleBomb fill it while aiming, and CoShoot, the TwinkleBomb
/// case of GetMatchArea, BounceBubbles and GetUnlinkBubbles read it after the shot.
/// </summary>
[System.Serializable]
public class ParkingStateInfo
{
	public Vector3 destPosition;
	public Point destPoint;
}

public class PuzzleCtrl : MonoBehaviour
{
	/// <summary>
	/// Raised at the end of every CoBoardPosition that is not the level start, with the number of
	/// moves made so far.
	/// </summary>
	public Action<int> onMoveCount;
	/// <summary>
	/// Raised with remainCount whenever moves are spent or added. BallComboItem passes a value
	/// captured before its tween rather than the live field.
	/// </summary>
	public Action<int> onRemainCount;
	/// <summary>
	/// Carries the same count as onRemainCount from Park, SetRemainCount, InitAddMove, AddMove and
	/// BallComboItem; CreateItemShooter, CoCreateComboShooter and BallNormal raise only
	/// onRemainCount.
	/// </summary>
	public Action<int> onMoveLeft;
	/// <summary>
	/// Counts down during CoClearAnimation as each leftover move becomes a clear bubble, reaching 0
	/// with the last one.
	/// </summary>
	public Action<int> onClearRemainCount;
	public Action onPuzzleClearStart;
	/// <summary>
	/// Raised once by EndGame at the end of CoClearAnimation with the final ScoreInfo.
	/// </summary>
	public Action<ScoreInfo> onPuzzleClear;
	/// <summary>
	/// Receives the BubbleType name of an item or combo bubble as it is fired. The flag is true
	/// only for charging bubbles fired through Shoot; item bubbles and TwinkleBomb pass false.
	/// </summary>
	public Action<string, bool> onUseItem;
	/// <summary>
	/// Raised by ExecuteFail after State has become OVER.
	/// </summary>
	public Action onPuzzleFail;
	/// <summary>
	/// Raised by the opening CoBoardPosition once the board has slid in, before any drop or dove
	/// handling.
	/// </summary>
	public Action onPuzzleReady;
	/// <summary>
	/// Raised at the end of every CoBoardPosition and by BallNormal after a loaded item is
	/// cancelled.
	/// </summary>
	public Action onItemReset;

	/// <summary>
	/// Side walls for the aim trace and the clamp for drop landing x. InitInfo recomputes both from
	/// Coordinate, so these defaults only matter before a level is loaded.
	/// </summary>
	[HideInInspector]
	public float minX = -5f;
	[HideInInspector]
	public float maxX = 5f;

	/// <summary>
	/// Used for both the touch raycast and the screen-to-world conversion of the finger position.
	/// </summary>
	public Camera viewCamera;
	/// <summary>
	/// While this object is active, Update ignores all input.
	/// </summary>
	public GameObject playCurtain;

	public BubbleGrid grid;

	/// <summary>
	/// Parent of every shooter bubble; the opening CoBoardPosition places it below the board and
	/// slides it back to its scene position.
	/// </summary>
	public GameObject shooterBoard;
	/// <summary>
	/// Only its y is used, as the landing height of dropped bubbles.
	/// </summary>
	public GameObject dropPosition;

	/// <summary>
	/// Pool of aim-dot objects. DirectionMove positions the first directionCount of them and
	/// DirectionActive hides every dot past that count.
	/// </summary>
	public List<GameObject> directions;
	public tk2dTextMesh scoreText;
	/// <summary>
	/// comboShooter and itemReady are always switched together, shown whenever the firing bubble is
	/// an item or charging bubble.
	/// </summary>
	public GameObject comboShooter;
	public GameObject itemReady;
	public BubbleProgress scoreProgress;
	public ComboProgress comboProgress;
	public BubbleMission missionCtrl;
	public ChangeShine changeShine;

	/// <summary>
	/// Anchor objects for the shooter slots: currentPosition is the firing slot, nextPosition the
	/// queued slot, nextPositionTemp the slot for a bubble set aside while an item is loaded, and
	/// changePathPosition the middle point of the swap curve.
	/// </summary>
	public GameObject currentPosition;
	public GameObject nextPositionTemp;
	public GameObject nextPosition;
	public GameObject changePathPosition;

	public Spine.Unity.SkeletonAnimation bunnyAnimator;
	public GameObject remainObj;
	/// <summary>
	/// Shown by PlayAnimation("idle") when three or fewer moves remain, hidden by every other
	/// animation.
	/// </summary>
	public GameObject bunnySweat;
	/// <summary>
	/// Hints toggled by Park on levels 8, 24 and 29 according to commonShootCount, and hidden again
	/// by InitInfo.
	/// </summary>
	public GameObject rainbowTryMe;
	public GameObject lineBursterTryMe;
	public GameObject twinkleBombTryMe;

	/// <summary>
	/// Drives Update: Stay polls aiming input, Move launches the shot, Park finishes it. None means
	/// an animation or coroutine owns the shooter, and Update then does nothing with it.
	/// </summary>
	public ShooterState shooterState;

	/// <summary>
	/// Unit aim vector, set only by SetShooterDirection, which keeps its angle between 10 and 170
	/// degrees.
	/// </summary>
	private Vector3 shooterDirection = Vector3.zero;

	/// <summary>
	/// Wall bounces met by SetDestPosition; the trace gives up after more than 20.
	/// </summary>
	private int reflectCount;
	/// <summary>
	/// Shoot increments it before Park reads it. Starting at 0 the hint first appears at the Park
	/// of the second shot, is then set to -1, and shows again every third shot; firing an item or
	/// charging bubble with an onUseItem listener sets it to 0.
	/// </summary>
	private int commonShootCount;
	/// <summary>
	/// Phase of the aim dots along the aim line, raised 0.04 per DirectionMove call and wrapped to
	/// 0 once past 1, so the dots crawl toward the target.
	/// </summary>
	private float offset;

	/// <summary>
	/// The bubble in the firing slot. BallComboItem and CoClearAnimation set it to null when they
	/// take the bubble away.
	/// </summary>
	public BubbleHandler shooter;
	/// <summary>
	/// The bubble in flight or just landed; Match, GetSpecialBubbles, BounceBubbles and
	/// CoSpikeBubble act on it after Park.
	/// </summary>
	public BubbleHandler moveShooter;
	public BubbleHandler nextShooter;
	/// <summary>
	/// Holds the plain bubble pushed aside when an item or combo bubble is loaded, so the next
	/// GenerateShooter or BallChange moves it back into the firing slot.
	/// </summary>
	public BubbleHandler nextShooterTemp;
	/// <summary>
	/// The messenger bird for dove levels, created by CoAnimationDove and returned to the pool by
	/// InitClearBubbles.
	/// </summary>
	private BubbleHandler leadTheDove;
	public Data.Level currentLevel;

	[HideInInspector]
	public int minComboLevel = 1;
	/// <summary>
	/// Size of the combo gauge. SetCostume replaces this default per costume, for example 50 for
	/// costume 0 and 70 for costume 2.
	/// </summary>
	public int comboCount = 20;

	public ScoreInfo scoreInfo = new ScoreInfo();

	/// <summary>
	/// World points of the traced shot path, played back one per step by CoShoot. The TwinkleBomb
	/// shot stores a single point here instead.
	/// </summary>
	private List<Vector3> movePaths = new List<Vector3>();
	/// <summary>
	/// Indices into movePaths where the trace hit a wall, so CoShoot plays the bounce sound when
	/// the bubble reaches that step.
	/// </summary>
	private List<int> bounceSound = new List<int>();
	/// <summary>
	/// The last two randomly chosen shooter colors; GenerateShooter reads it to avoid a third
	/// bubble of the same color in a row.
	/// </summary>
	private List<int> colorList = new List<int>();
	private ParkingStateInfo parkingStateInfo = new ParkingStateInfo();
	/// <summary>
	/// Leftover-move bubbles launched by CoClearAnimation, returned to the pool on the next
	/// GenerateBoard.
	/// </summary>
	private List<BubbleHandler> clearBubbles = new List<BubbleHandler>();
	/// <summary>
	/// Pooled target markers reused by ShowGuideArea; the list grows or shrinks to the number of
	/// points it marks.
	/// </summary>
	private List<GuideArea> guideAreas = new List<GuideArea>();

	/// <summary>
	/// Argument passed to grid.GetRemainColor wherever shooter or repaint colors are chosen.
	/// </summary>
	private int calculateColorLineCount = 10;
	private int wolfLife;

	/// <summary>
	/// Negative values are stored as 0, so IsClear and the mission display never see a negative
	/// life; for example 1 minus 2 stores 0.
	/// </summary>
	public int WolfLife
	{
		get { return wolfLife; }
		set
		{
			if(value <= 0)
			{
				wolfLife = 0;
			}
			else
			{
				wolfLife = value;
			}
		}
	}

	public int MoveCount
	{
		get { return moveCount; }
	}

	public int RemainCount
	{
		get { return remainCount; }
	}

	public int tryCount;
	public int adsCount;
	private int remainCount;
	private int moveCount;
	/// <summary>
	/// Index into boardCondition.startColor. While it is inside that array, new shooter bubbles
	/// take its colors in order instead of random ones.
	/// </summary>
	private int shooterBubbleCreateCount;
	/// <summary>
	/// Number of aim dots in use, set by DirectionMove; for RainbowPaint it also rises each time
	/// the dot phase wraps, which moves the rainbow colors along.
	/// </summary>
	private int directionCount;
	/// <summary>
	/// y threshold equal to grid.GetHighY() - 11; color fills and most item areas skip bubbles
	/// whose y is not above it. For example a highest y of 25 gives 14. It starts at -1 until
	/// Update first computes it.
	/// </summary>
	private int curScreenTopY = -1;

	/// <summary>
	/// DirectionMove recomputes the landing point and guide only when the aim differs from this
	/// stored direction.
	/// </summary>
	private Vector3 prevShooterDirection;
	/// <summary>
	/// Keeps CoPump from running twice; InitInfo and ContinueGame clear it before restarting the
	/// coroutine by name.
	/// </summary>
	private bool enabledPump;
	/// <summary>
	/// Set by Shoot for each fired bubble; CoMatch copies it when it starts so its pop callbacks
	/// use the value of the shot that began the chain.
	/// </summary>
	private bool isComboable;
	/// <summary>
	/// False before level 5 outside edit mode, which hides the gauge and stops pops from charging
	/// it.
	/// </summary>
	private bool isActiveCombo;
	public bool isEdit;
	/// <summary>
	/// True while an item or combo bubble is loaded or being created. It blocks a second combo
	/// bubble and keeps IsOverMove from failing the level at zero moves.
	/// </summary>
	public bool hasItemBubble;
	/// <summary>
	/// Result of the last guide-area check; releasing the touch fires only when this is true.
	/// </summary>
	private bool isShootable;
	/// <summary>
	/// True from InitInfo until the first CoBoardPosition finishes.
	/// </summary>
	public bool IsStart;
	/// <summary>
	/// Set by CoMatch when a Spark pops while Pump is not matchPump, and cleared at the start of
	/// CoBoardPosition.
	/// </summary>
	public bool isTryBoardPosition;
	private float testTime;

	/// <summary>
	/// Selects the bunny skin, comboCount and the combo bubble type; SetCostume handles 0 to 4.
	/// </summary>
	public int costumeIndex;

	/// <summary>
	/// Aim-dot sprites: normalSpriteNames is indexed by a plain shooter's c value, and
	/// rainbowSpriteNames is cycled along the dots for RainbowPaint.
	/// </summary>
	private string[] normalSpriteNames = {"dots_guide-red", "dots_guide-green", "dots_guide-blue", "dots_guide-yellow", "dots_guide-violet", "dots_guide-orange"};
	private string[] rainbowSpriteNames = {"dots_guide-red", "dots_guide-orange", "dots_guide-yellow", "dots_guide-green", "dots_guide-blue", "dots_guide-violet"};
	private string[] clearPopSounds = {"34_clear pop a", "35_clear pop b", "36_clear pop c", "37_clear pop d", "38_clear pop e"};

	private GAMESTATE state;
	/// <summary>
	/// The setter ignores writes of the current value, so the change log lists only real
	/// transitions.
	/// </summary>
	public GAMESTATE State
	{
		get
		{
			return state;
		}

		set
		{
			if(state == value)
			{
				return;
			}

			Debug.Log(string.Format("STATE CHANGED : {0} => {1}", state, value));

			state = value;
		}
	}

	/// <summary>
	/// One instance per phase of the turn loop. InitInfo resets most of them, and the current one
	/// sits in Pump, whose Next() result becomes the pump for the following CoPump step.
	/// </summary>
	public IdlePump idlePump = new IdlePump();
	public WaitStablePump waitStablePump = new WaitStablePump();
	public DropPump dropPump = new DropPump();
	public MatchPump matchPump = new MatchPump();
	public MorphPump morphPump = new MorphPump();
	public GhostPump ghostPump = new GhostPump();
	public SpikePump spikePump = new SpikePump();
	public ArrowPump arrowPump = new ArrowPump();
	public IcePump icePump = new IcePump();
	public BossPump bossPump = new BossPump();
	public EndPump endPump = new EndPump();
	public ClearPump clearPump = new ClearPump();
	public FailPump failPump = new FailPump();

	private GamePump pump;
	public GamePump Pump
	{
		get { return pump; }
		set
		{
			if(value != null && value != pump)
			{
			}

			pump = value;
		}
	}

	void Awake()
	{
		Coordinate.PC = this;
	}

	/// <summary>
	/// Subscribes to Spine completion events so one-shot bunny animations fall back to a looping
	/// one in OnCompleteBunnyAnimator.
	/// </summary>
	void Start()
	{
		bunnyAnimator.state.Complete += OnCompleteBunnyAnimator;
	}

	void Update()
	{
		testTime += Time.deltaTime;

		// Input stops when grid reports no remaining count, while the curtain is up, and while a
		// slot tween holds ballChangeState.
		if(grid.GetRemainCount() <= 0)
		{
			return;
		}

		if(playCurtain.activeSelf)
		{
			return;
		}

		if(ballChangeState != BallChangeState.None)
		{
			return;
		}

		switch(shooterState)
		{
			case ShooterState.Stay:
				{
					if(shooter == null)
					{
						return;
					}

					// Computed once per aiming phase. Park clears isCalScreenTopY so the next turn
					// recomputes it after the board has moved; with GetHighY() at 20 it becomes 9.
					if(!isCalScreenTopY)
					{
						curScreenTopY = grid.GetHighY() - 11;
						isCalScreenTopY = true;
					}

					// TwinkleBomb aims at a grid cell under the finger instead of following a
					// traced path, so it has its own input handler.
					if(shooter.bubbleInfo.t == (int)BubbleType.TwinkleBomb)
					{
						MouseTouchForTwinkleBomb();
					}
					else
					{
						MouseTouch();
					}

					SetShine();
				}
				break;
			case ShooterState.Move:
				{
					if(shooter == null)
					{
						return;
					}

					// Refreshed once more at launch because the board may have moved since aiming
					// began.
					if(curScreenTopY != grid.GetHighY() - 11)
					{
						curScreenTopY = grid.GetHighY() - 11;
					}

					if(shooter.bubbleInfo.t == (int)BubbleType.TwinkleBomb)
					{
						ShootForTwinkleBomb();
					}
					else
					{
						Shoot();
					}
				}
				break;
			case ShooterState.Park:
				{
					Park();
				}
				break;
		}
	}

	/// <summary>
	/// Finishes a shot: spends a move, notifies listeners, bounces nearby bubbles and installs
	/// matchPump. remainCount never goes below 0, so 0 minus 1 stays 0, while moveCount still
	/// rises.
	/// </summary>
	public void Park()
	{
		isCalScreenTopY = false;
		// None keeps Update from calling Park again on the next frame.
		shooterState = ShooterState.None;
		--remainCount;
		++moveCount;
		if(remainCount < 0)
			remainCount = 0;
		if(onRemainCount != null)
			onRemainCount(remainCount);

		if(onMoveLeft != null)
			onMoveLeft(remainCount);

		PlayAnimation("idle", true);

		// Clears the previous shot's pop and drop data before the new shot is matched and starts
		// filling it.
		InitComboScore();
		BounceBubbles();

		// matchPump is reset and installed so the next CoPump step resolves this shot.
		matchPump.ResetPump();
		Pump = matchPump;

		// Try-me hints are tied to levels 8, 24 and 29, each showing one item; commonShootCount
		// decides when they appear.
		if(currentLevel.levelNumber == 8)
		{
			if(commonShootCount == 2)
			{
				rainbowTryMe.SetActive(true);
				commonShootCount = -1;
			}
			else
			{
				rainbowTryMe.SetActive(false);
			}
		}
		else if(currentLevel.levelNumber == 24)
		{
			if(commonShootCount == 2)
			{
				lineBursterTryMe.SetActive(true);
				commonShootCount = -1;
			}
			else
			{
				lineBursterTryMe.SetActive(false);
			}
		}
		else if(currentLevel.levelNumber == 29)
		{
			if(commonShootCount == 2)
			{
				twinkleBombTryMe.SetActive(true);
				commonShootCount = -1;
			}
			else
			{
				twinkleBombTryMe.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Frame loop of the turn state machine: after each frame's yield it steps the pump only in
	/// PLAY or BONUS, and it ends once State becomes OVER.
	/// </summary>
	private IEnumerator CoPump()
	{
		// A second start while one loop is running exits at once.
		if(enabledPump)
		{
			yield break;
		}
		enabledPump = true;

		while(State != GAMESTATE.OVER)
		{
			yield return null;

			if(State == GAMESTATE.PLAY || State == GAMESTATE.BONUS)
			{
				Pump = Pump.Next();
			}
		}

		// Cleared on exit so a later start by name can run the loop again.
		enabledPump = false;
	}

	/// <summary>
	/// Tests only the first clear condition whose flag is set, in this order, updating the mission
	/// display as a side effect. For carrots with 10 in total, 6 still on the board and a goal of
	/// 4, 10 - 6 = 4 meets the goal. The wolf case returns true without calling MissionClear.
	/// </summary>
	public bool IsClear()
	{
		if(currentLevel.clearCondition.isAllBurst)
		{
			int remainBubbleCount = grid.GetRemainNormalBubbleCount();
			missionCtrl.SetAllBurstMission(remainBubbleCount);
			if(remainBubbleCount <= 0)
			{
				missionCtrl.MissionClear();
				return true;
			}
		}
		else if(currentLevel.clearCondition.isBirdRescue)
		{
			if(grid.GetRemainBirdCount() <= 0)
			{
				missionCtrl.MissionClear();
				return true;
			}
		}
		else if(currentLevel.clearCondition.isGetCarrot)
		{
			if(currentLevel.clearCondition.carrotTotalCount - grid.GetRemainCarrotCount() >= currentLevel.clearCondition.getCarrotCount)
			{
				missionCtrl.MissionClear();
				return true;
			}
		}
		else if(currentLevel.clearCondition.isKillWolf)
		{
			if(WolfLife <= 0)
			{
				return true;
			}
		}
		else if(currentLevel.clearCondition.isLeadTheDove)
		{
			if(grid.GetDovePoint().y <= 0)
			{
				missionCtrl.MissionClear();
				return true;
			}
		}

		return false;
	}

	public bool IsFailLevel()
	{
		if(IsOverMove())
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// A loaded item counts as a pending move, so zero moves left with hasItemBubble set does not
	/// fail the level.
	/// </summary>
	private bool IsOverMove()
	{
		return (!hasItemBubble && remainCount <= 0);
	}

	/// <summary>
	/// Hides aim and item UI, then CoClearAnimation drops the board and turns leftover moves into
	/// score before EndGame.
	/// </summary>
	public void ExecuteBonusTime()
	{
		comboShooter.SetActive(false);
		itemReady.SetActive(false);
		DirectionActive(false);
		GuideAreaActive(false);
		StartCoroutine(CoClearAnimation());
	}

	/// <summary>
	/// Moves to OVER only when moves are really exhausted; OVER also ends the CoPump loop.
	/// </summary>
	public void ExecuteFail()
	{
		comboShooter.SetActive(false);
		itemReady.SetActive(false);
		DirectionActive(false);
		GuideAreaActive(false);
		if(IsOverMove())
		{
			Debug.Log("Game Over !!!");
			State = GAMESTATE.OVER;
			if(onPuzzleFail != null)
				onPuzzleFail();
		}
	}

	public bool IsAllBubbleStable()
	{
		return (scoreInfo.matchBubbles.Count == 0);
	}

	/// <summary>
	/// Entry point for each level; InitInfo rebuilds all state, so calling it again restarts the
	/// level.
	/// </summary>
	public void LoadLevel(Data.Level _level)
	{
		Debugger.Assert(_level != null, "PuzzleCtrl _level != null");

		currentLevel = _level;
		InitInfo();
	}

	/// <summary>
	/// Order matters: counters and flags are reset first, SetCostume sets comboCount, InitShooter
	/// returns old shooters to the pool, GenerateBoard rebuilds the grid, and only then can
	/// GenerateShooter read the board's remaining colors. Last, the pumps are reset, bossPump is
	/// installed and CoPump restarted.
	/// </summary>
	void InitInfo()
	{
		PlayAnimation("bunny-idle", true);

		scoreInfo = new ScoreInfo();
		// The "#,###" format prints nothing for 0, hence the explicit "0"; 12345 is shown with a
		// group separator as 12,345.
		scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
		reflectCount = 0;
		moveCount = 0;
		tryCount = 0;
		adsCount = 0;
		commonShootCount = 0;
		rainbowTryMe.SetActive(false);
		lineBursterTryMe.SetActive(false);
		twinkleBombTryMe.SetActive(false);
		shooterBubbleCreateCount = 0;
		remainCount = currentLevel.clearCondition.moveCount;
		WolfLife = currentLevel.clearCondition.wolfLife;
		IsStart = true;
		isCalScreenTopY = false;
		hasItemBubble = false;
		enabledPump = false;
		// CoPump keeps looping in PENDING but does not step the pump until GameStart sets PLAY.
		State = GAMESTATE.PENDING;

		comboShooter.SetActive(false);
		itemReady.SetActive(false);

		SetCostume();

		if(currentLevel.clearCondition.isKillWolf)
		{
			scoreProgress.gameObject.SetActive(false);
		}
		else
		{
			scoreProgress.gameObject.SetActive(true);
			scoreProgress.Init(currentLevel.boardCondition.starScore);
		}

		// Forgets the previous level's recent colors so the three-in-a-row check starts fresh.
		colorList.Clear();

		// Aims straight up: the vector from the origin to (0, 1, 0) has an angle of 90 degrees.
		SetShooterDirection(new Vector3(0, 1, 0), new Vector3(0, 0, 0));

		// Walls sit half a bubble inside the board edges; for example sizeX 1 and width 11 give 11
		// / 2 - 0.5 = 5, so minX -5 and maxX 5.
		minX = -(Coordinate.sizeX * Coordinate.width / 2f - Coordinate.sizeX / 2f);
		maxX = (Coordinate.sizeX * Coordinate.width / 2f - Coordinate.sizeX / 2f);

		InitShooter();

		GenerateBoard();

		// The mission display gets the starting bubble count for all-burst levels, the highest y
		// for dove levels, and -1 otherwise.
		if(currentLevel.clearCondition.isAllBurst)
		{
			missionCtrl.Init(currentLevel.clearCondition, grid.GetRemainNormalBubbleCount());
		}
		else if(currentLevel.clearCondition.isLeadTheDove)
		{
			missionCtrl.Init(currentLevel.clearCondition, grid.GetHighY());
		}
		else
		{
			missionCtrl.Init(currentLevel.clearCondition, -1);
		}

		if(currentLevel.clearCondition.isKillWolf)
		{
			BMSoundHelper.Play("65_mission boss", false);
		}
		else
		{
			BMSoundHelper.Play("77_game_intro", false);
		}
		// With startGame true both the firing and queued bubbles are taken fresh from the pool
		// instead of being moved up.
		GenerateShooter(true, true);
		grid.transform.localPosition = Vector3.zero;

		// Slides the board in from below; IsStart is still true here, so this call also raises
		// onPuzzleReady.
		StartCoroutine(CoBoardPosition(IsStart, null));

		DirectionActive(false);
		GuideAreaActive(false);
		idlePump.ResetPump();
		waitStablePump.ResetPump();
		dropPump.ResetPump();
		bossPump.ResetPump();
		matchPump.ResetPump();
		clearPump.ResetPump();
		failPump.ResetPump();

		// bossPump is the first pump to run once State becomes PLAY.
		Pump = bossPump;
		// Unity stops by name only coroutines started by name, which is why CoPump is always
		// started with its string name.
		StopCoroutine("CoPump");
		StartCoroutine("CoPump");
	}

	/// <summary>
	/// Before level 5 the gauge is hidden outside edit mode. Each costume sets its skin and gauge
	/// size; a costumeIndex outside 0 to 4 keeps the previous comboCount.
	/// </summary>
	void SetCostume()
	{
		if(!isEdit && currentLevel.levelNumber < 5)
		{
			isActiveCombo = false;
			comboProgress.gameObject.SetActive(false);
		}
		else
		{
			isActiveCombo = true;
			comboProgress.gameObject.SetActive(true);
		}

		switch(costumeIndex)
		{
			case 0://blue
				{
					bunnyAnimator.skeleton.SetSkin("jumpsuit-blue");
					comboCount = 50;
				}
				break;

			case 1://yellow
				{
					bunnyAnimator.skeleton.SetSkin("winter-yellow");
					comboCount = 60;
				}
				break;

			case 2://green
				{
					bunnyAnimator.skeleton.SetSkin("adventurer-green");
					comboCount = 70;
				}
				break;

			case 3://airplane
				{
					bunnyAnimator.skeleton.SetSkin("pilot");
					comboCount = 55;
				}
				break;

			case 4://fairy
				{
					bunnyAnimator.skeleton.SetSkin("fairy");
					comboCount = 60;
				}
				break;
		}

		comboProgress.InitGauge(costumeIndex);
	}

	/// <summary>
	/// Wolf levels create only the Wolf and WolfNeighbor entries of the level data; other levels
	/// create every entry.
	/// </summary>
	void GenerateBoard()
	{
		InitClearBubbles();

		grid.Init();

		if(currentLevel.clearCondition.isKillWolf)
		{
			for(int i = 0; i < currentLevel.bubbles.Length; i++)
			{
				if(currentLevel.bubbles[i].t == (int)BubbleType.Wolf || currentLevel.bubbles[i].t == (int)BubbleType.WolfNeighbor)
				{
					grid.Create(currentLevel.bubbles[i], currentLevel.boardCondition.color, false);
				}
			}
		}
		else
		{
			for(int i = 0; i < currentLevel.bubbles.Length; i++)
			{
				grid.Create(currentLevel.bubbles[i], currentLevel.boardCondition.color, false);
			}
		}
	}

	/// <summary>
	/// Returns clear bubbles and the dove to the pool so a restarted level does not keep them.
	/// </summary>
	void InitClearBubbles()
	{
		for(int i = 0; i < clearBubbles.Count; i++)
		{
			if(clearBubbles[i] != null)
			{
				BMPool.Abandon(clearBubbles[i].gameObject);
			}
		}

		if(leadTheDove != null)
		{
			BMPool.Abandon(leadTheDove.gameObject);
			leadTheDove = null;
		}

		clearBubbles.Clear();
	}

	/// <summary>
	/// Returns every shooter slot to the pool and nulls it, so GenerateShooter builds new ones.
	/// </summary>
	void InitShooter()
	{
		if(shooter != null)
		{
			BMPool.Abandon(shooter.gameObject);
			shooter = null;
		}

		if(nextShooterTemp != null)
		{
			BMPool.Abandon(nextShooterTemp.gameObject);
			nextShooterTemp = null;
		}

		if(nextShooter != null)
		{
			BMPool.Abandon(nextShooter.gameObject);
			nextShooter = null;
		}

		if(moveShooter != null)
		{
			BMPool.Abandon(moveShooter.gameObject);
			moveShooter = null;
		}
	}

	private bool isCalScreenTopY;
	/// <summary>
	/// Chooses candidate colors, then refills the slots in order: CreateShooter moves the temp or
	/// next bubble into the firing slot, CreateNextShooterTemp sets the next bubble aside when an
	/// item is loaded, and CreateNextShooter makes a new queued bubble.
	/// </summary>
	void GenerateShooter(bool startGame, bool isChangeBallState)
	{
		// When grid reports no colors, the level's full palette is used instead.
		List<int> colors = grid.GetRemainColor(calculateColorLineCount);
		if(colors.Count <= 0)
		{
			for(int i = 0; i < currentLevel.boardCondition.color.Length; i++)
			{
				colors.Add(currentLevel.boardCondition.color[i]);
			}
		}

		// Avoids three of one color in a row: if the last two random picks were equal, every copy
		// of that color is removed, but at least one candidate always remains. For example
		// candidates [1, 2, 3] after two picks of 2 become [1, 3].
		if(!startGame && colorList.Count == 2 && colors.Count > 1 && colorList[0] == colorList[1])
		{
			while(true)
			{
				int index = colors.FindIndex(item => item == colorList[0]);
				if(index < 0 || colors.Count <= 1)
				{
					break;
				}

				colors.RemoveAt(index);
			}
		}

		CreateShooter(startGame, colors, isChangeBallState);
		CreateNextShooterTemp(colors);
		CreateNextShooter(startGame, colors);

		// Item and charging bubbles show the ready UI; anything else hides it.
		if(IsItemBubble(shooter.bubbleInfo.t))
		{
			comboShooter.SetActive(true);
			itemReady.SetActive(true);
		}
		else if(IsChargingBubble(shooter.bubbleInfo.t))
		{
			comboShooter.SetActive(true);
			itemReady.SetActive(true);
		}
		else
		{
			comboShooter.SetActive(false);
			itemReady.SetActive(false);
		}
	}

	/// <summary>
	/// With startGame a new pooled bubble gets a scripted or random color; otherwise the temp
	/// bubble, or failing that the queued one, is tweened into the firing slot over 0.3 s.
	/// </summary>
	void CreateShooter(bool startGame, List<int> colors, bool isChangeBallState)
	{
		if(startGame)
		{
			Data.Bubble initShooter = new Data.Bubble();
			if(currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
			{
				// Scripted colors are used in order through shooterBubbleCreateCount and are not
				// recorded in colorList.
				initShooter.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
			}
			else
			{
				initShooter.c = colors[UnityEngine.Random.Range(0, colors.Count)];
				colorList.Add(initShooter.c);
				// colorList keeps only the last two picks.
				if(colorList.Count > 2)
				{
					colorList.RemoveAt(0);
				}
			}

			shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
			shooter.transform.position = currentPosition.transform.position;
			shooter.transform.localScale = Vector3.one * Coordinate.sizeX;
			shooter.name = "shooter";

			shooter.SetData(initShooter, BubbleState.Stay);
		}
		else
		{
			if(nextShooterTemp != null)
			{
				shooter = nextShooterTemp;
				// Change blocks Update and BallChange until the tween's OnComplete clears it.
				// Callers pass isChangeBallState false to keep the lock, as BallComboItem does
				// before CoCreateComboShooter releases it.
				ballChangeState = BallChangeState.Change;

				var seq = new Sequence(new SequenceParms()
					.OnComplete(() =>
					{
						shooter.transform.position = currentPosition.transform.position;
						if(isChangeBallState)
						{
							ballChangeState = BallChangeState.None;
						}
					}));

				Vector3[] _path = new Vector3[3];
				_path[0] = nextPositionTemp.transform.position;
				_path[2] = currentPosition.transform.position;
				// The middle point is raised 1.5 above the midpoint, so the bubble hops in an arc.
				_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 1.5f, 0f);

				seq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f,
								new TweenParms()
									.Prop("position", new PlugVector3Path(_path, PathType.Curve))));
				seq.Play();
			}
			else
			{
				shooter = nextShooter;
				nextShooter = null;
				ballChangeState = BallChangeState.Change;

				var seq = new Sequence(new SequenceParms()
				.OnComplete(() =>
				{
					shooter.transform.position = currentPosition.transform.position;
					if(isChangeBallState)
					{
						ballChangeState = BallChangeState.None;
					}
				}));

				Vector3[] _path = new Vector3[3];
				_path[0] = nextPosition.transform.position;
				_path[1] = changePathPosition.transform.position;
				_path[2] = currentPosition.transform.position;

				seq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f,
								new TweenParms()
									.Prop("position", new PlugVector3Path(_path, PathType.Curve))));
				seq.Play();
			}
		}

		// The firing bubble is hidden once no moves remain.
		if(remainCount <= 0)
		{
			shooter.gameObject.SetActive(false);
		}
		else
		{
			shooter.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Acts only while an item is loaded: the queued bubble moves into the temp slot so it waits
	/// behind the item.
	/// </summary>
	void CreateNextShooterTemp(List<int> colors)
	{
		if(!hasItemBubble)
		{
			return;
		}

		if(nextShooter != null)
		{
			nextShooterTemp = nextShooter;

			var seq = new Sequence(new SequenceParms()
				.OnComplete(() =>
				{
					shooter.transform.position = currentPosition.transform.position;
				}));

			Vector3[] _path = new Vector3[3];
			_path[0] = nextPosition.transform.position;
			_path[2] = nextPositionTemp.transform.position;
			_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 0.75f, 0f);

			seq.Insert(0f, HOTween.To(nextShooterTemp.gameObject.transform, 0.3f,
							new TweenParms()
								.Prop("position", new PlugVector3Path(_path, PathType.Curve))));
			seq.Play();
		}
	}

	/// <summary>
	/// Keeps an existing visible queued bubble when no item is loaded; the temp slot is then
	/// cleared, because CreateShooter has already moved its bubble into the firing slot.
	/// </summary>
	void CreateNextShooter(bool startGame, List<int> colors)
	{
		if(!hasItemBubble && (nextShooter != null) && nextShooter.gameObject.activeSelf)
		{
			if(nextShooterTemp != null)
			{
				nextShooterTemp = null;
			}

			return;
		}

		// A hidden queued bubble, left from the one-move-left case, goes back to the pool before a
		// new one is made.
		if((nextShooter != null) && !nextShooter.gameObject.activeSelf)
		{
			BMPool.Abandon(nextShooter.gameObject);
		}

		Data.Bubble initShooter = new Data.Bubble();
		if(currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
		{
			initShooter.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
		}
		else
		{
			initShooter.c = colors[UnityEngine.Random.Range(0, colors.Count)];
			colorList.Add(initShooter.c);
			if(colorList.Count > 2)
			{
				colorList.RemoveAt(0);
			}
		}

		nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
		nextShooter.transform.position = nextPosition.transform.position;

		// At game start the queued bubble appears at full size; otherwise it grows from zero over
		// 0.15 s.
		if(startGame)
		{
			nextShooter.transform.localScale = Vector3.one * Coordinate.sizeX;
		}
		else
		{
			nextShooter.transform.localScale = Vector3.zero;
			HOTween.To(nextShooter.gameObject.transform, 0.15f,
							new TweenParms()
								.Prop("localScale", Vector3.one * Coordinate.sizeX));
		}
		nextShooter.name = "shooter";

		nextShooter.SetData(initShooter, BubbleState.Stay);

		// With one move left only the firing bubble is shown; SetRemainCount and AddMove show the
		// queued one again when moves are added.
		if(remainCount <= 1)
		{
			nextShooter.gameObject.SetActive(false);
		}
		else
		{
			nextShooter.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// After the board moves, any plain (t 0) bubble in the firing, queued or temp slot whose color
	/// is no longer among the candidates is repainted at random; item and charging bubbles are left
	/// as they are.
	/// </summary>
	void CheckRemainShooter()
	{
		if(grid.GetRemainCount() <= 0)
		{
			return;
		}

		List<int> colors = grid.GetRemainColor(calculateColorLineCount);
		if(colors.Count <= 0)
		{
			for(int i = 0; i < currentLevel.boardCondition.color.Length; i++)
			{
				colors.Add(currentLevel.boardCondition.color[i]);
			}
		}

		if(shooter.bubbleInfo.t == 0 && colors.FindIndex(c => c == shooter.bubbleInfo.c) < 0)
		{
			Data.Bubble bubble = new Data.Bubble();
			bubble.c = colors[UnityEngine.Random.Range(0, colors.Count)];
			colorList.Add(bubble.c);
			if(colorList.Count > 2)
			{
				colorList.RemoveAt(0);
			}
			shooter.SetData(bubble, BubbleState.Stay);
		}

		if(nextShooter.bubbleInfo.t == 0 && colors.FindIndex(c => c == nextShooter.bubbleInfo.c) < 0)
		{
			Data.Bubble bubble = new Data.Bubble();
			bubble.c = colors[UnityEngine.Random.Range(0, colors.Count)];
			colorList.Add(bubble.c);
			if(colorList.Count > 2)
			{
				colorList.RemoveAt(0);
			}
			nextShooter.SetData(bubble, BubbleState.Stay);
		}

		if(nextShooterTemp != null && nextShooterTemp.bubbleInfo.t == 0 && colors.FindIndex(c => c == nextShooterTemp.bubbleInfo.c) < 0)
		{
			Data.Bubble bubble = new Data.Bubble();
			bubble.c = colors[UnityEngine.Random.Range(0, colors.Count)];
			colorList.Add(bubble.c);
			if(colorList.Count > 2)
			{
				colorList.RemoveAt(0);
			}
			nextShooterTemp.SetData(bubble, BubbleState.Stay);
		}
	}

	/// <summary>
	/// Loads an item: the current bubble's data goes into the temp slot and is tweened aside, and
	/// the item appears in the firing slot. When the tween finishes remainCount rises by one, so
	/// firing the item through Park leaves the count unchanged and BallNormal takes the move back
	/// if the item is cancelled.
	/// </summary>
	void CreateItemShooter(Data.Bubble initShooter)
	{
		hasItemBubble = true;

		var seq = new Sequence();
		float time = 0.3f;

		Vector3[] _path = new Vector3[3];
		TweenParms parms = null;

		Data.Bubble tempBubbleInfo = new Data.Bubble();
		if(shooter != null)
		{
			tempBubbleInfo = shooter.bubbleInfo;
			if(nextShooterTemp == null)
			{
				nextShooterTemp = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
				nextShooterTemp.transform.localScale = Vector3.one * Coordinate.sizeX;
				nextShooterTemp.name = "shooter";
			}

			nextShooterTemp.SetData(tempBubbleInfo, BubbleState.Stay);
			nextShooterTemp.transform.position = currentPosition.transform.position;

			_path[0] = currentPosition.transform.position;
			_path[2] = nextPositionTemp.transform.position;
			_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 0.75f, 0f);

			parms = new TweenParms()
					.Prop("position", new PlugVector3Path(_path, PathType.Curve));

			seq.Insert(0f, HOTween.To(nextShooterTemp.transform, time, parms));
		}

		if(shooter == null)
		{
			shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
			shooter.transform.localScale = Vector3.one * Coordinate.sizeX;
			shooter.name = "shooter";
		}
		shooter.SetData(initShooter, BubbleState.Stay);
		shooter.transform.position = currentPosition.transform.position;

		// Start and end are the same point, so this tween does not move the bubble; it only times
		// the 0.3 s before the move is added.
		_path = new Vector3[3];
		_path[0] = currentPosition.transform.position;
		_path[2] = currentPosition.transform.position;
		_path[1] = (_path[0] + _path[2]) / 2f;

		parms = new TweenParms()
				.Prop("position", new PlugVector3Path(_path, PathType.Curve))
				.Ease(EaseType.Linear)
				.OnComplete(() =>
				{
					remainCount++;
					if(onRemainCount != null)
						onRemainCount(remainCount);
				});

		seq.Insert(0f, HOTween.To(shooter.transform, time, parms));

		seq.Play();
	}

	//cost item
	IEnumerator CoCreateComboShooter()
	{
		// Set before the wait so neither CoMatch nor BallComboItem starts a second combo bubble
		// meanwhile.
		hasItemBubble = true;

		yield return new WaitForSeconds(0.5f);

		var seq = new Sequence();
		float time = 0.3f;

		if(scoreInfo.popCount >= comboCount)
		{
			Vector3[] _path;
			TweenParms parms;

			// With no moves or no firing bubble there is nothing to set aside.
			if(remainCount != 0 && shooter != null)
			{
				Data.Bubble tempBubbleInfo = shooter.bubbleInfo;
				if(remainCount > 1)
				{
					if(nextShooterTemp == null)
					{
						nextShooterTemp = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
						nextShooterTemp.transform.localScale = Vector3.one * Coordinate.sizeX;
						nextShooterTemp.name = "shooter";
					}

					nextShooterTemp.SetData(tempBubbleInfo, BubbleState.Stay);
					nextShooterTemp.transform.position = currentPosition.transform.position;

					_path = new Vector3[3];
					_path[0] = currentPosition.transform.position;
					_path[2] = nextPositionTemp.transform.position;
					_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 0.75f, 0f);

					parms = new TweenParms()
							.Prop("position", new PlugVector3Path(_path, PathType.Curve));

					seq.Insert(0f, HOTween.To(nextShooterTemp.transform, time, parms));
				}
				else
				{
					if(nextShooter == null)
					{
						nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
						nextShooter.transform.localScale = Vector3.one * Coordinate.sizeX;
						nextShooter.name = "shooter";
					}

					nextShooter.SetData(tempBubbleInfo, BubbleState.Stay);
					nextShooter.transform.position = currentPosition.transform.position;
					nextShooter.gameObject.SetActive(true);

					_path = new Vector3[3];
					_path[0] = currentPosition.transform.position;
					_path[1] = changePathPosition.transform.position;
					_path[2] = nextPosition.transform.position;

					parms = new TweenParms()
							.Prop("position", new PlugVector3Path(_path, PathType.Curve));

					seq.Insert(0f, HOTween.To(nextShooter.transform, time, parms));
				}
			}

			BMSoundHelper.Play("55_common expire", false);

			Data.Bubble initShooter = new Data.Bubble();
			// Costume mapping: 0 BubbleBurster, 1 CarrotMissile, 2 BubbleBeam, 3 PaperPlane, 4
			// Fairy.
			if(costumeIndex == 0)
			{
				initShooter.t = (int)BubbleType.BubbleBurster;
			}
			else if(costumeIndex == 1)
			{
				initShooter.t = (int)BubbleType.CarrotMissile;
			}
			else if(costumeIndex == 3)
			{
				initShooter.t = (int)BubbleType.PaperPlane;
			}
			else if(costumeIndex == 4)
			{
				initShooter.t = (int)BubbleType.Fairy;
			}
			else if(costumeIndex == 2)
			{
				initShooter.t = (int)BubbleType.BubbleBeam;
				// The point (-1, -1) is the one GetGridPointsGameObject maps to the shooter
				// object.
				initShooter.x = -1;
				initShooter.y = -1;
			}
			else
			{
				Debugger.Assert(false, "PuzzleCtrl CoCreateComboShooter costumeIndex is invalid");
			}

			if(shooter == null)
			{
				shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
				shooter.transform.localScale = Vector3.one * Coordinate.sizeX;
				shooter.name = "shooter";
			}
			shooter.gameObject.SetActive(true);
			shooter.SetData(initShooter, BubbleState.Stay);
			shooter.transform.position = comboProgress.transform.position;
			// The gauge empties as soon as the combo bubble is created.
			scoreInfo.popCount = 0;
			comboProgress.InitGauge(costumeIndex);

			_path = new Vector3[3];
			_path[0] = comboProgress.transform.position;
			_path[2] = currentPosition.transform.position;
			_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 1.5f, 0f);

			parms = new TweenParms()
					.Prop("position", new PlugVector3Path(_path, PathType.Curve))
					.Ease(EaseType.Linear)
					.OnComplete(() =>
					{
						// Raises the move count like CreateItemShooter does, then releases the
						// swap lock that BallComboItem kept.
						remainCount++;

						if(onRemainCount != null)
							onRemainCount(remainCount);

						ballChangeState = BallChangeState.None;
						comboShooter.SetActive(true);
						itemReady.SetActive(true);
					});

			seq.Insert(0f, HOTween.To(shooter.transform, time, parms));

			seq.Play();
		}
	}

	/// <summary>
	/// Aims TwinkleBomb at a grid cell under the finger rather than tracing a path: while held, the
	/// touch becomes a clamped grid point and the guide area is shown; on release the shot is armed
	/// with a one-point path.
	/// </summary>
	private void MouseTouchForTwinkleBomb()
	{
		Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);

		// Only the first raycast hit is checked; a touch outside the tagged play area hides the
		// guide and returns.
		if(hit.Length > 0 && hit[0].collider.gameObject.CompareTag("_PlayTouchArea"))
		{
			if(guideAreas.Count == 0 || (!guideAreas[0].gameObject.activeSelf && Input.GetMouseButton(0)))
			{
				PlayAnimation("bunny-idle-aim", true);
			}
		}
		else
		{
			if(guideAreas.Count == 0 || guideAreas[0].gameObject.activeSelf)
			{
				PlayAnimation("idle", true);
				GuideAreaActive(false);
			}

			return;
		}

		if(Input.GetMouseButtonUp(0))
		{
			if(guideAreas.Count == 0 || !guideAreas[0].gameObject.activeSelf)
			{
				return;
			}

			if(!isShootable)
			{
				GuideAreaActive(false);
				return;
			}

			movePaths.Clear();
			movePaths.Add(parkingStateInfo.destPosition);
			PlayAnimation("idle", true);
			GuideAreaActive(false);
			shooterState = ShooterState.Move;
		}
		else if(Input.GetMouseButton(0))
		{
			Vector3 touchPos = viewCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));

			Point point = Coordinate.WorldToPuzzle(grid.transform.InverseTransformPoint(touchPos));

			// Clamps into the board, where odd y allow one fewer x: with width 11, x 12 becomes 10
			// on even y and 9 on odd y.
			if(point.x < 0) point.x = 0;
			if(point.y < 0) point.y = 0;
			if(point.y % 2 == 0 && point.x > Coordinate.width - 1) point.x = Coordinate.width - 1;
			if(point.y % 2 != 0 && point.x > Coordinate.width - 2) point.x = Coordinate.width - 2;

			bool isShowGuideArea = ShowGuideArea(point);
			if(isShowGuideArea)
			{
				isShootable = true;
			}
			else
			{
				isShootable = false;
			}

			parkingStateInfo.destPoint = point;
			// destPosition is the cell's world position, read later as the single path point.
			parkingStateInfo.destPosition = grid.transform.position + Coordinate.PuzzleToWorld(parkingStateInfo.destPoint);

			GuideAreaActive(true);
			BMSoundHelper.Play("17_charging booster hold", false);
		}
	}

	/// <summary>
	/// "idle" is an alias chosen by moves left: above 3 it plays bunny-idle, otherwise bunny-sweat
	/// with the sweat object shown, so remainCount 3 sweats.
	/// </summary>
	private void PlayAnimation(string animationName, bool isloop)
	{
		bunnyAnimator.loop = isloop;
		if(animationName.Equals("idle"))
		{
			if(remainCount > 3)
			{
				bunnyAnimator.AnimationName = "bunny-idle";
				bunnySweat.SetActive(false);
			}
			else
			{
				bunnySweat.SetActive(true);
				bunnyAnimator.AnimationName = "bunny-sweat";
			}
		}
		else
		{
			bunnyAnimator.AnimationName = animationName;
			bunnySweat.SetActive(false);
		}
	}

	/// <summary>
	/// Tweens the firing bubble back to its slot over 0.3 s with its tail shown, then sets Stay to
	/// allow aiming again.
	/// </summary>
	private void SetShooterPosition()
	{
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms()
				.Prop("position", currentPosition.transform.position)
				.OnComplete(() =>
					{
						shooter.StopTail();
						shooterState = ShooterState.Stay;
					})
				.OnStart(() =>
					{
						shooter.StartTail();
					});

		Holoville.HOTween.HOTween.To(shooter.gameObject.transform, 0.3f, parms);
	}

	/// <summary>
	/// Aiming for traced shots: holding updates the direction and dots through DirectionMove,
	/// releasing fires when isShootable. The first aim dot's active state serves as the "aiming
	/// now" flag.
	/// </summary>
	private void MouseTouch()
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}

		Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit = Physics.RaycastAll(ray);

		// Aim pose starts only on the first held frame, while the dots are still hidden.
		if(hit.Length > 0 && hit[0].collider.gameObject.CompareTag("_PlayTouchArea"))
		{
			if(!directions[0].activeSelf && Input.GetMouseButton(0))
			{
				PlayAnimation("bunny-idle-aim", true);
			}
		}
		else
		{
			if(directions[0].activeSelf)
			{
				PlayAnimation("idle", true);
				DirectionActive(false);
				GuideAreaActive(false);
			}

			return;
		}

		if(Input.GetMouseButtonUp(0))
		{
			if(!directions[0].activeSelf)
			{
				return;
			}

			if(!isShootable)
			{
				DirectionActive(false);
				GuideAreaActive(false);
				return;
			}

			// Only plain bubbles recompute the path on release; other types keep the path
			// DirectionMove traced while aiming.
			if(shooter.bubbleInfo.t == 0)
			{
				SetDestPosition();
			}
			PlayAnimation("idle", true);
			DirectionActive(false);
			GuideAreaActive(false);
			shooterState = ShooterState.Move;
		}
		else if(Input.GetMouseButton(0))
		{
			Vector3 touchPos = viewCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
			Vector3 startPos = shooter.gameObject.transform.position;
			SetShooterDirection(touchPos, startPos);
			DirectionMove();

			if(IsItemBubble(shooter.bubbleInfo.t) || IsChargingBubble(shooter.bubbleInfo.t))
			{
				BMSoundHelper.Play("17_charging booster hold", false);
			}
		}
	}

	/// <summary>
	/// The shine stops while the finger is down and restarts on release.
	/// </summary>
	void SetShine()
	{
		if(Input.GetMouseButtonUp(0))
		{
			changeShine.StartAnimation();
		}
		else if(Input.GetMouseButtonDown(0))
		{
			changeShine.StopAnimation();
		}
	}

	/// <summary>
	/// Fires TwinkleBomb: it always charges the gauge and clears hasItemBubble, but does not add to
	/// commonShootCount.
	/// </summary>
	void ShootForTwinkleBomb()
	{
		changeShine.StopAnimation();
		moveShooter = shooter;
		PlayShootSound(moveShooter.bubbleInfo.t);
		isComboable = true;
		hasItemBubble = false;

		if(onUseItem != null)
		{
			onUseItem(((BubbleType)moveShooter.bubbleInfo.t).ToString(), false);
		}
		// None before the coroutine keeps Update from firing again next frame.
		shooterState = ShooterState.None;
		StartCoroutine(CoShootForTwinkleBomb());
	}

	IEnumerator CoShootForTwinkleBomb()
	{
		// Aims the pose at the target cell. An x component below -0.4 plays the left shot, above
		// 0.4 the right shot, else the center one; for example (0.6, 0.8) plays the right shot.
		SetShooterDirection(parkingStateInfo.destPosition, moveShooter.transform.position);
		Vector3 normalDirection = Vector3.Normalize(shooterDirection);
		bunnyAnimator.state.ClearTracks();

		if(normalDirection.x < -0.4f)
		{
			PlayAnimation("bunny-shoot-L", false);
		}
		else if(normalDirection.x > 0.4f)
		{
			PlayAnimation("bunny-shoot-R", false);
		}
		else
		{
			PlayAnimation("bunny-shoot-center", false);
		}

		yield return new WaitForSeconds(0.17f);

		float time = 0.3f;

		// Flies along the single stored point in 0.3 s. On landing, whatever holds the target cell
		// is replaced by the bomb unless it is a wolf type, in which case the grid is left
		// unchanged; Park follows in every case.
		TweenParms parms = new TweenParms()
				.Prop("position", new PlugVector3Path(movePaths.ToArray(), PathType.Curve))
				.Ease(EaseType.Linear)
				.OnComplete(() =>
				{
					BMSoundHelper.Play("bubble_join", false);

					moveShooter.StopTail();

					BubbleHandler hitBubble = grid.Get(parkingStateInfo.destPoint);
					if(hitBubble != null)
					{
						if(IsWolf(hitBubble.bubbleInfo.t))
						{
						}
						else if(hitBubble.bubbleInfo.t == (int)BubbleType.Carrot)
						{
							// Carrot and rescue bird cells count toward their missions before the
							// bomb replaces them.
							missionCtrl.SetGetCarrotMission(hitBubble);
							BMPool.Abandon(hitBubble.gameObject);
							grid.Set(parkingStateInfo.destPoint, moveShooter);
						}
						else if(hitBubble.bubbleInfo.t == (int)BubbleType.RescueBird)
						{
							BunnyBirdHandler bunnyBird = BMPool.GetItem<BunnyBirdHandler>("BunnyBird", transform);
							bunnyBird.transform.position = hitBubble.transform.position + Vector3.back;
							bunnyBird.transform.localScale = Vector3.one * Coordinate.sizeX;
							bunnyBird.Play();

							missionCtrl.SetRescueBirdMission(hitBubble);

							BMPool.Abandon(hitBubble.gameObject);
							grid.Set(parkingStateInfo.destPoint, moveShooter);
						}
						else
						{
							BMPool.Abandon(hitBubble.gameObject);
							grid.Set(parkingStateInfo.destPoint, moveShooter);
						}

						shooterState = ShooterState.Park;
					}
					else
					{
						grid.Set(parkingStateInfo.destPoint, moveShooter);
						shooterState = ShooterState.Park;
					}
				})
				.OnStart(() =>
				{
					moveShooter.StartTail();
				});

		HOTween.To(moveShooter.transform, time, parms);
	}

	/// <summary>
	/// Decides whether this shot may charge the gauge: charging bubbles never do, item bubbles do,
	/// a plain bubble fired while an item is still loaded does not, and any other shot does.
	/// </summary>
	private void Shoot()
	{
		commonShootCount++;
		changeShine.StopAnimation();

		moveShooter = shooter;

		if(IsChargingBubble(moveShooter.bubbleInfo.t))
		{
			isComboable = false;
			hasItemBubble = false;
		}
		else if(IsItemBubble(moveShooter.bubbleInfo.t))
		{
			isComboable = true;
			hasItemBubble = false;
		}
		else if(hasItemBubble)
		{
			isComboable = false;
		}
		else
		{
			isComboable = true;
		}

		if(IsItemBubble(moveShooter.bubbleInfo.t))
		{
			if(onUseItem != null)
			{
				commonShootCount = 0;
				onUseItem(((BubbleType)moveShooter.bubbleInfo.t).ToString(), false);
			}
		}
		else if(IsChargingBubble(moveShooter.bubbleInfo.t))
		{
			if(onUseItem != null)
			{
				onUseItem(((BubbleType)moveShooter.bubbleInfo.t).ToString(), true);
				comboShooter.SetActive(false);
				itemReady.SetActive(false);
				commonShootCount = 0;
			}
		}

		// Flight time is one sixtieth of a second per path point; for example 45 points take 0.75
		// s.
		var time = movePaths.Count / 60f;
		shooterState = ShooterState.None;

		StartCoroutine(CoShoot(time));
	}

	/// <summary>
	/// BubbleBeam does not travel: its animator is moved under this object, plays for 1 s, and the
	/// shot parks from the firing slot. Other bubbles pose the bunny, wait 0.17 s and step along
	/// movePaths before being placed at destPoint.
	/// </summary>
	IEnumerator CoShoot(float time)
	{
		if(moveShooter.bubbleInfo.t == (int)BubbleType.BubbleBeam)//bubble beam
		{
			Vector3 pos = moveShooter.transform.position;
			pos.z = pos.z - 5f;
			var animator = moveShooter.GetAnimator();
			animator.transform.parent = transform;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));

			BMSoundHelper.Play("21_charging bubble beam", false);
			yield return new WaitForSeconds(1f);

			shooterState = ShooterState.Park;

			// The radians-to-degrees heading of the aim; subtracting 90 turns the beam's local up
			// axis onto that heading.
			var angle = 57.295780f * Mathf.Atan2(shooterDirection.y, shooterDirection.x);

			animator.transform.localRotation = Quaternion.Euler(0f, 0f, angle - 90f);
		}
		else
		{
			Vector3 normalDirection = Vector3.Normalize(shooterDirection);
			bunnyAnimator.state.ClearTracks();

			if(normalDirection.x < -0.4f)
			{
				PlayAnimation("bunny-shoot-L", false);
			}
			else if(normalDirection.x > 0.4f)
			{
				PlayAnimation("bunny-shoot-R", false);
			}
			else
			{
				PlayAnimation("bunny-shoot-center", false);
			}

			yield return new WaitForSeconds(0.17f);

			PlayShootSound(moveShooter.bubbleInfo.t);

			// Points are visited at a fixed interval. When frames run slow, the inner loop does
			// not yield, so several points pass in one frame and the flight keeps its total time.
			float intervalTime = time / movePaths.Count;
			float addedTime = 0f;

			moveShooter.StartTail();

			for(int i = 0, cnt = movePaths.Count; i < cnt; ++i)
			{
				moveShooter.transform.position = movePaths[i];

				if(bounceSound.Contains(i))
				{
					BMSoundHelper.Play("12_bubble bounce", false);
				}

				while(addedTime < intervalTime * i)
				{
					yield return null;

					addedTime += Time.deltaTime;
				}
			}

			BMSoundHelper.Play("bubble_join", false);

			moveShooter.StopTail();
			// The grid takes the bubble at the traced cell before Park starts matching.
			grid.Set(parkingStateInfo.destPoint, moveShooter);

			shooterState = ShooterState.Park;
		}
	}

	void PlayShootSound(int type)
	{
		switch(type)
		{
			case (int)BubbleType.RainbowPaint:
				BMSoundHelper.Play("80_item rainbow paint_shoot", false);
				break;
			case (int)BubbleType.TwinkleBomb:
				BMSoundHelper.Play("81_item twinkle bomb_shoot", false);
				break;
			case (int)BubbleType.LineBurster:
				BMSoundHelper.Play("82_item line burster_shoot", false);
				break;
			default:
				BMSoundHelper.Play("47_bubble shoot", false);
				break;
		}
	}

	/// <summary>
	/// Per-shot reset; popCombo and popCount are kept because they span shots.
	/// </summary>
	private void InitComboScore()
	{
		scoreInfo.popScore = 0;
		scoreInfo.dropScore = 0;
		scoreInfo.popComboPositions.Clear();
		scoreInfo.dropComboPositions.Clear();
		scoreInfo.matchBubbles.Clear();
		prevMatchBubbleCount = 0;
		testTime = 0f;
	}

	/// <summary>
	/// Called after a shot is resolved: a shot with popScore extends the combo up to 6 and shows
	/// its bonus, and a shot without pops resets it.
	/// </summary>
	public void SetPopCombo()
	{
		if(scoreInfo.popScore > 0)
		{
			if(scoreInfo.popCombo < 6)
			{
				++scoreInfo.popCombo;
			}
		}
		else
		{
			scoreInfo.popCombo = 0;
		}

		if(scoreInfo.popScore > 0)
		{
			StartCoroutine(CoPopComboAnimation(0.0f));
		}
	}

	public void SetDropCombo()
	{
		if(scoreInfo.dropScore > 0)
		{
			StartCoroutine(CoDropComboAnimation(0.0f));
		}
	}

	/// <summary>
	/// Unlike GetSpecialBubbles, it always puts moveShooter first, special or not, then adds
	/// special neighbors of the landing point.
	/// </summary>
	List<BubbleHandler> GetSpecialBubbles2()
	{
		List<BubbleHandler> specialBubbles = new List<BubbleHandler>();
		specialBubbles.Add(moveShooter);

		List<Point> neighbors = Coordinate.GetNeighborPoints(parkingStateInfo.destPoint);
		for(int i = 0; i < neighbors.Count; ++i)
		{
			var neighbor = grid.Get(neighbors[i]);
			if(neighbor == null)
			{
				continue;
			}

			if(IsSpecialBubble(neighbor.bubbleInfo.t))
			{
				specialBubbles.Add(neighbor);
			}
		}

		return specialBubbles;
	}

	/// <summary>
	/// Resolves the landed shot. A color group of three or more, or a non-color destroy-type
	/// shooter, is expanded through GetMatchArea; adjacent non-color destroy-type bubbles join step
	/// 0; a failed color match beside a spike-type bubble destroys the shot. CoMatch runs only when
	/// something was collected, and the next shooter is generated either way.
	/// </summary>
	public void Match()
	{
		if(moveShooter == null)
		{
			Debug.LogError("moveShooter == null@@@@@@@@@@@@@@@@@@");
			return;
		}

		List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
		List<List<BubbleHandler>> stepMatchBubbles = new List<List<BubbleHandler>>();
		// Step 0 exists even when GetMatchArea is not called, so the neighbor loop can append to
		// it.
		stepMatchBubbles.Add(new List<BubbleHandler>());
		bool isColorMatch = IsMatchable(moveShooter);

		if(isColorMatch || (!IsColorType(moveShooter.bubbleInfo.t) && IsDestroyType(moveShooter.bubbleInfo.t)))
		{
			stepMatchBubbles = GetMatchArea(moveShooter, moveShooter.bubbleInfo.c, 0f, true);
		}

		List<BubbleHandler> neighborBubbles = grid.GetNeighborBubbles(moveShooter);
		for(int i = 0; i < neighborBubbles.Count; i++)
		{
			if(!IsColorType(neighborBubbles[i].bubbleInfo.t) && IsDestroyType(neighborBubbles[i].bubbleInfo.t))
			{
				stepMatchBubbles[0].Add(neighborBubbles[i]);
				if(!scoreInfo.matchBubbles.Contains(neighborBubbles[i]))
				{
					scoreInfo.matchBubbles.Add(neighborBubbles[i]);
				}
			}

			// The shot's state becomes Spike first, so a second spike neighbor does not start
			// CoSpikeBubble again.
			if(!isColorMatch && IsSpikeBubble(neighborBubbles[i].bubbleInfo.t) && moveShooter != null && moveShooter.state == BubbleState.Stay)
			{
				moveShooter.state = BubbleState.Spike;
				StartCoroutine(CoSpikeBubble());
			}
		}

		int popBubbleCount = 0;
		for(int i = 0, cnt = stepMatchBubbles.Count; i < cnt; i++)
		{
			popBubbleCount += stepMatchBubbles[i].Count;
		}

		if(popBubbleCount > 0)
		{
			StartCoroutine(CoMatch(moveShooter, stepMatchBubbles, 0, 0f, matchBubbles, isColorMatch));
		}

		GenerateShooter(false, true);
	}

	/// <summary>
	/// Handles the step lists in order. Special bubbles start their effect and run a nested CoMatch
	/// on their own area; other types follow their own rule (duo, paint, stone, ice, white, metal)
	/// before the normal pop. After 0.5 s it updates the gauge, may start a combo bubble, and drops
	/// the bubbles left unattached.
	/// </summary>
	IEnumerator CoMatch(BubbleHandler hitBubble, List<List<BubbleHandler>> nextMatchBubbles, int soundIndex, float offsetTime, List<BubbleHandler> matchBubbles, bool isColorMatch)
	{
		bool isDestroy = true;
		++soundIndex;
		// Copied now so the callbacks below, which run later, use the value at chain start rather
		// than whatever isComboable holds then.
		var _isComboable = isComboable;
		for(int i = 0, cnt1 = nextMatchBubbles.Count; i < cnt1; i++)
		{
			for(int j = 0, cnt2 = nextMatchBubbles[i].Count; j < cnt2; j++)
			{
				// matchBubbles is shared with nested calls, which keeps chained specials from
				// handling the same bubble twice.
				if(matchBubbles.Contains(nextMatchBubbles[i][j]))
				{
					continue;
				}
				matchBubbles.Add(nextMatchBubbles[i][j]);
				int x = nextMatchBubbles[i][j].bubbleInfo.x;
				int y = nextMatchBubbles[i][j].bubbleInfo.y;
				if(IsSpecialBubble(nextMatchBubbles[i][j].bubbleInfo.t))
				{
					// Every special except BubbleBeam is removed from the grid before its effect
					// plays.
					if(nextMatchBubbles[i][j].bubbleInfo.t != (int)BubbleType.BubbleBeam)
					{
						grid.Destroy(new Point(x, y));
					}

					StartCoroutine(CoSpecialBubble(nextMatchBubbles[i][j].effectTime, nextMatchBubbles[i][j]));

					StartCoroutine(nextMatchBubbles[i][j].CoAnimationSpecialMatch(nextMatchBubbles[i][j].effectTime, new Point(x, y), true, (handler, _score) =>
					{
						if(scoreInfo.matchBubbles.Contains(handler))
						{
							scoreInfo.matchBubbles.Remove(handler);
						}
						scoreInfo.score = scoreInfo.score + _score;
						scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
						scoreProgress.SetProgress(scoreInfo);

						if(handler != null)
						{
							BMPool.Abandon(handler.gameObject);
						}
					}));

					// TripleSpark sends sparks through CoSparkBubble instead of clearing a fixed
					// area.
					if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.TripleSpark)
					{
						StartCoroutine(CoSparkBubble(nextMatchBubbles[i][j], matchBubbles, nextMatchBubbles[i][j].effectTime));
					}
					else
					{
						List<List<BubbleHandler>> nextBubbles = new List<List<BubbleHandler>>();

						// CarrotMissile and Fairy areas already carry per-cell delays from
						// GetMatchArea, so only other specials get the extra 0.3 s.
						if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.CarrotMissile || nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Fairy)
						{
							nextBubbles = GetMatchArea(nextMatchBubbles[i][j], -1, nextMatchBubbles[i][j].effectTime, true);
						}
						else
						{
							nextBubbles = GetMatchArea(nextMatchBubbles[i][j], -1, nextMatchBubbles[i][j].effectTime + 0.3f, true);
						}

						StartCoroutine(CoMatch(nextMatchBubbles[i][j], nextBubbles, soundIndex, nextMatchBubbles[i][j].effectTime, matchBubbles, isColorMatch));
					}
				}
				else
				{
					isDestroy = true;

					if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.RainbowPaint)//rainbow paint
					{
						BMSoundHelper.Play("27_item rainbow paint", false);
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == 0)//2 color
					{
						// A plain bubble with a c value above 9 takes the duo path: it stays in
						// the grid, leaves both match lists and plays CoAnimationDuoMatch with the
						// hitting bubble's c value.
						if(nextMatchBubbles[i][j].bubbleInfo.c > 9)
						{
							isDestroy = false;
							if(scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
							{
								scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
							}
							matchBubbles.Remove(nextMatchBubbles[i][j]);

							nextMatchBubbles[i][j].state = BubbleState.Stay;

							StartCoroutine(nextMatchBubbles[i][j].CoAnimationDuoMatch((BubbleType)hitBubble.bubbleInfo.t, nextMatchBubbles[i][j].effectTime, new Point(x, y), soundIndex, true, hitBubble.bubbleInfo.c, (handler, _score) =>
							{
								if(scoreInfo.matchBubbles.Contains(handler))
								{
									scoreInfo.matchBubbles.Remove(handler);
								}
								scoreInfo.score = scoreInfo.score + _score;
								scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
								scoreProgress.SetProgress(scoreInfo);
							}));
						}
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Paint)//locked color
					{
						// Repaints each plain, stable neighbor from the board's candidate colors;
						// the paint bubble itself then pops normally.
						var neighbors = Coordinate.GetNeighborPoints(new Point(x, y));
						var changeColors = grid.GetRemainColor(calculateColorLineCount);

						for(int j2 = 0; j2 < neighbors.Count; j2++)
						{
							var targetBubble = grid.Get(neighbors[j2]);

							if(targetBubble == null || targetBubble.bubbleInfo.t != 0 || targetBubble.state != BubbleState.Stay)
							{
								continue;
							}

							StartCoroutine(targetBubble.CoChangePaintBubble(nextMatchBubbles[i][j].effectTime, changeColors));
						}
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Stone) // stone
					{
						isDestroy = false;

						// A non-special hit on a stone with a c value above 0 lowers it by one and
						// scores, so 2 becomes 1 and the stone stays. A special hit, or a c value
						// of 0, shatters it.
						if(!IsSpecialBubble(hitBubble.bubbleInfo.t) && nextMatchBubbles[i][j].bubbleInfo.c > 0)
						{
							Data.Bubble newBubbleInfo = nextMatchBubbles[i][j].bubbleInfo;
							newBubbleInfo.c--;

							if(scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
							{
								scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
							}
							matchBubbles.Remove(nextMatchBubbles[i][j]);

							scoreInfo.score = scoreInfo.score + nextMatchBubbles[i][j].GetPopScore();
							scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
							scoreProgress.SetProgress(scoreInfo);

							var effect = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.transform);
							effect.transform.position = nextMatchBubbles[i][j].transform.position + Vector3.back * (50);
							effect.SetData(nextMatchBubbles[i][j].GetPopScore() + string.Empty);

							nextMatchBubbles[i][j].SetData(newBubbleInfo, BubbleState.Stone);
						}
						else
						{
							StartCoroutine(nextMatchBubbles[i][j].CoAnimationStone(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (handler, _score) =>
							{
								if(scoreInfo.matchBubbles.Contains(handler))
								{
									scoreInfo.matchBubbles.Remove(handler);
								}
								scoreInfo.score = scoreInfo.score + _score;
								scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
								scoreProgress.SetProgress(scoreInfo);
								Debugger.Assert(handler != null, "CoStoneBubble handler == null");
								if(handler != null)
								{
									BMPool.Abandon(handler.gameObject);
								}
							}));

							grid.Destroy(new Point(x, y));
						}
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Ice) // ice
					{
						// A normal hit turns ice into a plain (t 0) bubble in the Ice state; a
						// special hit destroys it.
						isDestroy = false;
						grid.RemoveIce(nextMatchBubbles[i][j]);
						if(!IsSpecialBubble(hitBubble.bubbleInfo.t))
						{
							Data.Bubble iceBubbleInfo = nextMatchBubbles[i][j].bubbleInfo;
							iceBubbleInfo.t = 0;

							if(scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
							{
								scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
							}
							matchBubbles.Remove(nextMatchBubbles[i][j]);

							scoreInfo.score = scoreInfo.score + nextMatchBubbles[i][j].GetPopScore();
							scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
							scoreProgress.SetProgress(scoreInfo);

							var effect = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.transform);
							effect.transform.position = nextMatchBubbles[i][j].transform.position + Vector3.back * (50);
							effect.SetData(nextMatchBubbles[i][j].GetPopScore() + string.Empty);

							nextMatchBubbles[i][j].SetData(iceBubbleInfo, BubbleState.Ice);
						}
						else
						{
							grid.Destroy(new Point(x, y));

							StartCoroutine(nextMatchBubbles[i][j].CoAnimationIce(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (handler, _score) =>
							{
								if(scoreInfo.matchBubbles.Contains(handler))
								{
									scoreInfo.matchBubbles.Remove(handler);
								}
								scoreInfo.score = scoreInfo.score + _score;
								scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
								scoreProgress.SetProgress(scoreInfo);
								Debugger.Assert(handler != null, "IceBubble handler == null");
								if(handler != null)
								{
									BMPool.Abandon(handler.gameObject);
								}
							}));
						}
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.White) // white
					{
						if(scoreInfo.matchBubbles.Contains(nextMatchBubbles[i][j]))
						{
							scoreInfo.matchBubbles.Remove(nextMatchBubbles[i][j]);
						}

						// Only a plain (t 0) hitting bubble converts white bubbles: they leave the
						// match, are queued in matchPump.whiteBubbles and repainted by
						// SetWhiteBubble. For any other hitter the white bubble falls through to
						// the normal pop.
						if(hitBubble.bubbleInfo.t == 0)
						{
							nextMatchBubbles[i][j].state = BubbleState.White;
							matchPump.whiteBubbles.Add(nextMatchBubbles[i][j]);

							isDestroy = false;
							if(matchBubbles.Contains(nextMatchBubbles[i][j]))
							{
								matchBubbles.Remove(nextMatchBubbles[i][j]);
							}

							SetWhiteBubble(nextMatchBubbles[i][j], hitBubble);
						}
					}
					else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Metal || nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.Spike || nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.SpikeEnable || nextMatchBubbles[i][j].bubbleInfo.t == (int)BubbleType.SpikeDisable) // iron and lock
					{
						// isDestroy stays true for these types, so the normal pop below also runs
						// for them after the iron animation starts.
						StartCoroutine(nextMatchBubbles[i][j].CoAnimationIron(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, true, (handler, _score) =>
						{
							if(scoreInfo.matchBubbles.Contains(handler))
							{
								scoreInfo.matchBubbles.Remove(handler);
							}
							scoreInfo.score = scoreInfo.score + _score;
							scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
							scoreProgress.SetProgress(scoreInfo);
							Debugger.Assert(handler != null, "CoIronBubble handler == null");
							if(handler != null)
							{
								BMPool.Abandon(handler.gameObject);
							}
						}));

						grid.Destroy(new Point(x, y));
					}

					// Bubbles kept on the board skip the gauge and the pop animation.
					if(isDestroy)
					{
						grid.Destroy(new Point(x, y));
					}
					else
					{
						continue;
					}

					// Each popped bubble adds one to the gauge, capped at comboCount: 49 of 50
					// becomes 50 and stays there.
					if(isActiveCombo && isComboable)
					{
						scoreInfo.popCount = Mathf.Min(comboCount, scoreInfo.popCount + 1);
					}

					StartCoroutine(nextMatchBubbles[i][j].CoAnimationMatch((BubbleType)hitBubble.bubbleInfo.t, nextMatchBubbles[i][j].effectTime, soundIndex, true, (handler, _score) =>
					{
						// The callback for each pop starts a Spark's sparks or updates the
						// matching mission, then scores and clears the bubble from
						// scoreInfo.matchBubbles.
						if(handler.bubbleInfo.t == (int)BubbleType.Spark)
						{
							if(Pump != matchPump)
							{
								isTryBoardPosition = true;
							}

							StartCoroutine(CoSparkBubble(handler, matchBubbles, 0f));
						}
						else if(currentLevel.clearCondition.isAllBurst)
						{
							missionCtrl.SetAllBurstMission(handler, grid.GetRemainNormalBubbleCount());
						}
						else if(handler.bubbleInfo.t == (int)BubbleType.RescueBird)
						{
							missionCtrl.SetRescueBirdMission(handler);
						}
						else if(handler.bubbleInfo.t == (int)BubbleType.Carrot)
						{
							missionCtrl.SetGetCarrotMission(handler);
						}

						if(scoreInfo.matchBubbles.Contains(handler))
						{
							scoreInfo.matchBubbles.Remove(handler);
						}
						scoreInfo.score = scoreInfo.score + _score;
						scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
						scoreProgress.SetProgress(scoreInfo);
						Debugger.Assert(handler != null, "CoMatch handler == null");

						// Comboable pops fly to the gauge in CoChargeBooster, which returns them
						// to the pool; the others go back to the pool at once.
						if(isActiveCombo && _isComboable)
						{
							StartCoroutine(CoChargeBooster(handler));
						}
						else if(handler != null)
						{
							BMPool.Abandon(handler.gameObject);
						}
					}));
				}
			}
		}

		yield return new WaitForSeconds(0.5f);

		comboProgress.SetGauge(comboCount, scoreInfo.popCount);
		// hasItemBubble is set before starting, so parallel chains reaching this point start only
		// one combo bubble.
		if(scoreInfo.popCount >= comboCount && !hasItemBubble)
		{
			hasItemBubble = true;
			StartCoroutine(CoCreateComboShooter());
		}

		// Drops whatever lost its attachment during this chain.
		List<BubbleHandler> dropBubbles = GetUnlinkBubbles();
		yield return StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
		{
		}));
	}

	/// <summary>
	/// Takes repainted white bubbles and starts a CoMatch with zero delays for each one that now
	/// forms a group of three. Each is taken out of matchPump.whiteBubbles, and bubbles already
	/// covered by an earlier group in this call are skipped.
	/// </summary>
	public void MatchForWhiteBubble(List<BubbleHandler> _bubbles)
	{
		List<BubbleHandler> matchBubbles = new List<BubbleHandler>();

		var bubbles = new List<BubbleHandler>(_bubbles);
		while(bubbles.Count > 0)
		{
			var bubble = bubbles[0];
			bubbles.Remove(bubble);

			if(matchPump.whiteBubbles.Contains(bubble))
			{
				matchPump.whiteBubbles.Remove(bubble);
			}

			if(matchBubbles.Contains(bubble))
			{
				continue;
			}

			if(!IsMatchable(bubble))
			{
				continue;
			}

			var stepMatchBubbles = GetMatchArea(bubble, bubble.bubbleInfo.c, bubble.effectTime, true);
			for(int j = 0, cnt1 = stepMatchBubbles.Count; j < cnt1; j++)
			{
				for(int l = 0, cnt2 = stepMatchBubbles[j].Count; l < cnt2; l++)
				{
					if(!matchBubbles.Contains(stepMatchBubbles[j][l]))
					{
						stepMatchBubbles[j][l].effectTime = 0f;
						matchBubbles.Add(stepMatchBubbles[j][l]);
					}
				}
			}

			StartCoroutine(CoMatch(bubble, stepMatchBubbles, 0, 0f, new List<BubbleHandler>(), true));
		}
	}

	/// <summary>
	/// Adds a signed number of moves, stops at 0 and rebuilds empty slots: going up from 0 creates
	/// a firing bubble, and going from below 2 to above 1 creates a queued one. For example 1 plus
	/// 3 gives 4 and recreates the queued bubble.
	/// </summary>
	public void SetRemainCount(int count)
	{
		int oldRemainCount = remainCount;

		remainCount += count;
		if(remainCount < 0)
		{
			remainCount = 0;
		}

		if(onRemainCount != null)
		{
			onRemainCount(remainCount);
		}

		if(onMoveLeft != null)
		{
			onMoveLeft(remainCount);
		}

		PlayAnimation("idle", true);
		if(oldRemainCount == 0 && remainCount > 0)
		{
			List<int> colors = grid.GetRemainColor(calculateColorLineCount);
			CreateShooter(true, colors, true);
		}

		if(oldRemainCount < 2 && remainCount > 1)
		{
			List<int> colors = grid.GetRemainColor(calculateColorLineCount);
			CreateNextShooter(true, colors);
		}

		if(remainCount <= 0)
		{
			shooter.gameObject.SetActive(false);
		}
		else
		{
			shooter.gameObject.SetActive(true);
		}

		if(remainCount <= 1)
		{
			nextShooter.gameObject.SetActive(false);
		}
		else
		{
			nextShooter.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Flies a popped bubble to the gauge while it shrinks to half size over 0.5 s, then returns it
	/// to the pool.
	/// </summary>
	IEnumerator CoChargeBooster(BubbleHandler handler)
	{
		BMSoundHelper.Play("15_charging booster bubble", false);

		handler.SetData(handler.bubbleInfo, BubbleState.Stay);
		handler.StartComboTail();

		Vector3 position = comboProgress.transform.position + new Vector3(0, 0, -10);

		HOTween.To(handler.transform, 0.5f, "position", position);
		HOTween.To(handler.transform, 0.5f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));

		yield return new WaitForSeconds(0.5f);

		handler.StopComboTail();
		if(handler != null)
			BMPool.Abandon(handler.gameObject);
	}

	/// <summary>
	/// Each arrow hit costs the wolf 2 life after the bubble's delay: 3 becomes 1 and plays the
	/// damage animation, 1 becomes 0 through the WolfLife clamp and plays the kill.
	/// </summary>
	private IEnumerator CoDamageWolf(BubbleHandler bubble)
	{
		yield return new WaitForSeconds(bubble.effectTime);

		WolfLife -= 2;
		if(WolfLife <= 0)
		{
			bubble.AnimationKillWolf();
		}
		else
		{
			bubble.WolfDamage();
		}

		missionCtrl.SetWolfMission(WolfLife);
	}

	/// <summary>
	/// A plain bubble with a c value above 9 matches either digit, so 23 matches 2 or 3; every
	/// other case compares the c value directly.
	/// </summary>
	public bool IsMatchTarget(BubbleHandler targetBubble, int matchColor)
	{
		var targetBubbleInfo = targetBubble.bubbleInfo;

		bool isMatchTarget = false;
		if(targetBubbleInfo.t == 0)
		{
			if(targetBubbleInfo.c > 9)
			{
				if(targetBubbleInfo.c / 10 == matchColor || targetBubbleInfo.c % 10 == matchColor)
				{
					isMatchTarget = true;
				}
			}
			else if(targetBubbleInfo.c == matchColor)
			{
				isMatchTarget = true;
			}
		}
		else if(targetBubbleInfo.c == matchColor)
		{
			isMatchTarget = true;
		}

		return isMatchTarget;
	}

	/// <summary>
	/// Breadth search over color-type neighbors of the bubble's c value; it returns true as soon as
	/// three bubbles, the start included, are linked, without exploring the rest of the group.
	/// </summary>
	public bool IsMatchable(BubbleHandler bubble)
	{
		List<BubbleHandler> linkedBubbles = new List<BubbleHandler>();

		linkedBubbles.Add(bubble);

		List<Point> neighbors;
		for(int i = 0; i < linkedBubbles.Count; i++)
		{
			neighbors = Coordinate.GetNeighborPoints(new Point(linkedBubbles[i].bubbleInfo.x, linkedBubbles[i].bubbleInfo.y));

			for(int j = 0; j < neighbors.Count; j++)
			{
				var neighbor = grid.Get(neighbors[j]);
				if(neighbor == null || linkedBubbles.Contains(neighbor) || !IsColorType(neighbor.bubbleInfo.t))
				{
					continue;
				}

				if(IsMatchTarget(neighbor, bubble.bubbleInfo.c))
				{
					linkedBubbles.Add(neighbor);

					if(linkedBubbles.Count >= 3)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Breadth-first fill by steps: list 0 holds the start and its direct matches, list n the
	/// bubbles first reached n steps later, each with effectTime n × 0.1 s. A line of four gives
	/// [1st, 2nd], [3rd], [4th] with delays 0, 0.1, 0.2. Bubbles whose y is not above curScreenTopY
	/// are skipped.
	/// </summary>
	public List<List<BubbleHandler>> GetStepMatchBubble(BubbleHandler bubble, int matchColor, bool isContainWhiteBubble)
	{
		List<BubbleHandler> linkedBubblesTotal = new List<BubbleHandler>();
		List<BubbleHandler> linkedBubblesByStep = new List<BubbleHandler>();
		List<BubbleHandler> linkedBubbles = new List<BubbleHandler>();
		List<List<BubbleHandler>> stepMatchBubbles = new List<List<BubbleHandler>>();

		int loopIndex = 0;
		linkedBubblesByStep.Add(bubble);
		linkedBubblesTotal.Add(bubble);
		stepMatchBubbles.Add(new List<BubbleHandler>());
		stepMatchBubbles[loopIndex].Add(bubble);
		bubble.effectTime = 0f;
		// A non-color start yields only itself.
		if(!IsColorType(bubble.bubbleInfo.t))
		{
			return stepMatchBubbles;
		}

		while(linkedBubblesByStep.Count > 0)
		{
			linkedBubbles.Clear();
			for(int i = 0; i < linkedBubblesByStep.Count; i++)
			{
				var neighbors = grid.GetNeighborBubbles(linkedBubblesByStep[i]);
				for(int j = 0; j < neighbors.Count; j++)
				{
					if(neighbors[j].bubbleInfo.y <= curScreenTopY)
					{
						continue;
					}

					if(!linkedBubblesTotal.Contains(neighbors[j]) && IsColorType(neighbors[j].bubbleInfo.t) && IsMatchTarget(neighbors[j], matchColor))
					{
						// A list is added only when a step finds something, so no empty trailing
						// list appears.
						if(stepMatchBubbles.Count <= loopIndex)
						{
							stepMatchBubbles.Add(new List<BubbleHandler>());
						}

						linkedBubbles.Add(neighbors[j]);
						linkedBubblesTotal.Add(neighbors[j]);
						stepMatchBubbles[loopIndex].Add(neighbors[j]);
						neighbors[j].effectTime = loopIndex * 0.1f;
					}
					else if(isContainWhiteBubble && !linkedBubblesTotal.Contains(neighbors[j]) && neighbors[j].bubbleInfo.t == (int)BubbleType.White)//white bubble
					{
						if(stepMatchBubbles.Count <= loopIndex)
						{
							stepMatchBubbles.Add(new List<BubbleHandler>());
						}

						// White bubbles join the result but are not added to linkedBubbles, so the
						// fill does not spread through them.
						linkedBubblesTotal.Add(neighbors[j]);
						stepMatchBubbles[loopIndex].Add(neighbors[j]);
						neighbors[j].effectTime = loopIndex * 0.1f;
					}
				}
			}
			linkedBubblesByStep.Clear();
			for(int i = 0; i < linkedBubbles.Count; i++)
			{
				linkedBubblesByStep.Add(linkedBubbles[i]);
			}
			++loopIndex;
		}

		return stepMatchBubbles;
	}

	/// <summary>
	/// The same fill without steps or the curScreenTopY limit, returning one flat list that
	/// includes the start.
	/// </summary>
	public List<BubbleHandler> GetMatchBubble(BubbleHandler bubble, int matchColor)
	{
		List<BubbleHandler> linkedBubbles = new List<BubbleHandler>();
		linkedBubbles.Add(bubble);

		for(int i = 0; i < linkedBubbles.Count; i++)
		{
			var neighbors = Coordinate.GetNeighborPoints(new Point(linkedBubbles[i].bubbleInfo.x, linkedBubbles[i].bubbleInfo.y));

			for(int j = 0; j < neighbors.Count; j++)
			{
				var neighbor = grid.Get(neighbors[j]);
				if(neighbor != null && !linkedBubbles.Contains(neighbor) && IsColorType(neighbor.bubbleInfo.t) && IsMatchTarget(neighbor, matchColor))
				{
					linkedBubbles.Add(neighbor);
				}
			}
		}

		return linkedBubbles;
	}

	public void SetRemainIceState()
	{
		List<BubbleHandler> linkedIces = grid.GetUnLinkIce();
		for(int i = 0; i < linkedIces.Count; ++i)
		{
			linkedIces[i].state = BubbleState.Ice;
		}
	}

	public bool IsWolf(int type)
	{
		return (type == (int)BubbleType.Wolf || type == (int)BubbleType.WolfNeighbor || type == (int)BubbleType.WolfHat);
	}

	/// <summary>
	/// Builds the affected area for a bubble by its type, giving each target a state and
	/// effectTime; special types return a single list and the default case uses the step fill.
	/// Every bubble not yet in scoreInfo.matchBubbles is then registered there, with its pop score
	/// and position added to the combo totals.
	/// </summary>
	List<List<BubbleHandler>> GetMatchArea(BubbleHandler bubble, int matchColor, float offsetTime, bool isContainWhiteBubble)
	{
		List<BubbleHandler> resultMatch = new List<BubbleHandler>();
		List<List<BubbleHandler>> nextBubble = new List<List<BubbleHandler>>();

		switch(bubble.bubbleInfo.t)
		{
			case (int)BubbleType.BubbleBurster:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.BubbleBurster;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					// Every cell within two steps of the burster plus its own cell.
					var neighbor = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 2);
					neighbor.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
					for(int i = 0; i < neighbor.Count; i++)
					{
						var changeBubble = grid.Get(neighbor[i]);
						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);
							changeBubble.state = BubbleState.BubbleBursterMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.CarrotMissile:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.CarrotMissile;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					// Delays for the six column cells and then the two side cells, so the hits
					// follow the missile; the last three share 1.96 s.
					float[] baseOffsetTime = new float[] { 0f, 0.2f, 0.5f, 0.8f, 1.133f, 1.96f, 1.96f, 1.96f };

					List<Point> specialPoints = new List<Point>();
					int specialX = bubble.bubbleInfo.x;
					int specialY = bubble.bubbleInfo.y;

					for(int i = 0; i < 6; i++)
					{
						specialY = bubble.bubbleInfo.y - i;
						// On even y the column stays at x; on odd y it alternates between x and x
						// + 1 every other step.
						specialX = (bubble.bubbleInfo.y % 2 == 0) ? bubble.bubbleInfo.x : ((i % 2 == 0) ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1);

						specialPoints.Add(new Point(specialX, specialY));
					}

					// The side cells flank the last column point, six steps from the start at y -
					// 5.
					specialPoints.Add(new Point(specialX - 1, specialY));
					specialPoints.Add(new Point(specialX + 1, specialY));

					for(int i = 0, cnt = specialPoints.Count; i < cnt; i++)
					{
						var changeBubble = grid.Get(specialPoints[i]);

						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.CarrotMissileMatch;
							changeBubble.effectTime = offsetTime + baseOffsetTime[i];
						}
					}
				}
				break;
			case (int)BubbleType.PaperPlane:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Paperplane;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					float[] baseOffsetTime = new float[] { 2.2f, 2.27f, 2.37f };

					int specialX = bubble.bubbleInfo.x;
					int specialY = bubble.bubbleInfo.y;
					float offsetWidth = 0f;

					// Clears the three y values below the bubble across the full width, delays
					// growing 0.04 s per cell outward from the column; for example the cell three
					// to the right fires 0.12 s after the column cell. The loop stops at
					// curScreenTopY.
					for(int i = 1; i < 4; i++)
					{
						specialY = bubble.bubbleInfo.y - i;

						if(specialY <= curScreenTopY)
						{
							break;
						}

						specialX = (bubble.bubbleInfo.y % 2 == 0) ? bubble.bubbleInfo.x : ((i % 2 == 0) ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1);
						var changeBubble = grid.Get(new Point(specialX, specialY));

						if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
						{
							nextBubble[0].Add(changeBubble);
							resultMatch.Add(changeBubble);

							changeBubble.state = BubbleState.PaperplaneMatch;
							changeBubble.effectTime = offsetTime + baseOffsetTime[i - 1];
						}

						offsetWidth = 0f;
						//right
						for(int j = specialX + 1; j < Coordinate.width; j++)
						{
							offsetWidth += 0.04f;
							changeBubble = grid.Get(new Point(j, specialY));
							if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
							{
								nextBubble[0].Add(changeBubble);
								resultMatch.Add(changeBubble);

								changeBubble.state = BubbleState.PaperplaneMatch;
								changeBubble.effectTime = offsetTime + offsetWidth + baseOffsetTime[i - 1];
							}
						}

						offsetWidth = 0f;
						//left
						for(int j = specialX - 1; j >= 0; j--)
						{
							offsetWidth += 0.04f;
							changeBubble = grid.Get(new Point(j, specialY));
							if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
							{
								nextBubble[0].Add(changeBubble);
								resultMatch.Add(changeBubble);

								changeBubble.state = BubbleState.PaperplaneMatch;
								changeBubble.effectTime = offsetTime + offsetWidth + baseOffsetTime[i - 1];
							}
						}
					}
				}
				break;
			case (int)BubbleType.Fairy:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Fairy;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					float[] baseOffsetTime = new float[] { 0f, 0.167f, 0.33f, 0.5f, 0.667f, 1.46f, 1.46f, 1.46f };

					List<Point> specialPoints = new List<Point>();
					List<Point> diagonalPoints = new List<Point>();
					int specialX = bubble.bubbleInfo.x;
					int specialY = bubble.bubbleInfo.y;

					// Walks up to eight y values down the column; steps 4 and 6 also hit x - 1, x
					// + 1 and x + 2, and step 5 the whole width, all of those at 1.46 s.
					for(int i = 0; i < 8; i++)
					{
						specialY = bubble.bubbleInfo.y - i;

						if(specialY <= curScreenTopY)
						{
							break;
						}

						specialX = (bubble.bubbleInfo.y % 2 == 0) ? bubble.bubbleInfo.x : ((i % 2 == 0) ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1);

						specialPoints.Add(new Point(specialX, specialY));

						if(i == 4 || i == 6)
						{
							diagonalPoints.Add(new Point(specialX - 1, specialY));
							diagonalPoints.Add(new Point(specialX + 1, specialY));
							diagonalPoints.Add(new Point(specialX + 2, specialY));
						}
						else if(i == 5)
						{
							for(int j = 0; j < Coordinate.width; j++)
							{
								if(j == specialX)
								{
									continue;
								}
								diagonalPoints.Add(new Point(j, specialY));
							}
						}
					}

					for(int i = 0, cnt1 = specialPoints.Count; i < cnt1; i++)
					{
						var changeBubble = grid.Get(specialPoints[i]);

						if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.FairyMatch;
							changeBubble.effectTime = offsetTime + baseOffsetTime[i];
						}
					}

					for(int i = 0, cnt2 = diagonalPoints.Count; i < cnt2; i++)
					{
						var changeBubble = grid.Get(diagonalPoints[i]);

						if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.FairyMatch;
							changeBubble.effectTime = offsetTime + 1.46f;
						}
					}
				}
				break;
			case (int)BubbleType.BubbleBeam:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.BubbleBeam;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					// Every visible bubble near the aim line, all at the same delay.
					var neighbors = GetBubbleBeamArea();
					for(int i = 0, cnt = neighbors.Count; i < cnt; i++)
					{
						var changeBubble = grid.Get(neighbors[i]);
						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.BubbleBeamMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.LineBurster:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.LineBurster;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					List<Point> specialPoints = new List<Point>();
					// x - 2 through x + 2 on its own y, plus two cells at y - 1 chosen by the
					// parity of y.
					for(int i = bubble.bubbleInfo.x - 2; i <= bubble.bubbleInfo.x + 2; i++)
					{
						specialPoints.Add(new Point(i, bubble.bubbleInfo.y));
					}

					if(bubble.bubbleInfo.y % 2 == 0)
					{
						specialPoints.Add(new Point(bubble.bubbleInfo.x - 1, bubble.bubbleInfo.y - 1));
						specialPoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y - 1));
					}
					else
					{
						specialPoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y - 1));
						specialPoints.Add(new Point(bubble.bubbleInfo.x + 1, bubble.bubbleInfo.y - 1));
					}

					for(int i = 0, cnt = specialPoints.Count; i < cnt; i++)
					{
						var changeBubble = grid.Get(specialPoints[i]);

						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							nextBubble[0].Add(changeBubble);
							resultMatch.Add(changeBubble);

							changeBubble.state = BubbleState.LineBursterMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.WaterStream:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.WaterStream;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					// Every cell on the bubble's own y.
					for(int i = 0; i <= Coordinate.width - 1; i++)
					{
						var changeBubble = grid.Get(new Point(i, bubble.bubbleInfo.y));
						if(changeBubble != null && !IsWolf(changeBubble.bubbleInfo.t))
						{
							nextBubble[0].Add(changeBubble);
							resultMatch.Add(changeBubble);

							changeBubble.state = BubbleState.WaterStreamMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.TwinkleBomb:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.TwinkleBomb;
					bubble.effectTime = offsetTime;

					// A bomb whose point is (0, 0) plays its effect and is pooled at once instead
					// of joining the list. The area is centered on parkingStateInfo.destPoint
					// rather than the bubble and adds the points at y + 2 and y - 2.
					if(bubble.bubbleInfo.x == 0 && bubble.bubbleInfo.y == 0)
					{
						StartCoroutine(CoSpecialBubble(0f, bubble));
						BMPool.Abandon(bubble.gameObject);
					}
					else
					{
						resultMatch.Add(bubble);
						nextBubble[0].Add(bubble);
					}

					List<Point> neighbor = Coordinate.GetNeighbor2Points(parkingStateInfo.destPoint, 1);
					neighbor.Add(new Point(parkingStateInfo.destPoint.x, parkingStateInfo.destPoint.y));
					neighbor.Add(new Point(parkingStateInfo.destPoint.x, parkingStateInfo.destPoint.y + 2));
					neighbor.Add(new Point(parkingStateInfo.destPoint.x, parkingStateInfo.destPoint.y - 2));
					for(int i = 0; i < neighbor.Count; i++)
					{
						var changeBubble = grid.Get(neighbor[i]);
						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.TwinkleBombMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.Magic:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Magic;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					List<Point> neighbor = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 1);
					for(int i = 0; i < neighbor.Count; i++)
					{
						var changeBubble = grid.Get(neighbor[i]);
						if(changeBubble != null && changeBubble.bubbleInfo.y > curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t))
						{
							resultMatch.Add(changeBubble);
							nextBubble[0].Add(changeBubble);

							changeBubble.state = BubbleState.MagicMatch;
							changeBubble.effectTime = offsetTime;
						}
					}
				}
				break;
			case (int)BubbleType.RainbowPaint:
				{
					// Has no fixed shape: each color-type neighbor starts a per-color step fill,
					// and those lists are appended after step 0.
					List<Point> neighbor = Coordinate.GetNeighborPoints(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));

					nextBubble.Add(new List<BubbleHandler>());
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					for(int i = 0; i < neighbor.Count; i++)
					{
						var changeBubble = grid.Get(neighbor[i]);
						if(changeBubble == null || (changeBubble.bubbleInfo.y < curScreenTopY && !IsWolf(changeBubble.bubbleInfo.t)))
						{
							continue;
						}

						if(IsColorType(changeBubble.bubbleInfo.t))
						{
							var nextMatchBubbles = GetColorTypeStepMatchBubbles(true, changeBubble, offsetTime);
							nextBubble.AddRange(nextMatchBubbles);
						}
					}
				}
				break;
			case (int)BubbleType.ArrowLeft:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Match;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					// Each cell along the arrow adds 0.05 s, so the fourth cell fires 0.15 s after
					// the first.
					for(int i = bubble.bubbleInfo.x - 1; i >= 0; --i)
					{
						var changeBubble = grid.Get(new Point(i, bubble.bubbleInfo.y));
						SetArrowMatchBubble(changeBubble, ref nextBubble, ref resultMatch, offsetTime);
						offsetTime += 0.05f;
					}
				}
				break;
			case (int)BubbleType.ArrowRightDown:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Match;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					int x = bubble.bubbleInfo.x;
					// As y descends, x drops on each odd y, tracing a diagonal that stops at
					// curScreenTopY or the left edge.
					for(int y = bubble.bubbleInfo.y - 1; y > curScreenTopY && x >= 0; --y)
					{
						if(y % 2 != 0)
						{
							--x;
						}

						var changeBubble = grid.Get(new Point(x, y));
						SetArrowMatchBubble(changeBubble, ref nextBubble, ref resultMatch, offsetTime);
						offsetTime += 0.05f;
					}
				}
				break;
			case (int)BubbleType.ArrowLeftDown:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Match;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					int x = bubble.bubbleInfo.x;
					// As y descends, x rises on each even y, tracing the opposite diagonal that
					// stops at curScreenTopY or the right edge.
					for(int y = bubble.bubbleInfo.y - 1; y > curScreenTopY && x < Coordinate.width; --y)
					{
						if(y % 2 == 0)
						{
							++x;
						}

						var changeBubble = grid.Get(new Point(x, y));
						SetArrowMatchBubble(changeBubble, ref nextBubble, ref resultMatch, offsetTime);
						offsetTime += 0.05f;
					}
				}
				break;
			case (int)BubbleType.ArrowRight:
				{
					nextBubble.Add(new List<BubbleHandler>());
					bubble.state = BubbleState.Match;
					bubble.effectTime = offsetTime;
					resultMatch.Add(bubble);
					nextBubble[0].Add(bubble);

					for(int i = bubble.bubbleInfo.x + 1; i < Coordinate.width; ++i)
					{
						var changeBubble = grid.Get(new Point(i, bubble.bubbleInfo.y));
						SetArrowMatchBubble(changeBubble, ref nextBubble, ref resultMatch, offsetTime);
						offsetTime += 0.05f;
					}
				}
				break;
			default:
				{
					nextBubble = GetStepMatchBubble(bubble, matchColor, isContainWhiteBubble);

					break;
				}
		}

		// Registers new bubbles once each, so a bubble in two areas scores only once per shot.
		for(int i = 0, cnt1 = nextBubble.Count; i < cnt1; i++)
		{
			for(int j = 0, cnt2 = nextBubble[i].Count; j < cnt2; j++)
			{
				if(!scoreInfo.matchBubbles.Contains(nextBubble[i][j]))
				{
					scoreInfo.matchBubbles.Add(nextBubble[i][j]);
					scoreInfo.popScore += nextBubble[i][j].GetPopScore();
					scoreInfo.popComboPositions.Add(nextBubble[i][j].transform.position);
				}
			}
		}

		return nextBubble;
	}

	/// <summary>
	/// Destroyable targets join step 0. A Wolf on a wolf level, or a Wolf2, instead damages the
	/// first Wolf bubble from grid, at most once per area because that bubble is added to
	/// matchBubbles.
	/// </summary>
	void SetArrowMatchBubble(BubbleHandler targetBubble, ref List<List<BubbleHandler>> stepMatchBubbles, ref List<BubbleHandler> matchBubbles, float offsetTime)
	{
		if(targetBubble == null)
		{
			return;
		}

		if(IsDestroyType(targetBubble.bubbleInfo.t) || IsDestroyTypeByItem(targetBubble.bubbleInfo.t))
		{
			stepMatchBubbles[0].Add(targetBubble);
			matchBubbles.Add(targetBubble);
			targetBubble.state = BubbleState.Match;
			targetBubble.effectTime = offsetTime;
		}
		else if((currentLevel.clearCondition.isKillWolf && targetBubble.bubbleInfo.t == (int)BubbleType.Wolf) ||
				targetBubble.bubbleInfo.t == (int)BubbleType.Wolf2)
		{
			var targets = grid.GetBubbles((int)BubbleType.Wolf);

			if(!matchBubbles.Contains(targets[0]))
			{
				matchBubbles.Add(targets[0]);
				targets[0].state = BubbleState.Match;
				targets[0].effectTime = offsetTime;
				StartCoroutine(CoDamageWolf(targets[0]));
			}
		}
	}

	/// <summary>
	/// Runs the step fill once per color of the target (two for a c value above 9) and merges the
	/// steps, keeping each bubble once, with delays offsetTime + step × 0.1. With isMatch false it
	/// only collects, which is how ShowGuideArea previews RainbowPaint.
	/// </summary>
	List<List<BubbleHandler>> GetColorTypeStepMatchBubbles(bool isMatch, BubbleHandler targetBubble, float offsetTime)
	{
		List<BubbleHandler> linkedBubblesTotal = new List<BubbleHandler>();
		List<List<BubbleHandler>> stepMatchBubbles = new List<List<BubbleHandler>>();

		List<int> matchColorList = new List<int>();
		if(targetBubble.bubbleInfo.t == 0 && targetBubble.bubbleInfo.c > 9)
		{
			matchColorList.Add(targetBubble.bubbleInfo.c / 10);
			matchColorList.Add(targetBubble.bubbleInfo.c % 10);
		}
		else
		{
			matchColorList.Add(targetBubble.bubbleInfo.c);
		}
		List<List<BubbleHandler>> stepMatchBubble;

		for(int i = 0, cnt1 = matchColorList.Count; i < cnt1; i++)
		{
			stepMatchBubble = GetStepMatchBubble(targetBubble, matchColorList[i], false);
			for(int j = 0, cnt2 = stepMatchBubble.Count; j < cnt2; j++)
			{
				if(stepMatchBubbles.Count >= j)
				{
					stepMatchBubbles.Add(new List<BubbleHandler>());
				}

				for(int k = 0, cnt3 = stepMatchBubble[j].Count; k < cnt3; k++)
				{
					if(!linkedBubblesTotal.Contains(stepMatchBubble[j][k]))
					{
						linkedBubblesTotal.Add(stepMatchBubble[j][k]);
						stepMatchBubbles[j].Add(stepMatchBubble[j][k]);
						if(isMatch)
						{
							stepMatchBubble[j][k].state = BubbleState.Match;
						}
						stepMatchBubble[j][k].effectTime = offsetTime + (j * 0.1f);
					}
				}
			}
		}

		return stepMatchBubbles;
	}

	void SetRemainGhost()
	{
		grid.SetRemainGhost();
	}

	/// <summary>
	/// Pushes bubbles within two steps of the landing point away from it, harder when closer: at a
	/// distance of 2 × sizeX the push is (1 / 2) / 1.5 ≈ 0.33 before Bounce scales it by 0.1.
	/// </summary>
	void BounceBubbles()
	{
		var neighbors = Coordinate.GetNeighbor2Points(parkingStateInfo.destPoint, 2);
		for(int i = 0; i < neighbors.Count; i++)
		{
			var bubble = grid.Get(neighbors[i]);
			if(bubble != null)
			{
				Vector3 directionVector = Vector3.Normalize(bubble.transform.position - parkingStateInfo.destPosition);
				float distance = Mathf.Abs((Vector3.Distance(bubble.transform.position, parkingStateInfo.destPosition)));
				directionVector = directionVector * (Coordinate.sizeX / distance) / 1.5f;
				// The landed bubble itself is pushed the other way.
				if(bubble == moveShooter)
				{
					directionVector = -directionVector;
				}

				// A bubble exactly on the landing point is not bounced.
				if(distance > 0f)
				{
					Bounce(bubble.gameObject, directionVector, 1, 0.1f, distance);
				}
			}
		}
	}

	/// <summary>
	/// Completes any running bounce on the same object, whose sequence id is its instance ID, so
	/// bounces do not stack. After distance / 20 seconds it pushes out for 0.1 s, then settles over
	/// 2.5 s through overshoots shrinking from 1/1.3 to 1/2.1 of the push before returning to the
	/// start.
	/// </summary>
	public void Bounce(GameObject go, Vector3 offset, int count, float offsetFloat, float distance)
	{
		if(null == go)
		{
			return;
		}
		HOTween.Complete(go.GetInstanceID().ToString());

		Vector3 pos = go.transform.localPosition;

		Vector3[] _path = new Vector3[5];

		_path[0] = new Vector3(pos.x - offset.x * offsetFloat / 1.3f, pos.y - offset.y * offsetFloat / 1.3f, pos.z);
		_path[1] = new Vector3(pos.x + offset.x * offsetFloat / 1.6f, pos.y + offset.y * offsetFloat / 1.6f, pos.z);
		_path[2] = new Vector3(pos.x - offset.x * offsetFloat / 1.9f, pos.y - offset.y * offsetFloat / 1.9f, pos.z);
		_path[3] = new Vector3(pos.x + offset.x * offsetFloat / 2.1f, pos.y + offset.y * offsetFloat / 2.1f, pos.z);
		_path[4] = pos;

		TweenParms parms = new TweenParms()
				.Prop("localPosition", new PlugVector3Path(_path, PathType.Curve))
				.Ease(EaseType.EaseOutQuad);

		Sequence bounceSeq = new Sequence(new SequenceParms().Id(go.GetInstanceID().ToString()));

		bounceSeq.AppendInterval(distance / 20);
		bounceSeq.Append(HOTween.To(go.transform, 0.1f, new TweenParms().Prop("localPosition", new Vector3(pos.x + offset.x * offsetFloat, pos.y + offset.y * offsetFloat, pos.z)).Ease(EaseType.EaseOutQuad)));
		bounceSeq.Append(HOTween.To(go.transform, 2.5f, parms));
		bounceSeq.Play();
	}

	public void BoardPosition(bool isStart, System.Action<float> returnTime)
	{
		StartCoroutine(CoBoardPosition(isStart, returnTime));
	}

	/// <summary>
	/// Scrolls the grid so its highest y is in view, waits, then runs the dove step or drops
	/// unattached bubbles. When highY is 10 or more the target is 2 + (highY - 10) × sizeY, so
	/// highY 14 with sizeY 0.9 gives 5.6; below 10 it is 0. The move takes distance / 10 seconds.
	/// </summary>
	IEnumerator CoBoardPosition(bool isStart, System.Action<float> returnTime)
	{
		testTime = 0f;
		shooterState = ShooterState.None;
		isTryBoardPosition = false;
		DebugingCheckBird();

		int highY = grid.GetHighY();
		bool isWait = false;
		Vector3 destPosition = Vector3.zero;
		if(highY >= 10)
		{
			destPosition = new Vector3(0, 2 + ((highY + 1 - 11) * Coordinate.sizeY), 0);
			isWait = true;
		}

		grid.SetIceShine(highY);

		if(isStart)
		{
			// At level start the grid begins 15 sizeY below its target so it slides up into view.
			grid.transform.localPosition = grid.transform.localPosition + (Vector3.down * (Coordinate.sizeY * 15));
		}

		float time = Vector3.Distance(grid.transform.localPosition, destPosition) / 10;

		if(isStart)
		{
			Vector3 shooterBoardPosition = shooterBoard.transform.position;
			Vector3 shooterBoardStart = grid.transform.position;
			// At level start the shooter board begins highY + 8 sizeY below the grid and slides up
			// to its scene position in the same time.
			shooterBoardStart.y -= Coordinate.sizeY * (highY + 8);
			shooterBoard.transform.position = new Vector3(shooterBoard.transform.position.x, shooterBoardStart.y, shooterBoard.transform.position.z);
			HOTween.To(shooterBoard.transform, time, new TweenParms().Prop("position", shooterBoardPosition));
		}
		HOTween.To(grid.transform, time, new TweenParms().Prop("localPosition", destPosition));

		// Waits only for moves longer than 1 s, and then 0.5 s less than their length.
		if(time > 1f)
		{
			yield return new WaitForSeconds(time - 0.5f);
		}

		if(isStart && onPuzzleReady != null)
		{
			onPuzzleReady();
		}

		if(currentLevel.clearCondition.isLeadTheDove)
		{
			if(isWait)
			{
				if(time > 1f)
				{
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					yield return new WaitForSeconds(time);
				}
			}

			if(!isStart)
			{
				yield return (StartCoroutine(CoAnimationDove(false)));
			}
		}
		else
		{
			List<BubbleHandler> dropBubbles = GetUnlinkBubbles();
			yield return StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
			{
			}));
		}
		// Every path reaches this point, so IsStart is false after the first board move.
		IsStart = false;
		if(returnTime != null)
		{
			returnTime(0f);
		}
		changeShine.StartAnimation();

		if(!isStart && onMoveCount != null)
		{
			onMoveCount(moveCount);
		}

		// The board may have lost colors while moving, so the shooter slots are checked again.
		CheckRemainShooter();

		if(onItemReset != null)
		{
			onItemReset();
		}
	}

	/// <summary>
	/// Started i × 0.1 s late to match the dove's step along its path. Once the dove's y is at
	/// least 8 below highY, the grid scrolls to y - 1 and bubbles from y + 8 up to highY drop.
	/// </summary>
	IEnumerator CoDoveMissionControl(int i, int y, int highY)
	{
		yield return new WaitForSeconds(i * 0.1f);
		missionCtrl.SetLeadTheDoveMission(y);
		if(highY >= 8 && highY - y >= 8)
		{
			Vector3 destPosition = Vector3.up * (Coordinate.sizeY * (y - 1));
			HOTween.To(grid.transform, 0.1f, new TweenParms().Prop("localPosition", destPosition));
			List<BubbleHandler> dropBubbles = GetUnlinkBubblesForDove(y + 8, highY);
			yield return StartCoroutine(CoDropBubble(dropBubbles,
				(_returnDropTime) =>
				{
				}));
		}
	}

	/// <summary>
	/// With isStart it creates the dove bubble first. It then tweens the dove through
	/// grid.GetDovePath in reverse order at 0.1 s per point, turning it at each step, and finally
	/// drops unattached bubbles.
	/// </summary>
	IEnumerator CoAnimationDove(bool isStart)
	{
		if(isStart)
		{
			grid.SetDovePosition();
			Data.Bubble doveData = new Data.Bubble();
			doveData.t = (int)BubbleType.MessengerBird;
			doveData.x = 5;
			doveData.y = (grid.GetLastCols() + 2);
			if(leadTheDove == null)
			{
				leadTheDove = BMPool.GetItem<BubbleHandler>("Bubble", grid.transform);
			}
			leadTheDove.transform.localPosition = Coordinate.PuzzleToWorld(doveData.x, doveData.y);
			leadTheDove.transform.localScale = Vector3.one * Coordinate.sizeX;
			leadTheDove.name = "Dove";
			leadTheDove.SetData(doveData, BubbleState.Stay);

			yield return new WaitForSeconds(0.1f);
		}

		Point dovePoint = grid.GetDovePoint();
		List<Point> paths = grid.GetDovePath();

		int highY = grid.GetHighY();

		float time = paths.Count * 0.1f;

		if(paths.Count > 1)
		{
			Sequence seq = new Sequence();
			leadTheDove.SetMessengerBirdAnimation("ani_fly_messenger", true);
			Vector3 curPos = Coordinate.PuzzleToWorld(paths[paths.Count - 1]);
			Vector3[] vectorPaths = new Vector3[paths.Count - 1];
			float curAngle = 0f;
			for(int i = paths.Count - 2, j = 0; i >= 0; i--, j++)
			{
				vectorPaths[j] = Coordinate.PuzzleToWorld(paths[i]);

				float gapX = vectorPaths[j].x - curPos.x;
				float gapY = vectorPaths[j].y - curPos.y;
				float angle;

				// Heading is measured from straight up: turns toward -x are positive and toward +x
				// negative. A step straight to -x (gapY 0) gives 90 degrees, a step straight up
				// gives 0.
				if(vectorPaths[j] == curPos)
				{
					angle = 0;
				}
				else if(gapY >= 0)
				{
					if(gapX <= 0)
					{
						angle = 90f - 57.29578f * Mathf.Atan2(Mathf.Abs(gapY), Mathf.Abs(gapX));
					}
					else
					{
						angle = (90f - 57.29578f * Mathf.Atan2(Mathf.Abs(gapY), Mathf.Abs(gapX))) * -1f;
					}
				}
				else if(gapX <= 0)
				{
					angle = 90f + 57.29578f * Mathf.Atan2(Mathf.Abs(gapY), Mathf.Abs(gapX));
				}
				else
				{
					angle = (90f + 57.29578f * Mathf.Atan2(Mathf.Abs(gapY), Mathf.Abs(gapX))) * -1f;
				}

				// The rotation tween is relative, so it turns by the change from curAngle rather
				// than to an absolute angle.
				seq.Insert(j * 0.1f, HOTween.To(leadTheDove.transform, 0.1f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, angle - curAngle), EaseType.Linear, true).Beyond360())));
				StartCoroutine(CoDoveMissionControl(j, paths[i].y, highY));
				curPos = vectorPaths[j];
				curAngle = angle;
			}

			seq.Play();

			TweenParms parms = new TweenParms()
					.Prop("localPosition", new PlugVector3Path(vectorPaths, PathType.Curve))
					.Ease(EaseType.Linear);

			HOTween.To(leadTheDove.transform, time, parms);

			yield return new WaitForSeconds(time - 0.1f);
			leadTheDove.SetMessengerBirdAnimation("ani_atk_messenger", false);
		}
		else
		{
			StartCoroutine(CoDoveMissionControl(0, dovePoint.y, highY));
			leadTheDove.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}


		dovePoint = grid.GetDovePoint();

		List<BubbleHandler> dropBubbles = GetUnlinkBubbles();

		yield return StartCoroutine(CoDropBubble(dropBubbles,
			(_returnDropTime) =>
			{
			}));
		// The dove reaching y 0 plays its pleasure animation.
		if(dovePoint.y == 0)
		{
			leadTheDove.SetMessengerBirdAnimation("ani_pleasure_messenger", false);
		}
		// For dove levels, GameStart reaches PLAY only here, after the opening flight.
		if(isStart)
		{
			State = GAMESTATE.PLAY;
		}
	}

	public List<BubbleHandler> GetUnlinkBubblesForDove(int deadline, int highY)
	{
		if(deadline > highY)
		{
			return new List<BubbleHandler>();
		}

		List<BubbleHandler> unlinkBubbles = grid.GetBubbleOverDeadline(deadline, highY);
		for(int i = 0, cnt = unlinkBubbles.Count; i < cnt; ++i)
		{
			unlinkBubbles[i].state = BubbleState.Drop;
		}

		return unlinkBubbles;
	}

	/// <summary>
	/// Takes the landed shot out of the grid and plays its pop without adding score, returning it
	/// to the pool.
	/// </summary>
	IEnumerator CoSpikeBubble()
	{
		var spikeX = moveShooter.bubbleInfo.x;
		var spikeY = moveShooter.bubbleInfo.y;

		grid.Destroy(new Point(spikeX, spikeY));

		StartCoroutine(moveShooter.CoAnimationMatch((BubbleType)moveShooter.bubbleInfo.t, 0f, 1, false, (handler, _score) =>
		{
			Debugger.Assert(handler != null, "CoSpikeBubble handler == null");
			if(handler != null)
			{
				BMPool.Abandon(handler.gameObject);
			}
		}));

		yield break;
	}

	/// <summary>
	/// Shatters every ice bubble at once; it reports 0.5 s when any were found and 0 otherwise.
	/// </summary>
	public void IceBubble(System.Action<float> returnTime)
	{
		List<BubbleHandler> iceBubbles = grid.GetIceBubbles();
		for(int i = 0; i < iceBubbles.Count; i++)
		{
			iceBubbles[i].effectTime = 0f;

			int x = iceBubbles[i].bubbleInfo.x;
			int y = iceBubbles[i].bubbleInfo.y;

			grid.RemoveIce(iceBubbles[i]);
			grid.Destroy(new Point(x, y));

			StartCoroutine(iceBubbles[i].CoAnimationIce(0f, new Point(x, y), 1, true, (handler, _score) =>
			{
				if(currentLevel.clearCondition.isAllBurst)
				{
					missionCtrl.SetAllBurstMission(handler, grid.GetRemainNormalBubbleCount());
				}
				if(scoreInfo.matchBubbles.Contains(handler))
				{
					scoreInfo.matchBubbles.Remove(handler);
				}
				scoreInfo.score = scoreInfo.score + _score;
				scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
				scoreProgress.SetProgress(scoreInfo);
				Debugger.Assert(handler != null, "IceBubble handler == null");
				if(handler != null)
				{
					BMPool.Abandon(handler.gameObject);
				}
			}));
		}

		if(returnTime != null && iceBubbles.Count > 0)
		{
			returnTime(0.5f);
		}
		else
		{
			returnTime(0f);
		}
	}

	/// <summary>
	/// Each spark flies for 1 s on a curve through two points one and two thirds of the way, each
	/// moved sideways at random by up to 2 × sizeX. On wolf levels every spark hits the first wolf
	/// for one life each; otherwise each spark picks a random visible bubble, whose area is matched
	/// after landing.
	/// </summary>
	IEnumerator CoSparkBubble(BubbleHandler sparkBubble, List<BubbleHandler> matchBubbles, float delayTime)
	{
		if(delayTime > 0)
		{
			yield return new WaitForSeconds(delayTime);
		}
		var sparks = sparkBubble.GetSpark();

		if(sparks == null)
		{
			yield break;
		}

		var sparkCount = sparks.Length;

		if(sparkCount == 1)
		{
			BMSoundHelper.Play("22_aid spark", false);
		}
		else
		{
			BMSoundHelper.Play("26_aid triple spark", false);
		}

		for(int i = 0; i < sparkCount; i++)
		{
			sparks[i].transform.parent = sparkBubble.transform.parent;
		}

		if(currentLevel.clearCondition.isKillWolf && WolfLife > 0)
		{
			var bubbles = grid.GetBubbles((int)BubbleType.Wolf);

			for(int i = 0; i < sparkCount; i++)
			{
				Vector3[] path = new Vector3[4];
				var startPos = sparks[i].transform.position;
				startPos.z = -10f;
				var endPos = bubbles[0].transform.position;
				endPos.z = -10f;
				var midPos = (startPos * 2f + endPos) / 3f;
				var posOffset = Coordinate.sizeX * 2;
				midPos.x = midPos.x + Random.Range(-posOffset, posOffset);
				var midPos2 = (startPos + endPos * 2f) / 3f;
				midPos2.x = midPos2.x + Random.Range(-posOffset, posOffset);

				path[0] = startPos;
				path[1] = midPos;
				path[2] = midPos2;
				path[3] = endPos;
				TweenParms parms = new TweenParms()
						.Prop("position", new PlugVector3Path(path, PathType.Curve))
						.Ease(EaseType.EaseOutQuad);

				HOTween.To(sparks[i].transform, 1f, parms);
			}

			// The wolf stays in matchBubbles during the hit, so IsAllBubbleStable reports false
			// until it has taken the damage.
			if(!scoreInfo.matchBubbles.Contains(bubbles[0]))
			{
				scoreInfo.matchBubbles.Add(bubbles[0]);
			}

			yield return new WaitForSeconds(1f);

			WolfLife -= sparkCount;
			if(WolfLife <= 0)
			{
				bubbles[0].AnimationKillWolf();
			}
			else
			{
				bubbles[0].WolfDamage();
			}

			yield return new WaitForSeconds(0.5f);

			if(scoreInfo.matchBubbles.Contains(bubbles[0]))
			{
				scoreInfo.matchBubbles.Remove(bubbles[0]);
			}

			missionCtrl.SetWolfMission(WolfLife);

			for(int i = 0; i < sparkCount; i++)
			{
				BMPool.Abandon(sparks[i]);
			}
		}
		else
		{
			List<BubbleHandler> hitBubbles = new List<BubbleHandler>();
			Dictionary<BubbleHandler, List<List<BubbleHandler>>> nextMatchBubbles = new Dictionary<BubbleHandler, List<List<BubbleHandler>>>();

			for(int i = 0; i < sparkCount; i++)
			{
				// The visible list is fetched again for each spark, so several sparks may pick the
				// same bubble.
				var bubbleInScreen = grid.GetBubblesInScreen(curScreenTopY + 1);
				if(bubbleInScreen.Count == 0)
				{
					BMPool.Abandon(sparks[i]);
					continue;
				}

				var bubble = bubbleInScreen[Random.Range(0, bubbleInScreen.Count)];
				hitBubbles.Add(bubble);
				nextMatchBubbles.Add(bubble, GetMatchArea(bubble, bubble.bubbleInfo.c, 0f, true));
				SetState(nextMatchBubbles[bubble], BubbleState.SparkMatch);

				Vector3[] path = new Vector3[4];
				var startPos = sparks[i].transform.position;
				startPos.z = -10f;
				var endPos = bubble.transform.position;
				endPos.z = -10f;
				var midPos = (startPos * 2f + endPos) / 3f;
				var posOffset = Coordinate.sizeX * 2;
				midPos.x = midPos.x + Random.Range(-posOffset, posOffset);
				var midPos2 = (startPos + endPos * 2f) / 3f;
				midPos2.x = midPos2.x + Random.Range(-posOffset, posOffset);

				path[0] = startPos;
				path[1] = midPos;
				path[2] = midPos2;
				path[3] = endPos;
				TweenParms parms = new TweenParms()
						.Prop("position", new PlugVector3Path(path, PathType.Curve))
						.Ease(EaseType.EaseOutQuad);

				HOTween.To(sparks[i].transform, 1f, parms);
			}

			yield return new WaitForSeconds(1f);

			for(int i = 0; i < sparkCount; i++)
			{
				BMPool.Abandon(sparks[i]);
			}
			for(int i = 0; i < hitBubbles.Count; i++)
			{
				StartCoroutine(CoMatch(hitBubbles[i], nextMatchBubbles[hitBubbles[i]], 0, 0f, matchBubbles, false));
			}

			List<BubbleHandler> dropBubbles = GetUnlinkBubbles();
			yield return StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
			{
			}));
		}
	}

	void SetState(List<List<BubbleHandler>> matchBubbles, BubbleState state)
	{
		for(int i = 0, cnt1 = matchBubbles.Count; i < cnt1; ++i)
		{
			for(int j = 0, cnt2 = matchBubbles[i].Count; j < cnt2; ++j)
			{
				matchBubbles[i][j].state = state;
			}
		}
	}

	/// <summary>
	/// Plays the sound and effect for a special bubble after its delay. Animators taken from the
	/// bubble are moved under this object first, since the bubble is pooled by its pop callback,
	/// and CoWaitAnimation returns them to the pool when they finish.
	/// </summary>
	IEnumerator CoSpecialBubble(float offsetTime, BubbleHandler specialBubble)
	{
		yield return new WaitForSeconds(offsetTime);

		if(specialBubble.bubbleInfo.t == (int)BubbleType.LineBurster)
		{
			BMSoundHelper.Play("29_item line burster", false);

			var effect = BMPool.GetItem<LineBursterPangHandler>("LineBursterPang", this.transform);
			Vector3 pos = specialBubble.transform.position;
			pos.z = -20f;
			effect.transform.position = pos;
			effect.Play();
			yield return new WaitForSeconds(0.3f);
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.WaterStream)
		{
			BMSoundHelper.Play("83_water stream", false);
			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = specialBubble.GetAnimator();
			animator.transform.parent = transform;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));

			yield return new WaitForSeconds(0.3f);
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.CarrotMissile)
		{
			BMSoundHelper.Play("19_charging carrot missile", false);

			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = specialBubble.GetAnimator();
			animator.transform.parent = transform;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.PaperPlane)//paperplane
		{
			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = BMPool.GetItem("Airplane", transform).GetComponent<Animator>();
			animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			animator.transform.localScale = Vector3.one * Coordinate.sizeX;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.Fairy)//fairy
		{
			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = BMPool.GetItem("FairydroPop", transform).GetComponent<Animator>();
			animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
			animator.transform.localScale = Vector3.one * Coordinate.sizeX;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.TwinkleBomb)
		{
			BMSoundHelper.Play("28_item twinkle bomb", false);

			var effect = BMPool.GetItem<TwinkleBombPangHandler>("TwinkleBombPang", this.transform);
			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			effect.transform.position = pos;
			effect.Play();
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.BubbleBurster)
		{
			BMSoundHelper.Play("18_Charging bubble burster", false);

			var effect = BMPool.GetItem<BubbleBursterPangHandler>("BubbleBursterPang", this.transform);
			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			effect.transform.position = pos;
			effect.Play();
		}
		else if(specialBubble.bubbleInfo.t == (int)BubbleType.Magic)
		{
			BMSoundHelper.Play("24_aid magic", false);

			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = specialBubble.GetAnimator();
			animator.transform.parent = transform;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));
		}
		else if(grid.IsArrowType(specialBubble.bubbleInfo.t))
		{
			BMSoundHelper.Play("23_aid firecracker", false);

			Vector3 pos = specialBubble.transform.position;
			pos.z = pos.z - 5f;
			var animator = specialBubble.GetAnimator();
			animator.transform.parent = transform;
			animator.transform.position = pos;
			animator.Play("play");
			StartCoroutine(CoWaitAnimation(animator));
		}
	}

	/// <summary>
	/// Always yields at least one frame before checking, so the animator has entered its state.
	/// </summary>
	IEnumerator CoWaitAnimation(Animator animator)
	{
		do
		{
			yield return null;
		}
		while(AnimatorIsPlaying(animator));

		BMPool.Abandon(animator.gameObject);
	}

	bool AnimatorIsPlaying(Animator animator)
	{
		return animator.GetCurrentAnimatorStateInfo(0).length > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	/// <summary>
	/// Returns the middle of the x range, 1.5 below the lowest y: x from 1 to 3 with a lowest y of
	/// -2 gives (2, -3.5). With no positions the starting values give (0, 997.5).
	/// </summary>
	Vector3 GetComboPosition(List<Vector3> positions)
	{
		float maxposX = -999;
		float minposX = 999;
		float minposY = 999;
		for(int i = 0; i < positions.Count; i++)
		{
			if(positions[i].x > maxposX) maxposX = positions[i].x;
			if(positions[i].x < minposX) minposX = positions[i].x;
			if(positions[i].y < minposY) minposY = positions[i].y;
		}

		return new Vector3(((maxposX + minposX) / 2f), minposY - 1.5f, 0f);
	}

	/// <summary>
	/// Bonus is popScore times the multiplier for popCombo: popScore 60 at combo 2 gives 60 × 4 =
	/// 240, shown with "Cool!". Above 500 a GoodJob banner appears as well. SetPopCombo starts this
	/// only after popCombo has reached at least 1, which keeps the index at 0 or above.
	/// </summary>
	IEnumerator CoPopComboAnimation(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		int comboScore = scoreInfo.popScore * scoreInfo.popComboMultiple[scoreInfo.popCombo - 1];
		Vector3 position = GetComboPosition(scoreInfo.popComboPositions);

		var bubbleComboScore = BMPool.GetItem<BubbleComboScoreHandler>("BubbleComboScore", transform.parent);
		bubbleComboScore.transform.position = position + new Vector3(0, 0, -50);

		string comboMessage = string.Format("<size=7>{0} Combo {1}</size>", scoreInfo.popCombo, comboScore);

		if(comboScore > 500)
		{
			var goodJob = BMPool.GetItem<GoodJobHandler>("GoodJob", this.transform);
			goodJob.transform.localPosition = new Vector3(0f, 2.78f, -10f);
			goodJob.Play(GetGoodJobTextByPop(comboScore).ToLower());

			comboMessage = string.Format("<size=7>{0} Combo {1}</size>", scoreInfo.popCombo, comboScore);
		}
		else
		{
			if(scoreInfo.popCombo > 1)
				comboMessage = string.Format("<size=6>{0} Combo {1}</size>\n{2}", scoreInfo.popCombo, comboScore, GetGoodJobTextByPop(comboScore) + "!");
			else
				comboMessage = string.Format("{0}", comboScore);
		}

		bubbleComboScore.SetData(comboMessage);

		scoreInfo.score = scoreInfo.score + comboScore;
		scoreProgress.SetProgress(scoreInfo);
		scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
	}

	/// <summary>
	/// Thresholds for pop bonuses; 40 or less gets no text.
	/// </summary>
	string GetGoodJobTextByPop(int comboScore)
	{
		if(comboScore > 1000)
		{
			return "Awesome";
		}
		else if(comboScore > 500)
		{
			return "Super";
		}
		else if(comboScore > 300)
		{
			return "Great";
		}
		else if(comboScore > 120)
		{
			return "Cool";
		}
		else if(comboScore > 40)
		{
			return "Nice";
		}

		return string.Empty;
	}

	/// <summary>
	/// Drop thresholds are six times the pop ones and return lowercase text.
	/// </summary>
	string GetGoodJobTextByDrop(int comboScore)
	{
		if(comboScore > 6000)
		{
			return "awesome";
		}
		else if(comboScore > 3000)
		{
			return "super";
		}
		else if(comboScore > 1800)
		{
			return "great";
		}
		else if(comboScore > 720)
		{
			return "cool";
		}
		else if(comboScore > 240)
		{
			return "nice";
		}

		return string.Empty;
	}

	/// <summary>
	/// Asks grid for the bubbles no longer attached, using the landing y, and marks each as Drop.
	/// </summary>
	public List<BubbleHandler> GetUnlinkBubbles()
	{
		if(grid.GetRemainCount() <= 0)
		{
			return new List<BubbleHandler>();
		}

		List<BubbleHandler> unlinkBubbles = grid.GetUnLinkBubble(parkingStateInfo.destPoint.y);
		for(int i = 0, cnt = unlinkBubbles.Count; i < cnt; ++i)
		{
			unlinkBubbles[i].state = BubbleState.Drop;
		}

		return unlinkBubbles;
	}

	/// <summary>
	/// Hands the drop duration to dropPump so it waits that long.
	/// </summary>
	public void Drop()
	{
		List<BubbleHandler> dropBubbles = GetUnlinkBubbles();

		StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
		{
			dropPump.SetWaitTime(_returnDropTime);
		}));
	}

	/// <summary>
	/// Each bubble lands at a random x within 3 of its start, clamped to the walls, up to 0.5 above
	/// dropPosition. Fall time is height / 6.5, capped at 1 s and set to 0.7 s if not positive,
	/// plus or minus 0.05; each bubble starts 0.01 s after the previous one. A 5-unit fall takes
	/// about 0.77 s, and the callback gets the latest end + 0.3 s.
	/// </summary>
	IEnumerator CoDropBubble(List<BubbleHandler> dropBubbles, System.Action<float> returnTime, bool isClear = false)
	{
		if(dropBubbles.Count <= 0)
		{
			returnTime(0f);
			yield break;
		}

		float offsetTime = 0f;
		float totalDropTime = 0f;

		for(int i = 0; i < dropBubbles.Count; i++)
		{
			if(scoreInfo.matchBubbles.Contains(dropBubbles[i]))
			{
				scoreInfo.matchBubbles.Remove(dropBubbles[i]);
			}

			int x = dropBubbles[i].bubbleInfo.x;
			int y = dropBubbles[i].bubbleInfo.y;
			var startPosition = dropBubbles[i].transform.position;
			var endPosition = new Vector3(Mathf.Clamp(Random.Range(startPosition.x - 3f, startPosition.x + 3f), minX, maxX), dropPosition.transform.position.y, 0);
			float randomTime = Random.Range(0.0f, 0.5f);
			endPosition.y += randomTime;

			// FlyBird bubbles fly off instead of dropping and add nothing to the drop time or
			// score.
			if(dropBubbles[i].bubbleInfo.t == (int)BubbleType.FlyBird)
			{
				dropBubbles[i].state = BubbleState.Fly;
				dropBubbles[i].FlyBird();
			}
			else
			{
				// During the clear animation mission counters are not updated.
				if(!isClear && currentLevel.clearCondition.isAllBurst)
				{
					missionCtrl.SetAllBurstMission(dropBubbles[i], grid.GetRemainNormalBubbleCount());
				}
				else
				{
					if(dropBubbles[i].bubbleInfo.t == (int)BubbleType.Carrot && !isClear)
					{
						if(dropBubbles[i].spineAnimator != null)
						{
							dropBubbles[i].spineAnimator.gameObject.SetActive(false);
						}

						missionCtrl.SetGetCarrotMission(dropBubbles[i]);
					}
				}

				grid.Destroy(new Point(x, y));

				var height = startPosition.y - endPosition.y;
				var time = height / 6.5f;
				time = (time <= 0f) ? 0.7f : (time > 1f) ? 1f : time;
				time += Random.Range(-0.05f, 0.05f);
				if(totalDropTime < time + 0.3f + offsetTime)
				{
					totalDropTime = time + 0.3f + offsetTime;
				}

				scoreInfo.dropScore += dropBubbles[i].GetDropScore();
				scoreInfo.dropComboPositions.Add(endPosition);

				StartCoroutine(dropBubbles[i].CoAnimationDrop(offsetTime, time, startPosition, endPosition, new Point(x, y), (handler, _score) =>
				{
					scoreInfo.score = scoreInfo.score + _score;
					scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
					scoreText.Commit();
					scoreProgress.SetProgress(scoreInfo);
					Debugger.Assert(handler != null, "CoDropBubble handler == null");
					if(handler != null)
					{
						BMPool.Abandon(handler.gameObject);
					}
				}));

				offsetTime += 0.01f;
			}
		}

		returnTime(totalDropTime);
	}

	/// <summary>
	/// Only rescue levels move birds, and only those already in the Fly state.
	/// </summary>
	public void FlyBird()
	{
		if(currentLevel.clearCondition.isBirdRescue)
		{
			var birdBubbles = grid.GetBubbles(BubbleState.Fly);
			if(birdBubbles.Count > 0)
			{
				StartCoroutine(CoFlyBird(birdBubbles));
			}
		}
	}

	public void DebugingCheckBird()
	{
		if(currentLevel.clearCondition.isBirdRescue)
		{
			var birdBubbles = grid.GetBubbles((int)BubbleType.FlyBird);

			for(int i = 0; i < birdBubbles.Count; ++i)
			{
				var animator = birdBubbles[i].animator;
				if(animator == null)
				{
					Debug.LogError(birdBubbles[i].bubbleInfo.x + "," + birdBubbles[i].bubbleInfo.y + " animator == null  state : " + birdBubbles[i].state);
				}
				else if(!animator.gameObject.activeSelf)
				{
					Debug.LogError(birdBubbles[i].bubbleInfo.x + "," + birdBubbles[i].bubbleInfo.y + "activeSelf : " + animator.gameObject.activeSelf + " state : " + birdBubbles[i].state);
				}
			}
		}
	}

	/// <summary>
	/// If no normal bubbles remain, each bird is rescued and removed. Otherwise each bird is
	/// recreated at a random point from grid.GetEdgeBubblePointsInScreen, each point used once
	/// until the list runs out and is fetched again, and flies there over 0.5 s. The board is then
	/// repositioned.
	/// </summary>
	IEnumerator CoFlyBird(List<BubbleHandler> birdBubbles)
	{
		List<Point> points = grid.GetEdgeBubblePointsInScreen();
		bool isAllBurst = grid.GetRemainNormalBubbleCount() <= 0;
		for(int i = 0, cnt = birdBubbles.Count; i < cnt; ++i)
		{
			if(isAllBurst)
			{
				//도망
				BunnyBirdHandler bunnyBird = BMPool.GetItem<BunnyBirdHandler>("BunnyBird", transform);
				bunnyBird.transform.position = birdBubbles[i].transform.position + Vector3.back;
				bunnyBird.transform.localScale = Vector3.one * Coordinate.sizeX;
				bunnyBird.Play();

				missionCtrl.SetRescueBirdMission(birdBubbles[i]);

				grid.Destroy(new Point(birdBubbles[i].bubbleInfo.x, birdBubbles[i].bubbleInfo.y));			//기존 버블 파괴
				BMPool.Abandon(birdBubbles[i].gameObject);
			}
			else
			{
				Point afterPoint = points[Random.Range(0, points.Count)];

				Data.Bubble afterBubbleInfo = new Data.Bubble();
				afterBubbleInfo.x = afterPoint.x;
				afterBubbleInfo.y = afterPoint.y;
				afterBubbleInfo.t = birdBubbles[i].bubbleInfo.t;
				afterBubbleInfo.c = birdBubbles[i].bubbleInfo.c;

				grid.Create(afterBubbleInfo, currentLevel.boardCondition.color, false);
				BubbleHandler afterBubble = grid.Get(afterPoint.x, afterPoint.y); //이동할 버블 생성
				afterBubble.transform.position = birdBubbles[i].transform.position;
				afterBubble.FlyBird();

				grid.Destroy(new Point(birdBubbles[i].bubbleInfo.x, birdBubbles[i].bubbleInfo.y));			//기존 버블 파괴
				BMPool.Abandon(birdBubbles[i].gameObject);

				Vector3 nextPosition = Coordinate.PuzzleToWorld(afterPoint.x, afterPoint.y);
				TweenParms parms = new TweenParms()
						.Prop("localPosition", nextPosition)
						.OnComplete(() =>
						{
							afterBubble.ArrriveBird();
						});

				HOTween.To(afterBubble.transform, 0.5f, parms);
				points.Remove(afterPoint);
				if(points.Count == 0)
				{
					points = grid.GetEdgeBubblePointsInScreen();
					isAllBurst = grid.GetRemainNormalBubbleCount() <= 0;
				}
			}
		}

		yield return StartCoroutine(CoBoardPosition(false, null));

		if(!isAllBurst)
			yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Shows a drop banner only when none is already in use.
	/// </summary>
	IEnumerator CoDropComboAnimation(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		int comboScore = scoreInfo.dropScore;

		if(comboScore > 240 && BMPool.GetUsingItems("GoodJob").Count == 0)
		{
			var goodJob = BMPool.GetItem<GoodJobHandler>("GoodJob", transform);
			goodJob.transform.localPosition = new Vector3(0, 2.78f, -10);
			goodJob.Play(GetGoodJobTextByDrop(comboScore));
		}
	}

	/// <summary>
	/// Drops the whole board, then launches one clear bubble per remaining move, 0.1 s apart,
	/// reusing the firing, temp and queued bubbles before taking new random ones from the pool. The
	/// last one is awaited, so EndGame runs after its score has arrived.
	/// </summary>
	IEnumerator CoClearAnimation()
	{
		List<BubbleHandler> dropBubbles = grid.GetAllDropBubbles();
		float returnDropTime = 0f;
		yield return StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
		{
			returnDropTime = _returnDropTime;
		}, true));

		yield return new WaitForSeconds(0.1f);

		// With three or more moves left the looping celebration starts at once; otherwise the
		// one-shot plays and the drop time is awaited.
		if(remainCount >= 3)
		{
			PlayAnimation("bunny-pleasure02", true);
		}
		else
		{
			PlayAnimation("bunny-pleasure01", false);
			yield return new WaitForSeconds(returnDropTime);
		}

		int soundIndex = 0;
		int clearIndex = 1;
		for(int i = remainCount; i > 0; i--)
		{
			BubbleHandler createBubble;

			if(shooter != null)
			{
				createBubble = shooter;
				shooter = null;

				createBubble.transform.parent = transform;
			}
			else if(nextShooterTemp != null)
			{
				createBubble = nextShooterTemp;
				nextShooterTemp = null;

				createBubble.transform.parent = transform;
			}
			else if(nextShooter != null)
			{
				createBubble = nextShooter;
				nextShooter = null;

				createBubble.transform.parent = transform;
			}
			else
			{
				Data.Bubble data = new Data.Bubble();
				data.x = 0;
				data.y = 0;
				data.c = currentLevel.boardCondition.color[Random.Range(0, currentLevel.boardCondition.color.Length)];
				data.t = 0;

				createBubble = BMPool.GetItem<BubbleHandler>("Bubble", transform);
				createBubble.SetData(data, BubbleState.Stay);
				createBubble.transform.position = nextPosition.transform.position;
			}

			createBubble.name = "clearbubble";
			createBubble.transform.localScale = Vector3.one * Coordinate.sizeX;

			clearBubbles.Add(createBubble);

			if(onClearRemainCount != null)
			{
				onClearRemainCount(i - 1);
			}

			if(i == 1)
			{
				yield return StartCoroutine(createBubble.CoClearAnimation(soundIndex, clearIndex, (handler, _score) =>
				{
					scoreInfo.score = scoreInfo.score + _score;
					scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
					scoreText.Commit();
					scoreProgress.SetProgress(scoreInfo);
					Debugger.Assert(handler != null, "CoClearAnimation handler == null");
					if(handler != null)
					{
						BMPool.Abandon(handler.gameObject);
					}
				}));
			}
			else
			{
				StartCoroutine(createBubble.CoClearAnimation(soundIndex, clearIndex, (handler, _score) =>
				{
					scoreInfo.score = scoreInfo.score + _score;
					scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
					scoreText.Commit();
					scoreProgress.SetProgress(scoreInfo);
					Debugger.Assert(handler != null, "CoClearAnimation handler == null");
					if(handler != null)
					{
						BMPool.Abandon(handler.gameObject);
					}
				}));
			}

			// The pop sound index climbs with each bubble and stops at 4.
			soundIndex = Mathf.Min(4, soundIndex + 1);
			clearIndex++;
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1f);
		EndGame();
		yield break;
	}

	/// <summary>
	/// The three item shots loaded by BallLineBurster, BallRainbow and BallTwinkleBomb and refunded
	/// by BallNormal.
	/// </summary>
	public bool IsItemBubble(int type)
	{
		bool isItemBubble = false;
		switch(type)
		{
			case (int)BubbleType.LineBurster:
			case (int)BubbleType.RainbowPaint:
			case (int)BubbleType.TwinkleBomb:
				isItemBubble = true;
				break;
		}

		return isItemBubble;
	}

	/// <summary>
	/// The five combo bubbles CoCreateComboShooter creates, one per costume.
	/// </summary>
	public bool IsChargingBubble(int type)
	{
		bool isChargingBubble = false;
		switch(type)
		{
			case (int)BubbleType.CarrotMissile:
			case (int)BubbleType.BubbleBurster:
			case (int)BubbleType.PaperPlane:
			case (int)BubbleType.Fairy:
			case (int)BubbleType.BubbleBeam:
				isChargingBubble = true;
				break;
		}

		return isChargingBubble;
	}

	/// <summary>
	/// Types that start an effect and a nested CoMatch when they pop.
	/// </summary>
	public bool IsSpecialBubble(int type)
	{
		bool isSpecialBubble = false;
		switch(type)
		{
			case (int)BubbleType.ArrowLeft:
			case (int)BubbleType.ArrowRightDown:
			case (int)BubbleType.ArrowLeftDown:
			case (int)BubbleType.ArrowRight:
			case (int)BubbleType.BubbleBeam:
			case (int)BubbleType.TwinkleBomb:
			case (int)BubbleType.Magic:
			case (int)BubbleType.TripleSpark:
			case (int)BubbleType.WaterStream:
			case (int)BubbleType.PaperPlane:
			case (int)BubbleType.Fairy:
			case (int)BubbleType.LineBurster:
			case (int)BubbleType.CarrotMissile:
			case (int)BubbleType.BubbleBurster:
				isSpecialBubble = true;
				break;
		}

		return isSpecialBubble;
	}

	/// <summary>
	/// Unlike GetSpecialBubbles2, moveShooter is included only when it is special itself.
	/// </summary>
	List<BubbleHandler> GetSpecialBubbles()
	{
		List<BubbleHandler> specialBubbles = new List<BubbleHandler>();

		if(moveShooter != null && IsSpecialBubble(moveShooter.bubbleInfo.t))
		{
			specialBubbles.Add(moveShooter);
		}

		List<Point> neighbors = Coordinate.GetNeighborPoints(parkingStateInfo.destPoint);
		for(int i = 0; i < neighbors.Count; ++i)
		{
			var neighbor = grid.Get(neighbors[i]);
			if(neighbor == null)
			{
				continue;
			}

			if(IsSpecialBubble(neighbor.bubbleInfo.t))
			{
				specialBubbles.Add(neighbor);
			}
		}

		return specialBubbles;
	}

	/// <summary>
	/// Stone counts as spike-type here, so a failed color match beside a stone also destroys the
	/// shot.
	/// </summary>
	public bool IsSpikeBubble(int type)
	{
		bool isSpikeBubble = false;
		switch(type)
		{
			case (int)BubbleType.Spike:
			case (int)BubbleType.SpikeEnable:
			case (int)BubbleType.Stone:
				isSpikeBubble = true;
				break;
		}

		return isSpikeBubble;
	}

	/// <summary>
	/// The white bubble takes the hitter's c value; if the hitter is not a color type, a random
	/// candidate color is used instead.
	/// </summary>
	private void SetWhiteBubble(BubbleHandler whiteBubble, BubbleHandler hitBubble)
	{
		Data.Bubble newBubbleInfo = whiteBubble.bubbleInfo;
		newBubbleInfo.t = 0;

		newBubbleInfo.c = hitBubble.bubbleInfo.c;
		if(!IsColorType(hitBubble.bubbleInfo.t))
		{
			List<int> colors = grid.GetRemainColor(calculateColorLineCount);
			newBubbleInfo.c = colors[Random.Range(0, colors.Count)];
		}

		StartCoroutine(whiteBubble.CoAnimationWhite(whiteBubble.effectTime, newBubbleInfo, true, (handler, _score) =>
		{
			scoreInfo.score = scoreInfo.score + _score;
			scoreText.text = (scoreInfo.score == 0) ? "0" : string.Format("{0:#,###}", scoreInfo.score);
			scoreText.Commit();
			scoreProgress.SetProgress(scoreInfo);
		}));
	}

	/// <summary>
	/// These Change methods animate every bubble of one kind and report 0.3 s to the pump, or 0
	/// when the board holds none.
	/// </summary>
	public void ChangeMorphBubble(System.Action<float> returnTime)
	{
		var morphes = grid.GetBubbles((int)BubbleType.Morph);
		if(morphes.Count <= 0)
		{
			returnTime(0f);
			return;
		}

		for(int i = 0; i < morphes.Count; ++i)
		{
			StartCoroutine(morphes[i].CoChangeMorphBubble(0f, currentLevel.boardCondition.color[Random.Range(0, currentLevel.boardCondition.color.Length)]));
		}

		if(returnTime != null)
		{
			returnTime(0.3f);
		}
	}

	public void ChangeArrowBubble(System.Action<float> returnTime)
	{
		var arrows = grid.GetArrowBubbles();
		if(arrows.Count <= 0)
		{
			returnTime(0f);
			return;
		}

		for(int i = 0; i < arrows.Count; ++i)
		{
			StartCoroutine(arrows[i].CoChangeArrowBubble(0f));
		}

		if(returnTime != null)
		{
			returnTime(0.3f);
		}
	}

	public void ChangeSpikeBubble(System.Action<float> returnTime)
	{
		var spikes = grid.GetChangeSpikeBubbles();
		if(spikes.Count <= 0)
		{
			returnTime(0f);
			return;
		}

		for(int i = 0; i < spikes.Count; ++i)
		{
			StartCoroutine(spikes[i].CoChangeSpikeBubble(0f));
		}

		if(returnTime != null)
		{
			returnTime(0.3f);
		}
	}

	public void ChangeGhostBubble(System.Action<float> returnTime)
	{
		var ghosts = grid.GetGhostBubbles();
		if(ghosts.Count <= 0)
		{
			returnTime(0f);
			return;
		}

		for(int i = 0; i < ghosts.Count; ++i)
		{
			StartCoroutine(ghosts[i].CoChangeGhostBubble(0f));
		}

		if(returnTime != null)
		{
			returnTime(0.3f);
		}
	}

	private void GuideAreaActive(bool isActive)
	{
		for(int i = 0, cnt = guideAreas.Count; i < cnt; i++)
		{
			guideAreas[i].gameObject.SetActive(isActive);
		}

	}

	/// <summary>
	/// Picks each dot's sprite from the firing bubble's type; a plain bubble uses its c value to
	/// index normalSpriteNames.
	/// </summary>
	private void DirectionActive(bool isActive)
	{
		for(int i = 0; i < directionCount; ++i)
		{
			if(isActive)
			{
				if(shooter.bubbleInfo.t == (int)BubbleType.LineBurster)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-thunder";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.CarrotMissile)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire-cracker";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.PaperPlane)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire-cracker";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.Fairy)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire-cracker";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.BubbleBurster)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.BubbleBeam)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.TwinkleBomb)
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = "dots_guide-fire";
				}
				else if(shooter.bubbleInfo.t == (int)BubbleType.RainbowPaint)
				{
					// |i - directionCount| cycles the rainbow along the dots, and directionCount
					// rising on each phase wrap shifts the colors. With directionCount 8 the first
					// dot gets index 8 % 6 = 2, yellow.
					directions[i].GetComponent<tk2dSprite>().spriteName = rainbowSpriteNames[Mathf.Abs(i - directionCount) % rainbowSpriteNames.Length];
				}
				else
				{
					directions[i].GetComponent<tk2dSprite>().spriteName = (shooter.bubbleInfo.t == 0) ? normalSpriteNames[shooter.bubbleInfo.c] : "guide";
				}
			}

			directions[i].SetActive(isActive);
		}

		// The last dot becomes an X when the shot is not allowed.
		if(isActive && !isShootable && directionCount > 0)
		{
			directions[directionCount - 1].GetComponent<tk2dSprite>().spriteName = "icn_X";
		}

		// Dots past the used count are always hidden.
		for(int i = directionCount; i < directions.Count; ++i)
		{
			directions[i].SetActive(false);
		}
	}

	/// <summary>
	/// Keeps the aim between 10 and 170 degrees from +x. A touch at 5 degrees becomes 10; -5 also
	/// becomes 10, since only the magnitude is checked first, while -30 stays negative and leaves
	/// the previous direction.
	/// </summary>
	private void SetShooterDirection(Vector3 touchPos, Vector3 startPos)
	{
		float angle = 57.295780f * Mathf.Atan2(touchPos.y - startPos.y, touchPos.x - startPos.x);

		if(Mathf.Abs(angle) < 10f)
		{
			angle = 10f;
		}

		if(Mathf.Abs(angle) > 170f)
		{
			angle = 170f;
		}

		if(angle < 0f)
		{
			return;
		}

		shooterDirection = new Vector3(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle), 0);
	}

	int prevMatchBubbleCount;
	/// <summary>
	/// Traces the shot in half-bubble steps from the firing bubble, reflecting off minX and maxX,
	/// until it meets a bubble or the top limit, or bounces more than 20 times. Each step's world
	/// point goes to movePaths and its clamped grid point to resultPoints.
	/// </summary>
	private void SetDestPosition()
	{
		reflectCount = 0;

		movePaths.Clear();
		bounceSound.Clear();

		Vector3 point = shooter.transform.position;
		Vector3 direction = shooterDirection;
		List<Point> resultPoints = new List<Point>();
		// How far the grid sits above its parent, in sizeY units.
		float monitorPos = (grid.gameObject.transform.position.y - grid.transform.parent.position.y) / Coordinate.sizeY;
		while(true)
		{
			Vector3 checkPoint = point + (direction * (Coordinate.sizeY / 2f));
			bool isCollidingBubble = false;
			// When the grid is more than 2.5 units up, the trace stops sizeY × (monitorPos - 2)
			// below the grid's origin; otherwise it stops half a bubble below it.
			if(monitorPos > 2.5f && grid.gameObject.transform.position.y - Coordinate.sizeY * (monitorPos - 2) <= point.y)
			{
				isCollidingBubble = true;
			}
			else if(grid.gameObject.transform.position.y - (Coordinate.sizeY / 2) <= point.y)
			{
				isCollidingBubble = true;
			}
			else
			{
				Vector3 changePos = Coordinate.GetIntersectPoint(point, checkPoint, new Vector3(this.minX, -10f, 0), new Vector3(this.minX, 200f, 0));
				Vector3 changePos2 = Coordinate.GetIntersectPoint(point, checkPoint, new Vector3(this.maxX, -10f, 0), new Vector3(this.maxX, 200f, 0));
				if(point != changePos && changePos != Vector3.zero)
				{
					if(IsCollidingBubble(point, checkPoint))
					{
						isCollidingBubble = true;
					}
					checkPoint = changePos;

					// Reflecting across the x axis flips only the x component, so the path keeps
					// climbing after a wall.
					direction = Vector3.Reflect(direction, new Vector3(1, 0, 0).normalized);
					++reflectCount;
					// Records the step index where the bounce sound should play.
					bounceSound.Add(movePaths.Count);
				}
				else if(point != changePos2 && changePos2 != Vector3.zero)
				{
					if(IsCollidingBubble(point, checkPoint))
					{
						isCollidingBubble = true;
					}
					checkPoint = changePos2;

					direction = Vector3.Reflect(direction, new Vector3(1, 0, 0).normalized);
					bounceSound.Add(movePaths.Count);
					++reflectCount;
				}

				if(IsCollidingBubble(point, checkPoint))
				{
					isCollidingBubble = true;
				}
			}

			if(isCollidingBubble || reflectCount > 20)
			{
				// movePaths and resultPoints were appended together, so index i is the same step
				// in both; the walk back stops at the last cell that is empty or holds a
				// GhostBubble, trimming the steps after it.
				for(int i = resultPoints.Count - 1; i >= 0; --i)
				{
					if(grid.Get(resultPoints[i]) == null || grid.Get(resultPoints[i]).bubbleInfo.t == (int)BubbleType.GhostBubble)
					{
						parkingStateInfo.destPoint = resultPoints[i];
						break;
					}

					movePaths.RemoveAt(i);
				}

				// The world landing point is pushed half a step along the final direction.
				parkingStateInfo.destPosition = grid.transform.position + Coordinate.PuzzleToWorld(parkingStateInfo.destPoint) + (direction * (Coordinate.sizeY / 2f));
				break;
			}
			else
			{
				point = checkPoint;
				movePaths.Add(point);

				Point newPoint = Coordinate.WorldToPuzzle(grid.transform.InverseTransformPoint(point));
				if(newPoint.x < 0) newPoint.x = 0;
				if(newPoint.y % 2 == 0 && newPoint.x > Coordinate.width - 1) newPoint.x = Coordinate.width - 1;
				if(newPoint.y % 2 != 0 && newPoint.x > Coordinate.width - 2) newPoint.x = Coordinate.width - 2;
				resultPoints.Add(newPoint);
			}
		}
	}

	/// <summary>
	/// Lays the aim dots 0.667 apart along the aim, shifted by the animated offset, reflecting off
	/// the walls and stopping at a bubble or the top. When the aim changed it recomputes the
	/// landing point and whether the shot is allowed.
	/// </summary>
	private void DirectionMove()
	{
		if(offset > 1)
		{
			offset = 0;

			if(shooter.bubbleInfo.t == (int)BubbleType.RainbowPaint)
			{
				++directionCount;
			}

		}
		else
		{
			offset += 0.04f;
		}

		Vector3 next = Vector3.Normalize(shooterDirection);
		next *= 0.6666667f;
		Vector3 start = shooter.gameObject.transform.position + (next * offset) + Vector3.forward * 5f;

		bool isReflect = false;
		int dotsAfterReflect = 0;
		bool isVerticalEnd = false;
		float dotsGap = 1f;

		float monitorPos = (grid.gameObject.transform.position.y - grid.transform.parent.position.y) / Coordinate.sizeY;

		int i = 0;
		for(; i < directions.Count; i++)
		{
			Vector3 end = start + (next * dotsGap);
			Vector3 oldEnd = start;
			Vector3 newEnd = end;
			bool isPosChanged = false;

			if(monitorPos > 2.5f && grid.gameObject.transform.position.y - Coordinate.sizeY * (monitorPos - 2) < end.y)
			{
				isVerticalEnd = true;
			}
			else if(grid.gameObject.transform.position.y + Coordinate.sizeY < end.y)
			{
				isVerticalEnd = true;
			}
			else
			{
				Vector3 changePos = Coordinate.GetIntersectPoint(start, end, new Vector3(this.minX, -100f, 0), new Vector3(this.minX, 200f, 0));
				Vector3 changePos2 = Coordinate.GetIntersectPoint(start, end, new Vector3(this.maxX, -100f, 0), new Vector3(this.maxX, 200f, 0));
				if(start != changePos && changePos != Vector3.zero)
				{
					if(IsCollidingBubble(start, end))
					{
						break;
					}
					// BubbleBeam dots stop at the first wall instead of reflecting.
					if(shooter.bubbleInfo.t == (int)BubbleType.BubbleBeam)
					{
						break;
					}

					start = changePos;
					next = Vector3.Reflect(next, new Vector3(1, 0, 0).normalized);
					isPosChanged = true;
					isReflect = true;
				}
				else if(start != changePos2 && changePos2 != Vector3.zero)
				{
					if(IsCollidingBubble(start, end))
					{
						break;
					}
					if(shooter.bubbleInfo.t == (int)BubbleType.BubbleBeam)
					{
						break;
					}

					start = changePos2;
					next = Vector3.Reflect(next, new Vector3(1, 0, 0).normalized);
					isPosChanged = true;
					isReflect = true;
				}
			}

			if(isReflect && !isPosChanged)
			{
				dotsAfterReflect++;
			}

			if(IsCollidingBubble(start, end) || isVerticalEnd)
			{
				break;
			}
			else if(isPosChanged)
			{
				// After a reflection the same dot index is tried again with a gap shortened by the
				// part already used, so spacing continues across the bounce.
				dotsGap *= Vector2.Distance(newEnd, start) / Vector2.Distance(newEnd, oldEnd);
				--i;
			}
			else
			{
				dotsGap = 1f;

				directions[i].transform.position = end;
				start = end;
			}

		}

		if(shooterDirection != prevShooterDirection)
		{
			prevShooterDirection = shooterDirection;
			// The dot that stopped the loop and the one before it are not counted.
			directionCount = Mathf.Max(0, i - 1);
			SetDestPosition();
			bool isBubbleGuideArea = ShowGuideArea(parkingStateInfo.destPoint);

			if(isBubbleGuideArea)
			{
				isShootable = true;
			}
			else if(monitorPos <= 1.1f && parkingStateInfo.destPoint.y == 0)
			{
				isShootable = true;
			}
			else
			{
				isShootable = false;
			}

			GuideAreaActive(true);
			DirectionActive(true);
		}
	}

	private bool IsCollidingBubble(Vector3 startPos, Vector3 endPos)
	{
		return grid.IsCollidingBubble(startPos, endPos);
	}

	/// <summary>
	/// Returns true when any marked cell holds a non-wolf bubble, or for Normal when the point has
	/// a neighbor. The cell list per shooter type follows the shapes in GetMatchArea, and the
	/// markers in guideAreas are reused.
	/// </summary>
	bool ShowGuideArea(Point point)
	{
		Data.Bubble data = shooter.bubbleInfo;

		List<Point> guidePoints = new List<Point>();

		bool isGuideArea = false;
		if(data.t == (int)BubbleType.Normal)
		{
			guidePoints.Add(point);
			var bubbles = grid.GetNeighborBubbles(point.x, point.y);
			if(bubbles.Count > 0)
			{
				isGuideArea = true;
			}
		}
		else if(data.t == (int)BubbleType.LineBurster)
		{
			for(int i = point.x - 2; i <= point.x + 2; ++i)
			{
				guidePoints.Add(new Point(i, point.y));
			}

			if(point.y % 2 == 0)
			{
				guidePoints.Add(new Point(point.x - 1, point.y - 1));
				guidePoints.Add(new Point(point.x, point.y - 1));
			}
			else
			{
				guidePoints.Add(new Point(point.x, point.y - 1));
				guidePoints.Add(new Point(point.x + 1, point.y - 1));
			}
		}
		else if(data.t == (int)BubbleType.CarrotMissile)
		{
			int specialY = point.y;
			int specialX = point.x;

			for(int i = 0; i < 6; i++)
			{
				specialY = point.y - i;
				specialX = (point.y % 2 == 0) ? point.x : ((i % 2 == 0) ? point.x : point.x + 1);

				guidePoints.Add(new Point(specialX, specialY));
			}

			guidePoints.Add(new Point(specialX - 1, specialY));
			guidePoints.Add(new Point(specialX + 1, specialY));
		}
		else if(data.t == (int)BubbleType.PaperPlane)//paperplane
		{
			int specialY = point.y;

			for(int i = 1; i < 4; i++)
			{
				specialY = point.y - i;

				for(int j = 0; j < Coordinate.width; j++)
				{
					guidePoints.Add(new Point(j, specialY));
				}
			}
		}
		else if(data.t == (int)BubbleType.Fairy)//fairy
		{
			int specialY = point.y;
			int specialX = point.x;

			for(int i = 0; i < 8; i++)
			{
				specialY = point.y - i;
				specialX = (point.y % 2 == 0) ? point.x : ((i % 2 == 0) ? point.x : point.x + 1);

				if(i == 4 || i == 6)
				{
					guidePoints.Add(new Point(specialX - 1, specialY));
					guidePoints.Add(new Point(specialX, specialY));
					guidePoints.Add(new Point(specialX + 1, specialY));
					guidePoints.Add(new Point(specialX + 2, specialY));
				}
				else if(i == 5)
				{
					for(int j = 0; j < Coordinate.width; j++)
					{
						guidePoints.Add(new Point(j, specialY));
					}
				}
				else
				{
					guidePoints.Add(new Point(specialX, specialY));
				}
			}
		}
		else if(data.t == (int)BubbleType.TwinkleBomb)
		{
			guidePoints = Coordinate.GetNeighbor2Points(point, 1);
			guidePoints.Add(new Point(point.x, point.y));
			guidePoints.Add(new Point(point.x, point.y - 2));
			guidePoints.Add(new Point(point.x, point.y + 2));
		}
		else if(data.t == (int)BubbleType.BubbleBurster)
		{
			guidePoints = Coordinate.GetNeighbor2Points(point, 2);
		}
		else if(data.t == (int)BubbleType.BubbleBeam)
		{
			guidePoints = GetBubbleBeamArea();
		}
		else if(data.t == (int)BubbleType.RainbowPaint)
		{
			var neighborPoints = Coordinate.GetNeighborPoints(point);
			List<List<BubbleHandler>> changeBubbles = new List<List<BubbleHandler>>();
			for(int i = 0; i < neighborPoints.Count; i++)
			{
				var changeBubble = grid.Get(neighborPoints[i]);
				if(changeBubble == null)
				{
					continue;
				}

				if(IsColorType(changeBubble.bubbleInfo.t))
				{
					changeBubbles.AddRange(GetColorTypeStepMatchBubbles(false, changeBubble, 0f));
				}
			}

			for(int i = 0, cnt1 = changeBubbles.Count; i < cnt1; i++)
			{
				for(int j = 0, cnt2 = changeBubbles[i].Count; j < cnt2; j++)
				{
					guidePoints.Add(new Point(changeBubbles[i][j].bubbleInfo.x, changeBubbles[i][j].bubbleInfo.y));
				}
			}
		}

		// Removes guideAreas.Count - guidePoints.Count markers from the front when there are more
		// markers than points.
		for(int i = guidePoints.Count, cnt = guideAreas.Count; i < cnt; ++i)
		{
			BMPool.Abandon(guideAreas[0].gameObject);
			guideAreas.RemoveAt(0);
		}

		for(int i = 0; i < guidePoints.Count; ++i)
		{
			var clickBubble = grid.Get(guidePoints[i]);
			Vector3 position = Coordinate.PuzzleToWorld(guidePoints[i]);

			GuideArea guideArea;
			if(guideAreas.Count <= i)
			{
				guideArea = BMPool.GetItem<GuideArea>("GuideArea", grid.transform);
				guideAreas.Add(guideArea);
			}
			else
			{
				guideArea = guideAreas[i];
			}
			guideArea.transform.localPosition = position + Vector3.back;
			if(clickBubble != null && !IsWolf(clickBubble.bubbleInfo.t))
			{
				guideArea.ShowGuideArea();
				isGuideArea = true;
			}
			else
			{
				guideArea.ShowGuideAreaEmpty();
			}

			guideArea.transform.localScale = Vector3.one * Coordinate.sizeX;
		}

		return isGuideArea;
	}

	/// <summary>
	/// Cells whose bubble lies within 1 unit of the 20-unit line from the firing slot along the
	/// aim.
	/// </summary>
	List<Point> GetBubbleBeamArea()
	{
		List<Point> resultMatch = new List<Point>();

		var visibleBubbles = grid.GetBubblesInScreen(-1);
		Vector3 linePos;
		Vector3 lineStart = currentPosition.transform.position;
		Vector3 lineEnd = currentPosition.transform.position + shooterDirection * 20f;

		for(int i = 0, cnt = visibleBubbles.Count; i < cnt; i++)
		{
			linePos = visibleBubbles[i].transform.position;
			float distance = CalcDistance(lineStart, lineEnd, linePos);

			if(distance <= 1f)
			{
				resultMatch.Add(new Point(visibleBubbles[i].bubbleInfo.x, visibleBubbles[i].bubbleInfo.y));
			}
		}


		return resultMatch;
	}

	/// <summary>
	/// Distance from c to the line through a and b, as the triangle's height: twice the Heron area
	/// over the base. With a (0, 0), b (4, 0) and c (0, 3) the sides are 4, 5 and 3, s is 6, the
	/// area 6, and the distance 12 / 4 = 3.
	/// </summary>
	public float CalcDistance(Vector3 a, Vector3 b, Vector3 c)
	{
		// 삼각형의 각 변의 길이를 구함
		float ab = Vector3.Distance(a, b);
		float bc = Vector3.Distance(b, c);
		float ca = Vector3.Distance(c, a);
		// 삼각형의 둘레의 절반길이를 구함 
		float s = (ab + bc + ca) / 2;
		float area = Mathf.Sqrt(s * (s - ab) * (s - bc) * (s - ca));
		float d = (2 * area / ab);
		return d;
	}

	/// <summary>
	/// Types that can be destroyed only by item or arrow areas, not by a color match.
	/// </summary>
	public bool IsDestroyTypeByItem(int type)
	{
		bool isDestroy = false;
		switch(type)
		{
			case (int)BubbleType.Metal:
			case (int)BubbleType.Spike:
			case (int)BubbleType.SpikeEnable:
			case (int)BubbleType.SpikeDisable:
			case (int)BubbleType.White:
				isDestroy = true;
				break;
		}

		return isDestroy;
	}

	/// <summary>
	/// Types that a match, arrow or item area may destroy.
	/// </summary>
	public bool IsDestroyType(int type)
	{
		bool isDestroy = false;
		switch(type)
		{
			case (int)BubbleType.Normal:
			case (int)BubbleType.Ice:
			case (int)BubbleType.Morph:
			case (int)BubbleType.LineBurster:
			case (int)BubbleType.CarrotMissile:
			case (int)BubbleType.BubbleBurster:
			case (int)BubbleType.RainbowPaint:
			case (int)BubbleType.Stone:
			case (int)BubbleType.Duo:
			case (int)BubbleType.Spark:
			case (int)BubbleType.ArrowLeft:
			case (int)BubbleType.ArrowRightDown:
			case (int)BubbleType.ArrowLeftDown:
			case (int)BubbleType.ArrowRight:
			case (int)BubbleType.BubbleBeam:
			case (int)BubbleType.TwinkleBomb:
			case (int)BubbleType.GhostEnable:
			case (int)BubbleType.Magic:
			case (int)BubbleType.TripleSpark:
			case (int)BubbleType.WaterStream:
			case (int)BubbleType.PaperPlane:
			case (int)BubbleType.Fairy:
			case (int)BubbleType.Plus1:
			case (int)BubbleType.Minus1:
			case (int)BubbleType.Paint:
			case (int)BubbleType.Plus2:
			case (int)BubbleType.Minus2:
			case (int)BubbleType.Event:
			case (int)BubbleType.FlyBird:
			case (int)BubbleType.Carrot:
				isDestroy = true;
				break;
		}

		return isDestroy;
	}

	/// <summary>
	/// Types that take part in color matching and the step fill.
	/// </summary>
	public bool IsColorType(int type)
	{
		bool isColor = false;
		switch(type)
		{
			case (int)BubbleType.Duo:
			case (int)BubbleType.Spark:
			case (int)BubbleType.ArrowLeft:
			case (int)BubbleType.ArrowRightDown:
			case (int)BubbleType.ArrowLeftDown:
			case (int)BubbleType.ArrowRight:
			case (int)BubbleType.GhostEnable:
			case (int)BubbleType.Plus1:
			case (int)BubbleType.Minus1:
			case (int)BubbleType.Paint:
			case (int)BubbleType.Plus2:
			case (int)BubbleType.Minus2:
			case (int)BubbleType.Normal:
			case (int)BubbleType.Ice:
			case (int)BubbleType.Morph:
			case (int)BubbleType.Event:
			case (int)BubbleType.FlyBird:
				isColor = true;
				break;
		}

		return isColor;
	}

	public BubbleHandler GetGridPointGameObject(Point point)
	{
		return grid.Get(point);
	}

	/// <summary>
	/// The point (-1, -1) maps to the firing bubble's object; every other point is looked up in
	/// grid.
	/// </summary>
	public List<GameObject> GetGridPointsGameObject(Point[] points)
	{
		List<GameObject> result = new List<GameObject>();
		for(int i = 0, cnt = points.Length; i < cnt; ++i)
		{
			if(points[i].x == -1 && points[i].y == -1)
			{
				result.Add(shooter.gameObject);
			}
			else
			{
				result.Add(grid.Get(points[i]).gameObject);
			}
		}

		return result;
	}

	/// <summary>
	/// Dove levels reach PLAY only after CoAnimationDove's opening flight.
	/// </summary>
	public void GameStart()
	{
		if(currentLevel.clearCondition.isLeadTheDove)
		{
			StartCoroutine(CoAnimationDove(true));
		}
		else
		{
			State = GAMESTATE.PLAY;
		}
	}

	private void EndGame()
	{
		if(onPuzzleClear != null)
			onPuzzleClear(scoreInfo);
	}

	/// <summary>
	/// Adds moves without touching the shooter slots and without requiring Stay.
	/// </summary>
	public void InitAddMove(int addMoveCount)
	{
		remainCount += addMoveCount;
		if(onRemainCount != null)
			onRemainCount(remainCount);

		if(onMoveLeft != null)
			onMoveLeft(remainCount);

		PlayAnimation("idle", true);
	}

	/// <summary>
	/// Adds moves only while aiming and rebuilds the slots as SetRemainCount does, without the
	/// clamp at 0, then restores Stay.
	/// </summary>
	public void AddMove(int addMoveCount)
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}

		int oldRemainCount = remainCount;

		remainCount += addMoveCount;
		if(onRemainCount != null)
			onRemainCount(remainCount);

		if(onMoveLeft != null)
			onMoveLeft(remainCount);

		PlayAnimation("idle", true);
		if(oldRemainCount == 0 && remainCount > 0)
		{
			List<int> colors = grid.GetRemainColor(calculateColorLineCount);
			CreateShooter(true, colors, true);
		}

		if(oldRemainCount < 2 && remainCount > 1)
		{
			List<int> colors = grid.GetRemainColor(calculateColorLineCount);
			CreateNextShooter(true, colors);
		}

		if(remainCount <= 0)
		{
			shooter.gameObject.SetActive(false);
		}
		else
		{
			shooter.gameObject.SetActive(true);
		}

		if(remainCount <= 1)
		{
			nextShooter.gameObject.SetActive(false);
		}
		else
		{
			nextShooter.gameObject.SetActive(true);
		}

		shooterState = ShooterState.Stay;
	}

	/// <summary>
	/// Resumes after a fail: idlePump first, State PLAY, and a fresh CoPump, since the previous
	/// loop ended when State became OVER.
	/// </summary>
	public void ContinueGame()
	{
		enabledPump = false;
		Pump = idlePump;
		State = GAMESTATE.PLAY;
		StopCoroutine("CoPump");
		StartCoroutine("CoPump");
	}

	/// <summary>
	/// Change while a slot tween runs; Update and BallChange do nothing until it is None again.
	/// </summary>
	public BallChangeState ballChangeState;

	/// <summary>
	/// Swaps the firing bubble with the queued one and needs at least two moves; with an item
	/// loaded it cancels the item instead. With a temp bubble the three rotate: temp to firing,
	/// queued to temp, firing to queued.
	/// </summary>
	public void BallChange()
	{
		if(shooterState != ShooterState.Stay || ballChangeState != BallChangeState.None || remainCount < 2)
		{
			return;
		}

		if(IsItemBubble(shooter.bubbleInfo.t))
		{
			BallNormal();

			return;
		}

		BMSoundHelper.Play("13_bubble switch", false);

		ballChangeState = BallChangeState.Change;
		bunnyAnimator.loop = false;
		bunnyAnimator.AnimationName = "bunny-swap";
		var temp = shooter;
		if(nextShooterTemp != null)
		{
			shooter = nextShooterTemp;
			nextShooterTemp = nextShooter;
			nextShooter = temp;

			var seq = new Sequence(new SequenceParms()
				.OnComplete(() =>
					{
						shooter.transform.position = currentPosition.transform.position;
						nextShooter.transform.position = nextPosition.transform.position;
						ballChangeState = BallChangeState.None;
					}));

			Vector3[] _path = new Vector3[3];
			_path[0] = nextPositionTemp.transform.position;
			_path[2] = currentPosition.transform.position;
			_path[2].z = shooter.transform.position.z;
			_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0, 1.5f, 0);

			seq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f,
					new TweenParms()
						.Prop("position", new PlugVector3Path(_path, PathType.Curve))));

			_path = new Vector3[3];
			_path[0] = nextPosition.transform.position;
			_path[2] = nextPositionTemp.transform.position;
			_path[2].z = shooter.transform.position.z;
			_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0, 0.75f, 0);

			seq.Insert(0f, HOTween.To(nextShooterTemp.gameObject.transform, 0.3f,
					new TweenParms()
						.Prop("position", new PlugVector3Path(_path, PathType.Curve))));

			// The outgoing bubble shrinks, jumps to the queued slot at 0.15 s and grows back.
			seq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.15f,
					new TweenParms()
						.Prop("localScale", Vector3.zero)));

			seq.Insert(0.15f, HOTween.To(nextShooter.gameObject.transform, 0f,
					new TweenParms()
						.Prop("position", nextPosition.transform.position)));

			seq.Insert(0.15f, HOTween.To(nextShooter.gameObject.transform, 0.15f,
					new TweenParms()
						.Prop("localScale", Vector3.one * Coordinate.sizeX)));

			seq.Play();
		}
		else
		{
			shooter = nextShooter;
			nextShooter = temp;

			var seq = new Sequence(new SequenceParms()
				.OnComplete(() =>
					{
						shooter.transform.position = currentPosition.transform.position;
						nextShooter.transform.position = nextPosition.transform.position;
						ballChangeState = BallChangeState.None;
					}));

			Vector3[] _path = new Vector3[3];
			_path[0] = nextPosition.transform.position;
			_path[1] = changePathPosition.transform.position;
			_path[2] = currentPosition.transform.position;

			seq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f,
					new TweenParms()
						.Prop("position", new PlugVector3Path(_path, PathType.Curve))));

			seq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.15f,
					new TweenParms()
						.Prop("localScale", Vector3.zero)));

			seq.Insert(0.15f, HOTween.To(nextShooter.gameObject.transform, 0f,
					new TweenParms()
						.Prop("position", nextPosition.transform.position)));

			seq.Insert(0.15f, HOTween.To(nextShooter.gameObject.transform, 0.15f,
					new TweenParms()
						.Prop("localScale", Vector3.one * Coordinate.sizeX)));

			seq.Play();
		}

		if(IsItemBubble(shooter.bubbleInfo.t))
		{
			comboShooter.SetActive(true);
			itemReady.SetActive(true);
		}
		else if(IsChargingBubble(shooter.bubbleInfo.t))
		{
			comboShooter.SetActive(true);
			itemReady.SetActive(true);
		}
		else
		{
			comboShooter.SetActive(false);
			itemReady.SetActive(false);
		}
	}

	/// <summary>
	/// Cancels a loaded item: the item goes back to the wallet except on levels 8, 24 and 29, whose
	/// try-me hints offer that item. The move CreateItemShooter added is taken back, and
	/// GenerateShooter brings back the bubble set aside.
	/// </summary>
	public void BallNormal()
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}
		shooterState = ShooterState.None;

		if(CurrentBubbleType() == (int)BubbleType.RainbowPaint)
		{
			if(currentLevel.levelNumber != 8)
			{
				PriveLio.Wallet.Gain("rainbow", 1, null);
			}
		}
		else if(CurrentBubbleType() == (int)BubbleType.LineBurster)
		{
			if(currentLevel.levelNumber != 24)
			{
				PriveLio.Wallet.Gain("lineburster", 1, null);
			}
		}
		else if(CurrentBubbleType() == (int)BubbleType.TwinkleBomb)
		{
			if(currentLevel.levelNumber != 29)
			{
				PriveLio.Wallet.Gain("twinklebomb", 1, null);
			}
		}

		if(IsItemBubble(CurrentBubbleType()))
		{
			remainCount--;
			if(onRemainCount != null)
			{
				onRemainCount(remainCount);
			}

			if(shooter != null)
			{
				BMPool.Abandon(shooter.gameObject);
				shooter = null;
			}

			hasItemBubble = false;
			GenerateShooter(false, true);
		}

		shooterState = ShooterState.Stay;
		comboShooter.SetActive(false);
		itemReady.SetActive(false);

		if(onItemReset != null)
		{
			onItemReset();
		}
	}

	/// <summary>
	/// Loads the item; Stay returns at once, while the added move arrives when CreateItemShooter's
	/// tween finishes.
	/// </summary>
	public void BallLineBurster()
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}
		shooterState = ShooterState.None;

		Data.Bubble lineBursterInfo = new Data.Bubble();
		lineBursterInfo.t = (int)BubbleType.LineBurster;
		CreateItemShooter(lineBursterInfo);

		shooterState = ShooterState.Stay;
		comboShooter.SetActive(true);
		itemReady.SetActive(true);
	}

	public void BallTwinkleBomb()
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}
		shooterState = ShooterState.None;

		Data.Bubble twinkleBombInfo = new Data.Bubble();
		twinkleBombInfo.t = (int)BubbleType.TwinkleBomb;
		CreateItemShooter(twinkleBombInfo);

		shooterState = ShooterState.Stay;
		comboShooter.SetActive(true);
		itemReady.SetActive(true);
	}

	public void BallRainbow()
	{
		if(shooterState != ShooterState.Stay)
		{
			return;
		}
		shooterState = ShooterState.None;

		Data.Bubble rainbowInfo = new Data.Bubble();
		rainbowInfo.t = (int)BubbleType.RainbowPaint;
		CreateItemShooter(rainbowInfo);

		shooterState = ShooterState.Stay;
		comboShooter.SetActive(true);
		itemReady.SetActive(true);
	}

	/// <summary>
	/// Spends the plain firing bubble and a move to add a fifth of comboCount to the gauge, so
	/// comboCount 50 adds 10. Returns false outside PLAY, with an item loaded, or when the gauge
	/// did not fill; returns true when it filled, or when it refused for the shooter, state or
	/// full-gauge reasons.
	/// </summary>
	public bool BallComboItem()
	{
		if(state != GAMESTATE.PLAY)
		{
			return false;
		}

		if(hasItemBubble)
		{
			return false;
		}

		if(shooter == null || shooter.bubbleInfo.t != 0)
		{
			//shooter does not exhaust.
			return true;
		}

		if(shooterState != ShooterState.Stay || ballChangeState != BallChangeState.None)
		{
			return true;
		}

		if(scoreInfo.popCount >= comboCount)
		{
			return true;
		}

		bool isCreateComboBall = false;

		float time = 0.3f;
		ballChangeState = BallChangeState.Change;
		scoreInfo.popCount = scoreInfo.popCount + (int)(comboCount * 0.2f);
		--remainCount;
		if(remainCount < 0)
		{
			remainCount = 0;
		}

		// Captured so listeners get this count even if remainCount changes during the tween.
		int _remainCount = remainCount;

		if(scoreInfo.popCount >= comboCount)
		{
			hasItemBubble = true;
			isCreateComboBall = true;
		}

		Vector3[] _path = new Vector3[3];
		_path[0] = shooter.transform.position;
		_path[2] = comboProgress.transform.position;
		_path[2].z = shooter.transform.position.z;
		_path[1] = (_path[0] + _path[2]) / 2f + new Vector3(0f, 1.5f, 0f);

		TweenParms parms = new TweenParms()
				.Prop("position", new PlugVector3Path(_path, PathType.Curve))
				.Ease(EaseType.Linear)
				.OnComplete(() =>
				{
					if(shooter != null)
					{
						shooter.StopTail();
						BMPool.Abandon(shooter.gameObject);
						shooter = null;
					}
					comboProgress.SetGauge(comboCount, scoreInfo.popCount);

					++moveCount;

					if(onRemainCount != null)
						onRemainCount(_remainCount);

					if(onMoveLeft != null)
						onMoveLeft(_remainCount);

					PlayAnimation("idle", true);
					// A full gauge keeps the swap lock through GenerateShooter(false, false) and
					// CoCreateComboShooter; otherwise the lock is released and endPump runs when
					// no moves remain, morphPump otherwise.
					if(scoreInfo.popCount >= comboCount)
					{
						GenerateShooter(false, false);
						StartCoroutine(CoCreateComboShooter());
					}
					else
					{
						ballChangeState = BallChangeState.None;

						if(remainCount <= 0)
						{
							Pump = endPump;
						}
						else
						{
							Pump = morphPump;
							GenerateShooter(false, true);
						}
					}
				})
			.OnStart(() =>
					{
						shooter.StartShooterComboTail();
					});
		HOTween.To(shooter.transform, time, parms);
		HOTween.To(shooter.transform, time, "localScale", new Vector3(0.5f, 0.5f, 0.5f));

		return isCreateComboBall;
	}

	/// <summary>
	/// Reports 0 when no firing bubble exists.
	/// </summary>
	public int CurrentBubbleType()
	{
		if(shooter == null)
		{
			return 0;
		}

		return shooter.bubbleInfo.t;
	}

	/// <summary>
	/// Maps finished one-shot bunny animations to the looping one that follows; bunny-pleasure02
	/// hands over only on its second loop.
	/// </summary>
	private void OnCompleteBunnyAnimator(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if(state.ToString().Equals("bunny-shoot-L"))
		{
			PlayAnimation("idle", true);
		}
		else if(state.ToString().Equals("bunny-shoot-R"))
		{
			PlayAnimation("idle", true);
		}
		else if(state.ToString().Equals("bunny-shoot-center"))
		{
			PlayAnimation("idle", true);
		}
		else if(state.ToString().Equals("bonus-time_start"))
		{
			PlayAnimation("bonus-time", true);
		}
		else if(state.ToString().Equals("bunny-pleasure02") && loopCount == 2)
		{
			PlayAnimation("bunny-idle", true);
		}
		else if(state.ToString().Equals("bunny-pleasure01"))
		{
			PlayAnimation("bunny-idle", true);
		}
		else if(state.ToString().Equals("bunny-swap"))
		{
			PlayAnimation("idle", true);
		}
	}

	/// <summary>
	/// Hides the aim dots and guide markers when aiming is shown, and returns the bunny to idle.
	/// </summary>
	public void SetAimDisable()
	{
		if(directions[0].activeSelf)
		{
			PlayAnimation("idle", true);
			DirectionActive(false);
			GuideAreaActive(false);
		}
	}
}
