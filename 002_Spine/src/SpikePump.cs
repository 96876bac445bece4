/// <summary>
/// Starts the spike bubble change and hands off to a freshly reset arrow pump.
/// </summary>
public class SpikePump : GamePump {
	public override PUMP_STATE State { get { return PUMP_STATE.SPIKE; } }

	public override GamePump Next() {
		PC.ChangeSpikeBubble (_returnPopTime => {});

		PC.arrowPump.ResetPump ();
		return PC.arrowPump;
	}
}
