/// <summary>
/// The reward for one day of the 7-day daily streak (day 0 to 6): a Wallet item and how many.
/// </summary>
public class DailyItem
{
	static readonly string[] itemNames = { "bunnycoin", "rainbow", "bunnycoin", "lineburster", "bunnycoin", "twinklebomb", "bunnycoin" };
	static readonly int[] rewardCounts = { 10, 1, 20, 1, 30, 1, 50 };

	int day;

	public DailyItem(int day)
	{
		this.day = day;
	}

	public string GetItemName()
	{
		return itemNames[day];
	}

	public int GetRewardCount()
	{
		return rewardCounts[day];
	}

	public string GetSpriteName()
	{
		return GetItemName() == "bunnycoin" ? "img_coin01" : "img_" + GetItemName();
	}
}
