/// <summary>
/// One day's reward of the 7-day daily streak: the Wallet item it gives, how many, and the
/// sprite that shows it.
/// </summary>
public class DailyItem
{
	string itemName;
	int rewardCount;
	string spriteName;

	public DailyItem(string itemName, int rewardCount, string spriteName)
	{
		this.itemName = itemName;
		this.rewardCount = rewardCount;
		this.spriteName = spriteName;
	}

	public string GetItemName()
	{
		return itemName;
	}

	public int GetRewardCount()
	{
		return rewardCount;
	}

	public string GetSpriteName()
	{
		return spriteName;
	}
}
