/*
 * Drives the look of one pooled board bubble. SetData stores a Bubble record, and DoDataExchange
 * releases whatever children the previous use left (through InitBubble and the trail stops). It
 * then rebuilds sprites, Spine skeletons, pooled Animator prefabs and effect objects from the type
 * code bubbleInfo.t and the colour code bubbleInfo.c, and loads scores from the BubbleScore
 * tables. Game logic then drives the bubble through public calls and coroutines: pop, drop, crack,
 * clear and transform sequences wait a delay, spawn BMPool effects, show a score widget and
 * finally pass (this, score) to a callback a frame later. SetData must run before those
 * coroutines, because they parent effects under the cached parent and its parent. OnDisable resets
 * everything so a reused object starts without leftover children or running tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Spine;
using Spine.Unity;
using Data;

/// <summary>
/// Pooled component (it derives from BMRecycler) that owns one bubble's display children. Ownership
/// rule used throughout: objects taken with BMPool.GetItem go back with BMPool.Abandon, objects
/// made with Instantiate are removed with Object.Destroy, and each Init method that releases an
/// object nulls its field so a repeat call does nothing.
/// </summary>
public class BubbleHandler : BMRecycler
{
	#region fields
	/// <summary>
	/// Maps a bubble type to the sprite name shown on sprite. Types routed to the default branch of
	/// DoDataExchange, and those whose setters read it (SetWolf, SetMagic, SetIce and others), need
	/// an entry here, since the Dictionary indexer throws KeyNotFoundException for a missing key.
	/// </summary>
	private Dictionary<BubbleType, string> _bubbleName = new Dictionary<BubbleType, string>() {
		{BubbleType.Carrot,          "bbl_carrot"},
		{BubbleType.Metal,           "bbl_iron"},
		{BubbleType.White,           "bbl_white"},
		{BubbleType.Spike,           "bbl_iron_spike"},
		{BubbleType.Morph,           "bbl_random"},
		{BubbleType.LineBurster,     "bbl-item_lineburster"},
		{BubbleType.CarrotMissile,   "bbl-bst_carrot"},
		{BubbleType.BubbleBurster,   "bbl-bst_burster"},
		{BubbleType.Paperplane,      "bbl-bst_plane"},
		{BubbleType.Fairy,           "bbl-bst_fairydrop"},
		{BubbleType.Rainbow,         "bbl-item_rainbow"},
		{BubbleType.Wolf,            "bbl_boss"},
		{BubbleType.Ice,             "blocker_ice"},
		{BubbleType.SpikeEnable,     "bbl_switch_on"},
		{BubbleType.SpikeDisable,    "bbl_switch_off"},
		{BubbleType.Plus1,           "bbl_plus1"},
		{BubbleType.Plus2,           "bbl_plus2"},
		{BubbleType.Minus1,          "bbl_minus1"},
		{BubbleType.Minus2,          "bbl_minus2"},
		{BubbleType.Paint,           "bbl_rainbow"},
		{BubbleType.BubbleBeam,      "bbl-bst_beam"},
		{BubbleType.Magic,           "bbl_magic"},
		{BubbleType.TripleSpark,     "bbl_triplespark"},
	};

	/// <summary>
	/// Local offset for the instantiated Spine skeleton; only Wolf and MessengerBird have entries,
	/// and only SetWolf and SetMessengerBird read it, each with its own type.
	/// </summary>
	private Dictionary<BubbleType, Vector3> _animatorPosition = new Dictionary<BubbleType, Vector3>() {
		{BubbleType.Wolf,           new Vector3(0, -1.2f, -0.1f)},
		{BubbleType.MessengerBird,  new Vector3(0, -0.5f, -0.1f)},
	};
	/// <summary>
	/// Local scale paired with _animatorPosition for the same two skeleton types; 1.7 enlarges them
	/// in x and y while z stays 1.
	/// </summary>
	private Dictionary<BubbleType, Vector3> _animatorScale = new Dictionary<BubbleType, Vector3>() {
		{BubbleType.Wolf,           new Vector3(1.7f, 1.7f, 1f)},
		{BubbleType.MessengerBird,  new Vector3(1.7f, 1.7f, 1f)},
	};

	/// <summary>
	/// Indexed by a single colour digit of bubbleInfo.c, including the units digit of a two-colour
	/// code; the special colour 99 never reaches it.
	/// </summary>
	private string[] bubbleName = {"bbl_red", "bbl_green", "bbl_blue", "bbl_yellow", "bbl_purple"};
	/// <summary>
	/// Indexed by the tens digit of a two-colour code in SetNormal, so that digit must be 0 to 6.
	/// Example: c = 23 shows "bbl_yellow" from bubbleName[3] with the overlay "bbl_duo_sky" from
	/// this array's [2].
	/// </summary>
	private string[] bubbleDuoName = {"bbl_duo_red",
                                        "bbl_duo_green",
                                        "bbl_duo_sky",
                                        "bbl_duo_yellow",
                                        "bbl_duo_violet",
                                        "bbl_duo_orange",
                                        "bbl_duo_pink"};
	/// <summary>
	/// Indexed directly by bubbleInfo.c in SetGhost; colour 99 uses the plain "ghost" sprite
	/// instead.
	/// </summary>
	private string[] bubbleGhostName = {"bbl_ghost_red",
                                        "bbl_ghost_green",
                                        "bbl_ghost_blue",
                                        "bbl_ghost_yellow",
                                        "bbl_ghost_violet",
                                        "bbl_ghost_orange",
                                        "bbl_ghost_pink"};
	/// <summary>
	/// Indexed by bubbleInfo.c in SetStone, so stone bubbles carry 0 or 1 in their colour field.
	/// </summary>
	private string[] bubbleStoneName = {"blocker_stone_2", "blocker_stone"};

	/// <summary>
	/// The board record this view shows: t holds the BubbleType as an int, c the colour code, and x
	/// and y the grid cell. Several coroutines rewrite t or c in place and then redraw.
	/// </summary>
	public Bubble bubbleInfo;
	/// <summary>
	/// Reset to Stay by SetData and CoAnimationWhite; CoAnimationMatch reads it to detect a
	/// CarrotMissileMatch pop.
	/// </summary>
	public BubbleState state;

	/// <summary>
	/// Skeleton created by Instantiate in SetWolf or SetMessengerBird; InitSpineObj and the pop
	/// coroutines destroy it rather than pooling it.
	/// </summary>
	public SkeletonAnimation spineAnimator;
	[HideInInspector]
	public tk2dSpriteAnimator spriteAnimator;
	/// <summary>
	/// Pooled Animator prefab for bird, wolf-hat, missile, plane, fairy, beam, magic, stream and
	/// arrow bubbles; InitAnimatorObj returns it to BMPool unless GetAnimator has already handed it
	/// out.
	/// </summary>
	public Animator animator;
	public tk2dSprite sprite;
	/// <summary>
	/// Overlay sprite: the duo colour in SetNormal and SetDuo, the "bbl_clear" overlay in
	/// SetCarrot.
	/// </summary>
	public tk2dSprite sprite2;
	/// <summary>
	/// Template skeletons cloned with Instantiate by SetWolf and SetMessengerBird; the clone, not
	/// the template, is stored in spineAnimator.
	/// </summary>
	public SkeletonAnimation wolfAnimator;
	public SkeletonAnimation messengerbirdAnimator;
	/// <summary>
	/// Inner sprite drawn inside shell bubbles (bird, morph, plus/minus, paint, ice, arrow) to show
	/// their colour; InitBubbleInObj and InitSpriteObj hide it again.
	/// </summary>
	public tk2dSprite bubbleIn;
	public IceShineHandler iceShine;
	public bool isComboBubble;

	/// <summary>
	/// Particle templates instantiated, not pooled, by PlaySmoke and CoAnimationGhost.
	/// </summary>
	public ParticleSystem smokeParticle;
	public ParticleSystem ghostParticle;
	/// <summary>
	/// Two pooled effect slots for specials (boss damage and dust, bursters, plus/minus, white
	/// bubble); InitEtcObj returns both. For the wolf, etc is the damage effect that WolfDamage
	/// restarts by toggling it.
	/// </summary>
	public GameObject etc;
	public GameObject etc2;
	/// <summary>
	/// Pooled spark attachment for EnabledSpark and TripleSpark bubbles, released by InitSpark.
	/// </summary>
	public SparkHandler spark;
	/// <summary>
	/// Pooled trails: tailParticle is shared by StartTail and StartShooterComboTail, and
	/// comboTailParticle belongs to StartComboTail.
	/// </summary>
	private GameObject tailParticle;
	private GameObject comboTailParticle;
	/// <summary>
	/// One entry is picked per pop with Random.Range(0, 3), whose int upper bound is exclusive, so
	/// each of the three can play.
	/// </summary>
	private string[] popSounds = { "9_bubble pop a",
                                   "10_bubble pop b",
                                   "11_bubble pop c"};

	/// <summary>
	/// Indexed by the soundIndex argument of CoClearAnimation, so that argument must be 0 to 4.
	/// </summary>
	private string[] clearPopSounds = { "34_clear pop a",
                                        "35_clear pop b",
                                        "36_clear pop c",
                                        "37_clear pop d",
                                        "38_clear pop e"};

	/// <summary>
	/// Cached in SetData from transform.parent. Coroutines spawn effects under it and score widgets
	/// under its parent, so SetData has to run first.
	/// </summary>
	private Transform parent = null;
	/// <summary>
	/// The Animator on the messenger-bird skeleton clone; it stays disabled until the pleasure
	/// animation enables it.
	/// </summary>
	private Animator messengerbirdClearAnimator;

	/// <summary>
	/// Both are refreshed from the BubbleScore tables in DoDataExchange and CoAnimationWhite.
	/// dropScore is public, and CoAnimationDrop may overwrite it with 50 or 0.
	/// </summary>
	private int matchScore = 0;
	public int dropScore = 0;

	/// <summary>
	/// Reset to 0 on each DoDataExchange; in this class it is only reset.
	/// </summary>
	public float effectTime = 0f;
	/// <summary>
	/// Stopped and cleared at the start of DoDataExchange so no earlier bird or wolf routine runs
	/// against the new data.
	/// </summary>
	private Coroutine coBird = null;
	private Coroutine coWolf = null;

	#endregion //fields


    /// <summary>
    /// Runs when the pooled object is deactivated. Order matters: tweens are completed first so
    /// every tweened sprite, colour and transform snaps to its end value and stops writing.
    /// InitBubble then resets those same sprites and releases children, and finally both trails go
    /// back to the pool.
    /// </summary>
    void OnDisable()
    {
        // The ice tween id is this component's instance ID plus "Ice". It is both completed and
        // killed, while the other targets are only completed.
        HOTween.Complete(this.GetInstanceID().ToString() + "Ice");
        HOTween.Kill(this.GetInstanceID().ToString() + "Ice");

        HOTween.Complete(sprite);
        HOTween.Complete(sprite2);
        HOTween.Complete(bubbleIn);
        HOTween.Complete(this.transform);

        InitBubble();

		StopTail();
		StopComboTail();
    }

    #region --- public functions ---

    /// <summary>
    /// Binds a record to this view and redraws it. The _state argument only chooses a one-off spawn
    /// effect; state itself always becomes Stay. Example: SetData(info, BubbleState.Ice) draws the
    /// bubble from info, then plays an ice-crack effect with the frozen sound.
    /// </summary>
    public void SetData(Bubble _bubbleInfo, BubbleState _state = BubbleState.Stay )
    {
        PriveLio.Diagnostics.Debugger.Assert(_bubbleInfo != null, "BubbleHandler _bubbleInfo != null");
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("bubble is null", "(SetData)"));

        // Unity overloads == for its objects, so a destroyed object also compares equal to null
        // and returns here.
        if ( this.gameObject == null ) {
            return;
        }

        // Cached before drawing because the stone and ice effects below, and later coroutines, are
        // parented to it.
        parent = this.transform.parent;

        bubbleInfo = _bubbleInfo;
        state = BubbleState.Stay;
        DoDataExchange();

        if (_state == BubbleState.Stone) {
            StoneCrashHandler stone = BMPool.GetItem<StoneCrashHandler>("StoneCrash", parent.transform);
            // The effect sits 5 units along -z from the bubble, the same offset the other crack
            // effects use.
            stone.transform.position = this.transform.position + Vector3.back * 5;
            stone.Play();
			BMSoundHelper.Play("30_1_blocker stone");
        }
        else if(_state == BubbleState.Ice ) { 
            IceCrackerHandler ice = BMPool.GetItem<IceCrackerHandler>("IceCracker", parent.transform);
            ice.transform.position = this.transform.position + Vector3.back * 5;
            ice.Play();
			BMSoundHelper.Play("31_blocker frozen");
        }
    }

    /// <summary>
    /// Rebuilds every visual from bubbleInfo in a fixed order: stop the bird and wolf coroutines,
    /// release all children with InitBubble and the trail stops, pick a setter by type, then reload
    /// scores. The setters assume InitBubble has hidden sprite, sprite2 and bubbleIn and nulled the
    /// pooled fields, so each one only switches on what its type needs.
    /// </summary>
    public void DoDataExchange()
    {
        if (coBird != null)
		{
			StopCoroutine(coBird);
			coBird = null;
		}
        if (coWolf != null)
		{
			StopCoroutine(coWolf);
			coWolf = null;
		}

        InitBubble();
        
        StopTail();
        StopComboTail();
        

		// The chain compares the int t against enum values. Ghost and Ghost2, Plus1 and Plus2, and
		// Minus1 and Minus2 share setters.
		if (bubbleInfo.t == (int)BubbleType.Normal) {
			SetNormal();
		}
		else if (bubbleInfo.t == (int)BubbleType.Duo) {
			SetDuo();
		}
		else if (bubbleInfo.t == (int)BubbleType.RescueBird) {
			SetBird();
		}
        else if (bubbleInfo.t == (int)BubbleType.MessengerBird) {
            SetMessengerBird();
        }
		else if (bubbleInfo.t == (int)BubbleType.Ghost || bubbleInfo.t == (int)BubbleType.Ghost2) {
			SetGhost();
		}
		else if (bubbleInfo.t == (int)BubbleType.WolfHat) {
			SetWolfHat();
		}
		else if (bubbleInfo.t == (int)BubbleType.Wolf) {
			SetWolf();
		}
		else if (bubbleInfo.t == (int)BubbleType.Morph) {
			SetMorph();
		}
		else if (bubbleInfo.t == (int)BubbleType.Plus1 || bubbleInfo.t == (int)BubbleType.Plus2) {
			SetPlus();
		}
		else if (bubbleInfo.t == (int)BubbleType.Minus1 || bubbleInfo.t == (int)BubbleType.Minus2) {
			SetMinus();
		}
		else if (bubbleInfo.t == (int)BubbleType.Paint) {
			SetPaint();
		}
		else if (bubbleInfo.t == (int)BubbleType.WolfNeighbor) {
			SetWolfNeighbor();
		}
		else if (bubbleInfo.t == (int)BubbleType.BubbleBurster) {
			SetBubbleBurster();
		}
		else if (bubbleInfo.t == (int)BubbleType.CarrotMissile) {
			SetCarrotMissile();
		}
		else if (bubbleInfo.t == (int)BubbleType.Paperplane) {
			SetPaperplane();
		}
		else if (bubbleInfo.t == (int)BubbleType.Fairy) {
			SetFairy();
		}
		else if (bubbleInfo.t == (int)BubbleType.BubbleBeam) {
			SetBubbleBeam();
		}
		else if (bubbleInfo.t == (int)BubbleType.LineBurster) {
			SetLineBurster();
		}
		else if (bubbleInfo.t == (int)BubbleType.TwinkleBomb) {
			SetTwinkleBomb();
		}
        else if (bubbleInfo.t == (int)BubbleType.Magic) {
            SetMagic();
        }
        else if (bubbleInfo.t == (int)BubbleType.Rainbow) {
			SetRainbow();
		}
		else if (bubbleInfo.t == (int)BubbleType.WaterStream) {
			SetWaterStream();
		}
		else if (bubbleInfo.t == (int)BubbleType.Stone) {
			SetStone();
		}
		else if (bubbleInfo.t == (int)BubbleType.Ice) {
			SetIce();
		}
		else if (bubbleInfo.t == (int)BubbleType.White) {
			SetWhite();
		}
        else if (bubbleInfo.t >= (int)BubbleType.Arrow0 && bubbleInfo.t <= (int)BubbleType.Arrow180) {
			SetArrow();
		}
		else if (bubbleInfo.t == (int)BubbleType.EnabledSpark) {
			// EnabledSpark draws as a normal coloured bubble and adds a one-spark attachment.
			SetNormal();
			SetSpark();
		}
		else if (bubbleInfo.t == (int)BubbleType.TripleSpark) {
			// TripleSpark shows its own sprite from _bubbleName plus a three-spark attachment.
			sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
			sprite.gameObject.SetActive(true);
			SetTripleSpark();
		}
		else if (bubbleInfo.t == (int)BubbleType.Clear) {
			SetCarrot();
		}
		else {
			// Remaining types (Carrot, Metal, Spike, the switch sprites and others) are a single
			// sprite, so each must have an entry in _bubbleName.
			sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
			sprite.gameObject.SetActive(true);
		}

		// Looked up after the setters, so scores match the type just drawn; CoAnimationWhite
		// repeats the same lookup after swapping records.
		matchScore = BubbleScore.matchScore[(BubbleType)bubbleInfo.t];
		dropScore = BubbleScore.dropScore[(BubbleType)bubbleInfo.t];

		effectTime = 0f;
    }

	/// <summary>
	/// Attaches the ice-shine effect once; later calls do nothing until InitIceShineObj releases
	/// it.
	/// </summary>
	public void SetIceShine() {
		if (iceShine == null) {
            iceShine = BMPool.GetItem<IceShineHandler>("IceShine", this.transform);
			iceShine.transform.position = this.transform.position + Vector3.back * 5;
		}
	}

	/// <summary>
	/// Takes a pooled spark and initialises it with count 1. It relies on DoDataExchange having
	/// released any previous spark through InitSpark.
	/// </summary>
	public void SetSpark() {
        spark = BMPool.GetItem<SparkHandler>("Spark", this.transform);
		spark.transform.eulerAngles = new Vector3(0, 0, 0);
		spark.transform.localScale = Vector3.one;
		spark.transform.localPosition = Vector3.back * 0.1f;
		spark.Init(1);
		spark.ShowIdle();
	}

	/// <summary>
	/// Same placement as SetSpark, but initialised with 3.
	/// </summary>
	public void SetTripleSpark() {
		spark = BMPool.GetItem<SparkHandler>("Spark", this.transform);
		spark.transform.eulerAngles = new Vector3(0, 0, 0);
		spark.transform.localScale = Vector3.one;
		spark.transform.localPosition = Vector3.back * 0.1f;
		spark.Init(3);
		spark.ShowIdle();
	}

	/// <summary>
	/// Returns null when no spark is attached. Otherwise it switches the spark to its play state
	/// before returning its objects.
	/// </summary>
	public GameObject[] GetSpark() {
		if (spark == null) {
			return null;
		}
		spark.ShowPlay();
		return spark.GetSpark();
	}
	#endregion //public functions

	
	
	#region --- private functions ---

    /// <summary>
    /// Each step resets one kind of child. It runs from both OnDisable and DoDataExchange, so every
    /// step must tolerate fields that are already null.
    /// </summary>
    void InitBubble()
    {
        InitSpineObj();
        InitBubbleInObj();
        InitSpriteObj();
        InitFireObj();
        InitIceShineObj();
        InitSpark();
        InitEtcObj();
        InitAnimatorObj();
    }

    /// <summary>
    /// Releases both effect slots. CoAnimationWhite and AnimationKillWolf also call it on its own,
    /// outside a full reset.
    /// </summary>
    void InitEtcObj()
    {
        if (etc != null) {
            BMPool.Abandon(etc);
            etc = null;
        }
        if (etc2 != null) {
            BMPool.Abandon(etc2);
            etc2 = null;
        }
    }

    /// <summary>
    /// If GetAnimator has handed the animator out, the field is already null and nothing is
    /// released here.
    /// </summary>
    void InitAnimatorObj()
    {
        if (animator != null) {
            BMPool.Abandon(animator.gameObject);
            animator = null;
        }
    }

    /// <summary>
    /// The skeleton came from Instantiate, so it is destroyed rather than abandoned to BMPool.
    /// </summary>
    void InitSpineObj()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitSpineObj)"));

        if ( spineAnimator != null ) {
            Object.Destroy(spineAnimator.gameObject);
            spineAnimator = null;
        }
    }

    void InitBubbleInObj()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitBubbleInObj)"));

        bubbleIn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets colour to opaque white and transforms to identity. Pop, fade and ghost routines tween
    /// colour and scale, and SetRainbow, SetIce and SetWhite push sprite 0.1 along -z. sprite2 and
    /// bubbleIn keep their local position.
    /// </summary>
    void InitSpriteObj()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitSpriteObj)"));

		sprite.color = new Color(1, 1, 1, 1);
		sprite2.color = new Color(1, 1, 1, 1);
		bubbleIn.color = new Color(1, 1, 1, 1);

        sprite.transform.eulerAngles = new Vector3(0, 0, 0);
        sprite.transform.localScale = Vector3.one;
        sprite.transform.localPosition = Vector3.zero;
		sprite2.transform.eulerAngles = new Vector3(0, 0, 0);
		sprite2.transform.localScale = Vector3.one;
		bubbleIn.transform.eulerAngles = new Vector3(0, 0, 0);
		bubbleIn.transform.localScale = Vector3.one;

		sprite.gameObject.SetActive(false);
		sprite2.gameObject.SetActive(false);
		bubbleIn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroyed rather than returned to the pool.
    /// </summary>
    void InitFireObj()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitFireObj)"));

        if ( spriteAnimator != null ) {
            Object.Destroy(spriteAnimator.gameObject);
            spriteAnimator = null;
        }
    }

    void InitIceShineObj()
    {
        PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitIceShineObj)"));

        if ( iceShine != null ) {
            BMPool.Abandon(iceShine.gameObject);
            iceShine = null;
        }
    }

	/// <summary>
	/// CoAnimationDrop also runs this on its own, before the fade.
	/// </summary>
	void InitSpark() {
		PriveLio.Diagnostics.Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitSpark)"));
		
		if ( spark != null ) {
            BMPool.Abandon(spark.gameObject);
            spark = null;
		}
	}

    /// <summary>
    /// Decodes the colour code. 99 gives the special "bubble_6" sprite, 10 to 98 a two-colour
    /// bubble, and a single digit indexes bubbleName directly. For two colours the units digit goes
    /// on sprite and the tens digit on the sprite2 overlay. Example: c = 41 shows bubbleName[1]
    /// with bubbleDuoName[4].
    /// </summary>
    void SetNormal()
    {
		if (bubbleInfo.c > 99) {
			Debugger.Assert(false, "bubble color is not match - " + bubbleInfo.c);
		}
		else if (bubbleInfo.c == 99) {
			sprite.spriteName = string.Format("bubble_6");
		}
		else if (bubbleInfo.c > 9) {
			sprite.spriteName = bubbleName[bubbleInfo.c%10];
			sprite2.spriteName = bubbleDuoName[bubbleInfo.c/10];
			sprite2.gameObject.SetActive(true);
		}
		else {
			sprite.spriteName = bubbleName[bubbleInfo.c];
		}
		sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only colour 99 is drawn, as a pink base with a violet duo overlay. Any other colour just
    /// raises the assertion and leaves both sprites hidden.
    /// </summary>
    void SetDuo()
    {
		if (bubbleInfo.c == 99) {
        	sprite.spriteName = "bbl_pink";
			sprite.gameObject.SetActive(true);
			sprite2.spriteName = "bbl_duo_violet";
			sprite2.gameObject.SetActive(true);
		}
		else {
			Debugger.Assert(false, "SetDuo color is error- " + bubbleInfo.c);
		}
    }

	/// <summary>
	/// Clear-type bubble: its own sprite from _bubbleName plus a "bbl_clear" overlay on sprite2.
	/// </summary>
	void SetCarrot()
	{
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
		sprite.gameObject.SetActive(true);
		sprite2.spriteName = "bbl_clear";
		sprite2.gameObject.SetActive(true);
	}

    /// <summary>
    /// Rescue bird: the pooled BunnyBird Animator idles 0.1 along -z while bubbleIn shows the
    /// bubble's colour.
    /// </summary>
    void SetBird()
    {
        const string prefabName = "BunnyBird";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
		animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("rescueIdle");

        bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
    }

    /// <summary>
    /// Requires the bird animator set up by SetBird; there is no null check.
    /// </summary>
    public void FlyBird()
    {
        animator.Play("rescuefly");
    }

    /// <summary>
    /// Returns the bird to idle and plays a BirdArrive effect under the parent. The effect is sized
    /// by Coordinate.sizeX, placed one unit along -z from the inner sprite, and returned to the
    /// pool after 1 second by CoAbandon.
    /// </summary>
    public void ArrriveBird()
    {
        animator.Play("rescueIdle");

        GameObject arrive = BMPool.GetItem("BirdArrive", this.transform.parent);
        arrive.transform.localScale = Coordinate.sizeX * Vector3.one;
        arrive.transform.position = bubbleIn.transform.position + Vector3.back;
        StartCoroutine (CoAbandon (arrive, 1f));
    }

    /// <summary>
    /// When reached through DoDataExchange, InitSpineObj has just destroyed the previous skeleton,
    /// so a new clone of messengerbirdAnimator is made. Its Animator starts disabled, and
    /// SetMessengerBirdAnimation enables it only for the pleasure animation.
    /// </summary>
    void SetMessengerBird()
    {
        if(spineAnimator == null) {
            spineAnimator = Instantiate(messengerbirdAnimator);
        }
        messengerbirdClearAnimator = spineAnimator.GetComponent<Animator>();
        messengerbirdClearAnimator.enabled = false;
        
        spineAnimator.gameObject.SetActive(true);
        spineAnimator.transform.parent = this.transform;
        spineAnimator.transform.localPosition = _animatorPosition[(BubbleType)bubbleInfo.t];
        spineAnimator.transform.localScale = _animatorScale[(BubbleType)bubbleInfo.t];
        spineAnimator.skeleton.SetSkin("messenger");

        SetMessengerBirdAnimation("ani_idle_messenger", true);
    }

    /// <summary>
    /// Switches the messenger skeleton's animation. Tracks are cleared, and both this bubble's and
    /// the skeleton's rotation are reset to zero first. Attack and pleasure subscribe
    /// OnCompleteMessengerBirdAnimator to the Complete event; the handler removes itself after
    /// firing, so each such call gets one completion callback. Fly only plays a sound.
    /// </summary>
    public void SetMessengerBirdAnimation(string animationName, bool isLoop)
    {
        spineAnimator.state.ClearTracks();

        this.transform.localRotation = Quaternion.Euler(0, 0, 0);
        spineAnimator.transform.localRotation = Quaternion.Euler(0, 0, 0);
        spineAnimator.loop = isLoop;
        spineAnimator.AnimationName = animationName;
        if(animationName.Equals("ani_atk_messenger")) {
            spineAnimator.state.Complete += OnCompleteMessengerBirdAnimator;
            BMSoundHelper.Play("53_mission pigeon stuck");
        }
        else if(animationName.Equals("ani_pleasure_messenger")) {
            messengerbirdClearAnimator.enabled = true;
            spineAnimator.state.Complete += OnCompleteMessengerBirdAnimator;
            BMSoundHelper.Play("75_pigeon complete");
        }
        else if(animationName.Equals("ani_fly_messenger")) {
            BMSoundHelper.Play("73_mission flying");
        }
    }

    /// <summary>
    /// Identifies the finished animation by the state's ToString text. After attack it returns to a
    /// looping idle. After pleasure it destroys the bubble's grid cell through Coordinate.PC.grid
    /// and returns this GameObject to the pool 3.3 seconds later. The handler then unsubscribes
    /// itself, guarded in case the skeleton is already gone.
    /// </summary>
    void OnCompleteMessengerBirdAnimator(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if(state.ToString().Equals("ani_atk_messenger")) {
            SetMessengerBirdAnimation("ani_idle_messenger", true);
        }
        else if(state.ToString().Equals("ani_pleasure_messenger")) {
            Coordinate.PC.grid.Destroy (new Point (bubbleInfo.x, bubbleInfo.y));
            StartCoroutine(CoAbandon(this.gameObject, 3.3f));
        }
        if(spineAnimator != null) {
            spineAnimator.state.Complete -= OnCompleteMessengerBirdAnimator;
        }
    }

    /// <summary>
    /// Returns an object to the pool after a delay, skipping it if Unity has destroyed it
    /// meanwhile.
    /// </summary>
    IEnumerator CoAbandon(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (obj != null) {
            BMPool.Abandon(obj);
        }
    }

    /// <summary>
    /// Wolf-hat bubble using the pooled Demon Animator. Its local z is +0.1 (Vector3.back times
    /// -0.1), whereas the other animator prefabs sit at -0.1.
    /// </summary>
    void SetWolfHat()
    {
        string prefabName = "Demon";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * -0.1f;
        animator.Play("idle");
    }

    /// <summary>
    /// Plays a named state on the current pooled animator; the caller must know one is attached.
    /// </summary>
    public void PlayAnimator(string animatorName)
    {
        animator.Play(animatorName);
    }

    /// <summary>
    /// Boss bubble. It shows a base sprite and a looping Spine idle clone, a BossDamage effect in
    /// etc that starts hidden until WolfDamage shows it, and a BossDust effect in etc2 one unit
    /// along +z.
    /// </summary>
    void SetWolf()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        if(spineAnimator == null) {
            spineAnimator = Instantiate (wolfAnimator);
        }
        spineAnimator.gameObject.SetActive(true);
        spineAnimator.transform.parent = this.transform;
        spineAnimator.transform.localPosition = _animatorPosition[(BubbleType)bubbleInfo.t];
        spineAnimator.transform.localScale = _animatorScale[(BubbleType)bubbleInfo.t];
        spineAnimator.loop = true;
        spineAnimator.AnimationName = "idle";
        etc = BMPool.GetItem("BossDamage", this.transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
        etc.SetActive(false);
        etc2 = BMPool.GetItem("BossDust", this.transform);
        etc2.transform.eulerAngles = new Vector3(0, 0, 0);
        etc2.transform.localScale = Vector3.one;
        etc2.transform.localPosition = Vector3.forward;
    }

    /// <summary>
    /// Burster bubbles draw only the pooled effect in etc, one unit along -z; no sprite is shown.
    /// </summary>
    void SetBubbleBurster()
    {
        string prefabName = "BubbleBurster";
        etc = BMPool.GetItem(prefabName, this.transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// CarrotMissile, Paperplane, Fairy, BubbleBeam and Magic all follow this pattern: a shell
    /// sprite from _bubbleName plus a pooled Animator prefab idling 0.1 along -z.
    /// </summary>
    void SetCarrotMissile()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        string prefabName = "CarrotMissile";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    void SetPaperplane()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        string prefabName = "BubbleAirplane";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    void SetFairy()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        string prefabName = "FairydropIdle";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }
    
    /// <summary>
    /// Hands the animator to the caller and clears the field, so InitAnimatorObj and
    /// CoAnimationDrop no longer return it to the pool. The caller then owns its release. Returns
    /// null when none is attached.
    /// </summary>
    public Animator GetAnimator()
    {
        Animator tempAnimator = animator;
        animator = null;
        return tempAnimator;
    }

    void SetBubbleBeam()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        string prefabName = "BubbleBeam";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    /// <summary>
    /// LineBurster, and TwinkleBomb below, are effect-only bubbles placed 0.2 along -z.
    /// </summary>
    void SetLineBurster()
    {
        string prefabName = "LineBursterBubble";
        etc = BMPool.GetItem(prefabName, this.transform);
        etc.transform.eulerAngles = new Vector3(0, 0, 0);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back * 0.2f;
    }

	void SetTwinkleBomb()
	{
		string prefabName = "TwinkleBomb";
		etc = BMPool.GetItem(prefabName, this.transform);
		etc.transform.eulerAngles = new Vector3(0, 0, 0);
		etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back * 0.2f;
	}

	void SetMagic()
	{
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
		sprite.gameObject.SetActive(true);
		string prefabName = "Magic";
		animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
		animator.transform.eulerAngles = new Vector3(0, 0, 0);
		animator.transform.localScale = Vector3.one;
		animator.transform.localPosition = Vector3.back * 0.1f;
		animator.Play("idle");
	}

    /// <summary>
    /// The rainbow sprite is nudged 0.1 along -z; InitSpriteObj puts it back to zero on the next
    /// reset.
    /// </summary>
    void SetRainbow()
    {
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
		sprite.transform.localPosition = Vector3.back * 0.1f;
        sprite.gameObject.SetActive(true);
    }

	/// <summary>
	/// Picks one of two idle prefabs at random. Random.Range(0, 2) on ints returns 0 or 1, so each
	/// has an equal chance.
	/// </summary>
	void SetWaterStream()
	{
		string prefabName = "";
		if (Random.Range(0, 2) == 0) {
			prefabName = "WaterStream";
		}
		else { 
			prefabName = "CherryBlossoms";
		}
		animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
		animator.transform.eulerAngles = new Vector3(0, 0, 0);
		animator.transform.localScale = Vector3.one;
		animator.transform.localPosition = Vector3.back * 0.1f;
		animator.Play("idle");
	}

	/// <summary>
	/// Ghost is drawn opaque and Ghost2 at alpha 120/255 (about 0.47); CoChangeGhostBubble swaps
	/// between these two states.
	/// </summary>
	void SetGhost()
	{
		if (bubbleInfo.c == 99) {
			sprite.spriteName = "ghost";
		}
		else { 
			sprite.spriteName = bubbleGhostName[bubbleInfo.c];
		}
		if (bubbleInfo.t == (int)BubbleType.Ghost) {
			sprite.color = new Color(1, 1, 1, 1);
		}
		else {
			sprite.color = new Color(1, 1, 1, 120.0f/255.0f);
		}
		sprite.gameObject.SetActive(true);
	}

	/// <summary>
	/// Morph shell around an inner colour sprite drawn at 0.95 scale.
	/// </summary>
	void SetMorph()
	{
		sprite.gameObject.SetActive(true);
        bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
		bubbleIn.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
	}

	/// <summary>
	/// Plus and minus bubbles share this layout: a coloured inner sprite, the type sprite, and a
	/// PlusMinus effect one unit along -z. The move-count change happens when they pop, in
	/// CoAnimationMatch.
	/// </summary>
	void SetPlus()
	{
		sprite.gameObject.SetActive(true);
		bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];

		string prefabName = "PlusMinus";
		etc = BMPool.GetItem(prefabName, this.transform);
		etc.transform.eulerAngles = new Vector3(0, 0, 0);
		etc.transform.localScale = Vector3.one;
		etc.transform.localPosition = Vector3.back;
    }

	void SetMinus()
	{
		sprite.gameObject.SetActive(true);
		bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];

		string prefabName = "PlusMinus";
		etc = BMPool.GetItem(prefabName, this.transform);
		etc.transform.eulerAngles = new Vector3(0, 0, 0);
		etc.transform.localScale = Vector3.one;
		etc.transform.localPosition = Vector3.back;
    }

	/// <summary>
	/// Paint bubble: a coloured inner sprite under the paint shell. CoAnimationMatch plays the
	/// paint effect when it pops.
	/// </summary>
	void SetPaint()
	{
		sprite.gameObject.SetActive(true);
        bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
    }

	/// <summary>
	/// Boss neighbour cells show nothing. InitSpriteObj has already hidden sprite, and this repeats
	/// it.
	/// </summary>
	void SetWolfNeighbor()
	{
		sprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stone uses c (0 or 1) to choose its sprite.
	/// </summary>
	void SetStone()
	{
		sprite.gameObject.SetActive(true);
		sprite.spriteName = bubbleStoneName[bubbleInfo.c];
	}

	/// <summary>
	/// Ice overlay sprite 0.1 along -z over a coloured inner sprite at 0.95 scale. CoAnimationIce
	/// later hides the overlay and leaves the inner colour showing.
	/// </summary>
	void SetIce()
	{
		sprite.gameObject.SetActive(true);
		sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
		sprite.transform.localPosition = Vector3.back * 0.1f;
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99) {
            bubbleIn.spriteName = string.Format("bubble_6");
        } else { 
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
        bubbleIn.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
	}

	/// <summary>
	/// White bubble: its sprite plus a WhiteBubble effect in etc. CoAnimationWhite releases that
	/// effect when it fills the bubble with a colour.
	/// </summary>
	void SetWhite()
	{
		sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
		sprite.transform.localPosition = Vector3.back * 0.1f;
		etc = BMPool.GetItem("WhiteBubble", this.transform);
		etc.transform.eulerAngles = new Vector3(0, 0, 0);
		etc.transform.localScale = Vector3.one;
		etc.transform.localPosition = Vector3.back;
    }

	/// <summary>
	/// Arrow bubble: a pooled prefab turned by SetArrowDirection, with the colour shown in
	/// bubbleIn. The animator must be set before SetArrowDirection runs.
	/// </summary>
	void SetArrow()
	{
        string prefabName = "Firecarcker";
        animator = BMPool.GetItem(prefabName, this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0, 0, 0);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");

        bubbleIn.gameObject.SetActive(true);
		if (bubbleInfo.c == 99) {
			bubbleIn.spriteName = string.Format("bubble_6");
		}
		else {
			bubbleIn.spriteName = bubbleName[bubbleInfo.c];
		}
       	SetArrowDirection();
	}
    
    /// <summary>
    /// Maps the arrow type to a z rotation of the animator: Arrow0 90°, Arrow45 30°, Arrow135 -30°,
    /// Arrow180 -90°; anything else stays at 0.
    /// </summary>
    void SetArrowDirection()
    {
		float angle = 0f;
		switch((BubbleType)bubbleInfo.t) {
		case BubbleType.Arrow0:
			angle = 90f;
			break;
		case BubbleType.Arrow45:
			angle = 30f;
			break;
		case BubbleType.Arrow135:
			angle = -30f;
			break;
		case BubbleType.Arrow180:
			angle = -90f;
			break;
		}
        animator.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

	/// <summary>
	/// Hit reaction: plays "aya" once, after which EndWolf picks the next loop. Turning etc off and
	/// on restarts the damage effect even if it is already showing.
	/// </summary>
	public void WolfDamage()
	{
        spineAnimator.state.ClearTracks();
        
        BMSoundHelper.Play("74_wolf_hit");
		spineAnimator.state.SetAnimation(0, "aya", false);
        spineAnimator.state.Complete += EndWolf;
		etc.SetActive(false);
		etc.SetActive(true);
	}

    /// <summary>
    /// Hides the damage effect and plays "shoot" once; EndWolf chooses the loop afterwards.
    /// </summary>
    public void WolfShoot()
    {
        spineAnimator.state.ClearTracks();
		etc.SetActive(false);
        spineAnimator.state.SetAnimation(0, "shoot", false);
        spineAnimator.state.Complete += EndWolf;
    }

    /// <summary>
    /// Runs when a one-shot wolf animation completes. It loops "atk" once remaining life is at most
    /// 20% of the level's starting wolfLife, otherwise "idle". Example: a start of 10 gives a
    /// threshold of 2.0, so life 2 shows atk and life 3 shows idle. It then hides the damage effect
    /// and unsubscribes one registration.
    /// </summary>
    private void EndWolf(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        spineAnimator.state.ClearTracks();
        int startWolfLife = Coordinate.PC.currentLevel.clearCondition.wolfLife;
        if(Coordinate.PC.WolfLife <= startWolfLife * 0.2f) {
            spineAnimator.state.SetAnimation(0, "atk", true);
        }
        else {
            spineAnimator.state.SetAnimation(0, "idle", true);
        }
        etc.SetActive(false);
        spineAnimator.state.Complete -= EndWolf;
    }
    
    /// <summary>
    /// One-shot attack; EndWolf chooses the following loop.
    /// </summary>
    public void WolfAttack()
    {
        spineAnimator.state.ClearTracks();
        spineAnimator.state.SetAnimation(0, "atk", false);
        spineAnimator.state.Complete += EndWolf;
    }

	/// <summary>
	/// Kill sequence for the boss. etc doubles as a guard: InitEtcObj nulls it, so a second call
	/// returns at once. The method releases the effects, destroys the skeleton, starts the normal
	/// pop with scoring but no callback, and plays KillWolf 50 units along -z.
	/// </summary>
	public void AnimationKillWolf()
	{
		if (etc == null) {
			return;
		}
        
		InitEtcObj();

		if ( spineAnimator != null ) {
            Object.Destroy(spineAnimator.gameObject);
            spineAnimator = null;
		}
        StartCoroutine(CoAnimationMatch(BubbleType.Normal , 0, -1, true, null));

        KillWolfHandler killWolf = BMPool.GetItem<KillWolfHandler>("KillWolf", this.transform.parent);
		killWolf.transform.position = this.transform.position + Vector3.back * 50;
		killWolf.Play();
	}

	/// <summary>
	/// Standard pop for a matched bubble. After offsetTime it plays a sound and branches by type:
	/// rescue bird, paint, plus/minus (which also changes the remaining count), or the default
	/// shrink-and-fade with a match effect. After 0.5 seconds it shows a score, and one frame later
	/// passes (this, score) to returnPoint. The score is 0 unless isScore is true and matchScore is
	/// positive.
	/// </summary>
	public IEnumerator CoAnimationMatch(BubbleType hitType, float offsetTime, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
		// Completes tweens registered under this GameObject's instance-ID string, so they end at
		// their final values before the pop starts.
		HOTween.Complete(this.gameObject.GetInstanceID().ToString());

		yield return new WaitForSeconds(offsetTime);
        // The charging-carrot sound plays only when offsetTime is exactly 1.96; this is an exact
        // float comparison, so callers must pass that same literal.
        if(state == BubbleState.CarrotMissileMatch && offsetTime == 1.96f) {
			BMSoundHelper.Play("20_charging carrot explosion"); 
        }
		BMSoundHelper.Play(popSounds[UnityEngine.Random.Range(0, 3)]);
		// Moves the bubble 5 units along -z; the effects below are placed relative to this new
		// position.
		this.transform.position = this.transform.position + Vector3.back * 5;

		if ( spineAnimator != null ) {
            Object.Destroy(spineAnimator.gameObject);
            spineAnimator = null;
		}
		if (bubbleInfo.t == (int)BubbleType.RescueBird) {
            BunnyBirdHandler bird = BMPool.GetItem<BunnyBirdHandler>("BunnyBird", this.transform.parent);
			bird.transform.position = this.transform.position + Vector3.back;
			bird.transform.localScale = Vector3.one * Coordinate.sizeX;
			bird.Play();
		}
		else if (bubbleInfo.t == (int)BubbleType.Paint) {
			BMSoundHelper.Play("86_paint bubble");
			PaintHandler paint = BMPool.GetItem<PaintHandler>("Paint", this.transform.parent);
			paint.transform.position = this.transform.position + Vector3.back;
			paint.StartAnimation();
		}
		else if (bubbleInfo.t == (int)BubbleType.Minus1 ||
			     bubbleInfo.t == (int)BubbleType.Plus1 ||
			     bubbleInfo.t == (int)BubbleType.Minus2 ||
			     bubbleInfo.t == (int)BubbleType.Plus2){
			PlusMinusTextHandler text = BMPool.GetItem<PlusMinusTextHandler>("PlusMinusText", this.parent.parent);
			text.transform.position = this.transform.position + Vector3.back * 50 + Vector3.up * 0.5f;
			text.SetData((BubbleType)bubbleInfo.t);
            // Example: a Minus2 pop calls SetRemainCount(-2), and a Plus1 pop calls
            // SetRemainCount(1).
            switch((BubbleType)bubbleInfo.t) {
            case BubbleType.Minus1: Coordinate.PC.SetRemainCount(-1); break;
            case BubbleType.Minus2: Coordinate.PC.SetRemainCount(-2); break;
            case BubbleType.Plus1: Coordinate.PC.SetRemainCount(1); break;
            case BubbleType.Plus2: Coordinate.PC.SetRemainCount(2); break;
            }

			PlusMinusPangHandler plusminus = BMPool.GetItem<PlusMinusPangHandler>("PlusMinusPang", this.transform.parent);
			plusminus.transform.eulerAngles = new Vector3(0, 0, 0);
			plusminus.transform.localScale = Vector3.one;
			plusminus.transform.position = this.transform.position + Vector3.back;
			plusminus.Play();
		}
        else {
			// Timeline: from 0 to 0.11 s, sprite and bubbleIn grow to 1.5; from 0.11 to 0.41 s
			// they shrink to zero and fade to alpha 0.3.
			Sequence seq = new Sequence();
			seq.Insert(0, HOTween.To(sprite.transform, 0.11f, new TweenParms()
                                    .Prop("localScale", Vector3.one * 1.5f)));
            seq.Insert(0, HOTween.To(bubbleIn.transform, 0.11f, new TweenParms()
                                    .Prop("localScale", Vector3.one * 1.5f)));
			seq.Insert(0.11f, HOTween.To(sprite.transform, 0.3f, new TweenParms()
                                    .Prop("localScale", Vector3.zero)));
            seq.Insert(0.11f, HOTween.To(bubbleIn.transform, 0.3f, new TweenParms()
                                    .Prop("localScale", Vector3.zero)));
			seq.Insert(0.11f, HOTween.To(sprite, 0.3f, new TweenParms()
                                    .Prop("color", new Color(1, 1, 1, 0.3f))));
			seq.Insert(0.11f, HOTween.To(bubbleIn, 0.3f, new TweenParms()
                                    .Prop("color", new Color(1, 1, 1, 0.3f))));
			seq.Play();
            
            if (this.transform == null) {
                Debug.Log("this.transform == null");
            }
            
			MatchAnimationHandler matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", this.transform.parent);
			matchAnimation.transform.position = this.transform.position + Vector3.back * 1f;
            // A boss pop uses a match effect three times larger.
            if(bubbleInfo.t == (int)BubbleType.Wolf) {
                matchAnimation.transform.localScale = Vector3.one * 3f;
            }
            if(hitType == BubbleType.Rainbow) {
                matchAnimation.StartRainbowAnimation();
            }
			else {
            	matchAnimation.StartAnimation();
			}
		}
        
		yield return new WaitForSeconds(0.5f);

		// The widget step is skipped when Unity reports this component destroyed, but the returned
		// score is still computed the same way.
		int score = matchScore;
		if ( isScore && matchScore > 0 ) {
            if(this != null) {
                BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
                scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
                scoreWidget.SetData (score + string.Empty);
            }
		}
		else {
			score = 0;
		}

        // Every coroutine here ends this way, so returnPoint runs at least one frame after the
        // last visual step.
        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }

	/// <summary>
	/// Pop for a two-colour bubble hit by one of its colours; the other colour is kept. If the tens
	/// digit equals matchColor the units digit remains, otherwise the tens digit does. Example: c =
	/// 31 with matchColor 3 becomes 1, and with matchColor 1 becomes 3. SetData then redraws it as
	/// a single-colour bubble and resets state to Stay.
	/// </summary>
	public IEnumerator CoAnimationDuoMatch(BubbleType hitType, float offsetTime, Point point, int soundIndex, bool isScore, int matchColor, System.Action<BubbleHandler, int> returnPoint)
    {
		HOTween.Complete(this.gameObject.GetInstanceID().ToString());

		yield return new WaitForSeconds(offsetTime);
		BMSoundHelper.Play(popSounds[UnityEngine.Random.Range(0, 3)]);

		if ( spineAnimator != null ) {
            Object.Destroy(spineAnimator.gameObject);
            spineAnimator = null;
		}

		MatchAnimationHandler matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", this.transform.parent);
		matchAnimation.transform.position = this.transform.position + Vector3.back * 1f;

        if(hitType == BubbleType.Rainbow) {
            matchAnimation.StartRainbowAnimation();
        }
		else {
        	matchAnimation.StartDuoAnimation(matchColor);
		}

		if(bubbleInfo.c / 10 == matchColor) {
			bubbleInfo.c = bubbleInfo.c % 10;
		}
		else {
			bubbleInfo.c = bubbleInfo.c / 10;
		}
		// SetData also refreshes matchScore for the new record before the score step below.
		SetData(bubbleInfo);
		yield return new WaitForSeconds(0.5f);

		int score = matchScore;
		if ( isScore && matchScore > 0 ) {
            if(this != null) {
                BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
                scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
                scoreWidget.SetData (score + string.Empty);
            }
		}
		else {
			score = 0;
		}

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Cracks the ice: hides the overlay, spawns IceCracker under the cached parent and leaves
    /// bubbleIn showing the colour. Score and callback follow 0.5 seconds later under the usual
    /// isScore rule.
    /// </summary>
    public IEnumerator CoAnimationIce(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);
        IceCrackerHandler ice = BMPool.GetItem<IceCrackerHandler>("IceCracker", this.parent);
        ice.transform.position = this.transform.position + Vector3.back * 5;
        ice.Play();
		BMSoundHelper.Play("31_blocker frozen");

        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if ( isScore && matchScore > 0 ) {
            BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
            scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
            scoreWidget.SetData (score + string.Empty);
        }
        else {
            score = 0;
        }

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }


    /// <summary>
    /// Fills a white bubble with a colour. After offsetTime it adopts the new record, releases the
    /// WhiteBubble effect and reloads scores. The fill effect calls SetNormal when it finishes, so
    /// the normal sprite appears only then. Unlike the other coroutines, returnPoint receives
    /// matchScore even when isScore is false.
    /// </summary>
    public IEnumerator CoAnimationWhite(float offsetTime, Bubble _bubbleInfo, bool isScore, System.Action<BubbleHandler, int> returnPoint)
	{
		yield return new WaitForSeconds(offsetTime);

        bubbleInfo = _bubbleInfo;
		state = BubbleState.Stay;
		InitEtcObj();

		matchScore = BubbleScore.matchScore[(BubbleType)bubbleInfo.t];
		dropScore = BubbleScore.dropScore[(BubbleType)bubbleInfo.t];

        WhiteBubbleFillHandler effect = BMPool.GetItem<WhiteBubbleFillHandler>("WhiteBubbleFill", this.transform);
        effect.transform.localPosition = new Vector3(0.008f, 0.008f, -5);
		effect.transform.localScale = Vector3.one;
        effect.Play(_bubbleInfo.c, () => {
            SetNormal();
        });

        if ( isScore && matchScore > 0 ) {
            BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
            scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
            scoreWidget.SetData (matchScore + string.Empty);
        }

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, matchScore);
        }
    }

    /// <summary>
    /// Stone crack: same flow as CoAnimationIce but without the 0.5-second pause, so the callback
    /// comes one frame after the effect starts.
    /// </summary>
    public IEnumerator CoAnimationStone(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);
        StoneCrashHandler stone = BMPool.GetItem<StoneCrashHandler>("StoneCrash", this.parent);
        stone.transform.position = this.transform.position + Vector3.back * 5;
        stone.Play();
		BMSoundHelper.Play("30_blocker stone");

        int score = matchScore;
        if ( isScore && matchScore > 0 ) {
            BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
            scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
            scoreWidget.SetData (score + string.Empty);
        }
        else {
            score = 0;
        }

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Iron crack: hides the sprite and plays IronCrash without a sound; scoring works as in
    /// CoAnimationStone.
    /// </summary>
    public IEnumerator CoAnimationIron(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);
        IronCrashHandler iron = BMPool.GetItem<IronCrashHandler>("IronCrash", this.parent);
        iron.transform.position = this.transform.position + Vector3.back * 5;
        iron.Play();

        int score = matchScore;
        if ( isScore && matchScore > 0 ) {
            BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
            scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
            scoreWidget.SetData (score + string.Empty);
        }
        else {
            score = 0;
        }

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }

	/// <summary>
	/// The score a match of this bubble gives, as loaded by DoDataExchange or CoAnimationWhite.
	/// </summary>
	public int GetPopScore()
	{
		return matchScore;
	}

	/// <summary>
	/// Pop used for special hits: the same shrink-and-fade timeline as CoAnimationMatch, extended
	/// to spriteAnimator when present, with no per-type effects. Plus/minus bubbles only show their
	/// text here; the remaining count is not changed.
	/// </summary>
	public IEnumerator CoAnimationSpecialMatch(float offsetTime, Point point, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {

        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

		this.transform.position = this.transform.position + Vector3.back * 5;

		if ( spineAnimator != null ) {
            Object.Destroy(spineAnimator.gameObject);
            spineAnimator = null;
		}

        Sequence seq = new Sequence();
        seq.Insert(0, HOTween.To(sprite.transform, 0.11f, new TweenParms()
                                .Prop("localScale", Vector3.one * 1.5f)));
        seq.Insert(0, HOTween.To(bubbleIn.transform, 0.11f, new TweenParms()
                                .Prop("localScale", Vector3.one * 1.5f)));
        seq.Insert(0.11f, HOTween.To(sprite.transform, 0.3f, new TweenParms()
                                .Prop("localScale", Vector3.zero)));
        seq.Insert(0.11f, HOTween.To(bubbleIn.transform, 0.3f, new TweenParms()
                                .Prop("localScale", Vector3.zero)));
        seq.Insert(0.11f, HOTween.To(sprite, 0.3f, new TweenParms()
                                .Prop("color", new Color(1, 1, 1, 0.3f))));
        seq.Insert(0.11f, HOTween.To(bubbleIn, 0.3f, new TweenParms()
                                .Prop("color", new Color(1, 1, 1, 0.3f))));
        if(spriteAnimator != null) {
            seq.Insert(0, HOTween.To(spriteAnimator.transform, 0.11f, new TweenParms()
                                    .Prop("localScale", Vector3.one * 1.5f)));
            seq.Insert(0.11f, HOTween.To(spriteAnimator.transform, 0.3f, new TweenParms()
                                    .Prop("localScale", Vector3.zero)));
            seq.Insert(0.11f, HOTween.To(spriteAnimator.gameObject.GetComponent<tk2dSprite>(), 0.3f, new TweenParms()
                                    .Prop("color", new Color(1, 1, 1, 0.3f))));
        }
        seq.Play();

        if(bubbleInfo.t == (int)BubbleType.Minus1 ||
		   bubbleInfo.t == (int)BubbleType.Plus1 ||
		   bubbleInfo.t == (int)BubbleType.Minus2 ||
		   bubbleInfo.t == (int)BubbleType.Plus2){
			PlusMinusTextHandler text = BMPool.GetItem<PlusMinusTextHandler>("PlusMinusText", this.parent.parent);
			text.transform.position = this.transform.position + Vector3.back * 50 + Vector3.up * 0.5f;
			text.SetData((BubbleType)bubbleInfo.t);
		}

		yield return new WaitForSeconds(0.5f);

		int score = matchScore;
        if ( isScore && matchScore > 0 ) {
            BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
            scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
            scoreWidget.SetData (score + string.Empty);
        }
        else {
            score = 0;
        }

        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Starts CoAnimationDrop as a coroutine on this component.
    /// </summary>
    public void AnimationDrop(float offsetTime, float animationTime, Vector3 position1, Vector3 position2, Point point, System.Action<BubbleHandler, int> returnPoint)
    {
        StartCoroutine(CoAnimationDrop(offsetTime, animationTime, position1, position2, point, returnPoint));
    }

    /// <summary>
    /// Drops a detached bubble along a three-point path, then fades it and reports its drop score.
    /// Ghost bubbles skip the fall and hand off to CoAnimationGhost at once, ignoring offsetTime.
    /// </summary>
    public IEnumerator CoAnimationDrop(float offsetTime, float animationTime, Vector3 position1, Vector3 position2, Point point, System.Action<BubbleHandler, int> returnPoint)
    {
        // Kill rather than Complete: tweens under this id stop where they are, so they cannot
        // fight the path tween.
        HOTween.Kill(this.gameObject.GetInstanceID().ToString());

        if(bubbleInfo.t == (int)BubbleType.Ghost || bubbleInfo.t == (int)BubbleType.Ghost2) {
            StartCoroutine (CoAnimationGhost (returnPoint));
            yield break;
        }

        yield return new WaitForSeconds(offsetTime);

        Vector3[] path = new Vector3[3];
        path[0] = position1;
        // The midpoint sits halfway across in x and 0.5 below the start height. Example: from
        // (0,0,0) to (2,-4,0), the path runs through (1,-0.5,0).
        path[1] = new Vector3((position1.x + position2.x) / 2, position1.y - 0.5f, position1.z);
        path[2] = position2;
        Sequence seq = new Sequence();
        
        // Linear segments eased with EaseInSine, so the fall starts slow and speeds up; the
        // OnComplete body is empty.
        TweenParms parms = new TweenParms()
            .Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, PathType.Linear))
            .Ease (EaseType.EaseInSine)
            .OnComplete (() => {
        });
        seq.Insert(0, HOTween.To(this.transform, animationTime, parms));
        seq.Play();

        
        yield return new WaitForSeconds(animationTime);
		BMSoundHelper.Play("14_bubble fall");

		// Spark and animator go back to the pool before the fade, since FadeOut only covers the
		// three sprites.
		InitSpark();
		InitAnimatorObj();
        
		DropAnimationHandler dropAnimation = BMPool.GetItem<DropAnimationHandler>("DropAnimation", this.transform.parent);
		dropAnimation.transform.position = transform.position;
		dropAnimation.StartAnimation();
        FadeOut(sprite, 0.3f);
        FadeOut(bubbleIn, 0.3f);
        FadeOut(sprite2, 0.3f);

        
		yield return new WaitForSeconds(0.41f);
        
		// A normal two-colour bubble (c > 9) with a positive drop score is raised to 50, and a
		// non-positive drop score is stored as 0. Both writes stay in the field until the next
		// DoDataExchange.
		if ( dropScore > 0 ) {
			BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
			scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
			if(bubbleInfo.t == (int)BubbleType.Normal) {
				if(bubbleInfo.c > 9) {
					dropScore = 50;
				}
			}
			scoreWidget.SetData (dropScore + string.Empty);
		}
		else {
			dropScore = 0;
		}
        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, dropScore);
        }
    }


    /// <summary>
    /// Tweens the colour to fully transparent white over the given duration; any tint is not kept.
    /// </summary>
    private void FadeOut(tk2dSprite _sprite, float duration)
    {
        HOTween.To(_sprite, duration, "color", new Color(1, 1, 1, 0));
    }
    
    /// <summary>
    /// Ghost drop: shows dropScore without the positive check, and spawns an instantiated, not
    /// pooled, ghost particle under the cached parent's parent, 5 units along -z. The callback
    /// follows a frame later.
    /// </summary>
    public IEnumerator CoAnimationGhost(System.Action<BubbleHandler, int> returnPoint)
    {
        yield return new WaitForSeconds(0.01f);

        BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
        scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
        scoreWidget.SetData (dropScore + string.Empty);

        ParticleSystem ghost = UnityEngine.Object.Instantiate(ghostParticle);
        ghost.transform.parent = parent.parent;
        ghost.transform.position = this.transform.position + Vector3.back * 5;
        yield return new WaitForEndOfFrame();
        if ( returnPoint != null ) {
            returnPoint(this, dropScore);
        }
    }

    /// <summary>
    /// Recolours the bubble from a copy of the allowed list, so the caller's list is untouched.
    /// Each new colour avoids the old one while enough colours remain, and a two-colour bubble gets
    /// two different colours with the larger in the tens digit. Example: c = 3 with {0,1,2,3}
    /// removes 3 and picks from {0,1,2}. For c = 21, 2 is dropped; if 3 is picked it is dropped
    /// too, then 1, leaving 0, so c becomes 30.
    /// </summary>
    public IEnumerator CoChangePaintBubble(float offsetTime, List<int> _colors)
    {
        List<int> colors = new List<int>(_colors);
        yield return new WaitForSeconds(offsetTime);

        int color1 = bubbleInfo.c/10;
        int color2 = bubbleInfo.c%10;
        if(bubbleInfo.c > 9) {
            if(colors.Count > 2) {
                colors.Remove(color1);
            }
            color1 = colors[UnityEngine.Random.Range(0, colors.Count)];
            colors.Remove(color1);
        }
        if(colors.Count > 1) {
            colors.Remove(color2);
        }
        color2 = colors[UnityEngine.Random.Range(0, colors.Count)];
        
        // A single-colour bubble takes color2 only; color1 is just its tens digit, 0, and is
        // ignored.
        if(bubbleInfo.c < 10) {
            bubbleInfo.c = color2;
        }
        else if(color2 > color1) {
            bubbleInfo.c = color2 * 10 + color1;
        }
        else {
            bubbleInfo.c = color1 * 10 + color2;
        }
        
        SetNormal();
    }

    /// <summary>
    /// Morph change: the inner sprite shrinks to zero over 0.2 seconds, switches to
    /// bubbleName[color] (so color must be a single digit), grows back to full scale over 0.1
    /// seconds, and a RandomBubble effect plays under the cached parent.
    /// </summary>
    public IEnumerator CoChangeMorphBubble(float offsetTime, int color)
    {
        yield return new WaitForSeconds(offsetTime);

        HOTween.To(bubbleIn.transform, 0.2f, new TweenParms()
                   .Prop("localScale", Vector3.zero));
        yield return new WaitForSeconds(0.2f);
		bubbleInfo.c = color;
        bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        HOTween.To(bubbleIn.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one));

        RandomBubbleHandler randomBubble = BMPool.GetItem<RandomBubbleHandler>("RandomBubble", parent);
        randomBubble.transform.position = this.transform.position + Vector3.back * 5;
        randomBubble.Play();
    }

    /// <summary>
    /// Turns an arrow bubble to a different direction. The current type is removed from the four,
    /// so Random.Range(0, 3) over the three left cannot pick the same one. The inner sprite and
    /// animator pulse to 0.6, then 1.4; the direction switches at the peak, then both return to 1.
    /// </summary>
    public IEnumerator CoChangeArrowBubble(float offsetTime)
    {
        yield return new WaitForSeconds(offsetTime);
        
        List<BubbleType> arrowTypes = new List<BubbleType>() {BubbleType.Arrow0,
															  BubbleType.Arrow45,
															  BubbleType.Arrow135,
															  BubbleType.Arrow180};
		arrowTypes.Remove((BubbleType)bubbleInfo.t);
        
        HOTween.To(bubbleIn.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one * 0.6f));
        HOTween.To(animator.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one * 0.6f));
        yield return new WaitForSeconds(0.1f);
        HOTween.To(bubbleIn.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one * 1.4f));
        HOTween.To(animator.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one * 1.4f));
        yield return new WaitForSeconds(0.1f);
        
        
        bubbleInfo.t = (int)arrowTypes[UnityEngine.Random.Range(0, 3)];
        SetArrowDirection();
        
        HOTween.To(bubbleIn.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one));
		HOTween.To(animator.transform, 0.1f, new TweenParms()
                   .Prop("localScale", Vector3.one));
    }


    /// <summary>
    /// Toggles a spike bubble between Spike and SpikeEnable. Spike shrinks, swells, then switches
    /// sprite at the swell; SpikeEnable swells, switches, then shrinks. Both end at scale 1. Any
    /// other type does nothing after the wait.
    /// </summary>
    public IEnumerator CoChangeSpikeBubble(float offsetTime)
    {
    	yield return new WaitForSeconds(offsetTime);

    	if(bubbleInfo.t == (int)BubbleType.Spike) {
			BMSoundHelper.Play("88_spike bubble turn");
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one * 0.6f));
			yield return new WaitForSeconds(0.1f);
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one * 1.4f));
			yield return new WaitForSeconds(0.1f);
			bubbleInfo.t = (int)BubbleType.SpikeEnable;
			sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one));
    	}
		else if(bubbleInfo.t == (int)BubbleType.SpikeEnable) {
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one * 1.4f));
			yield return new WaitForSeconds(0.1f);
			bubbleInfo.t = (int)BubbleType.Spike;
			sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one * 0.6f));
			yield return new WaitForSeconds(0.1f);
			HOTween.To(sprite.transform, 0.1f, new TweenParms()
				.Prop("localScale", Vector3.one));
		}
    }


	/// <summary>
	/// Toggles between Ghost and Ghost2, setting the starting alpha first so the 0.3-second fade
	/// always runs between opaque and 120/255.
	/// </summary>
	public IEnumerator CoChangeGhostBubble(float offsetTime)
	{
		yield return new WaitForSeconds(offsetTime);

		if(bubbleInfo.t == (int)BubbleType.Ghost) {
			bubbleInfo.t = (int)BubbleType.Ghost2;
			sprite.color = new Color(1, 1, 1, 1);
			HOTween.To(sprite, 0.3f, new TweenParms()
				.Prop("color", new Color(1, 1, 1, 120.0f/255.0f)));
		}
		else if(bubbleInfo.t == (int)BubbleType.Ghost2) {
			bubbleInfo.t = (int)BubbleType.Ghost;
			sprite.color = new Color(1, 1, 1, 120.0f/255.0f);
			HOTween.To(sprite, 0.3f, new TweenParms()
				.Prop("color", new Color(1, 1, 1, 1)));
		}
	}

    /// <summary>
    /// May return 50 or 0 after CoAnimationDrop has rewritten the field.
    /// </summary>
    public int GetDropScore()
    {
        return dropScore;
    }

	/// <summary>
	/// Clear-phase bonus: the bubble flies to a random local point (x -5 to 5, y 4 to 7, z -7) over
	/// 0.7 seconds, fades, pops with clearPopSounds[soundIndex], and reports 1000 × clearIndex.
	/// Example: clearIndex 3 shows and returns 3000. About 1.2 seconds pass before the callback.
	/// </summary>
	public IEnumerator CoClearAnimation(int soundIndex, int clearIndex, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        Sequence seq = new Sequence();
        float time = 0.7f;
        Vector3 dest = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(4f, 7f), -7);
        seq.Insert(0, HOTween.To(this.gameObject.transform, time, new TweenParms()
                                .Prop("localPosition", dest)));
        seq.Play();

		yield return new WaitForSeconds(time);

		FadeOut(sprite, 0.1f);
		FadeOut(sprite2, 0.1f);
		BMSoundHelper.Play(clearPopSounds[soundIndex]);

		MatchAnimationHandler matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", this.transform.parent);
		matchAnimation.transform.position = this.transform.position + Vector3.back * 1f;
		matchAnimation.StartAnimation();

		yield return new WaitForSeconds(0.15f);

		BubbleScoreHandler scoreWidget = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", this.parent.parent);
		scoreWidget.transform.position = this.transform.position + Vector3.back * 50;
		scoreWidget.SetData (1000 * clearIndex + string.Empty);
		yield return new WaitForSeconds(0.35f);

		yield return new WaitForEndOfFrame();
		if ( returnPoint != null ) {
			returnPoint(this, 1000 * clearIndex);
		}
    }

    /// <summary>
    /// Grows the bubble from 0.2 to the board scale Coordinate.sizeX over 0.3 seconds.
    /// </summary>
    public void AppearBubble()
    {
        this.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        HOTween.To(this.transform, 0.3f, new TweenParms()
                   .Prop("localScale", Vector3.one * Coordinate.sizeX));
    }

    /// <summary>
    /// The smoke is instantiated, not pooled, and parented to this bubble 5 units along -z.
    /// </summary>
    public void PlaySmoke()
    {
		ParticleSystem ps = UnityEngine.Object.Instantiate(smokeParticle);
        ps.transform.parent = this.transform;
        ps.transform.localPosition = Vector3.zero + Vector3.back * 5;
        ps.Play();
    }

	/// <summary>
	/// Takes a Tail from the pool on the first call. Later calls toggle it off and on to restart it
	/// instead of creating another.
	/// </summary>
	public void StartTail()
	{
		if (tailParticle == null) {
            tailParticle = BMPool.GetItem("Tail", this.transform);
			tailParticle.transform.localPosition = new Vector3(0, 0, 0.1f);
			tailParticle.transform.localScale = new Vector3(1, 1, 1);
		}
		else {
			tailParticle.SetActive(false);
			tailParticle.SetActive(true);
		}
	}
    
	/// <summary>
	/// True while a trail from StartTail or StartShooterComboTail is attached; the combo trail is
	/// not counted.
	/// </summary>
	public bool HasTail()
	{
		return tailParticle != null;
	}

	/// <summary>
	/// Returns the trail to the pool. OnDisable and DoDataExchange also call it, so a reused bubble
	/// starts without one.
	/// </summary>
	public void StopTail()
	{
		if (tailParticle != null) {
			BMPool.Abandon(tailParticle);
			tailParticle = null;
		}
	}
    
    
    /// <summary>
    /// Shares tailParticle with StartTail. A trail is created and grown to double size over 0.5
    /// seconds only when none exists yet; an existing trail is just restarted at its current scale.
    /// </summary>
    public void StartShooterComboTail()
    {
        if (tailParticle == null) {
            tailParticle = BMPool.GetItem("Tail", this.transform);
            tailParticle.transform.localPosition = new Vector3(0, 0, 0.1f);
            tailParticle.transform.localScale = new Vector3(1, 1, 1);
            HOTween.To(tailParticle.transform, 0.5f, "localScale", new Vector3(2, 2, 2));
        }
        else {
            tailParticle.SetActive(false);
            tailParticle.SetActive(true);
        }
    }
    
	/// <summary>
	/// Separate combo trail from the BubbleGhost pool, placed 10.1 along +z and grown to double
	/// size over 0.3 seconds on the first call; later calls restart it.
	/// </summary>
	public void StartComboTail()
	{
		if (comboTailParticle == null) {
            comboTailParticle = BMPool.GetItem("BubbleGhost", this.transform);
			comboTailParticle.transform.localPosition = new Vector3(0, 0, 10.1f);
			comboTailParticle.transform.localScale = new Vector3(1, 1, 1);
			HOTween.To(comboTailParticle.transform, 0.3f, "localScale", new Vector3(2, 2, 2));
		}
		else {
			comboTailParticle.SetActive(false);
			comboTailParticle.SetActive(true);
		}
	}
    
	/// <summary>
	/// Returns the combo trail to the pool; a repeat call does nothing.
	/// </summary>
	public void StopComboTail()
	{
		if (comboTailParticle != null) {
			BMPool.Abandon(comboTailParticle);
			comboTailParticle = null;
		}
	}
	#endregion //private functions
}
