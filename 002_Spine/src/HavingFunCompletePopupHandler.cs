using UnityEngine;

/// <summary>
/// Thanks the player after a review or a feedback mail; every button just closes it.
/// </summary>
public class HavingFunCompletePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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

	void OnClickOk()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("HavingFunCompletePopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("HavingFunCompletePopup");
	}
}
