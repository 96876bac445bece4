namespace Data {
	public class UserData : Recorded<UserDataRecord> {
	}

	/// <summary>
	/// The time strings read "NONE" until set: callers test for "NONE" before they parse.
	/// </summary>
	public class UserDataRecord {
		public int selectedCostume;
		public int rouletteCount;
		public int consumedStarCount;
		public bool isUnlockRainbow;
		public bool isUnlockLineBurster;
		public bool isUnlockTwinkleBomb;
		public string beginnerPackImpressionTime = "NONE";
		public string superPackImpressionTime = "NONE";
		public string weekendPackImpressionTime = "NONE";
		public string weekendPurchasedTime = "NONE";
		public string specialPackImpressionTime = "NONE";
		public string subscriptionLimitTime = "NONE";
	}
}
