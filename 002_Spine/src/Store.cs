/// <summary>
/// Store.UncleBill for files that import PriveLio but not PriveLio.Store.
/// </summary>
public static class Store
{
	public class UncleBill : PriveLio.Store.UncleBill {}
}
