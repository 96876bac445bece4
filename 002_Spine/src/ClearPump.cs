/*
 * Routes the turn after a clear: to the drop pump during bonus, to idle when over, and otherwise
 * starts bonus time.
 */
using UnityEngine;

public class ClearPump : GamePump {
	public override PUMP_STATE State { get { return PUMP_STATE.CLEAR; } }

	public override GamePump Next() {
		if (PC.State == GAMESTATE.BONUS) {
			return PC.dropPump;
		}

		if (PC.State == GAMESTATE.OVER) {
			return PC.idlePump;
		}

		PC.State = GAMESTATE.FINAL;
		PC.ExecuteBonusTime ();

		return PC.idlePump;
	}
}
