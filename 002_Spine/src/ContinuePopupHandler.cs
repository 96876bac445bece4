using UnityEngine;
using PriveLio;

/// <summary>
/// Offered when a level has run out of moves. A rewarded video, while today's video continues
/// are under the daily cap, or a bought continue (a real-money item, "moves") lets the caller add
/// five moves; close gives up and the level fails.
/// </summary>
public class ContinuePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	/// <summary>
	/// STOP gives up the level; AD and BUY both continue, and only AD counts as a video continue.
	/// </summary>
	public enum CONTINUEPOPUP_RESULT
	{
		STOP,
		BUY,
		AD,
	}

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject btnVideo;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param, the level's video continues so far, is not read: the cap is per day
	/// (RewardVideoAd).
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		btnVideo.SetActive(RewardVideoAd.IsPossibleToContinueShowVideo());
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickVideo()
	{
		// The button is hidden once today's cap is reached.
		if (btnVideo.activeSelf == false)
			return;

		BMSoundHelper.Play( "64_common button" );

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Scene.ShowPopup("AlertPopup");
			return;
		}

		// Input stays locked until the video callback runs; a view counts toward today's cap.
		Scene.Lock();
		RewardVideoAd.ShowVideo(true, (result) =>
		{
			Scene.Unlock();
			if (result)
			{
				Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.AD);
			}
		});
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
				Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.BUY);
			}
		});
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
	}

	void OnEscape()
	{
		Scene.ClosePopup("ContinuePopup", CONTINUEPOPUP_RESULT.STOP);
	}
}
