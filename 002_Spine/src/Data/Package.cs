/*
 * An episode of levels with its own saved PackageRecord; its star count sums its levels' records.
 */
namespace Data {
	public class Package : Recorded<PackageRecord> {
		public string name;
		public string fileName;
		public bool isLive;
		public int unLockStarCount;
		public int rewardCoin;
		public Level[] levels;

		// The position in Root.packages, set by Director.InitLevelNumber.
		public int index;
		public bool isRewardAnimation;

		public int StarCount() {
			int count = 0;
			// Stars come from the records, so before LoadContext every level counts zero.
			foreach (Level level in levels) count += level.record.starCount;
			return count;
		}
	}

	public class PackageRecord {
		public bool locked = true;
		public bool isClear;
		public bool isGainReward;
	}
}
