/*
 * The whole loaded data tree: packages of levels, achievements, tutorials, the saved user,
 * tutorial and option records, and the current package and level.
 */
namespace Data {
	public class Root {
		public Package[] packages;
		public Achievement[] achievements;
		public TutorialLevel[] tutorialLevels;
		public UserData userdata;
		public TutorialData tutorialdata;
		public Options options;

		public Package currentPackage;
		public Level currentLevel;

		/// <summary>
		/// The stars earned over all levels, which unlocking episodes does not lower.
		/// </summary>
		public int StarCount() {
			int count = 0;
			foreach (Package package in packages) count += package.StarCount();
			return count;
		}

		public int PackageLength() {
			return packages.Length;
		}

		public void LoadContext() {
			userdata.LoadContext();
			tutorialdata.LoadContext();
			options.LoadContext();
			// Each package and each of its levels loads its own record, so LoadContext must run
			// before the star counts read them.
			foreach (Package package in packages) {
				package.LoadContext();
				foreach (Level level in package.levels) level.LoadContext();
			}
		}
	}
}
