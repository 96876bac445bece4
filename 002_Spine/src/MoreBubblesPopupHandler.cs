using UnityEngine;
using PriveLio;

/// <summary>
/// Offers five more moves during play, a real-money item ("moves"). Closes with true once bought,
/// false otherwise; the caller adds the moves.
/// </summary>
public class MoreBubblesPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickBuy()
	{
		BMSoundHelper.Play( "64_common button" );

		var item = Context.UncleBill.GetShopItemByID("moves");
		// Input stays locked until the store answers; on failure the popup stays open.
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success) =>
		{
			Scene.Unlock();
			if (success)
			{
				Scene.ClosePopup("MoreBubblesPopup", true);
			}
		});
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("MoreBubblesPopup", false);
	}

	void OnEscape()
	{
		Scene.ClosePopup("MoreBubblesPopup", false);
	}
}
