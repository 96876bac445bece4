/*
 * Runs looping, scripted bubble-shooter demonstrations on a staggered-row board. PlayTutorial
 * starts a level coroutine by name. That coroutine rebuilds the board from tutorial data and moves
 * a hand sprite whose position stands in for the player's touch. Update is a state machine on
 * shooterState: Stay aims at the hand and draws dots and guide markers, Move fires the shooter
 * along movePaths, and Park bounces neighbours and resolves matches. Matches cascade through
 * GetMatchArea and recursive CoMatch coroutines, which share grid and _matchBubbles. Once that
 * list empties after a match pass, Drop releases bubbles that are no longer connected, and Init
 * returns every pooled object before each rebuild.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

/// <summary>
/// The board is an 8 by 8 array indexed [x, y], with y 0 as the top row. Even rows use columns 0–7.
/// Odd rows are shifted half a cell right and use columns 0–6, as the clamps in the aiming code
/// enforce.
/// </summary>
public class TutorialPuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// Pool of guide-dot objects. DirectionMove positions the first directionCount of them and
    /// DirectionActive shows them; the rest are hidden.
    /// </summary>
    public List<GameObject  > directions;
    /// <summary>
    /// Finger sprite. Besides showing the gesture, its world position is read as the touch point by
    /// MouseTouch and MouseTouchForTwinkleBomb, so tweening it steers the aim.
    /// </summary>
    public tk2dSprite       hand;
    /// <summary>
    /// Target point that carrot mission icons fly to in SetGetCarrotMission.
    /// </summary>
    public GameObject       missionPos;
    /// <summary>
    /// Drives Update: Stay aims every frame, Move fires, Park resolves the landing. Shoot,
    /// ShootForTwinkleBomb and Park set it to None first, so Move and Park each act on a single
    /// frame.
    /// </summary>
    private ShooterState    shooterState;
    /// <summary>
    /// Its y, less half a row, is the ceiling where dot drawing and path tracing stop.
    /// </summary>
    public Transform        top;
    /// <summary>
    /// Parent of bubbles and guide markers. PuzzleToWorld positions are local to it, and world
    /// points are turned into cells through its InverseTransformPoint.
    /// </summary>
    public GameObject       board;
    /// <summary>
    /// Board-local spawn points for shooters; shooterPosition2 is used only when playName is
    /// CoFairy.
    /// </summary>
    public GameObject       shooterPosition1;
    public GameObject       shooterPosition2;
    /// <summary>
    /// World y that dropped bubbles fall to; dropPosition2 is used only when playName is CoFairy.
    /// </summary>
    public GameObject       dropPosition1;
    public GameObject       dropPosition2;
    /// <summary>
    /// Gauge shown in CoLevel6. PlayTutorial hides it. When isComboable is set, matched bubbles fly
    /// to a point offset from it.
    /// </summary>
    public ComboProgress    comboProgress;

    /// <summary>
    /// Landing cell and world impact point of the current shot. SetDestPosition or
    /// MouseTouchForTwinkleBomb writes them; the shoot, bounce and guide code reads them.
    /// </summary>
    private ParkingStateInfo        parkingStateInfo                = new ParkingStateInfo();
    /// <summary>
    /// Clear-rule flags. isKillWolf changes how sparks and arrows treat wolves. PlayTutorial resets
    /// only isAllBurst, so flags that level coroutines set stay set for later plays on this
    /// component.
    /// </summary>
    private Data.ClearCondition     clearCondition                  = new Data.ClearCondition();
    /// <summary>
    /// Level data for the current shooter, picked by shooterIndex in NextShooter. DirectionActive
    /// chooses dot sprites from its type and colour.
    /// </summary>
    private Data.Bubble             shooterInfo;
    /// <summary>
    /// Number of guide dots DirectionMove placed before stopping at a bubble, the ceiling or the
    /// end of the pool. It is updated only when the aim changes.
    /// </summary>
    private int                     directionCount;
    /// <summary>
    /// Unit aim vector, kept in the upper half plane by SetShooterDirection. It also feeds
    /// SetDestPosition, the bubble-beam area and the beam animator's rotation.
    /// </summary>
    private Vector3                 shooterDirection;
    /// <summary>
    /// Last aim used to rebuild the path. Init zeroes it, so the first aim on a new board always
    /// differs and rebuilds.
    /// </summary>
    private Vector3                 prevShooterDirection;
    /// <summary>
    /// Phase of the marching-dot animation: it grows by 0.04 per frame and wraps to 0 once it
    /// passes 1.
    /// </summary>
    private float                   offset;
    /// <summary>
    /// Dove bubble used by CoAnimationDove. It is reused if already allocated and returned to the
    /// pool in Init.
    /// </summary>
    private BubbleHandler           leadTheDove                     = null;
    /// <summary>
    /// Target markers placed by ShowGuideArea, which reuses them by index and trims the list to the
    /// number of points needed.
    /// </summary>
    private List<GuideArea      >   guideAreas                      = new List<GuideArea>();
    private int                     shooterIndex;
    /// <summary>
    /// Palette for random colours in Create and ChangeMorphBubble. CoLevel90 replaces this list,
    /// and the replacement stays for later plays on this component.
    /// </summary>
    private List<int            >   colors                          = new List<int>{ 0, 1, 2, 3, 4 };
    /// <summary>
    /// Effect animators reparented under this object. CoWaitAnimation removes each one when it
    /// finishes, and Init returns any that are left.
    /// </summary>
    private List<Animator       >   animators                       = new List<Animator>();
    /// <summary>
    /// Set at the end of each CoMatch pass and cleared only by NextShooter and Init. While it holds
    /// and _matchBubbles is empty, Update calls Drop every frame.
    /// </summary>
    private bool                    isDropTime;
    /// <summary>
    /// Bubbles taken out of the grid that may still be animating. Init returns all of them to the
    /// pool on a rebuild.
    /// </summary>
    private List<GameObject     >   garbageBubble                   = new List<GameObject>();
    /// <summary>
    /// Effect objects are kept in these fields so Init can return them to the pool if a board is
    /// rebuilt while an effect is still running.
    /// </summary>
    private TwinkleBombPangHandler  twinkleBombPang                 = null;
    private BubbleBursterPangHandler bubbleBursterPang              = null;
    private LineBursterPangHandler  lineBursterPang                 = null;
    private Animator                airplaneAnimator                = null;
    private Animator                fairyAnimator                   = null;
    /// <summary>
    /// Dot sprite for each colour code 0–5. It is indexed directly by shooterInfo.c for normal
    /// shooters.
    /// </summary>
    private string[             ]   normalSpriteNames               = { "dots_guide-red", "dots_guide-green", "dots_guide-blue",
                                                                        "dots_guide-yellow", "dots_guide-violet", "dots_guide-orange" };
    /// <summary>
    /// Colour cycle for tornado dots. DirectionActive indexes it counting back from the end of the
    /// dot run.
    /// </summary>
    private string[             ]   rainbowSpriteNames              = { "dots_guide-red", "dots_guide-orange", "dots_guide-yellow",
                                                                        "dots_guide-green", "dots_guide-blue", "dots_guide-violet"    };
    /// <summary>
    /// World x of the left and right walls. These are the centres of the outermost even-row
    /// columns: board x minus and plus 3.5 with sizeX 1 and width 8.
    /// </summary>
    private float                   minX, maxX;

    /// <summary>
    /// Cell pitch: 1 unit between columns and 0.9 between rows. PuzzleToWorld and WorldToPuzzle
    /// must use the same pair to round-trip.
    /// </summary>
    private float                   sizeX                           = 1f;
    private float                   sizeY                           = 0.9f;
    /// <summary>
    /// Used as both the column count and the row count. grid is fixed at 8 by 8 and GetBubbles and
    /// GetAllBubbles hard-code 8, so all three must change together.
    /// </summary>
    private int                     width                           = 8;      
    /// <summary>
    /// Maps cell [x, y] to its bubble, with null for an empty cell. Matching and dropping clear
    /// cells as bubbles leave; Init replaces the whole array.
    /// </summary>
    private BubbleHandler[      ,]  grid                            = new BubbleHandler[8, 8];
    /// <summary>
    /// World points the shooter steps through, one per half row of travel. The last point is
    /// snapped to the exact centre of the landing cell.
    /// </summary>
    private List<Vector3        >   movePaths                       = new List<Vector3>();
    /// <summary>
    /// Bubbles still resolving. They are added when matched and removed in animation callbacks or
    /// when dropped; IsAllBubbleStable treats an empty list as the signal that drops may run.
    /// </summary>
    private List<BubbleHandler  >   _matchBubbles                   = new List<BubbleHandler>();

    /// <summary>
    /// Tutorial board, set by each level coroutine before GenerateBoard reads it.
    /// </summary>
    private Data.TutorialLevel      level;
    /// <summary>
    /// When true, destroyed bubbles fly to the gauge in CoChargeBooster instead of going straight
    /// back to the pool.
    /// </summary>
    private bool                    isComboable;
    /// <summary>
    /// Name of the running level coroutine. It also selects the fairy spawn point and drop line.
    /// </summary>
    private string                  playName;
    /// <summary>
    /// Bubble being aimed or in flight. After a normal shot it is also stored in grid, and
    /// NextShooter points this field at a new pooled bubble.
    /// </summary>
    private BubbleHandler           shooter;

    void Awake()
    {}

    /// <summary>
    /// Puts Update into the idle state until a level coroutine moves it to Stay.
    /// </summary>
    void OnEnable()
    {
        this.shooterState = ShooterState.None;
    }

    /// <summary>
    /// Resets per-play settings and starts the coroutine whose method name equals _playName, such
    /// as CoLevel1. The string overload of StartCoroutine looks the method up by name, so renaming
    /// a level method breaks the string its caller passes.
    /// </summary>
    public void PlayTutorial(string _playName)
    {
        this.shooterState = ShooterState.None;
        this.clearCondition.isAllBurst  = true;
        this.isComboable                = false;
        if(this.comboProgress != null)
        {
            this.comboProgress.gameObject.SetActive(false);
        }

        this.playName                   = _playName;
        this.transform.localScale       = Vector3.one;
        this.transform.localPosition    = new Vector3(0f, 0f, -1f);
        // With sizeX 1 and width 8 the walls land at board x minus and plus 3.5. They are computed
        // after the transform reset above, reading the board's current world x.
        this.minX                       = -(this.sizeX * this.width / 2f - this.sizeX / 2f) + this.board.transform.position.x;
        this.maxX                       = this.sizeX * this.width / 2f - this.sizeX / 2f + this.board.transform.position.x;
        this.StartCoroutine(this.playName);
    }

    /// <summary>
    /// Each level coroutine loops until OnDisable stops it. Every pass rebuilds the board, shows
    /// the hand at a start point, switches to Stay so Update aims at the hand, hides the hand and
    /// switches to Move to fire, then waits for the shot, matches and drops to play out.
    /// </summary>
    private IEnumerator CoLevel1()
    {
        // The index must exist in the loaded tutorial data; each level coroutine uses its own
        // fixed index.
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[0];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3( 1.5f,  0.0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            // From here on Update aims at the hand every frame, so this tween sweeps the guide
            // dots and target marker across the board.
            this.shooterState                   = ShooterState.Stay;
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3(-0.1f,  0f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            // Move makes the next Update fire along the path computed for the last aim. Dots and
            // markers are hidden at once so they do not trail the flying bubble.
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            // Time for the shot, matches and drops to finish before the next pass rebuilds the
            // board.
            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Same loop as CoLevel1, but the hand sweeps right and then back left. The aim passes over one
    /// path before settling on the final one.
    /// </summary>
    private IEnumerator CoLevel3()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[1];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.1f, -0.5f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            HOTween.To(hand.transform, 2.0f, "localPosition", new Vector3( 3.3f, -0.5f, -1f));
            // Waits 0.3 s longer than the 2 s tween, so the hand rests at the far point before
            // returning.
            yield return new WaitForSeconds(2.3f);
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3( 2.0f, -0.5f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Aim with a still hand: the shot goes wherever the hand's start point lies relative to the
    /// shooter.
    /// </summary>
    private IEnumerator CoLevel4()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[2];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.1f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// Switches the clear rule from clearing everything to the dove rule before looping. The flags
    /// stay set on the shared clearCondition.
    /// </summary>
    private IEnumerator CoLevel5()
    {
        // Only the flags for this rule are touched; isKillWolf is left as an earlier play set it.
        this.clearCondition.isAllBurst  = false;
        this.clearCondition.isLeadTheDove = true;
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[3];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.3f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Reuses the first tutorial board with combos on, so matched bubbles fly to the gauge. After
    /// the first shot it spawns the first shooter again, plays a tap with the hand, and flies that
    /// shooter into the gauge too.
    /// </summary>
    private IEnumerator CoLevel6()
    {
        this.isComboable    = true;
        this.level          = DataContainer<Data.Root>.Data.tutorialLevels[0];
        // comboProgress must be assigned for this level; this line and the gauge calls below do
        // not check it for null.
        this.comboProgress.gameObject.SetActive(true);
        while(true)
        {
            // The gauge is reset at the top of every pass, before the board is rebuilt.
            comboProgress.InitGauge(0);
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.spriteName                = "icn_finger_tap";
            this.hand.transform.localPosition   = new Vector3( -0.1f, 0.0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2.0f);

            // None keeps Update from aiming or firing the new shooter while the tap is shown.
            this.shooterState                   = ShooterState.None;
            // Resetting to -1 makes NextShooter load shooters[0] again instead of advancing, so
            // this level needs only one shooter entry.
            this.shooterIndex                   = -1;
            NextShooter();
            this.hand.transform.localPosition   = new Vector3(-2.74f, -1.55f, -3f);
            this.hand.gameObject.SetActive(true);
            // Switching sprites over 0.3, 0.2 and 0.3 s draws a press and release before the
            // shooter leaves.
            this.hand.spriteName                = "icn_finger";
            yield return new WaitForSeconds(0.3f);
            this.hand.spriteName                = "icn_finger_tap";
            yield return new WaitForSeconds(0.2f);
            this.hand.spriteName                = "icn_finger";
            yield return new WaitForSeconds(0.3f);
            this.hand.gameObject.SetActive(false);
            // Flies the current shooter to the gauge and pools it at the end. shooter stays null
            // until GenerateBoard calls NextShooter on the next pass.
            this.OnClickComboItem();
            yield return new WaitForSeconds(0.3f);

            comboProgress.SetGauge(10, 10);
            yield return new WaitForSeconds(2.0f);
        }
    }

    /// <summary>
    /// Flies the shooter along a three-point curve to a spot beside the gauge in 0.3 s while
    /// shrinking it to half size. The middle point is the midpoint raised by 1.5: from (0, -4) to
    /// (4, 2) it is (2, 0.5), which gives an arc.
    /// </summary>
    private void OnClickComboItem()
    {
        Vector3[] paths         = new Vector3[3];
        paths[0]                = this.shooter.transform.position;
        paths[2]                = this.comboProgress.transform.position + new Vector3(1.7f, 0.3f, 0f);
        // The end point takes the shooter's z so the whole path stays at one depth.
        paths[2].z              = this.shooter.transform.position.z;
        paths[1]                = (paths[0] * 1f + paths[2] * 1f) / 2f + new Vector3(0f, 1.5f, 0f);
        // The completion callback clears shooter, so code that runs after this tween finishes must
        // not read it.
        TweenParms posParms     = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved)).Ease(EaseType.Linear).OnComplete(()=> 
        {
            this.shooter.StopTail();
            BMPool.Abandon(shooter.gameObject);
            this.shooter            = null;
            comboProgress.SetGauge(10, 9);
        }).OnStart(()=>
        {
            this.shooter.StartShooterComboTail();
        });
        HOTween.To(this.shooter.transform, 0.3f, posParms);
        HOTween.To(this.shooter.transform, 0.3f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));
    }

    /// <summary>
    /// Two shots per pass. After the first settles, the state goes to None before NextShooter, so
    /// Update leaves the new shooter alone until it is aimed. level.shooters needs at least two
    /// entries.
    /// </summary>
    private IEnumerator CoLevel7()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[4];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3(0.2f, 0f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2.0f);

            // NextShooter also clears isDropTime, which stops the repeated Drop calls left over
            // from the first shot.
            this.shooterState                   = ShooterState.None;
            NextShooter();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3(0.1f, 0f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still at its start point.
    /// </summary>
    private IEnumerator CoLevel8()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[5];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.35f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// One shot with the hand held still; 2 s are allowed for the result.
    /// </summary>
    private IEnumerator CoLevel9()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[6];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.25f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Turns on the wolf rule, under which sparks and arrows hit the first wolf on the board. Two
    /// shots per pass: the hand sweeps left for the first and right for the second.
    /// </summary>
    private IEnumerator CoLevel10()
    {
        this.clearCondition.isAllBurst  = false;
        this.clearCondition.isKillWolf  = true;
        this.level                      = DataContainer<Data.Root>.Data.tutorialLevels[7];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            // Stay is set before the tween starts, so the dots follow the hand for the whole
            // second of travel.
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3(-0.9f, -0.8f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2.0f);

            this.shooterState                   = ShooterState.None;
            this.NextShooter();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            HOTween.To(hand.transform, 1.0f, "localPosition", new Vector3(1.3f, -0.8f, -1f));
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3.0f);
        }
    }

    /// <summary>
    /// With each rebuild the dove is placed at cell (2, 4). 0.5 s after firing it starts its flight
    /// out.
    /// </summary>
    private IEnumerator CoLevel12()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[8];
        while(true)
        {
            this.GenerateBoard();
            // Runs as a separate coroutine, so the dove set-up happens alongside the hand sequence
            // instead of delaying it.
            this.StartCoroutine(this.CoAnimationDove(true));

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3( 0.52f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(0.5f);
            // The flight, which lasts about 0.5 s, runs during the 2 s wait below.
            this.StartCoroutine(this.CoAnimationDove(false));
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still.
    /// </summary>
    private IEnumerator CoLevel17()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[9];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.5f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still.
    /// </summary>
    private IEnumerator CoLevel20()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[10];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.25f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still, just right of the shooter.
    /// </summary>
    private IEnumerator CoLevel25()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[11];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.05f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Twinkle-bomb level: the aim picks a cell instead of a direction. The hand is tweened through
    /// three board cells in world space while MouseTouchForTwinkleBomb tracks the cell under it.
    /// </summary>
    private IEnumerator CoLevel30()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[12];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;

            // A cell's board-local position plus the board's world position gives the hand's world
            // target. For example, cell (2, 2) lies at (-1.5, -1.8) from the board.
            Vector3 handPos = this.board.transform.position + this.PuzzleToWorld(new Point(2, 2));
            HOTween.To(hand.transform, 1.5f, "position", handPos);
            yield return new WaitForSeconds(1.5f);

            handPos = this.board.transform.position + this.PuzzleToWorld(new Point(5, 1));
            HOTween.To(hand.transform, 1.5f, "position", handPos);
            yield return new WaitForSeconds(1.5f);

            handPos = this.board.transform.position + this.PuzzleToWorld(new Point(4, 2));
            HOTween.To(hand.transform, 1.0f, "position", handPos);
            yield return new WaitForSeconds(1.5f);

            this.hand.gameObject.SetActive(false);
            // The path becomes a single point, the chosen cell's world position, which
            // ShootForTwinkleBomb tweens toward.
            this.movePaths.Clear();
            movePaths.Add(this.parkingStateInfo.destPosition);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    private IEnumerator CoLevel34()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[13];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, -0.8f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still, right of the shooter.
    /// </summary>
    private IEnumerator CoLevel41()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[14];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.95f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still.
    /// </summary>
    private IEnumerator CoLevel47()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[15];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still.
    /// </summary>
    private IEnumerator CoLevel55()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[16];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One shot with the hand held still.
    /// </summary>
    private IEnumerator CoLevel71()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[17];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Morph level. colors is narrowed to {1}, so Create gives every morph bubble colour 1. After
    /// the shot it becomes {3}, and ChangeMorphBubble recolours every morph bubble to 3.
    /// </summary>
    private IEnumerator CoLevel90()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[18];
        while(true)
        {
            // Set again each pass because the end of the previous pass left it at {3}.
            this.colors = new List<int>(){ 1 };

            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.1f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(0.5f);

            // Set before ChangeMorphBubble, which draws from this list.
            this.colors                         = new List<int>(){ 3 };
            this.ChangeMorphBubble();
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Two shots per pass with a still hand. Stay lasts 1 s on the second, which gives the dots
    /// time to settle on the new aim.
    /// </summary>
    private IEnumerator CoLevel115()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[19];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.5f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);

            this.shooterState                   = ShooterState.None;
            NextShooter();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3( 0.3f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            // The second aim is held for 1 s instead of the 0.5 s used for the first.
            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1f);
            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Two shots per pass from the same hand point. The second uses the next shooter entry, so its
    /// dots and area can differ.
    /// </summary>
    private IEnumerator CoLevel145()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[20];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.3f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);
            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);

            this.shooterState                   = ShooterState.None;
            NextShooter();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3( 0.3f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1f);
            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// After the first shot, rivet and rivetSpike bubbles start their spike change before the
    /// second shooter is aimed.
    /// </summary>
    private IEnumerator CoLevel175()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[21];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.3f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.5f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(0.5f);

            // Runs 0.5 s after firing, while the first shot may still be resolving.
            this.ChangeSpikeBubble();
            yield return new WaitForSeconds(1f);

            this.shooterState                   = ShooterState.None;
            this.NextShooter();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3( 0.3f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One bubble-burster shot with a 0.75 s aim hold.
    /// </summary>
    private IEnumerator CoBubbleBurster()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[22];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.25f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.75f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// One carrot-missile shot. The 3.5 s wait covers the missile's staggered delays, which reach
    /// 1.96 s in GetMatchArea.
    /// </summary>
    private IEnumerator CoCarrotMissile()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[23];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.13f, -1f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(0.75f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// One bubble-beam shot. Beams stop their dots at the first wall, and CoShoot keeps the beam at
    /// the spawn point.
    /// </summary>
    private IEnumerator CoBubbleBeam()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[24];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.25f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// One paper-plane shot. Its row delays in GetMatchArea start at 2.2 s, inside the 3.5 s wait.
    /// </summary>
    private IEnumerator CoPaperplane()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[25];
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(-0.25f, 0f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// Scales this object to 0.85 and raises it before looping. It then recomputes the wall x from
    /// the board's current world position; the CoFairy name also switches the spawn point and drop
    /// line.
    /// </summary>
    private IEnumerator CoFairy()
    {
        this.level  = DataContainer<Data.Root>.Data.tutorialLevels[26];
        this.transform.localScale       = new Vector3(0.85f, 0.85f, 1.0f);
        this.transform.localPosition    = new Vector3(0f, 0.7f, -1f);
        // Same formula as in PlayTutorial, re-read after the transform change above.
        this.minX                       = -(this.sizeX * this.width / 2f - this.sizeX / 2f) + this.board.transform.position.x;
        this.maxX                       = this.sizeX * this.width / 2f - this.sizeX / 2f + this.board.transform.position.x;
        while(true)
        {
            this.GenerateBoard();

            this.hand.gameObject.SetActive(true);
            this.hand.transform.localPosition   = new Vector3(0.2f, -2.7f, -1f);
            this.DirectionActive(false);
            yield return new WaitForSeconds(0.5f);

            this.shooterState                   = ShooterState.Stay;
            yield return new WaitForSeconds(1.0f);

            this.hand.gameObject.SetActive(false);
            this.shooterState                   = ShooterState.Move;
            this.DirectionActive(false);
            this.GuideAreaActive(false);
            yield return new WaitForSeconds(3.5f);
        }
    }

    /// <summary>
    /// Stops the level loop and any shot, match or effect coroutines. Pooled objects are not
    /// returned here; that waits for the next Init.
    /// </summary>
    void OnDisable()
    {
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Per-frame state machine. Stay and Move read shooter, so a level must have spawned one before
    /// leaving None.
    /// </summary>
    private void Update()
    { 
        if(this.shooterState == ShooterState.Stay)
        {
            // Twinkle bombs aim at a cell rather than along a direction, so they use a separate
            // touch method and a tween-based shot.
            if(this.shooter.bubbleInfo.t == (int)Data.BUBBLE_TYPE.twinkleBomb)
            {
                this.MouseTouchForTwinkleBomb();
            }
            else
            {
                this.MouseTouch();
            }
        }
        else if(this.shooterState == ShooterState.Move)
        {
            if(this.shooter.bubbleInfo.t == (int)Data.BUBBLE_TYPE.twinkleBomb)
            {
                this.ShootForTwinkleBomb();
            }
            else
            {
                this.Shoot();
            }
        }
        else if(this.shooterState == ShooterState.Park)
        {
            this.Park();
        }

        // Drops wait until no matched bubble is still resolving. isDropTime is not cleared here,
        // so Drop runs every frame until the next shooter or rebuild; bubbles already dropped are
        // out of the grid.
        if(this.isDropTime && this.IsAllBubbleStable())
        {
            this.Drop();
        }
    }

    /// <summary>
    /// Collects the bubbles no longer connected to an anchor and animates their fall. The total
    /// fall time passed back is ignored here.
    /// </summary>
    private void Drop()
    {
        List<BubbleHandler> dropBubbles   = this.GetUnlinkBubbles();
        // The callback is empty, so nothing waits for the fall to finish.
        this.StartCoroutine(this.CoDropBubble(dropBubbles, (_returnDropTime) =>
        {
        }));
    }

    /// <summary>
    /// Returns everything this board took from the pool and resets per-board state. grid is
    /// replaced only after its bubbles have been abandoned.
    /// </summary>
    public void Init()
    {
        for(int y = 0; y < this.width; y++)
        {
            for(int x = 0; x < this.width; x++)
            {
                // Cells of bubbles already matched or dropped are null here; those objects are
                // reached through garbageBubble instead.
                if(this.grid[x, y] != null)
                {
                    BMPool.Abandon(this.grid[x, y].gameObject);
                }
            }
        }

        for(int i = 0, cnt = this.animators.Count; i < cnt; i++)
        {
            if(this.animators[i] != null)
            {
                BMPool.Abandon(this.animators[i].gameObject);
            }
        }
        this.animators.Clear();

        for(int i = 0, cnt = this.garbageBubble.Count; i < cnt; i++)
        {
            if(this.garbageBubble[i] != null)
            {
                BMPool.Abandon(this.garbageBubble[i]);
            }
        }
        this.garbageBubble.Clear();


        if(this.shooter != null)
        {
            BMPool.Abandon(this.shooter.gameObject);
            this.shooter            = null;
        }

        if(this.leadTheDove != null)
        {
            BMPool.Abandon(this.leadTheDove.gameObject);
            this.leadTheDove        = null;
        }

        if(this.twinkleBombPang != null)
        {
            BMPool.Abandon(this.twinkleBombPang.gameObject);
            this.twinkleBombPang    = null;
        }

        if(this.bubbleBursterPang != null)
        {
            BMPool.Abandon(this.bubbleBursterPang.gameObject);
            this.bubbleBursterPang  = null;
        }

        if(this.lineBursterPang != null)
        {
            BMPool.Abandon(this.lineBursterPang.gameObject);
            this.lineBursterPang    = null;
        }

        if(this.airplaneAnimator != null)
        {
            BMPool.Abandon(this.airplaneAnimator.gameObject);
            this.airplaneAnimator   = null;
        }

        if(this.fairyAnimator != null)
        {
            BMPool.Abandon(this.fairyAnimator.gameObject);
            this.fairyAnimator      = null;
        }

        // A fresh array with every cell null.
        this.grid                       = new BubbleHandler[8, 8];
        this.prevShooterDirection       = Vector3.zero;
        this._matchBubbles.Clear();
        this.isDropTime                 = false;
        this.DirectionActive(false);
        this.GuideAreaActive(false);
    }

    /// <summary>
    /// Clears the previous board, places each level bubble, then spawns shooters[0]. The -1 index
    /// is raised to 0 by NextShooter.
    /// </summary>
    private void GenerateBoard()
    {
        this.Init();
        for(int i = 0; i < this.level.bubbles.Length; i++)
        {
            this.Create(this.level.bubbles[i]);
        }
        // Must be reset before NextShooter, which increments it first.
        this.shooterIndex               = -1;
        this.NextShooter();
    }

    /// <summary>
    /// Moves to the next shooter entry and spawns a fresh pooled bubble at the spawn point. It does
    /// not touch the previous shooter object. An index past the end of level.shooters throws.
    /// </summary>
    private void NextShooter()
    {
        // Clearing this stops Update's repeated Drop calls for the new turn.
        this.isDropTime         = false;
        this.shooterIndex++;
        this.shooterInfo        = this.level.shooters[this.shooterIndex];

        // Pooled bubble parented to the board; the spawn point below is board-local.
        this.shooter                = BMPool.GetItem<BubbleHandler>("Bubble", this.board.transform);
        if(this.playName.Equals("CoFairy"))
        {
            this.shooter.transform.localPosition    = this.shooterPosition2.transform.localPosition;
        }
        else
        {
            this.shooter.transform.localPosition    = this.shooterPosition1.transform.localPosition;
        }

        this.shooter.name                           = "shooter";
        this.shooter.SetData(this.shooterInfo, BubbleState.Stay);
        // Scale equals sizeX, the same as board bubbles.
        this.shooter.transform.localScale           = Vector3.one * this.sizeX;
    }

    /// <summary>
    /// Spawns one board bubble from level data into grid[x, y], resolving random colours first. The
    /// fields are copied into a new Data.Bubble, so the edits below go to that instance and not to
    /// the level's entry.
    /// </summary>
    private void Create(Data.Bubble bubble)
    {
        Data.Bubble bubbleInfo              = new Data.Bubble();
        bubbleInfo.x                        = bubble.x;
        bubbleInfo.y                        = bubble.y;
        bubbleInfo.c                        = bubble.c;
        bubbleInfo.t                        = bubble.t;
        
        Vector3 position                    = this.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
        position.z                          = 0f;

        // Type 11 becomes a normal two-colour bubble. The two colours are drawn without repeats
        // from a copy of this.colors and encoded as larger*10 + smaller, so colours 1 and 3 give
        // 31. The list needs at least two entries here.
        if(bubbleInfo.t == (int)Data.BUBBLE_TYPE.duoColor)
        {
            List<int> colors                = new List<int>(this.colors);
            int color1                      = colors[UnityEngine.Random.Range(0, colors.Count)];
            colors.Remove(color1);
            int color2                      = colors[UnityEngine.Random.Range(0, colors.Count)];
            if(color1 > color2)
            {
                bubbleInfo.c                = color1 * 10 + color2;
            }
            else
            {
                bubbleInfo.c                = color2 * 10 + color1;
            }

            bubbleInfo.t                    = (int)Data.BUBBLE_TYPE.normal;
        }
        else if(bubbleInfo.t == (int)Data.BUBBLE_TYPE.morph || bubbleInfo.c == 99)
        {
            bubbleInfo.c                    = this.colors[UnityEngine.Random.Range(0, this.colors.Count)];
        }

        BubbleHandler bubbleHandler             = BMPool.GetItem<BubbleHandler>("Bubble", this.board.transform);
        bubbleHandler.transform.localPosition   = position;
        if(bubbleInfo.t == (int)Data.BUBBLE_TYPE.wolf)
        {
            // Wolves sit 0.2 further along negative z than other bubbles.
            bubbleHandler.transform.localPosition   += Vector3.back * 0.2f;
        }
        bubbleHandler.name                      = "bubble[" + bubbleInfo.x + "," + bubbleInfo.y + "]";
        bubbleHandler.SetData(bubbleInfo, BubbleState.Stay);
        bubbleHandler.transform.localScale      = Vector3.one * this.sizeX;
        // A second entry with the same x and y overwrites the cell without returning the first
        // bubble to the pool.
        this.grid[bubbleInfo.x, bubbleInfo.y]   = bubbleHandler;
    }

    /// <summary>
    /// Maps the hand's position to a board cell, clamps it to the columns that row has, and stores
    /// it as the landing target; the preview shows the bomb's area. A point left of the board gives
    /// x -1, which becomes 0; on odd row 3 an x of 7 becomes 6.
    /// </summary>
    private void MouseTouchForTwinkleBomb()
    {
        Vector3 touchPos                        = hand.transform.position;
        Point puzzlePoint                       = this.WorldToPuzzle(board.transform.InverseTransformPoint(touchPos));
        if(puzzlePoint.x < 0)                   puzzlePoint.x       = 0;
        if(puzzlePoint.y < 0)                   puzzlePoint.y       = 0;
        // Even rows hold columns 0–7, odd rows 0–6.
        if(puzzlePoint.y % 2 == 0 && puzzlePoint.x > this.width - 1)
                                                puzzlePoint.x       = this.width - 1;
        if(puzzlePoint.y % 2 != 0 && puzzlePoint.x > this.width - 2)
                                                puzzlePoint.x       = this.width - 2;
        parkingStateInfo.destPoint              = puzzlePoint;
        // World target is the board position plus the cell's local offset, with no scale factor;
        // SetDestPosition multiplies by this transform's y scale instead.
        parkingStateInfo.destPosition           = this.board.transform.position + this.PuzzleToWorld(parkingStateInfo.destPoint);
        this.ShowGuideArea(puzzlePoint);
        this.GuideAreaActive(true);
    }

    /// <summary>
    /// Aims from the shooter toward the hand and redraws the dots. DirectionMove runs the heavier
    /// path trace only when the aim has changed.
    /// </summary>
    private void MouseTouch()
    {
        Vector3 touchPos                        = hand.transform.position;
        Vector3 shooterPos                      = this.shooter.transform.position;
        this.SetShooterDirection(touchPos, shooterPos);
        this.DirectionMove();
    }

    /// <summary>
    /// Shows or hides the first directionCount dots, choosing their sprite from the shooter's type.
    /// The dots past that count are hidden either way.
    /// </summary>
    private void DirectionActive(bool isActive)
    {
        for(int i = 0; i < this.directionCount; i++)
        {
            if(isActive)
            {
                if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.lineBurster)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-thunder";
                }
                else if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.carrotMissile)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire-cracker";
                }
                else if(this.shooter.bubbleInfo.t == (int)Data.BUBBLE_TYPE.paperplane)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire-cracker";
                }
                else if(this.shooter.bubbleInfo.t == (int)Data.BUBBLE_TYPE.fairy)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire-cracker";
                }
                else if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.bubbleBurster)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire";
                }
                else if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.bubbleBeam)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire";
                }
                else if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.twinkleBomb)
                {
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = "dots_guide-fire";
                }
                else if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.tornado)
                {
                    // Counts back from the last dot. With 10 dots, dot 0 gets index 10 % 6 = 4 and
                    // dot 9 gets index 1, so the last dot always shows the second name.
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = rainbowSpriteNames[Mathf.Abs(i - this.directionCount) % rainbowSpriteNames.Length];
                }
                else
                {
                    // Normal shooters index by colour code, which must be 0–5 here; any type not
                    // listed above gets the plain guide sprite.
                    this.directions[i].GetComponent<tk2dSprite>().spriteName  = this.shooterInfo.t == (int)Data.BUBBLE_TYPE.normal ? this.normalSpriteNames[this.shooterInfo.c] : "guide";
                }
            }
            this.directions[i].gameObject.SetActive(isActive);
        }

        // Hiding the dots past the count keeps a shorter path from leaving dots behind from a
        // longer one.
        for(int i = this.directionCount; i < this.directions.Count; i++)
        {
            this.directions[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the shooter-to-hand vector into a unit aim between 10° and 170° above horizontal. Hand
    /// 1 right and 1 above gives 45° and aim (0.707, 0.707, 0).
    /// </summary>
    private void SetShooterDirection(Vector3 touchPos, Vector3 startPos)
    {
        float angle                         = 180f / Mathf.PI * Mathf.Atan2(touchPos.y - startPos.y, touchPos.x - startPos.x);

        // Angles within 10° of either end of the horizontal, above or below, snap to 10 or 170.
        // For example, -5° becomes 10° and -175° becomes 170°.
        if(Mathf.Abs(angle) < 10f)          angle   = 10f;
        if(Mathf.Abs(angle) > 170f)         angle   = 170f;

        // Any other downward angle leaves shooterDirection as it was.
        if(angle < 0)                       return;

        shooterDirection                    = new Vector3(Mathf.Cos(Mathf.PI / 180f * angle), Mathf.Sin(Mathf.PI / 180f * angle), 0);
    }

    /// <summary>
    /// Traces the shot from the shooter in steps of half a row (0.45 units), reflecting off the
    /// side walls. It stops when a point reaches the ceiling or a step's midpoint lands on an
    /// occupied cell. Every point goes into movePaths and its clamped cell into pointList. At the
    /// end it backs up to the last empty cell and makes it the landing target.
    /// </summary>
    private void SetDestPosition()
    {
        // Starts 0.5 along +z from the shooter; finalZ then flattens every later point to z 0.
        Vector3 position                    = this.shooter.transform.position + Vector3.forward * 0.5f;
        float finalZ                        = 0f;
        Vector3 ray                         = shooterDirection;
        List<Point> pointList               = new List<Point>();
        movePaths.Clear();
        while(true)
        {
            // One half-row step along the current ray.
            Vector3 nextPosition            = position + ray * (sizeY * 0.5f);
            bool isEnd                      = false;

            // The ceiling test uses the current point, so the step that reaches it is still
            // recorded before the trace ends.
            if(this.top.position.y - sizeY * 0.5f <= position.y)
            {
                isEnd                       = true;
            }
            else
            {
                // Crossing points of this step with the vertical wall lines at minX and maxX. The
                // code treats a zero result as no crossing.
                Vector3 leftPosition        = Coordinate.GetIntersectPoint(position, nextPosition, new Vector3(minX, -100f, 0f), new Vector3(minX, 200f, 0f));
                Vector3 rightPosition       = Coordinate.GetIntersectPoint(position, nextPosition, new Vector3(maxX, -100f, 0f), new Vector3(maxX, 200f, 0f));
    
                // left
                if(position != leftPosition && leftPosition != Vector3.zero)
                {
                    if(this.IsCollidingBubble(position, nextPosition))
                    {
                        isEnd                       = true;
                    }
                    // The step is cut short at the wall, so the next step starts from the bounce
                    // point.
                    nextPosition                    = leftPosition;
                    // Reflecting about the x-axis normal flips the sign of x: (0.6, 0.8) becomes
                    // (-0.6, 0.8).
                    ray                             = Vector3.Reflect(ray, new Vector3(1f, 0f).normalized);
                }
                // right
                else if(position != rightPosition && rightPosition != Vector3.zero)
                {
                    if(this.IsCollidingBubble(position, nextPosition))
                    {
                        isEnd                       = true;
                    }
                    nextPosition                    = rightPosition;
                    ray                             = Vector3.Reflect(ray, new Vector3(1f, 0f).normalized);
                }

                if(this.IsCollidingBubble(position, nextPosition))
                {
                    isEnd                           = true;
                }
            }

            // z is flattened so that only x and y decide the cell.
            position            = nextPosition;
            position.z          = finalZ;
            Point point         = this.WorldToPuzzle(board.transform.InverseTransformPoint(position));
            // Clamped to the row's valid columns, as in MouseTouchForTwinkleBomb.
            if(point.x < 0)                         point.x         = 0;
            if(point.y < 0)                         point.y         = 0;
            if(point.y % 2 == 0 && point.x > this.width - 1)
                                                    point.x         = this.width - 1;
            if(point.y % 2 != 0 && point.x > this.width - 2)
                                                    point.x         = this.width - 2;
            pointList.Add(point);
            movePaths.Add(position);

            if(isEnd)
            {
                // Walking back from the last point, each occupied cell has its path point removed,
                // and the first empty cell becomes destPoint. The index works for both lists
                // because they grew together and removal happens from the end.
                for(int i = pointList.Count - 1; i >= 0; i--)
                {
                    if(this.Get(pointList[i]) == null)
                    {
                        parkingStateInfo.destPoint      = pointList[i];
                        break;
                    }
                    else
                    {
                        movePaths.RemoveAt(i);
                    }
                }
                // Impact point: half a row past the landing cell along the final ray, scaled by
                // this transform's y scale. BounceBubbles pushes neighbours away from it.
                parkingStateInfo.destPosition           = this.board.transform.position + this.transform.localScale.y * (this.PuzzleToWorld(parkingStateInfo.destPoint) + ray * (sizeY * 0.5f));
                // The last path point snaps to the exact cell centre so the bubble ends on the
                // grid.
                movePaths[movePaths.Count - 1]          = this.board.transform.position + this.transform.localScale.y * this.PuzzleToWorld(parkingStateInfo.destPoint);
                break;
            }
        }
    }

    /// <summary>
    /// Tests only the cell under the segment's midpoint, so the step length decides how finely
    /// contact is found: half a row in SetDestPosition and up to 2/3 of a unit in DirectionMove.
    /// </summary>
    public bool IsCollidingBubble(Vector3 startPos, Vector3 endPos)
    {
        Vector3 midPosition                             = (startPos + endPos) * 0.5f;
        Point p                                         = this.WorldToPuzzle(board.transform.InverseTransformPoint(midPosition));
        if(this.Get(p) != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Out-of-range points return null, so callers can pass neighbours of edge cells without
    /// checking them.
    /// </summary>
    private BubbleHandler Get(Point point)
    {
        if(point.x < 0 || point.y < 0 || point.x >= this.width || point.y >= this.width)
        {
            return null;
        }

        return this.grid[point.x, point.y];
    }

    /// <summary>
    /// Inverse of PuzzleToWorld for board-local points: the row comes from y, then the column from
    /// x, with odd rows shifted back half a cell. (-1.5, -1.8) gives row 2, column round(-1.5 +
    /// 3.5) = 2; (0, -0.9) gives row 1, column round(-0.5 + 3.5) = 3. Results can fall off the
    /// board, so callers clamp them or go through Get.
    /// </summary>
    private Point WorldToPuzzle(Vector3 position)
    {
        Point point         = new Point();
        point.y             = -(int)Mathf.Round(position.y / sizeY);
        if(point.y % 2 == 0)    point.x         = (int)Mathf.Round(position.x / sizeX + width / 2f - 0.5f);
        else                    point.x         = (int)Mathf.Round((position.x - sizeX / 2f) / sizeX + width / 2f - 0.5f);

        return point;
    }

    private Vector3 PuzzleToWorld(Point point)
    {
        return PuzzleToWorld(point.x, point.y);
    }
    
    /// <summary>
    /// Board-local centre of cell (x, y): rows step down 0.9 and odd rows shift right half a cell.
    /// (2, 2) gives (-1.5, -1.8, 0); (3, 1) gives (0, -0.9, 0).
    /// </summary>
    private Vector3 PuzzleToWorld(int x, int y)
    {
        Vector3 newPos                      = Vector3.zero;
        newPos.y                            = - (y * sizeY);
        if(y % 2 == 0)      newPos.x        = (x - width / 2f + 0.5f) * sizeX;
        else                newPos.x        = (x - width / 2f + 0.5f) * sizeX + sizeX / 2f;
        newPos.z                            = 0f;
        return newPos;
    }

    private List<BubbleHandler> GetNeighborBubbles(BubbleHandler bubble)
    {
        return GetNeighborBubbles(bubble.bubbleInfo.x, bubble.bubbleInfo.y);
    }

    /// <summary>
    /// Occupied neighbour cells as Coordinate.GetNeighborPoints lists them; Get skips empty and
    /// off-board cells.
    /// </summary>
    private List<BubbleHandler> GetNeighborBubbles(int x, int y)
    {
        List<BubbleHandler> result              = new List<BubbleHandler>();
        List<Point> points                      = Coordinate.GetNeighborPoints(new Point(x, y));
        for(int i = 0; i < points.Count; i++)
        {
            if(Get(points[i]) != null)
            {
                result.Add(Get(points[i]));
            }
        }
        return result;
    }

    /// <summary>
    /// Lays guide dots along the aim every frame, 2/3 unit apart and shifted by offset so they seem
    /// to march outward. A step that crosses a wall is retried from the bounce point for the same
    /// dot, shortened to the part left past the wall. Dots stop at a bubble, at the ceiling or when
    /// the pool runs out; bubble beams also stop at the first wall.
    /// </summary>
    private void DirectionMove()
    {
        // offset runs 0, 0.04, … up to just over 1 and then restarts.
        if(this.offset > 1)
        {
            this.offset                         = 0;
        }
        else
        {
            this.offset                         += 0.04f;
        }

        Vector3 direction                       = Vector3.Normalize(this.shooterDirection);
        // Dot spacing is two thirds of a unit.
        direction                               *= 2f / 3f;
        // offset slides the first dot up to about 0.7 units out along the aim; offset 0.5 starts
        // it 1/3 unit out.
        Vector3 startPosition                   = this.shooter.gameObject.transform.position + direction * this.offset + (Vector3.forward * 0.5f);
        bool reflect                            = false;
        bool topReached                         = false;

        float interval                          = 1f;
        int i                                   = 0;
        for(; i < this.directions.Count; i++)
        {
            Vector3 endPosition                 = startPosition + direction * interval;
            Vector3 prevEndPosition             = endPosition;
            Vector3 prevStartPosition           = startPosition;
            bool isReflect                      = false;
            // Once a dot would pass the ceiling, the loop ends without placing it.
            if(this.top.position.y - sizeY * 0.5f < endPosition.y)
            {
                topReached                      = true;
            }
            else
            {
                Vector3 leftPosition            = Coordinate.GetIntersectPoint(startPosition, endPosition, new Vector3(this.minX, -100f, 0f), new Vector3(this.minX, 200f, 0f));
                Vector3 rightPosition           = Coordinate.GetIntersectPoint(startPosition, endPosition, new Vector3(this.maxX, -100f, 0f), new Vector3(this.maxX, 200f, 0f));
    
                // left
                if(startPosition != leftPosition && leftPosition != Vector3.zero)
                {
                    // 벽이랑 겹치면
                    if(this.IsCollidingBubble(startPosition, endPosition))
                    {
                        break;
                    }
                    // 패러랠 라인이면
                    if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.bubbleBeam)
                    {
                        break;
                    }
                    // Continue from the wall crossing in the reflected direction; beams break out
                    // above instead of reflecting.
                    startPosition                   = leftPosition;
                    direction                       = Vector3.Reflect(direction, new Vector3(1f, 0f).normalized);
                    isReflect                       = true;
                    reflect                         = true;
                }
                // right
                else if(startPosition != rightPosition && rightPosition != Vector3.zero)
                {
                    // 벽이랑 겹치면
                    if(this.IsCollidingBubble(startPosition, endPosition))
                    {
                        break;
                    }

                    // 패러랠 라인이면
                    if(this.shooterInfo.t == (int)Data.BUBBLE_TYPE.bubbleBeam)
                    {
                        break;
                    }
                    startPosition                   = rightPosition;
                    direction                       = Vector3.Reflect(direction, new Vector3(1f, 0f).normalized);
                    isReflect                       = true;
                    reflect                         = true;
                }
            }

            // The bubble test runs on the unplaced segment, so the last dot shown is the one
            // before contact.
            if(this.IsCollidingBubble(startPosition, endPosition) || topReached)
            {
                break;
            }

            if(isReflect)
            {
                // Scales the next step to the fraction left past the wall. If the wall is hit 0.25
                // of the way into a full step, 0.75 remains.
                interval                            *= Vector2.Distance(prevEndPosition, startPosition) / Vector2.Distance(prevEndPosition, prevStartPosition);
                // The same dot index is placed on the next pass, along the reflected direction.
                i                                   -= 1;
            }
            else
            {
                // After a dot is placed, the step goes back to its full length.
                interval                            = 1f;
                this.directions[i].transform.position   = endPosition;
                startPosition                       = endPosition;
            }
        }

        // The dots above move every frame, but the path, count, markers and sprites are rebuilt
        // only when the aim has changed, using Unity's approximate Vector3 equality.
        if(this.shooterDirection == this.prevShooterDirection)
        {
            return;
        }
        this.prevShooterDirection           = this.shooterDirection;
        this.directionCount                 = i;
        
        this.SetDestPosition();
        ShowGuideArea(this.parkingStateInfo.destPoint);
        this.GuideAreaActive(true);
        this.DirectionActive(true);
    }

    /// <summary>
    /// Tweens the bomb along movePaths in 0.3 s. It then places the bomb at destPoint, pooling any
    /// bubble already in that cell, and switches to Park so matching runs on the next frame.
    /// </summary>
    private void ShootForTwinkleBomb()
    {
        float time                                          = 0.3f;

        // Set first so Update does not start a second tween on the next frame.
        this.shooterState                                   = ShooterState.None;
        TweenParms posParms                                 = new TweenParms().Prop("position", new PlugVector3Path(this.movePaths.ToArray(), PathType.Curved)).Ease(EaseType.Linear).OnComplete(()=> 
        {
            BMSoundHelper.Play("bubble_join", false, 1f);
            this.shooter.StopTail();
            Point destPoint                                 = this.parkingStateInfo.destPoint;
            BubbleHandler bubble                            = this.Get(destPoint);
            // Cell coordinates must be in bubbleInfo before Park, since matching and neighbour
            // lookups read them.
            shooter.bubbleInfo.x                            = destPoint.x;
            shooter.bubbleInfo.y                            = destPoint.y;
            if(bubble != null)
            {
                BMPool.Abandon(bubble.gameObject);
                this.grid[destPoint.x, destPoint.y]         = shooter;
                this.shooterState                           = ShooterState.Park;
            }
            else
            {
                this.grid[destPoint.x, destPoint.y]         = shooter;
                this.shooterState                           = ShooterState.Park;
            }
        }).OnStart(()=>
        {
            this.shooter.StartTail();
        });
        HOTween.To(this.shooter.transform, time, posParms);
    }

    /// <summary>
    /// Travel time is one path point per 1/60 s, so 30 points take 0.5 s. CoShoot does the motion.
    /// </summary>
    private void Shoot()
    {
        float time                                          = this.movePaths.Count / 60f;

        // None before the coroutine starts, so Update fires only once per Move.
        this.shooterState                                   = ShooterState.None;
        this.StartCoroutine(this.CoShoot(time));
    }

    /// <summary>
    /// A bubble beam stays at the spawn point and plays its animator, rotated to the aim, then
    /// parks after 1 s. Any other shooter jumps through each path point, pausing until the elapsed
    /// time reaches i × time / count, then is written into grid at destPoint and parks.
    /// </summary>
    private IEnumerator CoShoot(float time)
    {
        if(shooter.bubbleInfo.t == (int)Data.BUBBLE_TYPE.bubbleBeam)
        {
            Vector3 position            = this.shooter.transform.position;
            position.z                  -= 5f;
            Animator animator           = this.shooter.GetAnimator();
            // Reparented under this object and tracked in animators, so CoWaitAnimation or Init
            // can return it.
            animator.transform.parent   = this.transform;
            animator.transform.position = position;
            animator.Play("play");
            this.animators.Add(animator);
            StartCoroutine(CoWaitAnimation(animator));
            
            yield return new WaitForSeconds(1f);
            shooterState                = ShooterState.Park;
            // Rotation is measured from straight up: aim (0, 1) gives 90 − 90 = 0°, and an aim at
            // 45° gives −45°.
            float angle                 = 180f / Mathf.PI * Mathf.Atan2(shooterDirection.y, shooterDirection.x) - 90f;
            animator.transform.localRotation    = Quaternion.Euler(0f, 0f, angle);
        }
        else
        {
            // Each point's share of the total; 1/60 s with the time Shoot passes.
            float intervalTime                              = time / movePaths.Count;
            float addedTime                                 = 0f;

            this.shooter.StartTail();
            for(int i = 0, cnt = movePaths.Count; i < cnt; i++)
            {
                this.shooter.transform.position             = movePaths[i];
                // Pacing follows elapsed time, not frames: at 30 fps about two path points are
                // passed per frame, and only the last is seen.
                while(addedTime < intervalTime * i)
                {
                    yield return null;
                    addedTime                               += Time.deltaTime;
                }
            }
            this.shooter.StopTail();

            // The shooter joins the board here; Park on the next frame reads this cell and
            // bubbleInfo.
            grid[parkingStateInfo.destPoint.x, parkingStateInfo.destPoint.y]    = shooter;
            this.shooter.bubbleInfo.x                       = parkingStateInfo.destPoint.x;
            this.shooter.bubbleInfo.y                       = parkingStateInfo.destPoint.y;
            this.shooterState                               = ShooterState.Park;
        }
    }

    /// <summary>
    /// Waits at least one frame, then until AnimatorIsPlaying reports false, and returns the
    /// animator's object to the pool. The airplane and fairy animators are not in animators, so the
    /// Contains check lets them through.
    /// </summary>
    private IEnumerator CoWaitAnimation(Animator animator)
    {
        do
        {
            yield return null;
        }while(AnimatorIsPlaying(animator));

        if(this.animators.Contains(animator))
        {
            this.animators.Remove(animator);
        }
        BMPool.Abandon(animator.gameObject);
    }

    /// <summary>
    /// Compares the current state's length with its normalizedTime on layer 0; a null animator
    /// counts as finished.
    /// </summary>
    private bool AnimatorIsPlaying(Animator animator)
    {
        return animator != null && animator.GetCurrentAnimatorStateInfo(0).length > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    /// <summary>
    /// Runs once per landing, because None is set before the neighbours are bounced and the shot is
    /// matched.
    /// </summary>
    private void Park()
    {
        this.shooterState               = ShooterState.None;
        this.BounceBubbles();
        this.Match();
    }

    /// <summary>
    /// Decides what the landed shooter sets off. A colour group of three or more, or a shooter that
    /// is destroyable but not colour-based, gets its full area from GetMatchArea. Neighbours of
    /// that special kind join the first step, so landing next to one triggers it even without a
    /// colour match. A failed shot next to a spike, rivetSpike or updown bubble destroys the
    /// shooter.
    /// </summary>
    private void Match()
    {
        List<BubbleHandler> matchBubbles                                    = new List<BubbleHandler>();
        List<List<BubbleHandler>> nextMatchBubbles                          = new List<List<BubbleHandler>>();
        // Step 0 exists before any area is computed, so special neighbours can be added to it
        // either way.
        nextMatchBubbles.Add(new List<BubbleHandler>());

        bool isMatch                                                        = this.IsMatchable(shooter);
        // && binds tighter than ||, so this reads: isMatch, or (not a colour type and
        // destroyable).
        if(isMatch || !IsColorType(shooter.bubbleInfo.t) && IsDestroyType(shooter.bubbleInfo.t))
        {
            nextMatchBubbles                                                = GetMatchArea(shooter, shooter.bubbleInfo.c, 0f, true);
        }

        // Neighbours are read after the shooter has been placed at its landing cell.
        List<BubbleHandler> neighborBubbles                                 = GetNeighborBubbles(shooter);
        for(int i = 0; i < neighborBubbles.Count; i++)
        {
            if(!IsColorType(neighborBubbles[i].bubbleInfo.t) && IsDestroyType(neighborBubbles[i].bubbleInfo.t))
            {
                nextMatchBubbles[0].Add(neighborBubbles[i]);
                if(!this._matchBubbles.Contains(neighborBubbles[i]))
                {
                    this._matchBubbles.Add(neighborBubbles[i]);
                }
            }

            // Spike state marks the shooter, so CoSpikeBubble starts at most once even with
            // several spike neighbours.
            if(!isMatch && IsSpikeBubble(neighborBubbles[i].bubbleInfo.t) && shooter != null && shooter.state == BubbleState.Stay)
            {
                this.shooter.state                                          = BubbleState.Spike;
                this.StartCoroutine(CoSpikeBubble());
            }
        }

        int num                                                             = 0;
        for(int i = 0, cnt = nextMatchBubbles.Count; i < cnt; i++)
        {
            // Adds the outer count on each pass, so num is positive whenever there is at least one
            // step list, including the empty step 0 made above.
            num                                                             += nextMatchBubbles.Count;
        }

        if(num > 0)
        {
            StartCoroutine(CoMatch(shooter, nextMatchBubbles, 0, 0f, matchBubbles, isMatch));
        }
    }

    /// <summary>
    /// Resolves one wave of matched bubbles, grouped by step. matchBubbles is shared by every wave
    /// of a shot, so a bubble reached twice is handled once. Special bubbles leave the grid, play
    /// their effect after effectTime and start a wave from their own area. Plain bubbles either
    /// take a hit and stay (two-colour, updown, ice, white) or are cleared and animated out.
    /// </summary>
    private IEnumerator CoMatch(BubbleHandler hitBubble, List<List<BubbleHandler>> nextMatchBubbles, int soundIndex, float offsetTime, List<BubbleHandler> matchBubbles, bool isColorMatch)
    {
        bool isDestroy                                                      = true;
        // Raised per wave and passed to the match animations; a chained wave gets the next number.
        soundIndex ++;

        for(int i = 0, cnt = nextMatchBubbles.Count; i < cnt; i++)
        {
            List<BubbleHandler> whiteBubbles                                = new List<BubbleHandler>();
            for(int j = 0, cnt2 = nextMatchBubbles[i].Count; j < cnt2; j++)
            {
                // Skipping bubbles already handled also drops repeats inside one area, such as a
                // burster listed twice.
                if(matchBubbles.Contains(nextMatchBubbles[i][j]))
                {
                    continue;
                }
                matchBubbles.Add(nextMatchBubbles[i][j]);

                int x                                                       = nextMatchBubbles[i][j].bubbleInfo.x;
                int y                                                       = nextMatchBubbles[i][j].bubbleInfo.y;
                if(IsSpecialBubble(nextMatchBubbles[i][j].bubbleInfo.t))
                {
                    // A bubble beam keeps its grid cell at this point; other special types are
                    // removed from the board at once.
                    if(nextMatchBubbles[i][j].bubbleInfo.t != (int)Data.BUBBLE_TYPE.bubbleBeam)
                    {
                        this.grid[x, y]                                     = null;
                        this.garbageBubble.Add(nextMatchBubbles[i][j].gameObject);
                    }

                    this.StartCoroutine(this.CoSpecialBubble(nextMatchBubbles[i][j].effectTime, nextMatchBubbles[i][j]));
                    this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationSpecialMatch(nextMatchBubbles[i][j].effectTime, new Point(x, y), false, (handler, _score) =>
                    {
                        if(_matchBubbles.Contains(handler))
                        {
                            _matchBubbles.Remove(handler);
                        }

                        if(handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    }));
                    
                    if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.spark)
                    {
                        this.StartCoroutine(this.CoSparkBubble(nextMatchBubbles[i][j], matchBubbles));
                    }
                    else
                    {
                        List<List<BubbleHandler>> nextMatchBubbles2     = new List<List<BubbleHandler>>();
                        if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.carrotMissile)
                        {
                            // The chained area uses colour -1 and starts at the special bubble's
                            // effectTime. Every type but the carrot missile adds 0.3 s, so its
                            // wave follows the effect's start.
                            nextMatchBubbles2                           = this.GetMatchArea(nextMatchBubbles[i][j], -1, nextMatchBubbles[i][j].effectTime, true);
                        }
                        else
                        {
                            nextMatchBubbles2                           = this.GetMatchArea(nextMatchBubbles[i][j], -1, nextMatchBubbles[i][j].effectTime + 0.3f, true);
                        }
                        // Recursion: the chained wave runs as its own coroutine and shares
                        // matchBubbles.
                        this.StartCoroutine(this.CoMatch(nextMatchBubbles[i][j], nextMatchBubbles2, soundIndex, nextMatchBubbles[i][j].effectTime, matchBubbles, isColorMatch));
                    }
                }
                else
                {
                    isDestroy                                               = true;
                    // Two-colour bubbles (code above 9) are hit, not destroyed. They are removed
                    // from both lists so they can match again, put back to Stay, and animated with
                    // the hitting bubble's colour.
                    if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.normal && nextMatchBubbles[i][j].bubbleInfo.c > 9)
                    {
                        isDestroy                                           = false;

                        if(_matchBubbles.Contains(nextMatchBubbles[i][j]))
                        {
                            _matchBubbles.Remove(nextMatchBubbles[i][j]);
                        }
                        matchBubbles.Remove(nextMatchBubbles[i][j]);
                        nextMatchBubbles[i][j].state                        = BubbleState.Stay;
                        this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationDuoMatch((BubbleType)hitBubble.bubbleInfo.t, nextMatchBubbles[i][j].effectTime, new Point(x, y), soundIndex, false, hitBubble.bubbleInfo.c, (handler, _score) =>
                        {
                            if(_matchBubbles.Contains(handler))
                            {
                                _matchBubbles.Remove(handler);
                            }
                        }));
                    }

                    // Neighbouring normal bubbles that are not already matching are repainted from
                    // colours 0–4 at this bubble's effect time.
                    if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.indestructible)
                    {
                        List<Point> points                                  = Coordinate.GetNeighborPoints(new Point(x, y));
                        List<int> colors                                    = new List<int>(){ 0, 1, 2, 3, 4 };
                        for(int k = 0; k < points.Count; k++)
                        {
                            BubbleHandler bubble                            = Get(points[k]);
                            if(bubble == null || bubble.bubbleInfo.t != (int)Data.BUBBLE_TYPE.normal || bubble.state == BubbleState.Match)
                            {
                                continue;
                            }
                            this.StartCoroutine(bubble.CoChangePaintBubble(nextMatchBubbles[i][j].effectTime, colors));
                        }
                    }
                    else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.updown)
                    {
                        isDestroy                                           = false;
                        // A non-special hit on an updown bubble with a count above 0 lowers the
                        // count by one and leaves it in place, so 2 becomes 1. A special hit, or a
                        // count of 0, removes it with the stone animation.
                        if(!IsSpecialBubble(hitBubble.bubbleInfo.t) && nextMatchBubbles[i][j].bubbleInfo.c > 0)
                        {
                            Data.Bubble bubbleInfo                          = nextMatchBubbles[i][j].bubbleInfo;
                            bubbleInfo.c                                    = bubbleInfo.c - 1;

                            if(_matchBubbles.Contains(nextMatchBubbles[i][j]))
                            {
                                _matchBubbles.Remove(nextMatchBubbles[i][j]);
                            }
                            matchBubbles.Remove(nextMatchBubbles[i][j]);
                            nextMatchBubbles[i][j].SetData(bubbleInfo, BubbleState.Stone);
                        }
                        else
                        {
                            this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationStone(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, false, (handler, _score) =>
                            {
                                if(_matchBubbles.Contains(handler))
                                {
                                    _matchBubbles.Remove(handler);
                                }
                                if(handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                            this.grid[x, y]                                 = null;
                            this.garbageBubble.Add(nextMatchBubbles[i][j].gameObject);
                        }
                    }
                    else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.ice)
                    {
                        // A non-special hit turns ice into a normal bubble in place; a special hit
                        // removes it with the ice animation.
                        isDestroy                                           = false;
                        if(!IsSpecialBubble(hitBubble.bubbleInfo.t))
                        {
                            Data.Bubble bubbleInfo                          = nextMatchBubbles[i][j].bubbleInfo;
                            bubbleInfo.t                                    = (int)Data.BUBBLE_TYPE.normal;

                            if(_matchBubbles.Contains(nextMatchBubbles[i][j]))
                            {
                                _matchBubbles.Remove(nextMatchBubbles[i][j]);
                            }
                            matchBubbles.Remove(nextMatchBubbles[i][j]);
                            nextMatchBubbles[i][j].SetData(bubbleInfo, BubbleState.Ice);
                        }
                        else
                        {
                            this.grid[x, y]                                 = null;
                            this.garbageBubble.Add(nextMatchBubbles[i][j].gameObject);
                            this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationIce(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, false, (handler, _score) =>
                            {
                                if(_matchBubbles.Contains(handler))
                                {
                                    _matchBubbles.Remove(handler);
                                }
                                if(handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                        }
                    }
                    else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.whiteNormal)
                    {
                        if(_matchBubbles.Contains(nextMatchBubbles[i][j]))
                        {
                            _matchBubbles.Remove(nextMatchBubbles[i][j]);
                        }

                        // Only a normal hitting bubble turns a white bubble into its colour;
                        // otherwise isDestroy stays true and the white bubble is cleared below.
                        if(hitBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.normal)
                        {
                            nextMatchBubbles[i][j].state                    = BubbleState.White;
                            whiteBubbles.Add(nextMatchBubbles[i][j]);
                            isDestroy                                       = false;
                            this.SetWhiteBubble(nextMatchBubbles[i][j], hitBubble);
                        }
                    }
                    else if(nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.iron || 
                        nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.spike || 
                        nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.rivetSpike || 
                        nextMatchBubbles[i][j].bubbleInfo.t == (int)Data.BUBBLE_TYPE.rivet)
                    {
                        // These types play the iron animation and leave the grid. isDestroy is
                        // still true, so the common path below runs for them too.
                        this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationIron(nextMatchBubbles[i][j].effectTime, new Point(x, y), 1, false, (handler, _score) =>
                        {
                            if(_matchBubbles.Contains(handler))
                            {
                                _matchBubbles.Remove(handler);
                            }
                            if(handler != null)
                            {
                                BMPool.Abandon(handler.gameObject);
                            }
                        }));
                        this.grid[x, y]                                     = null;
                        this.garbageBubble.Add(nextMatchBubbles[i][j].gameObject);
                    }

                    if(isDestroy)
                    {
                        this.grid[x, y]                                     = null;
                        this.garbageBubble.Add(nextMatchBubbles[i][j].gameObject);
                    }
                    else
                    {
                        // Bubbles that stay on the board skip the common match animation.
                        continue;
                    }

                    // Common removal. The callback turns plants into sparks and carrots into
                    // mission icons and stops tracking the bubble. It then either flies the bubble
                    // to the gauge or returns it to the pool.
                    this.StartCoroutine(nextMatchBubbles[i][j].CoAnimationMatch((BubbleType)hitBubble.bubbleInfo.t, nextMatchBubbles[i][j].effectTime, soundIndex, false, (handler, _score) =>
                    {
                        if(handler.bubbleInfo.t == (int)Data.BUBBLE_TYPE.plant)
                        {
                            this.StartCoroutine(CoSparkBubble(handler, matchBubbles));
                        }
                        else if(handler.bubbleInfo.t == (int)Data.BUBBLE_TYPE.carrot)
                        {
                            SetGetCarrotMission(handler);
                        }

                        if(this._matchBubbles.Contains(handler))
                        {
                            this._matchBubbles.Remove(handler);
                        }

                        if(this.isComboable)
                        {
                            this.StartCoroutine(this.CoChargeBooster(handler));
                        }
                        else if(handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    }));
                }
            }
        }
        // Set once every bubble in the wave has been started, not when they finish; Update still
        // waits for _matchBubbles to empty before dropping.
        this.isDropTime             = true;
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Brings a removed bubble back as a Stay bubble with a tail and moves it over 0.5 s to a point
    /// beside the gauge while halving its scale. It then updates the gauge and returns the bubble
    /// to the pool.
    /// </summary>
    private IEnumerator CoChargeBooster(BubbleHandler handler)
    {
        BMSoundHelper.Play("15_charging booster bubble", false, 1f);

        // Reapplying its own data with Stay clears the match state before it flies.
        handler.SetData(handler.bubbleInfo, BubbleState.Stay);
        handler.StartComboTail();
        Vector3 position                = this.comboProgress.transform.position + new Vector3(1.7f, 0.3f, -10f);
        HOTween.To(handler.transform, 0.5f, "position", position);
        HOTween.To(handler.transform, 0.5f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));
        yield return new WaitForSeconds(0.5f);
        this.comboProgress.SetGauge(10, 3);
        handler.StopComboTail();

        if(handler != null)
        {
            BMPool.Abandon(handler.gameObject);
        }
    }

    /// <summary>
    /// Creates a carrot icon at the bubble and flies it to missionPos on a curve with a random dip.
    /// Over a 0.9–1.1 s flight it grows to 3× in the first half and shrinks back to 1× in the
    /// second. At the end the icon is destroyed, not pooled.
    /// </summary>
    public void SetGetCarrotMission(BubbleHandler bubble)
    {
        MissionIconHandler missionIcon      = Widget.Create<MissionIconHandler>();
        missionIcon.transform.parent        = transform;
        missionIcon.transform.position      = bubble.transform.position;
        missionIcon.transform.localScale    = Vector3.one * sizeX;
        missionIcon.name                    = "missionIcon";

        Vector3 bigSize                    = Vector3.one * 3f;
        BMSoundHelper.Play("48_mission carrot", false, 1f);
        missionIcon.sprite.spriteName       = "bbl_carrot";

        // 이펙트넣기
        Vector3[] paths                     = new Vector3[3];
        Vector3 startPosition               = bubble.transform.position + Vector3.back * 10;
        Vector3 endPosition                 = missionPos.transform.position + Vector3.back * 10;
        paths[0]                            = startPosition;
        // Middle point: up to 2 units either side of the start and 2 below it, so the icon swings
        // down first.
        paths[1]                            = new Vector3(UnityEngine.Random.Range(startPosition.x - 2f, startPosition.x + 2), startPosition.y - 2, startPosition.z) + Vector3.back * 10;
        paths[2]                            = endPosition;
        Sequence mySequence                 = new Sequence(new SequenceParms());
        TweenParms posParms                 = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved)).Ease(EaseType.EaseInOutSine).OnComplete(()=> 
        {
            if(missionIcon != null)
            {
                Destroy(missionIcon.gameObject);
            }
        });
        // One random duration is shared by the scale and path tweens, so the icon lands at normal
        // size.
        float duration                      = UnityEngine.Random.Range(0.9f, 1.1f);
        mySequence.Insert(0, HOTween.To(missionIcon.transform, duration / 2f, new TweenParms().Prop("localScale", bigSize)));
        mySequence.Insert(duration / 2f, HOTween.To(missionIcon.transform, duration / 2f, new TweenParms().Prop("localScale", Vector3.one)));
        // 이속
        mySequence.Insert(0, HOTween.To(missionIcon.transform, duration, posParms));
        mySequence.Play();
    }

    /// <summary>
    /// Turns a white bubble into a normal bubble of the hitting bubble's colour through its white
    /// animation. The callback does nothing, so the bubble stays on the board.
    /// </summary>
    private void SetWhiteBubble(BubbleHandler whiteBubble, BubbleHandler hitBubble)
    {
        Data.Bubble bubbleInfo              = whiteBubble.bubbleInfo;
        bubbleInfo.t                        = (int)Data.BUBBLE_TYPE.normal;
        bubbleInfo.c                        = hitBubble.bubbleInfo.c;
        this.StartCoroutine(whiteBubble.CoAnimationWhite(whiteBubble.effectTime, bubbleInfo, false, (handler, _score) =>
        {
            return;
        }));
    }

    /// <summary>
    /// Sends the bubble's sparks out along curved paths. Under the wolf rule every spark flies to
    /// the first wolf found, which takes damage after 1 s. Otherwise each spark picks a random
    /// resting bubble, and 1 s later each target starts a colour wave of its own.
    /// </summary>
    private IEnumerator CoSparkBubble(BubbleHandler sparkBubble, List<BubbleHandler> matchBubbles)
    {
        GameObject[] sparks             = sparkBubble.GetSpark();
        if(sparks == null)
        {
            Debug.LogError("Error : sparkCount is null " + sparkBubble.bubbleInfo.x + ","+ sparkBubble.bubbleInfo.y);
            yield break;
        }

        int sparkCount                  = sparks.Length;
        for(int i = 0; i < sparkCount; i++)
        {
            // Reparented to the bubble's parent, so they keep flying after the bubble goes back to
            // the pool.
            sparks[i].transform.parent  = sparkBubble.transform.parent;
        }

        if(this.clearCondition.isKillWolf)
        {
            // At least one wolf must be on the board here.
            List<BubbleHandler> bubbles = this.GetBubbles((int)Data.BUBBLE_TYPE.wolf);
            for(int i = 0; i < sparkCount; i++)
            {
                Vector3[] paths             = new Vector3[4];
                Vector3 pos0                = sparks[i].transform.position;
                pos0.z                      = -10;
                Vector3 pos4                = bubbles[0].transform.position;
                pos4.z                      = -10;
                // Control points sit at one and two thirds of the way, each jittered up to 2 units
                // in x. From (0, 0) to (3, 6) they are about (1, 2) and (2, 4).
                Vector3 pos2                = (pos0 * 2f + pos4 * 1f) / 3f;
                pos2.x                      += UnityEngine.Random.Range(this.sizeX * -2, this.sizeX * 2);
                Vector3 pos3                = (pos0 * 1f + pos4 * 2f) / 3f;
                pos3.x                      += UnityEngine.Random.Range(this.sizeX * -2, this.sizeX * 2);
                paths[0]                    = pos0;
                paths[1]                    = pos2;
                paths[2]                    = pos3;
                paths[3]                    = pos4;
                TweenParms posParms         = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved)).Ease(EaseType.EaseOutQuad);
                HOTween.To(sparks[i].transform, 1.0f, posParms);
            }
            // The wolf stays in _matchBubbles until 1.5 s after launch, which holds off drops
            // while it is hit.
            if(!this._matchBubbles.Contains(bubbles[0]))
            {
                this._matchBubbles.Add(bubbles[0]);
            }
            yield return new WaitForSeconds(1f);
            bubbles[0].WolfDamage();
            yield return new WaitForSeconds(0.5f);

            if(this._matchBubbles.Contains(bubbles[0]))
            {
                this._matchBubbles.Remove(bubbles[0]);
            }

            for(int i = 0; i < sparkCount; i++)
            {
                BMPool.Abandon(sparks[i]);
            }
        }
        else
        {
            List<BubbleHandler> hitBubbles  = new List<BubbleHandler>();
            Dictionary<BubbleHandler, List<List<BubbleHandler>>> nextMatchBubbles   = new Dictionary<BubbleHandler, List<List<BubbleHandler>>>();
            for(int i = 0; i < sparkCount; i++)
            {
                List<BubbleHandler> allBubble   = this.GetAllBubbles();
                if(allBubble.Count == 0)
                {
                    BMPool.Abandon(sparks[i]);
                    continue;
                }

                // GetAllBubbles returns only Stay bubbles, and SetState marks the target's whole
                // area, including the target, as SparkMatch. Later sparks therefore cannot pick
                // the same bubble, and the dictionary key stays unique.
                BubbleHandler hitBubble         = allBubble[UnityEngine.Random.Range(0, allBubble.Count)];
                hitBubbles.Add(hitBubble);
                nextMatchBubbles.Add(hitBubble, this.GetMatchArea(hitBubble, hitBubble.bubbleInfo.c, 0f, true));
                SetState(nextMatchBubbles[hitBubble], BubbleState.SparkMatch);

                Vector3[] paths                 = new Vector3[4];
                Vector3 pos0                    = sparks[i].transform.position;
                pos0.z                          = -10;
                Vector3 pos4                    = hitBubble.transform.position;
                pos4.z                          = -10;
                Vector3 pos2                    = (pos0 * 2f + pos4 * 1f) / 3f;
                pos2.x                          += UnityEngine.Random.Range(this.sizeX * -2, this.sizeX * 2);
                Vector3 pos3                    = (pos0 * 1f + pos4 * 2f) / 3f;
                pos3.x                          += UnityEngine.Random.Range(this.sizeX * -2, this.sizeX * 2);
                paths[0]                        = pos0;
                paths[1]                        = pos2;
                paths[2]                        = pos3;
                paths[3]                        = pos4;
                TweenParms posParms             = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved)).Ease(EaseType.EaseOutQuad);
                HOTween.To(sparks[i].transform, 1.0f, posParms);
            }

            yield return new WaitForSeconds(1.0f);
            for(int i = 0; i < sparkCount; i++)
            {
                BMPool.Abandon(sparks[i]);
            }

            for(int i = 0; i < hitBubbles.Count; i++)
            {
                // Each spark target runs its own wave, with sound index 0 and isColorMatch false.
                StartCoroutine(CoMatch(hitBubbles[i], nextMatchBubbles[hitBubbles[i]], 0, 0f, matchBubbles, false));
            }
        }
    }

    /// <summary>
    /// Returns the bubbles an effect or match reaches, as a list of steps with the source in step
    /// 0. Each special type sets its own state and effectTime on the source and on every target,
    /// skipping wolf-type bubbles. Colour bubbles fall through to a flood fill by matchColor. Every
    /// returned bubble is also added to _matchBubbles, which holds off drops until its animation
    /// finishes.
    /// </summary>
    private List<List<BubbleHandler>> GetMatchArea(BubbleHandler bubble, int matchColor, float offsetTime, bool isContainWhiteBubble)
    {
        List<BubbleHandler> matchBubbles                                        = new List<BubbleHandler>();
        List<List<BubbleHandler>> nextMatchBubbles                              = new List<List<BubbleHandler>>();
        BubbleHandler target;

        List<Point> points                                                      = new List<Point>();
        switch(bubble.bubbleInfo.t)
        {
            case (int)Data.BUBBLE_TYPE.bubbleBurster:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.BubbleBurster;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // The own cell is added to this list too, so the burster appears twice in step 0;
                // CoMatch skips the repeat through its shared matchBubbles list.
                List<Point> neighbors                                           = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 2);
                neighbors.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
                for(int i = 0 ; i < neighbors.Count; i++)
                {
                    target                                                      = Get(neighbors[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.BubbleBursterMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.carrotMissile:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.CarrotMissile;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // Delay for each cell of the column; the last entries serve the two side cells.
                // Only indices 0–7 are used.
                float[] times                                                   = new float[]{ 0f, 0.2f, 0.5f, 0.8f, 1.133f, 1.96f, 1.96f, 1.96f };
                int tempX                                                       = bubble.bubbleInfo.x;
                int tempY                                                       = bubble.bubbleInfo.y;
                points.Clear();
                for(int i = 0 ; i < 6 ; i++)
                {
                    tempY                                                       = bubble.bubbleInfo.y - i;
                    // Walks up the column. From an even row x stays fixed; from an odd row it
                    // alternates x and x+1. Starting at (3, 5) the cells are (3,5), (4,4), (3,3),
                    // (4,2), (3,1), (4,0).
                    tempX                                                       = bubble.bubbleInfo.y % 2 == 0 ? bubble.bubbleInfo.x : i % 2 == 0 ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1;
                    points.Add(new Point(tempX, tempY));
                }
                // Side cells of the sixth, highest cell; they take delays 6 and 7, both 1.96 s.
                points.Add(new Point(tempX - 1, tempY));
                points.Add(new Point(tempX + 1, tempY));

                for(int i = 0, cnt = points.Count; i < cnt; i++)
                {
                    target                                                      = Get(points[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.CarrotMissileMatch;
                        target.effectTime                                       = offsetTime + times[i];
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.paperplane:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Paperplane;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // Start times for rows 1, 2 and 3 above the plane.
                float[] times1                                                  = new float[]{ 2.2f, 2.27f, 2.37f};
                tempX                                                           = bubble.bubbleInfo.x;
                tempY                                                           = bubble.bubbleInfo.y;
                for(int i = 1 ; i < 4; i++)
                {
                    tempY                                                       = bubble.bubbleInfo.y - i;
                    // Number of cells in the row: 8 on even rows, 7 on odd rows.
                    int cnt                                                     = tempY % 2 == 0 ? this.width : this.width - 1;
                    tempX                                                       = bubble.bubbleInfo.y % 2 == 0 ? bubble.bubbleInfo.x : i % 2 == 0 ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1;
                    target                                                      = this.Get(new Point(tempX, tempY));
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        nextMatchBubbles[0].Add(target);
                        matchBubbles.Add(target);
                        target.state                                            = BubbleState.PaperplaneMatch;
                        target.effectTime                                       = offsetTime + times1[i - 1];
                    }

                    float timeOffset                                            = 0f;
                    for(int j = tempX + 1; j < cnt; j++)
                    {
                        // Spreads outward 0.04 s per cell: on row 1 the cell next to the centre
                        // fires at 2.24 s and the one after it at 2.28 s.
                        timeOffset                                              += 0.04f;
                        target                                                  = this.Get(new Point(j, tempY));
                        if(target != null && !IsWolf(target.bubbleInfo.t))
                        {
                            nextMatchBubbles[0].Add(target);
                            matchBubbles.Add(target);
                            target.state                                        = BubbleState.PaperplaneMatch;
                            target.effectTime                                   = offsetTime + timeOffset + times1[i - 1];
                        }
                    }

                    timeOffset                                                  = 0f;
                    for(int j = tempX - 1; j >= 0; j--)
                    {
                        timeOffset                                              += 0.04f;
                        target                                                  = this.Get(new Point(j, tempY));
                        if(target != null && !IsWolf(target.bubbleInfo.t))
                        {
                            nextMatchBubbles[0].Add(target);
                            matchBubbles.Add(target);
                            target.state                                        = BubbleState.PaperplaneMatch;
                            target.effectTime                                   = offsetTime + timeOffset + times1[i - 1];
                        }
                    }
                }

                break;
            case (int)Data.BUBBLE_TYPE.fairy:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Fairy;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // Delays for the eight column cells; every extra cell uses the last entry, 1.46 s.
                float[] times2                                                  = new float[]{ 0f, 0.167f, 0.33f, 0.5f, 0.667f, 1.46f, 1.46f, 1.46f };
                points.Clear();
                List<Point> points2                                             = new List<Point>();
                tempX                                                           = bubble.bubbleInfo.x;
                tempY                                                           = bubble.bubbleInfo.y;
                for(int i = 0 ; i < 8 ; i++)
                {
                    tempY                                                       = bubble.bubbleInfo.y - i;
                    tempX                                                       = bubble.bubbleInfo.y % 2 == 0 ? bubble.bubbleInfo.x : i % 2 == 0 ? bubble.bubbleInfo.x : bubble.bubbleInfo.x + 1;
                    points.Add(new Point(tempX, tempY));
                    // Rows 4 and 6 above the fairy widen to x−1, x+1 and x+2, and row 5 takes the
                    // whole row except the column cell.
                    if(i == 4 || i == 6)
                    {
                        points2.Add(new Point(tempX - 1, tempY));
                        points2.Add(new Point(tempX + 1, tempY));
                        points2.Add(new Point(tempX + 2, tempY));
                    }
                    else if(i == 5)
                    {
                        for(int j = 0; j < this.width; j++)
                        {
                            if(j == tempX)
                                continue;
                            points2.Add(new Point(j, tempY));
                        }
                    }
                }

                for(int i = 0, cnt = points.Count; i < cnt; i++)
                {
                    target                                                      = Get(points[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.FairyMatch;
                        target.effectTime                                       = offsetTime + times2[i];
                    }
                }

                for(int i = 0, cnt = points2.Count; i < cnt; i++)
                {
                    target                                                      = Get(points2[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.FairyMatch;
                        target.effectTime                                       = offsetTime + times2[7];
                    }
                }

                break;
            case (int)Data.BUBBLE_TYPE.bubbleBeam:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.BubbleBeam;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);

                // Stay bubbles within 1 unit of the aim line.
                List<Point> beamPoints                                          = GetBubbleBeamArea();
                for(int i = 0, cnt = beamPoints.Count; i < cnt; i++)
                {
                    target                                                      = Get(beamPoints[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.BubbleBeamMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.lineBurster:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.LineBurster;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                List<Point> lineBursterPoints                                   = new List<Point>();
                // Five cells across the bubble's own row (x−2 to x+2, own cell included), plus the
                // two cells touching it in the row above, chosen by row parity.
                for(int i = bubble.bubbleInfo.x - 2; i <= bubble.bubbleInfo.x + 2; i++)
                {
                    lineBursterPoints.Add(new Point(i, bubble.bubbleInfo.y));
                }
                if(bubble.bubbleInfo.y % 2 == 0)
                {
                    lineBursterPoints.Add(new Point(bubble.bubbleInfo.x - 1, bubble.bubbleInfo.y - 1));
                    lineBursterPoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y - 1));
                }
                else
                {
                    lineBursterPoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y - 1));
                    lineBursterPoints.Add(new Point(bubble.bubbleInfo.x + 1, bubble.bubbleInfo.y - 1));
                }

                for(int i = 0, cnt = lineBursterPoints.Count; i < cnt; i++)
                {
                    target                                                      = Get(lineBursterPoints[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        nextMatchBubbles[0].Add(target);
                        matchBubbles.Add(target);
                        target.state                                            = BubbleState.LineBursterMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.waterStream:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.WaterStream;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);

                // The whole row of the bubble.
                for(int i = 0; i < width; i++)
                {
                    target                                                      = Get(new Point(i, bubble.bubbleInfo.y));
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        nextMatchBubbles[0].Add(target);
                        matchBubbles.Add(target);
                        target.state                                            = BubbleState.WaterStreamMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.twinkleBomb:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.TwinkleBomb;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // The ring from GetNeighbor2Points with argument 1, the bubble's own cell, and the
                // cells two rows above and below in the same column.
                List<Point> twinklePoints                                       = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 1);
                twinklePoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
                twinklePoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y + 2));
                twinklePoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y - 2));
                for(int i = 0; i < twinklePoints.Count; i++)
                {
                    target                                                      = Get(twinklePoints[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.TwinkleBombMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.magic:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Magic;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                List<Point> magicPoints                                         = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 1);
                for(int i = 0; i < magicPoints.Count; i++)
                {
                    target                                                      = Get(magicPoints[i]);
                    if(target != null && !IsWolf(target.bubbleInfo.t))
                    {
                        matchBubbles.Add(target);
                        nextMatchBubbles[0].Add(target);
                        target.state                                            = BubbleState.MagicMatch;
                        target.effectTime                                       = offsetTime;
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.tornado:
                // A tornado adds no ring of its own. Each colour neighbour adds its colour groups
                // as further steps, so step 0 holds only the tornado.
                List<Point> tornadoPoints                                       = Coordinate.GetNeighborPoints(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                for(int i = 0; i < tornadoPoints.Count; i++)
                {
                    BubbleHandler bubbleHandler                                 = Get(tornadoPoints[i]);
                    if(bubbleHandler == null || IsWolf(bubbleHandler.bubbleInfo.t))
                    {
                        continue;
                    }

                    if(IsColorType(bubbleHandler.bubbleInfo.t))
                    {
                        nextMatchBubbles.AddRange(GetColorTypeStepMatchBubbles(true, bubbleHandler, offsetTime));
                    }
                }
                break;
            case (int)Data.BUBBLE_TYPE.arrow1:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Match;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // Leftward along the row, each cell 0.05 s after the one before.
                for(int x = bubble.bubbleInfo.x - 1; x >= 0; x--)
                {
                    target                                                      = Get(new Point(x, bubble.bubbleInfo.y));
                    this.SetArrowMatchBubble(target, ref nextMatchBubbles, ref matchBubbles, offsetTime);
                    offsetTime                                                  += 0.05f;
                }
                break;
            case (int)Data.BUBBLE_TYPE.arrow2:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Match;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                int x1                                                          = bubble.bubbleInfo.x;
                int y1                                                          = bubble.bubbleInfo.y - 1;
                // Up-left diagonal: one row up per step, moving x left on entering an odd row.
                // From (4, 4): (3,3), (3,2), (2,1), (2,0), then rows above the board that Get
                // ignores. The loop ends once x goes below 0.
                while(x1 >= 0)
                {
                    if(y1 % 2 != 0)
                    {
                        x1                                                      -= 1;
                    }
                    target                                                      = Get(new Point(x1, y1));
                    this.SetArrowMatchBubble(target, ref nextMatchBubbles, ref matchBubbles, offsetTime);
                    offsetTime                                                  += 0.05f;
                    y1--;
                }
                break;
            case (int)Data.BUBBLE_TYPE.arrow3:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Match;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                int x3                                                          = bubble.bubbleInfo.x;
                int y3                                                          = bubble.bubbleInfo.y - 1;
                // Up-right diagonal: x moves right on entering an even row. From (4, 4): (4,3),
                // (5,2), (5,1), (6,0) and so on; the loop ends once x reaches width.
                while(x3 < width)
                {
                    if(y3 % 2 == 0)
                    {
                        x3                                                      += 1;
                    }
                    target                                                      = Get(new Point(x3, y3));
                    this.SetArrowMatchBubble(target, ref nextMatchBubbles, ref matchBubbles, offsetTime);
                    offsetTime                                                  += 0.05f;
                    y3--;
                }
                break;
            case (int)Data.BUBBLE_TYPE.arrow4:
                nextMatchBubbles.Add(new List<BubbleHandler>());
                bubble.state                                                    = BubbleState.Match;
                bubble.effectTime                                               = offsetTime;
                matchBubbles.Add(bubble);
                nextMatchBubbles[0].Add(bubble);
                // Rightward along the row, each cell 0.05 s after the one before.
                for(int x = bubble.bubbleInfo.x + 1; x < width; x++)
                {
                    target                                                      = Get(new Point(x, bubble.bubbleInfo.y));
                    this.SetArrowMatchBubble(target, ref nextMatchBubbles, ref matchBubbles, offsetTime);
                    offsetTime                                                  += 0.05f;
                }
                break;
            default:
                // Colour bubbles and any type not listed: a flood fill through neighbours that
                // match matchColor.
                nextMatchBubbles                                                = GetStepMatchBubble(bubble, matchColor, isContainWhiteBubble);
                break;
        }

        // The Contains check keeps _matchBubbles free of the repeats some areas hold.
        for(int i = 0, cnt = nextMatchBubbles.Count; i < cnt; i++)
        {
            for(int j = 0, cnt2 = nextMatchBubbles[i].Count; j < cnt2; j++)
            {
                if(!this._matchBubbles.Contains(nextMatchBubbles[i][j]))
                {
                    this._matchBubbles.Add(nextMatchBubbles[i][j]);
                }
            }
        }
        return nextMatchBubbles;
    }

    /// <summary>
    /// Adds one arrow target at offsetTime. Destroyable bubbles, and those only items destroy, join
    /// step 0 in Match state. A wolf under the wolf rule, or a clearWolf, instead damages the first
    /// wolf on the board once per arrow, after its effect time. Empty cells are skipped.
    /// </summary>
    private void SetArrowMatchBubble(BubbleHandler targetBubble, ref List<List<BubbleHandler>> stepMatchBubbles, ref List<BubbleHandler> matchBubbles, float offsetTime)
    {
        if(targetBubble == null)
        {
            return;
        }

        if(this.IsDestroyType(targetBubble.bubbleInfo.t) || this.IsDestroyTypeByItem(targetBubble.bubbleInfo.t))
        {
            stepMatchBubbles[0].Add(targetBubble);
            matchBubbles.Add(targetBubble);
            targetBubble.state              = BubbleState.Match;
            targetBubble.effectTime         = offsetTime;
        }
        else if((this.clearCondition.isKillWolf && targetBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.wolf) || 
                (targetBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.clearWolf))
        {
            // Damage goes to the first wolf in row-major order, whichever cell the arrow crossed;
            // at least one wolf must exist.
            List<BubbleHandler> wolfs   = this.GetBubbles((int)Data.BUBBLE_TYPE.wolf);
            if(!matchBubbles.Contains(wolfs[0]))
            {
                matchBubbles.Add(wolfs[0]);
                wolfs[0].state          = BubbleState.Match;
                wolfs[0].effectTime     = offsetTime;
                StartCoroutine(CoDamageWolf(wolfs[0]));
            }
        }
    }

    /// <summary>
    /// Delays the wolf's damage to match the arrow's timing.
    /// </summary>
    private IEnumerator CoDamageWolf(BubbleHandler bubble)
    {
        yield return new WaitForSeconds(bubble.effectTime);
        bubble.WolfDamage();
    }


    /// <summary>
    /// Flood-fills from targetBubble once for each colour it carries and merges the steps, skipping
    /// bubbles already taken. Each bubble gets effectTime offsetTime + step × 0.1. With isMatch
    /// false, as in the ShowGuideArea preview, bubble states are left alone.
    /// </summary>
    private List<List<BubbleHandler>> GetColorTypeStepMatchBubbles(bool isMatch, BubbleHandler targetBubble, float offsetTime)
    {
        List<BubbleHandler> matchBubbles                                        = new List<BubbleHandler>();
        List<List<BubbleHandler>> stepMatchBubbles                              = new List<List<BubbleHandler>>();
        List<int> colors                                                        = new List<int>();

        // 2중 색상의 일반버블
        if(targetBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.normal && targetBubble.bubbleInfo.c > 9)
        {
            // Tens and units digits are separate colours: 31 fills for 3 and then for 1.
            colors.Add(targetBubble.bubbleInfo.c / 10);
            colors.Add(targetBubble.bubbleInfo.c % 10);
        }
        else
        {
            colors.Add(targetBubble.bubbleInfo.c);
        }

        // 2중 색상일때 반복
        for(int i = 0, cnt = colors.Count; i < cnt; i++)
        {
            // White bubbles are left out of these fills.
            List<List<BubbleHandler>> colorMatchBubbles                         = this.GetStepMatchBubble(targetBubble, colors[i], false);
            for(int j = 0; j < colorMatchBubbles.Count; j++)
            {
                if(stepMatchBubbles.Count >= j)
                {
                    stepMatchBubbles.Add(new List<BubbleHandler>());
                }

                for(int k = 0; k < colorMatchBubbles[j].Count; k++)
                {
                    if(!matchBubbles.Contains(colorMatchBubbles[j][k]))
                    {
                        matchBubbles.Add(colorMatchBubbles[j][k]);
                        stepMatchBubbles[j].Add(colorMatchBubbles[j][k]);
                        if(isMatch)
                        {
                            colorMatchBubbles[j][k].state                       = BubbleState.Match;
                        }

                        // Step 2 with offset 0.5 fires at 0.7 s.
                        colorMatchBubbles[j][k].effectTime                      = offsetTime + j * 0.1f;
                    }
                }
            }
        }

        return stepMatchBubbles;
    }
    
    /// <summary>
    /// Breadth-first flood from bubble over colour-type neighbours matching matchColor, grouped by
    /// ring for staggered timing. The origin and its first ring share step 0 at time 0; the next
    /// ring is step 1 at 0.1 s, and so on. A non-colour origin returns just itself.
    /// </summary>
    public List<List<BubbleHandler>> GetStepMatchBubble(BubbleHandler bubble, int matchColor, bool isContainWhiteBubble)
    {
        List<BubbleHandler> matchBubbles                                        = new List<BubbleHandler>();
        List<BubbleHandler> stepMatchBubbles                                    = new List<BubbleHandler>();
        List<BubbleHandler> nextStepMatchBubbles                                = new List<BubbleHandler>();
        List<List<BubbleHandler>> stepMatchBubbleInfo                           = new List<List<BubbleHandler>>();
        int stepCount                                                           = 0;

        stepMatchBubbles.Add(bubble);
        matchBubbles.Add(bubble);
        stepMatchBubbleInfo.Add(new List<BubbleHandler>());
        stepMatchBubbleInfo[stepCount].Add(bubble);
        // The origin's time is set to 0 whatever its caller set.
        bubble.effectTime                                                       = 0f;

        if(!IsColorType(bubble.bubbleInfo.t))
        {
            return stepMatchBubbleInfo;
        }

        while(stepMatchBubbles.Count > 0)
        {
            nextStepMatchBubbles.Clear();
            for(int j = 0, cnt = stepMatchBubbles.Count; j < cnt; j++)
            {
                List<BubbleHandler> neighborBubbles                             = GetNeighborBubbles(stepMatchBubbles[j]);

                for(int k = 0, cnt2 = neighborBubbles.Count; k < cnt2; k++)
                {
                    // White bubbles fail the colour-type test, so they reach only the branch
                    // below.
                    bool isJoin                                                 = IsColorType(neighborBubbles[k].bubbleInfo.t);
                    if(!matchBubbles.Contains(neighborBubbles[k]) && isJoin && IsMatchTarget(neighborBubbles[k], matchColor))
                    {
                        if(stepMatchBubbleInfo.Count <= stepCount)
                        {
                            stepMatchBubbleInfo.Add(new List<BubbleHandler>());
                        }
                        nextStepMatchBubbles.Add(neighborBubbles[k]);
                        matchBubbles.Add(neighborBubbles[k]);
                        stepMatchBubbleInfo[stepCount].Add(neighborBubbles[k]);
                        // The ring found while stepCount is 0 shares step 0 with the origin;
                        // stepCount rises only after the whole ring is scanned.
                        neighborBubbles[k].effectTime                           = stepCount * 0.1f;
                    }
                    else if(isContainWhiteBubble && !matchBubbles.Contains(neighborBubbles[k]) && neighborBubbles[k].bubbleInfo.t == (int)Data.BUBBLE_TYPE.whiteNormal)
                    {
                        if(stepMatchBubbleInfo.Count <= stepCount)
                        {
                            stepMatchBubbleInfo.Add(new List<BubbleHandler>());
                        }
                        matchBubbles.Add(neighborBubbles[k]);
                        stepMatchBubbleInfo[stepCount].Add(neighborBubbles[k]);
                        neighborBubbles[k].effectTime                           = stepCount * 0.1f;
                    }
                }
            }

            stepMatchBubbles.Clear();
            for(int i = 0; i < nextStepMatchBubbles.Count; i++)
            {
                stepMatchBubbles.Add(nextStepMatchBubbles[i]);
            }
            // The loop ends when a ring adds no new colour bubble; white bubbles are collected but
            // not expanded from.
            stepCount++;
        }

        return stepMatchBubbleInfo;
    }

    /// <summary>
    /// All grid bubbles of one type, in row-major order from row 0; callers treat element 0 as the
    /// wolf to hit.
    /// </summary>
    private List<BubbleHandler> GetBubbles(int typeIndex)
    {
        List<BubbleHandler> results         = new List<BubbleHandler>();
        for(int i = 0; i < 8; i++)
        {
            for(int j = 0; j < 8; j++)
            {
                if(this.grid[j, i] != null && this.grid[j, i].bubbleInfo.t == typeIndex)
                {
                    results.Add(this.grid[j, i]);
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Only bubbles in Stay state count, so bubbles already matching, marked by sparks or flying
    /// are left out.
    /// </summary>
    private List<BubbleHandler> GetAllBubbles()
    {
        List<BubbleHandler> results         = new List<BubbleHandler>();
        for(int i = 0; i < 8; i++)
        {
            for(int j = 0; j < 8; j++)
            {
                if(this.grid[j, i] != null && this.grid[j, i].state == BubbleState.Stay)
                {
                    results.Add(this.grid[j, i]);
                }
            }
        }

        return results;
    }

    private void SetState(List<List<BubbleHandler>> matchBubbles, BubbleState state)
    {
        for(int i = 0, cnt = matchBubbles.Count; i < cnt; i++)
        {
            for(int j = 0, cnt2 = matchBubbles[i].Count; j < cnt2; j++)
            {
                matchBubbles[i][j].state        = state;
            }
        }
    }

    /// <summary>
    /// Takes the landed shooter out of its cell and plays its match animation, pooling it when
    /// done. StartCoroutine runs this body at once, since its only yield is the final break, so it
    /// reads shooter before anything replaces it.
    /// </summary>
    private IEnumerator CoSpikeBubble()
    {
        int x                                                               = this.shooter.bubbleInfo.x;
        int y                                                               = this.shooter.bubbleInfo.y;

        this.grid[x, y]                                                     = null;
        this.garbageBubble.Add(shooter.gameObject);
        this.StartCoroutine(this.shooter.CoAnimationMatch((BubbleType)this.shooter.bubbleInfo.t, 0f, 1, false, (handler, _score) =>
        {
            if(handler != null)
            {
                BMPool.Abandon(handler.gameObject);
            }
        }));

        yield break;
    }

    /// <summary>
    /// After the bubble's effect delay, spawns or starts the visual for its type. Some types reuse
    /// the bubble's own animator, reparented under this object so it outlives the bubble; others
    /// take a pooled effect object kept in a field so Init can return it. Line bursters and water
    /// streams also wait 0.3 s after starting, which only delays this coroutine's end.
    /// </summary>
    private IEnumerator CoSpecialBubble(float offsetTime, BubbleHandler specialBubble)
    {
        yield return new WaitForSeconds(offsetTime);
        if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.lineBurster)
        {
            this.lineBursterPang                    = BMPool.GetItem<LineBursterPangHandler>("LineBursterPang", transform);
            Vector3 position                        = specialBubble.transform.position;
            // The line-burster effect sits at z −20; the other effects use the bubble's z minus 5.
            position.z                              = -20;
            lineBursterPang.transform.position      = position;
            lineBursterPang.Play();
            yield return new WaitForSeconds(0.3f);
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.waterStream)
        {
            Vector3 position            = specialBubble.transform.position;
            position.z                  -= 5f;
            // The bubble's own animator, tracked in animators until CoWaitAnimation returns it.
            Animator animator           = specialBubble.GetAnimator();
            animator.transform.parent   = this.transform;
            animator.transform.position = position;
            animator.Play("play");
            this.animators.Add(animator);
            this.StartCoroutine(CoWaitAnimation(animator));
            yield return new WaitForSeconds(0.3f);
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.carrotMissile)
        {
            Vector3 position            = specialBubble.transform.position;
            position.z                  -= 5f;
            Animator animator           = specialBubble.GetAnimator();
            animator.transform.parent   = this.transform;
            animator.transform.position = position;
            animator.Play("play");
            this.animators.Add(animator);
            StartCoroutine(CoWaitAnimation(animator));
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.paperplane)
        {
            Vector3 position                        = specialBubble.transform.position;
            position.z                              -= 5f;
            // The field keeps only the latest airplane; Init returns that one if a rebuild comes
            // first.
            airplaneAnimator                        = BMPool.GetItem("Airplane", this.transform).GetComponent<Animator>();
            airplaneAnimator.transform.eulerAngles  = new Vector3(0, 0, 0);
            airplaneAnimator.transform.localScale   = Vector3.one;
            airplaneAnimator.transform.position     = position;
            airplaneAnimator.Play("play");
            StartCoroutine(CoWaitAnimation(airplaneAnimator));
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.fairy)
        {
            Vector3 position                        = specialBubble.transform.position;
            position.z                              -= 5f;
            // Parented to the board and scaled by sizeX, unlike the airplane, which sits under
            // this object.
            this.fairyAnimator                      = BMPool.GetItem("FairydroPop", board.transform).GetComponent<Animator>();
            this.fairyAnimator.transform.eulerAngles= new Vector3(0, 0, 0);
            this.fairyAnimator.transform.localScale = Vector3.one * this.sizeX;
            this.fairyAnimator.transform.position   = position;
            fairyAnimator.Play("play");
            StartCoroutine(CoWaitAnimation(fairyAnimator));
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.twinkleBomb)
        {
            twinkleBombPang                             = BMPool.GetItem<TwinkleBombPangHandler>("TwinkleBombPang", transform);
            Vector3 position                            = specialBubble.transform.position;
            position.z                                  -= 5f;
            twinkleBombPang.transform.position          = position;
            twinkleBombPang.Play();
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.bubbleBurster)
        {
            bubbleBursterPang                           = BMPool.GetItem<BubbleBursterPangHandler>("BubbleBursterPang", transform);
            Vector3 position                            = specialBubble.transform.position;
            position.z                                  -= 5f;
            bubbleBursterPang.transform.position        = position;
            bubbleBursterPang.Play();
        }
        else if(specialBubble.bubbleInfo.t == (int)Data.BUBBLE_TYPE.magic)
        {
            Vector3 position                            = specialBubble.transform.position;
            position.z                                  -= 5f;
            Animator animator                           = specialBubble.GetAnimator();
            animator.transform.parent                   = this.transform;
            animator.transform.position                 = position;
            animator.Play("play");
            this.animators.Add(animator);
            this.StartCoroutine(CoWaitAnimation(animator));
        }
        else if(this.IsArrowType(specialBubble.bubbleInfo.t))
        {
            Vector3 position                            = specialBubble.transform.position;
            position.z                                  -= 5f;
            Animator animator                           = specialBubble.GetAnimator();
            animator.transform.parent                   = this.transform;
            animator.transform.position                 = position;
            animator.Play("play");
            this.animators.Add(animator);
            this.StartCoroutine(CoWaitAnimation(animator));
        }
    }   

    /// <summary>
    /// Stay bubbles whose centre lies within 1 unit of the line through the shooter along the aim.
    /// CalcDistance measures distance to the whole line, so the second point 20 units out only
    /// fixes its direction.
    /// </summary>
    private List<Point> GetBubbleBeamArea()
    {
        List<Point> result                          = new List<Point>();
        List<BubbleHandler> allBubble               = this.GetAllBubbles();

        Vector3 basePos                             = shooter.transform.position;
        Vector3 arrowPos                            = shooter.transform.position + this.shooterDirection * 20;

        for(int i = 0, cnt = allBubble.Count; i < cnt; i++)
        {
            Vector3 bubblePostion                   = allBubble[i].transform.position;
            float distance                          = this.CalcDistance(basePos, arrowPos, bubblePostion);
            if(distance <= 1f)
            {
                result.Add(new Point(allBubble[i].bubbleInfo.x, allBubble[i].bubbleInfo.y));
            }
        }

        return result;
    }

    /// <summary>
    /// Places guide markers over the cells the current shooter would affect if it landed at point,
    /// reusing pooled markers by index. Markers over occupied, non-wolf cells get the filled look
    /// and set the return value; the rest get the empty look.
    /// </summary>
    private bool ShowGuideArea(Point point)
    {
        Data.Bubble sb                              = this.shooter.bubbleInfo;
        List<Point> points                          = new List<Point>();
        bool isShow                                 = false;
        // A normal shooter marks only its landing cell, and the result is also true whenever that
        // cell has any neighbour.
        if(sb.t == (int)Data.BUBBLE_TYPE.normal)
        {
            points.Add(point);

            List<BubbleHandler> neighborBubbles     = GetNeighborBubbles(point.x, point.y);
            if(neighborBubbles.Count > 0)
            {
                isShow                              = true;
            }
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.lineBurster)
        {
            for(int i = point.x - 2; i <= point.x + 2; i++)
            {
                points.Add(new Point(i, point.y));
            }

            if(point.y % 2 == 0)
            {
                points.Add(new Point(point.x - 1, point.y - 1));
                points.Add(new Point(point.x, point.y - 1));
            }
            else
            {
                points.Add(new Point(point.x, point.y - 1));
                points.Add(new Point(point.x + 1, point.y - 1));
            }
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.carrotMissile)
        {
            int tempY                               = point.y;
            int tempX                               = point.x;
            for(int i = 0 ; i < 6 ; i++)
            {
                tempY                               = point.y - i;
                // Same column walk and side cells as the carrot missile's area in GetMatchArea.
                tempX                               = point.y % 2 == 0 ? point.x : i % 2 == 0 ? point.x : point.x + 1;
                points.Add(new Point(tempX, tempY));
            }
            points.Add(new Point(tempX - 1, tempY));
            points.Add(new Point(tempX + 1, tempY));
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.paperplane)
        {
            int tempY                               = point.y;
            for(int i = 1; i < 4; i++)
            {
                tempY                               = point.y - i;
                // Every cell of the three rows above is marked, while the match area starts at a
                // column cell and spreads outward.
                int cnt                             = tempY % 2 == 0 ? this.width : this.width - 1;
                for(int j = 0; j < cnt; j++)
                {
                    points.Add(new Point(j, tempY));
                }
            }
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.fairy)
        {
            int tempY                               = point.y;
            int tempX                               = point.x;
            for(int i = 0 ; i < 8 ; i++)
            {
                tempY                               = point.y - i;
                tempX                               = point.y % 2 == 0 ? point.x : i % 2 == 0 ? point.x : point.x + 1;
                if(i == 4 || i == 6)
                {
                    points.Add(new Point(tempX - 1, tempY));
                    points.Add(new Point(tempX, tempY));
                    points.Add(new Point(tempX + 1, tempY));
                    points.Add(new Point(tempX + 2, tempY));
                }
                else if(i == 5)
                {
                    for(int j = 0; j < Coordinate.width; j++)
                    {
                        points.Add(new Point(j, tempY));
                    }
                }
                else
                {
                    points.Add(new Point(tempX, tempY));
                }
            }
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.twinkleBomb)
        {
            // Same shape as the bomb's area: ring, own cell, and two rows up and down.
            points                                  = Coordinate.GetNeighbor2Points(point, 1);
            points.Add(new Point(point.x, point.y));
            points.Add(new Point(point.x, point.y- 2));
            points.Add(new Point(point.x, point.y+ 2));
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.bubbleBurster)
        {
            // Unlike the burster's match area, the landing cell itself is not added here.
            points                                  = Coordinate.GetNeighbor2Points(point, 2);
        }   
        else if(sb.t == (int)Data.BUBBLE_TYPE.bubbleBeam)
        {
            points                                  = this.GetBubbleBeamArea();
        }
        else if(sb.t == (int)Data.BUBBLE_TYPE.tornado)
        {
            List<Point> neighbors                   = Coordinate.GetNeighborPoints(point);
            List<List<BubbleHandler>> bubbles       = new List<List<BubbleHandler>>();
            for(int i = 0; i < neighbors.Count; i++)
            {
                BubbleHandler bubble                = this.Get(neighbors[i]);
                if(bubble == null)
                {
                    continue;
                }

                if(this.IsColorType(bubble.bubbleInfo.t))
                {
                    // Preview only: passing false leaves bubble states untouched.
                    bubbles.AddRange(this.GetColorTypeStepMatchBubbles(false, bubble, 0f));
                }
            }

            for(int i = 0, cnt = bubbles.Count; i < cnt; i++)
            {
                for(int j = 0, cnt2 = bubbles[i].Count; j < cnt2; j++)
                {
                    points.Add(new Point(bubbles[i][j].bubbleInfo.x, bubbles[i][j].bubbleInfo.y));
                }
            }
        }

        // 새로고침
        for(int i = points.Count, cnt = this.guideAreas.Count; i < cnt; i++)
        {
            // Trims the marker pool to points.Count by removing from the front: 7 markers and 3
            // points return 4 to the pool and leave 3.
            BMPool.Abandon(this.guideAreas[0].gameObject);
            this.guideAreas.RemoveAt(0);
        }

        for(int i = 0; i < points.Count; i++)
        {
            // Off-board points are skipped but keep their index, so marker i belongs to point i.
            if(points[i].x < 0 || points[i].x >= this.width || points[i].y < 0 || points[i].y >= this.width)
            {
                continue;
            }

            BubbleHandler bubbleHandler                                         = this.Get(points[i]);
            Vector3 position                                                    = this.PuzzleToWorld(points[i]);

            GuideArea guideArea;
            if(this.guideAreas.Count <= i)
            {
                guideArea                                                       = BMPool.GetItem<GuideArea>("GuideArea", board.transform);
                this.guideAreas.Add(guideArea);
            }
            else
            {
                guideArea                                                       = this.guideAreas[i];
            }
            // Vector3.back places the marker one unit along −z from the cell.
            guideArea.transform.localPosition                                   = position + Vector3.back;
            if(bubbleHandler != null && !IsWolf(bubbleHandler.bubbleInfo.t))
            {
                guideArea.ShowGuideArea();
                isShow                                                          = true;
            }
            else
            {
                guideArea.ShowGuideAreaEmpty();
            }
            guideArea.transform.localScale                                      = Vector3.one * this.sizeX;
        }
        return isShow;
    }

    private void GuideAreaActive(bool isActive)
    {
        for(int i = 0; i < guideAreas.Count; i++)
        {
            this.guideAreas[i].gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Returns the bubbles no longer connected to an anchor. Anchors are top-row bubbles in Stay
    /// state plus every ice, wolf and timeCrystal bubble, wherever it sits. Every other bubble not
    /// in Match state is marked Unlink, links spread out from the anchors, and whatever is still
    /// Unlink is returned. Bubbles in other states, such as Fly, end in Stay.
    /// </summary>
    public List<BubbleHandler> GetUnlinkBubbles()
    {
        List<BubbleHandler> link            = new List<BubbleHandler>();

        // Set Link, Unlink
        for(int y = 0; y < this.width; y++)
        {
            for(int x = 0; x < this.width; x++)
            {
                if(grid[x, y] == null)
                {
                    continue;
                }

                // Top-row bubbles in any other state fall through to the type tests below.
                if(y == 0 && grid[x, 0].state == BubbleState.Stay)
                {
                    link.Add(grid[x, 0]);
                    grid[x, 0].state            = BubbleState.Link;
                }
                else if(grid[x, y].bubbleInfo.t == (int)Data.BUBBLE_TYPE.ice)
                {
                    link.Add(grid[x, y]);
                    grid[x, y].state            = BubbleState.Link;
                }
                else if(grid[x, y].bubbleInfo.t == (int)Data.BUBBLE_TYPE.wolf)
                {
                    link.Add(grid[x, y]);
                    grid[x, y].state            = BubbleState.Link;
                }
                else if(grid[x, y].bubbleInfo.t == (int)Data.BUBBLE_TYPE.timeCrystal)
                {
                    link.Add(grid[x, y]);
                    grid[x, y].state            = BubbleState.Link;
                }
                else
                {
                    if(grid[x, y].state == BubbleState.Match)
                    {
                        continue;
                    }
                    else
                    {
                        grid[x, y].state        = BubbleState.Unlink;
                    }
                }
            }
        }

        // link grows inside this loop and Count is re-read on each pass, so this walks every
        // bubble connected to an anchor. A row-3 bubble whose neighbours are all empty is never
        // reached and is returned.
        for(int i = 0; i < link.Count; i++)
        {
            List<Point> neighbor            = Coordinate.GetNeighborPoints(new Point (link[i].bubbleInfo.x, link[i].bubbleInfo.y));
            for(int j = 0; j < neighbor.Count; j++)
            {
                BubbleHandler bubble        = Get(neighbor[j]);
                if(bubble != null && bubble.state == BubbleState.Unlink)
                {
                    bubble.state            = BubbleState.Link;
                    link.Add(bubble);
                }
            }
        }

        // Collected in row-major order, which sets the drop stagger order in CoDropBubble.
        List<BubbleHandler> unlink          = new List<BubbleHandler>();
        for(int i = 0; i < width; i++)
        {
            for(int j = 0; j < width; j++)
            {
                if(grid[j, i] == null)
                {
                    continue;
                }

                if(grid[j, i].state == BubbleState.Unlink)
                {
                    unlink.Add(grid[j, i]);
                }
                else
                {
                    continue;
                }
            }
        }

        // Link and Unlink states go back to Stay for every bubble, returned or not.
        for(int i = 0; i < width; i++)
        {
            for(int j = 0; j < width; j++)
            {
                if(grid[j, i] == null)
                {
                    continue;
                }

                if(grid[j, i].state == BubbleState.Link || grid[j, i].state == BubbleState.Unlink)
                {
                    grid[j, i].state            = BubbleState.Stay;
                }
            }
        }

        return unlink;
    }

    /// <summary>
    /// Lets each disconnected bubble fall to the drop line, staggering the starts by 0.01 s, and
    /// reports the longest fall plus 0.3 s through returnTime. Fly-type bubbles stay in the grid
    /// and only switch to Fly state. Everything runs before the first yield, so returnTime is
    /// called at once.
    /// </summary>
    private IEnumerator CoDropBubble(List<BubbleHandler> dropBubbles, Action<float> returnTime)
    {
        if(dropBubbles.Count <= 0)
        {
            returnTime.Invoke(0);
            yield break;
        }
        float interval                              = 0f;
        float allTime                               = 0f;

        float  dropPositionY;
        // CoFairy uses its own drop line, as it uses its own spawn point.
        if(this.playName.Equals("CoFairy"))
        {
            dropPositionY                           = this.dropPosition2.transform.position.y;
        }
        else
        {
            dropPositionY                           = this.dropPosition1.transform.position.y;
        }

        for(int i = 0; i < dropBubbles.Count; i++)
        {
            if(_matchBubbles.Contains(dropBubbles[i]))
            {
                _matchBubbles.Remove(dropBubbles[i]);
            }

            int x                                   = dropBubbles[i].bubbleInfo.x;
            int y                                   = dropBubbles[i].bubbleInfo.y;
            Vector3 startPos                        = dropBubbles[i].transform.position;
            // The landing x is random within 3 units either side and clamped between the walls; y
            // is the drop line plus up to 0.5.
            Vector3 endPos                          = new Vector3(Mathf.Clamp(UnityEngine.Random.Range(startPos.x - 3f, startPos.x + 3f), this.minX, this.maxX), dropPositionY, -1);
            float randomY                           = UnityEngine.Random.Range(0f, 0.5f);
            endPos.y                                += randomY;
            // Fly bubbles keep their cell and are not added to garbageBubble.
            if(dropBubbles[i].bubbleInfo.t == (int)Data.BUBBLE_TYPE.fly)
            {
                dropBubbles[i].state                = BubbleState.Fly;
            }
            else
            {
                this.grid[x, y]                     = null;
                this.garbageBubble.Add(dropBubbles[i].gameObject);
                // Fall time is height over 6.5. A result of 0 or less becomes 0.7, anything over 1
                // is capped at 1, and then ±0.05 of jitter is added. A 3.25-unit fall takes about
                // 0.5 s and a 10-unit fall about 1 s.
                float time                          = (startPos.y - endPos.y) / 6.5f;
                time                                = time <= 0 ? 0.7f : time > 1 ? 1f : time;
                time                                += UnityEngine.Random.Range(-0.05f, 0.05f);

                // allTime keeps the latest finish: the fifth falling bubble with a 1 s fall ends
                // by 1 + 0.3 + 0.04 = 1.34 s.
                if(allTime < time + 0.3f + interval)
                {
                    allTime                         = time + 0.3f + interval;
                }

                dropBubbles[i].dropScore            = 0;
                this.StartCoroutine(dropBubbles[i].CoAnimationDrop(interval, time, startPos, endPos, new Point(x, y), (handler, _score) =>
                {
                    if(handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                }));
                interval                            += 0.01f;
            }
        }
        returnTime.Invoke(allTime);

        yield break;
    }

    /// <summary>
    /// True once nothing is left in _matchBubbles; Update uses it to gate Drop.
    /// </summary>
    public bool IsAllBubbleStable()
    {
        return this._matchBubbles.Count == 0;
    }

    /// <summary>
    /// With isStart, places the dove at cell (2, 4). Otherwise it flies the dove from (2, 4)
    /// through (3,3), (3,2) and (3,1) to (4,0) in 0.5 s, turning it for each segment, then switches
    /// to the attack and pleasure animations.
    /// </summary>
    private IEnumerator CoAnimationDove(bool isStart)
    {
        if(isStart)
        {
            // The dove's data has type and cell only; colour is left at its default.
            Data.Bubble doveData                    = new Data.Bubble();
            doveData.t                              = (int)Data.BUBBLE_TYPE.dove;
            doveData.x                              = 2;
            doveData.y                              = 4;
            if(this.leadTheDove == null)
            {
                this.leadTheDove                    = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
            }
            this.leadTheDove.transform.localPosition= this.PuzzleToWorld(doveData.x, doveData.y);
            this.leadTheDove.transform.localScale   = Vector3.one * this.sizeX;
            this.leadTheDove.name                   = "Dove";
            this.leadTheDove.SetData(doveData, BubbleState.Stay);
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            Point dovePoint                         = new Point(2, 4);
            List<Point> paths                       = new List<Point>();
            paths.Add(new Point(4, 0));
            paths.Add(new Point(3, 1));
            paths.Add(new Point(3, 2));
            paths.Add(new Point(3, 3));
            paths.Add(new Point(2, 4));

            float time                              = paths.Count * 0.1f;
            if(paths.Count > 1)
            {
                Sequence seq                        = new Sequence();
                leadTheDove.SetMessengerBirdAnimation("ani_fly_messenger", true);   
                Vector3 curPos                      = this.PuzzleToWorld(paths[paths.Count - 1]);
                Vector3[] vectorPaths               = new Vector3[paths.Count - 1];
                float curAngle                      = 0;
                // paths is listed from the top down, so walking it backward from the second-last
                // entry gives the flight order starting next to the dove's cell.
                for(int i = paths.Count - 2, cnt = 0; i >= 0; i--, cnt++)
                {
                    vectorPaths[cnt]                = this.PuzzleToWorld(paths[i]);
                    float x                         = vectorPaths[cnt].x - curPos.x;
                    float y                         = vectorPaths[cnt].y - curPos.y;
                    float angle;
                    // Heading in degrees measured from straight up, positive to the left and
                    // negative to the right. For the first segment, (2,4) to (3,3), dx is 1.5 and
                    // dy 0.9, giving −(90 − 31.0) = −59.0°.
                    if(vectorPaths[cnt] == curPos)
                    {
                        angle                       = 0;
                    }
                    else if(y >= 0)
                    {
                        if(x <= 0)
                        {
                            angle                   = 90f - (180f / Mathf.PI * Mathf.Atan2(Mathf.Abs(y), Mathf.Abs(x)));
                        }
                        else
                        {
                            angle                   = (90f - (180f / Mathf.PI * Mathf.Atan2(Mathf.Abs(y), Mathf.Abs(x)))) * -1f;
                        }
                    }
                    else
                    {
                        if(x <= 0)
                        {
                            angle                   = 90f + (180f / Mathf.PI * Mathf.Atan2(Mathf.Abs(y), Mathf.Abs(x)));
                        }
                        else
                        {
                            angle                   = (90f + (180f / Mathf.PI * Mathf.Atan2(Mathf.Abs(y), Mathf.Abs(x)))) * -1f;
                        }
                    }
                    
                    // Each segment turns by the change in heading, relative to the current
                    // rotation, over 0.1 s at 0.1 s intervals.
                    seq.Insert(cnt * 0.1f, HOTween.To(leadTheDove.transform, 0.1f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, angle - curAngle), EaseType.Linear, true).Beyond360())));
                    curPos                          = vectorPaths[cnt];
                    curAngle                        = angle;
                }
                seq.Play();

                // The position path runs over the full 0.5 s, alongside the rotation sequence.
                TweenParms parms                    = new TweenParms().Prop("localPosition", new PlugVector3Path(vectorPaths, PathType.Curved)).Ease(EaseType.Linear);
                HOTween.To(leadTheDove.transform, time, parms);

                // The attack animation starts 0.1 s before the path ends.
                yield return new WaitForSeconds(time - 0.1f);
                leadTheDove.SetMessengerBirdAnimation("ani_atk_messenger", false);    
            }
            else
            {
                this.leadTheDove.transform.localRotation    = UnityEngine.Quaternion.Euler(0, 0, 0);
            }
            leadTheDove.SetMessengerBirdAnimation("ani_pleasure_messenger", false);    
        }
    }

    /// <summary>
    /// Recolours every morph bubble to a random entry of colors, all starting at once.
    /// </summary>
    private void ChangeMorphBubble()
    {
        List<BubbleHandler> bubbles     = this.GetBubbles((int)Data.BUBBLE_TYPE.morph);
        for(int i = 0; i < bubbles.Count; i++)
        {
            this.StartCoroutine(bubbles[i].CoChangeMorphBubble(0f, this.colors[UnityEngine.Random.Range(0, this.colors.Count)]));
        }
    }

    /// <summary>
    /// Collects rivet and rivetSpike bubbles first, then starts the spike change on each.
    /// </summary>
    private void ChangeSpikeBubble()
    {
        List<BubbleHandler> bubbles     = new List<BubbleHandler>();
        for(int y = 0; y < this.width; y++)
        {
            for(int x = 0; x < this.width; x++)
            {
                if(this.grid[x, y] != null)
                {
                    if(this.grid[x, y].bubbleInfo.t == (int)Data.BUBBLE_TYPE.rivetSpike || this.grid[x, y].bubbleInfo.t == (int)Data.BUBBLE_TYPE.rivet)
                    {
                        bubbles.Add(this.grid[x, y]);
                    }
                }
            }
        }

        for(int i = 0; i < bubbles.Count; i++)
        {
            this.StartCoroutine(bubbles[i].CoChangeSpikeBubble(0f));
        }
    }

    #region is
    /// <summary>
    /// Flood-fills from bubble through colour neighbours that match its colour, and stops as soon
    /// as the group reaches three, counting the bubble itself. A red shooter touching one red that
    /// touches another red returns true; a lone red pair returns false.
    /// </summary>
    private bool IsMatchable(BubbleHandler bubble)
    {
        List<BubbleHandler> matchBubbles            = new List<BubbleHandler>();
        matchBubbles.Add(bubble);

        for(int i = 0; i < matchBubbles.Count; i++)
        {
            List<Point> neighborPoints              = Coordinate.GetNeighborPoints(new Point(matchBubbles[i].bubbleInfo.x, matchBubbles[i].bubbleInfo.y));
            for(int j = 0; j < neighborPoints.Count; j++)
            {
                BubbleHandler neighborBubble        = Get(neighborPoints[j]);
                if(neighborBubble != null && !matchBubbles.Contains(neighborBubble) && IsColorType(neighborBubble.bubbleInfo.t) && IsMatchTarget(neighborBubble, bubble.bubbleInfo.c))
                {
                    matchBubbles.Add(neighborBubble);
                    if(matchBubbles.Count >= 3)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Pushes the bubbles around the landing cell away from the impact point, harder when closer.
    /// The push length is sizeX / distance / 1.5, so a bubble 1 unit away gets 0.67 and one 2 units
    /// away 0.33, scaled down again in Bounce. If the shooter is among them it is pushed the other
    /// way.
    /// </summary>
    private void BounceBubbles()
    {
        List<Point> points                          = Coordinate.GetNeighbor2Points(parkingStateInfo.destPoint, 2);
        for(int i = 0; i < points.Count; i++)
        {
            BubbleHandler bubble                    = Get(points[i]);
            if(bubble != null)
            {
                Vector3 direction                   = Vector3.Normalize(bubble.transform.position - parkingStateInfo.destPosition);
                float distance                      = Mathf.Abs(Vector3.Distance(bubble.transform.position, parkingStateInfo.destPosition));
                // Inverse distance makes the nearest bubbles move most.
                direction                           = direction * (sizeX / distance) / 1.5f;
                if(bubble == shooter)
                {
                    direction                       = -direction;
                }
                // Zero distance is skipped; the direction above was already computed with it as a
                // divisor.
                if(distance > 0)
                {
                    Bounce(bubble.gameObject, direction, 1, 0.1f, distance);
                }
            }
        }
    }

    /// <summary>
    /// Jiggles an object around its rest position. After a delay of distance / 20 s it moves out by
    /// offset × offsetFloat in 0.1 s, then swings back and forth with a shrinking swing over 2.5 s.
    /// With offset 0.67 and offsetFloat 0.1: out 0.067, then −0.051, +0.042, −0.035, +0.032, and
    /// rest.
    /// </summary>
    private void Bounce(GameObject go, Vector3 offset, int count, float offsetFloat, float distance)
    {
        if(go == null)                              return;

        // Finishing any running bounce under the object's instance id first means pos below is the
        // rest position, so repeated bounces do not drift.
        HOTween.Complete(go.GetInstanceID().ToString());
        Vector3 pos                                 = go.transform.localPosition;
        Vector3[] paths                             = new Vector3[5];
        paths[0]                                    = new Vector3(pos.x - offset.x * offsetFloat / 1.3f, pos.y - offset.y * offsetFloat / 1.3f, pos.z);
        paths[1]                                    = new Vector3(pos.x + offset.x * offsetFloat / 1.6f, pos.y + offset.y * offsetFloat / 1.6f, pos.z);
        paths[2]                                    = new Vector3(pos.x - offset.x * offsetFloat / 1.9f, pos.y - offset.y * offsetFloat / 1.9f, pos.z);
        paths[3]                                    = new Vector3(pos.x + offset.x * offsetFloat / 2.1f, pos.y + offset.y * offsetFloat / 2.1f, pos.z);
        paths[4]                                    = new Vector3(pos.x, pos.y, pos.z);
        TweenParms posParms                         = new TweenParms().Prop("localPosition", new PlugVector3Path(paths, PathType.Curved)).Ease(EaseType.EaseOutQuad);

        Sequence mySequence                         = new Sequence(new SequenceParms().Id(go.GetInstanceID().ToString()));
        // Nearer bubbles start sooner: 2 units away waits 0.1 s, 4 units 0.2 s, which spreads the
        // bounce outward.
        mySequence.AppendInterval(distance / 20f);
        mySequence.Append(HOTween.To(go.transform, 0.1f  , new TweenParms().Prop("localPosition", new Vector3(pos.x + offset.x * offsetFloat, pos.y + offset.y * offsetFloat, pos.z)).Ease(EaseType.EaseOutQuad)));
        mySequence.Append(HOTween.To(go.transform, 2.5f, posParms));

        mySequence.Play();
    }

    /// <summary>
    /// Extra types that SetArrowMatchBubble lets an arrow take, beyond those in IsDestroyType.
    /// </summary>
    private bool IsDestroyTypeByItem(int type)
    {
        bool isDestroy                  = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.iron:
            case (int)Data.BUBBLE_TYPE.spike:
            case (int)Data.BUBBLE_TYPE.rivetSpike:
            case (int)Data.BUBBLE_TYPE.rivet:
            case (int)Data.BUBBLE_TYPE.whiteNormal:
                isDestroy        = true;
                break;
        }

        return isDestroy;
    }

    /// <summary>
    /// Types that matches and effects can clear. Match combines it with IsColorType: destroyable
    /// but not colour-based marks a special type.
    /// </summary>
    private bool IsDestroyType(int type)
    {
        bool isDestroy                  = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.normal:
            case (int)Data.BUBBLE_TYPE.ice:
            case (int)Data.BUBBLE_TYPE.morph:
            case (int)Data.BUBBLE_TYPE.lineBurster:
            case (int)Data.BUBBLE_TYPE.carrotMissile:
            case (int)Data.BUBBLE_TYPE.bubbleBurster:
            case (int)Data.BUBBLE_TYPE.tornado:
            case (int)Data.BUBBLE_TYPE.updown:
            case (int)Data.BUBBLE_TYPE.duoColor:
            case (int)Data.BUBBLE_TYPE.plant:
            case (int)Data.BUBBLE_TYPE.arrow1:
            case (int)Data.BUBBLE_TYPE.arrow2:
            case (int)Data.BUBBLE_TYPE.arrow3:
            case (int)Data.BUBBLE_TYPE.arrow4:
            case (int)Data.BUBBLE_TYPE.bubbleBeam:
            case (int)Data.BUBBLE_TYPE.twinkleBomb:
            case (int)Data.BUBBLE_TYPE.chameleon:
            case (int)Data.BUBBLE_TYPE.magic:
            case (int)Data.BUBBLE_TYPE.spark:
            case (int)Data.BUBBLE_TYPE.waterStream:
            case (int)Data.BUBBLE_TYPE.paperplane:
            case (int)Data.BUBBLE_TYPE.fairy:
            case (int)Data.BUBBLE_TYPE.blackMulti:
            case (int)Data.BUBBLE_TYPE.blueMulti:
            case (int)Data.BUBBLE_TYPE.greenMulti:
            case (int)Data.BUBBLE_TYPE.pinkMulti:
            case (int)Data.BUBBLE_TYPE.pupleMulti:
            case (int)Data.BUBBLE_TYPE.numBubble:
            case (int)Data.BUBBLE_TYPE.fly:
            case (int)Data.BUBBLE_TYPE.carrot:
                isDestroy        = true;
                break;
        }

        return isDestroy;
    }

    /// <summary>
    /// Types that join colour groups in the flood fills and in IsMatchable.
    /// </summary>
    private bool IsColorType(int type)
    {
        bool isColor                    = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.duoColor:
            case (int)Data.BUBBLE_TYPE.plant:
            case (int)Data.BUBBLE_TYPE.arrow1:
            case (int)Data.BUBBLE_TYPE.arrow2:
            case (int)Data.BUBBLE_TYPE.arrow3:
            case (int)Data.BUBBLE_TYPE.arrow4:
            case (int)Data.BUBBLE_TYPE.chameleon:
            case (int)Data.BUBBLE_TYPE.blackMulti:
            case (int)Data.BUBBLE_TYPE.blueMulti:
            case (int)Data.BUBBLE_TYPE.greenMulti:
            case (int)Data.BUBBLE_TYPE.pinkMulti:
            case (int)Data.BUBBLE_TYPE.pupleMulti:
            case (int)Data.BUBBLE_TYPE.normal:
            case (int)Data.BUBBLE_TYPE.ice:
            case (int)Data.BUBBLE_TYPE.morph:
            case (int)Data.BUBBLE_TYPE.numBubble:
            case (int)Data.BUBBLE_TYPE.fly:
                isColor        = true;
                break;
        }

        return isColor;
    }

    /// <summary>
    /// Neighbour types that destroy a shooter which failed to match.
    /// </summary>
    private bool IsSpikeBubble(int type)
    {
        bool isSpike                    = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.spike:
            case (int)Data.BUBBLE_TYPE.rivetSpike:
            case (int)Data.BUBBLE_TYPE.updown:
                isSpike        = true;
                break;
        }

        return isSpike;
    }

    /// <summary>
    /// Types CoMatch treats as effects: they leave the grid, play their effect and start a wave
    /// from their own area.
    /// </summary>
    private bool IsSpecialBubble(int type)
    {
        bool isSpecial                  = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.arrow1:
            case (int)Data.BUBBLE_TYPE.arrow2:
            case (int)Data.BUBBLE_TYPE.arrow3:
            case (int)Data.BUBBLE_TYPE.arrow4:
            case (int)Data.BUBBLE_TYPE.bubbleBeam:
            case (int)Data.BUBBLE_TYPE.twinkleBomb:
            case (int)Data.BUBBLE_TYPE.magic:
            case (int)Data.BUBBLE_TYPE.spark:
            case (int)Data.BUBBLE_TYPE.waterStream:
            case (int)Data.BUBBLE_TYPE.paperplane:
            case (int)Data.BUBBLE_TYPE.fairy:
            case (int)Data.BUBBLE_TYPE.lineBurster:
            case (int)Data.BUBBLE_TYPE.carrotMissile:
            case (int)Data.BUBBLE_TYPE.bubbleBurster:
                isSpecial        = true;
                break;
        }

        return isSpecial;
    }

    /// <summary>
    /// Types that every effect area skips and that guide markers show as empty.
    /// </summary>
    private bool IsWolf(int type)
    {
        return type == (int)Data.BUBBLE_TYPE.wolf || type == (int)Data.BUBBLE_TYPE.clearWolf || type == (int)Data.BUBBLE_TYPE.timeCrystal;
    }

    /// <summary>
    /// A normal two-colour code matches on either digit, so 31 matches 3 and 1. Every other bubble
    /// compares its code directly, so a two-colour code on a non-normal type matches only the whole
    /// code.
    /// </summary>
    public bool IsMatchTarget(BubbleHandler targetBubble, int matchColor)
    {
        Data.Bubble sb                  = targetBubble.bubbleInfo;
        bool isMatch                    = false;
        
        if(sb.t == (int)Data.BUBBLE_TYPE.normal)
        {
            if(sb.c > 9)
            {
                if(sb.c / 10 == matchColor || sb.c % 10 == matchColor)
                {
                    isMatch         = true;
                }
            }
            else if(sb.c == matchColor)
            {
                isMatch         = true;
            }
        }
        else if(sb.c == matchColor)
        {
            isMatch         = true;
        }

        return isMatch;
    }

    /// <summary>
    /// The four arrow directions, which CoSpecialBubble plays through the bubble's own animator.
    /// </summary>
    private bool IsArrowType(int type)
    {
        bool isArrow                    = false;
        
        switch(type)
        {
            case (int)Data.BUBBLE_TYPE.arrow1:
            case (int)Data.BUBBLE_TYPE.arrow2:
            case (int)Data.BUBBLE_TYPE.arrow3:
            case (int)Data.BUBBLE_TYPE.arrow4:
                isArrow        = true;
                break;
        }

        return isArrow;
    }

    #endregion

    /// <summary>
    /// Distance from c to the line through a and b: Heron's formula gives the triangle's area, and
    /// the height is 2 × area / base. For a (0,0), b (20,0), c (3,1), the sides are 20, about 17.03
    /// and 3.16, the area is 10 and the height 1.
    /// </summary>
    private float CalcDistance(Vector3 a, Vector3 b, Vector3 c)
    {
        float ab                = Vector3.Distance(a, b);
        float bc                = Vector3.Distance(b, c);
        float ca                = Vector3.Distance(c, a);
        float s                 = (ab + bc + ca) / 2f;    // 삼각형 S
        float areaOfTriangle    = Mathf.Sqrt(s * (s - ab) * (s - bc) * (s - ca));    // 삼각형 넓이
        float h                 = 2 * areaOfTriangle / ab;      // 높이
        return h;
    }
}
