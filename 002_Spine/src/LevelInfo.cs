using Data;

public class LevelInfo
{
	/// <summary>
	/// The next level in the same package, or null after its last level.
	/// </summary>
	public static Level NextLevel(Package package, Level level)
	{
		return level.num + 1 < package.levels.Length ? package.levels[level.num + 1] : null;
	}
}
