/*
 * Shows a privacy notice prompt. The privacy button opens the full notice and leaves this popup
 * open. Close and escape dismiss the popup.
 */
using UnityEngine;

public class GDPRPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private tk2dCamera cam;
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

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("GDPRPopup");
	}

	void OnClickPrivacyPoliceNotice()
	{
		BMSoundHelper.Play( "64_common button" );
		BMCommon.Share.ShowPrivacyPolicyNotice();
	}
	
	void OnEscape()
	{
		Scene.ClosePopup("GDPRPopup");
	}
}
