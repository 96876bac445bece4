using Data;

public class PackageInfo
{
	/// <summary>
	/// The package before this one, or null for the first.
	/// </summary>
	public static Package PrevPackage(Package package)
	{
		return package.index > 0 ? DataContainer<Root>.Data.packages[package.index - 1] : null;
	}
}
