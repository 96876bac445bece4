using UnityEngine;
using PriveLio;

/// <summary>
/// Offers a booster the wallet has run out of. It is a real-money item whose shop id is the
/// booster's wallet id; the store credits the wallet, and the play scene's counters follow the
/// wallet change.
/// </summary>
public class ItemStorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh itemName;

	string itemId;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be a boxed ItemBooster other than None.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		switch ((ItemBooster)param)
		{
			case ItemBooster.Rainbow:
				itemId = "rainbow";
				itemName.text = "Rainbow Paint";
				break;
			case ItemBooster.TwinkleBomb:
				itemId = "twinklebomb";
				itemName.text = "Twinkle Bomb";
				break;
			case ItemBooster.LineBurster:
				itemId = "lineburster";
				itemName.text = "Line Burster";
				break;
		}
		itemName.Commit();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickBuy()
	{
		BMSoundHelper.Play( "64_common button" );

		var item = Context.UncleBill.GetShopItemByID(itemId);
		// Input stays locked until the store answers; on failure the popup stays open.
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success) =>
		{
			Scene.Unlock();
			if (success)
			{
				Scene.ClosePopup("ItemStorePopup");
			}
		});
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ItemStorePopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("ItemStorePopup");
	}
}
