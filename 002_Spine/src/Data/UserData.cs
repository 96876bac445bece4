namespace Data {
	public class UserData {
		public string key;
	}
}
