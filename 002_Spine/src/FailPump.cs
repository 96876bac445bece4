/*
 * Starts the fail sequence once by setting the FINAL state, then holds on this pump until the game
 * is over.
 */
using UnityEngine;

public class FailPump : GamePump {
	public override PUMP_STATE State { get { return PUMP_STATE.FAIL; } }

	public override GamePump Next() {
		if (PC.State == GAMESTATE.FINAL) {
			return this;
		}

		if (PC.State == GAMESTATE.OVER) {
			return PC.idlePump;
		}

		PC.State = GAMESTATE.FINAL;
		PC.ExecuteFail ();

		return this;
	}
}
