namespace Data {
	public class Level {
		public int num;
		public Bubble[] bubbles;
		public Conveyor[] conveyors;
		public ClearCondition clearCondition;
		public BoardCondition boardCondition;
		public string key;
	}
}
