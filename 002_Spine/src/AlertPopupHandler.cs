/// <summary>
/// Plays the popup open and close sounds as the alert popup enters and leaves. The close and OK
/// handlers both play the common button sound and then close the popup registered as AlertPopup.
/// Escape closes it without a sound.
/// </summary>
public class AlertPopupHandler : UnityEngine.MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum EXIT_RESULT
	{
		STAY,
		RETRY,
		QUIT,
	}

	[UnityEngine.SerializeField]
	private tk2dCamera cam;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject curtain;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("32_popup open", false, 1f);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("33_popup close", false, 1f);
	}

	private void OnClickClose()
	{
		BMSoundHelper.Play("64_common button", false, 1f);
		Scene.ClosePopup("AlertPopup", null);
	}

	private void OnClickOk()
	{
		BMSoundHelper.Play("64_common button", false, 1f);
		Scene.ClosePopup("AlertPopup", null);
	}

	private void OnEscape()
	{
		Scene.ClosePopup("AlertPopup", null);
	}

}
