namespace Data {
	public class Package {
		public string name;
		public string fileName;
		public bool isLive;
		public int unLockStarCount;
		public int rewardCoin;
		public Level[] levels;
		public string key;
	}
}
