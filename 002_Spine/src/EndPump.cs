/*
 * Closes a turn. The first call repositions the board when the game has not started, and otherwise
 * finishes at once; either way the shooter is set to Stay. Later calls wait for that before moving
 * on to the next end phase.
 */
using UnityEngine;

public class EndPump : GamePump {
	private bool isWait = false;
	private float waitTime = 0f;
	private bool finished = false;

	public override PUMP_STATE State { get { return PUMP_STATE.END; } }

	public override GamePump Next() {
		if (isWait) {
			if (finished) {
				return GetNextPhaseOfEnd ();
			}
		
			return this;
		}

		isWait = true;
		finished = false;

		if (!PC.IsStart) {
			PC.BoardPosition(PC.IsStart, _waitTime => {
				finished = true;
				PC.shooterState = ShooterState.Stay;
			});
		} else {
			finished = true;
			PC.shooterState = ShooterState.Stay;
		}

		return this;
	}

	public override void ResetPump() {
		waitTime = 0f;
		isWait = false;
	}
}
