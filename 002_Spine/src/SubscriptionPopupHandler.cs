using System;
using UnityEngine;
using PriveLio;
using PriveLio.Store;

/// <summary>
/// Offers the subscription, which doubles the daily reward. The store credits "subscription".
/// </summary>
public class SubscriptionPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum TYPE
	{
		DEAL,
	}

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

		var item = UncleBill.GetShopItemByID("subscription");
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success) =>
		{
			Scene.Unlock();
			if (success)
			{
				// DailySuccessPopup reads the limit as soon as this closes, so it is set here with
				// the world map's rule: 27 days from the first day it is seen.
				Data.UserData userdata = DataContainer<Data.Root>.Data.userdata;
				if (userdata.record.subscriptionLimitTime.Equals("NONE"))
				{
					userdata.record.subscriptionLimitTime = DateTime.Today.AddDays(27).ToString("yyyy/MM/dd");
					userdata.SaveContext();
				}
				Scene.ClosePopup("SubscriptionPopup");
			}
		});
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("SubscriptionPopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("SubscriptionPopup");
	}
}
