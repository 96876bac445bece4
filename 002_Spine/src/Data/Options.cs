namespace Data {
	public class Options : Recorded<OptionsRecord> {
	}

	public class OptionsRecord {
		// Push notifications are opt-in.
		public bool notice;
	}
}
