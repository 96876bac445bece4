using UnityEngine;

/// <summary>
/// Tells how many more stars the episode unlock needs; shown over EpisodeUnlockPopup.
/// </summary>
public class NeedMoreStarPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh message;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be a boxed int, the number of stars missing.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		message.text = string.Format("You need {0} more Stars!\nClear levels to earn Stars.", (int)param);
		message.Commit();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickOk()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("NeedMoreStarPopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("NeedMoreStarPopup");
	}
}
