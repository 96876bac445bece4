/*
 * Asks for feedback by mail. The mail button records that the request was opened, starts the
 * feedback mail and closes with true. Close and escape close with false.
 */
using UnityEngine;

public class FeedBackPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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

	void OnClickMail()
	{
		BMSoundHelper.Play( "64_common button" );
		DataContainer<Data.Root>.Data.tutorialdata.record.isOpendReviewMail = true;
		DataContainer<Data.Root>.Data.tutorialdata.SaveContext();
		BMCommon.Share.SendFeedback();
		Scene.ClosePopup("FeedBackPopup", true);

	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("FeedBackPopup", false);
	}

	void OnEscape()
	{
		Scene.ClosePopup("FeedBackPopup", false);
	}
}
