namespace Data {
	public class Root {
		public Package[] packages;
		public Achievement[] achievements;
		public TutorialLevel[] tutorialLevels;
		public UserData userdata;
		public TutorialData tutorialdata;
		public Options options;
	}
}
