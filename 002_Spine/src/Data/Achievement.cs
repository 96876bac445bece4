/*
 * Fields of one achievement entry, read in with Root from the data asset.
 */
namespace Data {
	public class Achievement {
		public string title;
		public string successmethod;
		public string successtarget;
		public int successcount;
		public string achievementkey;
		public string key;
	}
}
