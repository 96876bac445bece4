/*
 * Enums for bubble colors, bubble kinds, bubble states, arrow directions and the two booster sets.
 * Most are numbered implicitly, but BubbleType sets explicit values that leave gaps.
 */
using UnityEngine;

public enum BubbleColor
{
	Red = 0,
	Green,
	Blue,
	Yellow,
	Purple
}

public enum BubbleType
{
	Normal = 0,
	Metal,
	Ice,
	Spike,
	Morph,
	LineBurster,
	CarrotMissile,
	BubbleBurster,
	Rainbow,
	/// <summary>
	/// Value 9 is skipped, so Stone is 10 and the members after it run on to Fairy at 27.
	/// </summary>
	Stone = 10,
	Duo,
	MessengerBird,
	Spark,
	Arrow0,
	Arrow45,
	Arrow135,
	Arrow180,
	BubbleBeam,
	TwinkleBomb,
	GhostEnable,
	GhostDisable,
	Magic,
	TripleSpark,
	WaterStream,
	White,
	Paperplane,
	Fairy,
	/// <summary>
	/// The jump to 30 leaves 28 and 29 unused, and SpikeDisable takes 31.
	/// </summary>
	SpikeEnable = 30,
	SpikeDisable,

	/// <summary>
	/// Event is 50, and Plus1 to Minus2 take 60 to 64.
	/// </summary>
	Event    = 50,
	Plus1    = 60,
	Minus1   = 61,
	Paint    = 62,
	Plus2    = 63,
	Minus2   = 64,
	
	/// <summary>
	/// Bird, Wolf and Carrot are 1000, 1100 and 1200, so WolfNeighbor and WolfHat become 1101 and
	/// 1102.
	/// </summary>
	Bird     = 1000,
	Wolf     = 1100,
	WolfNeighbor, // wolf가 있는 이웃방향 표시
	WolfHat,      // 요기만 모자 씌우기에 사용
	Carrot   = 1200,

	/// <summary>
	/// Other names the code uses for the kinds above: each is the kind whose rule it takes part in.
	/// </summary>
	RainbowPaint     = Rainbow,
	/// <summary>
	/// Each alias has the same value as its target, so one switch can't list both names as cases,
	/// and ToString on that value can return either name.
	/// </summary>
	PaperPlane       = Paperplane,
	ArrowLeft        = Arrow0,
	ArrowRightDown   = Arrow45,
	ArrowLeftDown    = Arrow135,
	ArrowRight       = Arrow180,
	ArrowDownRight   = Arrow45,
	ArrowDownLeft    = Arrow135,
	ArrowUp          = Arrow180,
	StoneRainbow     = Duo,
	LetterRainbowRed = Spark,
	EnabledSpark     = Spark,
	Ghost            = GhostEnable,
	Boomerang        = GhostEnable,
	Ghost2           = GhostDisable,
	GhostBubble      = GhostDisable,
	CounterRemain       = Spike,
	CounterRemainOrigin = SpikeEnable,
	EventTypeNormal  = Event,
	LetterWarp       = Plus1,
	LetterWarp1      = Minus1,
	LetterWarp2      = Paint,
	LetterWarp3      = Plus2,
	LetterWarp4      = Minus2,
	RescueBird       = Bird,
	FlyBird          = Bird,
	BigBird          = Bird,
	Wolf2            = WolfNeighbor,
	EventTypeAfterRemainHarmfulIce = WolfHat,
	Clear            = Carrot,

	/// <summary>
	/// Only LightningArrowHandler names these, to pick its effect; no bubble has them.
	/// </summary>
	LightningArrowUp = 1300,
	/// <summary>
	/// These three run from 1301 to 1303, and no other member uses those values.
	/// </summary>
	LightningArrowDown,
	LightningArrowLeft,
	LightningArrowRight,
}

/// <summary>
/// States are numbered 0 to 29, and several kinds have both a plain state and a Match state next to
/// it.
/// </summary>
public enum BubbleState
{
	Stay = 0,
	Match,
	LineBurster,
	CarrotMissile,
	BubbleBurster,
	Drop,
	Spike,
	LineBursterMatch,
	CarrotMissileMatch,
	BubbleBursterMatch,
	Ice,
	White,
	Stone,
	Link,
	Unlink,
	Fly,
	BubbleBeam,
	BubbleBeamMatch,
	TwinkleBomb,
	TwinkleBombMatch,
	Magic,
	MagicMatch,
	WaterStream,
	WaterStreamMatch,
	Spark,
	SparkMatch,
	Paperplane,
	PaperplaneMatch,
	Fairy,
	FairyMatch
}

/// <summary>
/// None is last, with value 6, so default(ArrowDirection) is Up.
/// </summary>
public enum ArrowDirection
{
	Up = 0,
	Down,
	RightUp,
	RightDown,
	Left,
	Drag,
	None
}

/// <summary>
/// None is 0, so a field left at its default holds None.
/// </summary>
public enum ChargingBooster
{
	None = 0,
	BubbleBurster,
	CarrotMissile,
	BubbleBeam,
	Paperplane,
	Fairy,
}

public enum ItemBooster
{
	None = 0,
	Rainbow,
	TwinkleBomb,
	LineBurster,
}
