/*
 * Invites the player to like a page. Opening the page records the visit, grants 40 "bunnycoin" and
 * logs a "true" event. Declining records the refusal and logs "false". The close button and escape
 * close without recording anything.
 */
using UnityEngine;
using PriveLio;

public class FacebookLikePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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
	
	}
	
	public void OnLeavePopup()
	{

	}
	
	void OnClickOpenLike()
	{
		BMSoundHelper.Play( "64_common button" );
		Platform.SetRecoverPoint("BunnyPopLike");
		Application.OpenURL("https://www.facebook.com/profile.php?id=100000000000000");
		DataContainer<Data.Root>.Data.tutorialdata.record.isOpendFacebookLike = true;
		DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
		Wallet.Gain("bunnycoin", 40);
		Wallet.Save();

		DWATTHelper.logEvent("FacebookLike", new object[]{"true", string.Empty});

		Scene.ClosePopup("FacebookLikePopup");
	}

	void OnClickNoThanks()
	{
		BMSoundHelper.Play( "64_common button" );
		// Unlike the close button, this stores the refusal in the tutorial data before closing.
		DataContainer<Data.Root>.Data.tutorialdata.record.isClosedFacebookLike = true;
		DataContainer<Data.Root>.Data.tutorialdata.SaveContext();

		DWATTHelper.logEvent("FacebookLike", new object[]{"false", string.Empty});
		Scene.ClosePopup("FacebookLikePopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("FacebookLikePopup");
	}
	
	void OnEscape()
	{
		Scene.ClosePopup("FacebookLikePopup");
	}
}
