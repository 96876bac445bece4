/*
 * The level's clear goals: its move count, and for each goal kind a flag with any count it needs.
 */
namespace Data {
	public class ClearCondition {
		public int moveCount;
		public bool isAllBurst;
		public bool isBirdRescue;
		public int getBirdCount;
		public bool isGetCarrot;
		public int getCarrotCount;
		public int carrotTotalCount;
		public bool isKillWolf;
		public int wolfLife;
		public bool isLeadTheDove;
	}
}
