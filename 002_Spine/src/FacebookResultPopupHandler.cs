/*
 * Shows the success or failure panel, chosen by the boolean parameter, and closes on its single
 * button.
 */
using UnityEngine;

public class FacebookResultPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject success;
	public GameObject fail;
	
	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
		// The parameter must be a boxed bool; any other value makes this cast throw.
		bool like = (bool)param;
		success.SetActive(like);
		fail.SetActive(!like);
	}
	
	public void OnLeavePopup()
	{

	}

	void OnClosePopup()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("FacebookResultPopup");
	}
}
