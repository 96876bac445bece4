/// <summary>
/// Context.X for files that import PriveLio but not PriveLio.Context.
/// </summary>
public static class Context
{
	public class AdManager : PriveLio.Context.AdManager {}
	public class BMPlatform : PriveLio.Context.BMPlatform {}
	public class UncleBill : PriveLio.Store.UncleBill {}
}
