namespace Data {
	public class TutorialData {
		public string key;
	}
}
