using UnityEngine;

/// <summary>
/// Review prompt: asks whether the player is having fun and hands the answer back as "Rate",
/// "FeedBack" or "Close".
/// </summary>
public class HavingFunPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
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

	void OnClickRate()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("HavingFunPopup", "Rate");
	}

	void OnClickFeedBack()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("HavingFunPopup", "FeedBack");
	}

	/// <summary>
	/// The caller reads the result as a string, so close answers with a string too, never null.
	/// </summary>
	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("HavingFunPopup", "Close");
	}

	void OnEscape()
	{
		Scene.ClosePopup("HavingFunPopup", "Close");
	}
}
