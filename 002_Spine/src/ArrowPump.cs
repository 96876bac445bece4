/*
 * Starts the arrow bubble change, then counts the wait down each frame until it goes negative, and
 * then hands control to the boss pump.
 */
using UnityEngine;

public class ArrowPump : GamePump {
	private float waitTime = 0f;
	private bool isWait = false;

	public override PUMP_STATE State { get { return PUMP_STATE.ARROW; } }

	public override GamePump Next() {
		if (isWait) {
			if (waitTime >= 0f) {
				waitTime -= Time.deltaTime;
				return this;
			}

			return PC.bossPump;
		}

		isWait = true;
		waitTime = 0.3f;

		// The 0.3 second default holds only until this callback replaces it with the reported pop
		// time.
		PC.ChangeArrowBubble (_returnPopTime => {
			waitTime = _returnPopTime;
		});

		return this;
	}

	public override void ResetPump() {
		waitTime = 0f;
		isWait = false;
	}
}
