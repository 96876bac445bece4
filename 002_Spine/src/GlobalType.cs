using UnityEngine;

/// <summary>
/// PENDING is 0, so an unset state reads as PENDING.
/// </summary>
public enum GAMESTATE
{
    PENDING,
    PLAY,
    PAUSE,
    FINAL,
    BONUS,
    OVER
}

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER
}

public enum PAGE_ICON_ALIGN
{
    DISABLE, 
    TOP,
    BOTTOM
}


public enum PUMP_STATE
{
	PLAY,      // ready to fire
	IDLE,      // after Pump.Stay.
	WAIT,      // after Pump.Wait.
	DROP,      // drop bubbles that has no linked neighbors
	MATCH,     // scan neighbors
    MORPH,     // analysising and changing the morph bubble
    ICE,       // analysising and transforming the nearby bubble to ice bubble
    GHOST,     // analysising and changing the ghost bubble
    SPIKE,     // analysising and changing the spike bubble
    ARROW,     // arrow bubble unpacking    
    BOSS,
    END,       // trigger OnClear when no bubbles left
    CLEAR,     // after bubble is all gone and terminate current scene
    FAIL       // fail. no more to do. 
}

// for create color bubble considering color configuration
public enum BallChangeState
{
	None = 0,
	Change,
}

public enum RECYCLE_STATE
{
	ABANDONED,
	PREPARED,
	OCCUPIED
}

public enum STRETCH_SIDE
{
    VIRTICAL,
    HORIZONTAL,
    BOTH
}

public enum DIRECTION 
{
	NONE = 0,
	UP, 
	DOWN,
	LEFT, 
	RIGHT,
	RANDOM	
}

/// <summary>
/// Stay is 0, so a defaulted field reads as ready to shoot, not None (3).
/// </summary>
public enum ShooterState
{
	Stay = 0,	// Ready to shoot
	Move,		// Moving
	Park,		// added to bubbleMatch to finding match bubble
	None
}

public enum BunnyState
{
	Idle ,
	AimStart,
	AimEnd,
	Happy,
	BonusTime,
	FailCombo
}
public enum SYNC_MESSAGE
{
    FAIL,
    SUCCESS_CHANGED,
    SUCCESS_NOTCHANGED
}

/// <summary>
/// MAX_LOCALE is 5, the number of locales before it; keep it last so it stays the count.
/// </summary>
public enum LocaleType
{
    EN,
    SE,
    DK,
    NO,
    DE,
    MAX_LOCALE,
}

/// <summary>
/// One name with zero to three type parameters, so the arity picks the callback shape.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
