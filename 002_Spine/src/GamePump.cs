/*
 * Defines the game's phases as a small state machine. Each pump reports its PUMP_STATE, and its
 * Next returns the pump to run next, which may be itself to keep waiting. Pumps are held by the
 * PuzzleCtrl from Coordinate.PC. A pump usually calls ResetPump on the next pump before handing
 * over, so its flags and timers start fresh. Wait and match lead to drop, then ice, morph, ghost
 * and spike. Match loops on itself while white bubbles remain.
 */
using UnityEngine;

public abstract class GamePump
{
    protected PuzzleCtrl PC { get { return Coordinate.PC; } }

    public abstract PUMP_STATE State { get; }

    public abstract GamePump Next();

    public virtual void ResetPump()
    {
    }

    /// <summary>
    /// Clear is checked before fail, so a level that meets both counts as cleared.
    /// </summary>
    protected GamePump GetNextPhaseOfEnd()
    {
        if (PC.IsClear())
            return PC.clearPump;

        if (PC.IsFailLevel())
            return PC.failPump;

        return PC.idlePump;
    }
}

public class IdlePump : GamePump
{
    public override PUMP_STATE State { get { return PUMP_STATE.IDLE; } }

    public override GamePump Next()
    {
        // Idle stays put once the game is over. Otherwise it moves to the end pump only when
        // isTryBoardPosition is set.
        if (PC.State == GAMESTATE.OVER)
            return this;

        if (PC.isTryBoardPosition)
            return PC.endPump;

        return this;
    }
}


public class WaitStablePump : GamePump
{
    private float elapsedTime;

    public float MinWaitTime { get; set; }

    public override PUMP_STATE State { get { return PUMP_STATE.WAIT; } }

    public override GamePump Next()
    {
        // Accumulates frame time until it passes MinWaitTime, then resets and hands over to drop.
        elapsedTime += Time.deltaTime;
        if (elapsedTime <= MinWaitTime)
            return this;

        elapsedTime = 0f;
        PC.dropPump.ResetPump();

        return PC.dropPump;
    }

    public override void ResetPump()
    {
        elapsedTime = 0f;
    }
}

public class MatchPump : GamePump
{
    private bool isWait;
    private float waitTime;
    private float elapsedWaitTime;

    public System.Collections.Generic.List<BubbleHandler> whiteBubbles = new System.Collections.Generic.List<BubbleHandler>();

    public override PUMP_STATE State { get { return PUMP_STATE.MATCH; } }

    public void ResetWaitTime(float time)
    {
        // Only extends the wait. Example: waitTime 2, elapsed 1.5 and time 1 give a remaining 0.5
        // < 1, so waitTime becomes 1 and elapsed restarts at 0.
        if ((waitTime - elapsedWaitTime) < time)
        {
            waitTime = time;
            elapsedWaitTime = 0f;
        }
    }

    public void WaitTime(float time)
    {
        // Keeps the largest request plus a 0.5s margin: time 1 raises waitTime to 1.5 unless it is
        // already higher.
        if (waitTime < time + 0.5f)
        {
            waitTime = time + 0.5f;
        }
    }

    public float GetWaitTime()
    {
        return waitTime;
    }

    public override GamePump Next()
    {
        // The first stable pass runs a match and sets isWait. The next stable pass either loops
        // back for white bubbles or records the combo and moves to drop.
        if (PC.IsAllBubbleStable() == false)
            return this;

        if (isWait)
        {
          
            // 연쇄 파티가 발견됐다면..  파티갯수만큼 파워업이 먹어 들어간다.  
            if (whiteBubbles.Count > 0)
            {
                isWait = false;
                return PC.matchPump;
            }
            else
            {
                //파티가 끝났기때문에 우연히 또다시 파티 shoot !!!  
                PC.SetPopCombo();  // 터진후 연쇄 파티의 경우!!  
                PC.dropPump.ResetPump();
                return PC.dropPump;
            }
        }

        isWait = true;
        
        if (whiteBubbles.Count > 0)
            PC.MatchForWhiteBubble(whiteBubbles);
        else
            PC.Match();
        
        return this;
    }

    public override void ResetPump()
    {
        this.elapsedWaitTime = 0f;
        this.isWait = false;
        this.whiteBubbles.Clear();
    }
}

public class DropPump : GamePump
{
    private float returnDropTime;
    private bool isWait;

    public override PUMP_STATE State { get { return PUMP_STATE.DROP; } }

    public void SetWaitTime(float waitTime)
    {
        returnDropTime = waitTime;
    }

    public override GamePump Next()
    {
        if (isWait)
        {
            // Counts down the 0.2s set below, then flies birds, records the drop combo and hands
            // over to ice.
            if (returnDropTime >= 0f)
            {
                returnDropTime -= Time.deltaTime;
                return this;
            }
            else
            {
                PC.FlyBird();
                PC.SetDropCombo();
                PC.icePump.ResetPump();
                return PC.icePump;
            }
        }

        isWait = true;
        returnDropTime = 0.2f;
        PC.Drop();

        return this;
    }

    public override void ResetPump()
    {
        returnDropTime = 0f;
        isWait = false;
    }
}
public class IcePump : GamePump
{
    private bool isWait;
    private float waitTime;

    public override PUMP_STATE State { get { return PUMP_STATE.ICE; } }

    public override GamePump Next()
    {
        if (isWait)
        {
            if (waitTime >= 0f)
            {
                waitTime -= Time.deltaTime;
                return this;
            }
            else
            {
                PC.morphPump.ResetPump();
                return PC.morphPump;
            }
        }

        isWait = true;
        PC.SetRemainIceState();
        // The callback sets the wait only for a positive time. Otherwise waitTime stays 0 from
        // ResetPump, and the pump moves on after two more calls.
        PC.IceBubble(
            (float _returnPopTime) =>
            {
                if (_returnPopTime > 0f)
                {
                    waitTime = _returnPopTime;
                }
            });
        return this;
    }

    public override void ResetPump()
    {
        this.waitTime = 0f;
        this.isWait = false;
    }
}

public class MorphPump : GamePump
{
    public override PUMP_STATE State { get { return PUMP_STATE.MORPH; } }

    public override GamePump Next()
    {
        // The callback's time is ignored, and the next pump is returned on the same call.
        PC.ChangeMorphBubble(
            delegate(float _returnPopTime)
            {
            });
        return PC.ghostPump;
    }
}

public class GhostPump : GamePump
{
    public override PUMP_STATE State { get { return PUMP_STATE.GHOST; } }

    public override GamePump Next()
    {
        // As with morph, the callback's time is ignored and the spike pump follows at once.
        PC.ChangeGhostBubble(
            delegate(float _returnPopTime)
            {
            });
        return PC.spikePump;
    }
}
