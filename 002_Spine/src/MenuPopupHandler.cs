using UnityEngine;

/// <summary>
/// The menu of the title and of a level: the music setting, and in a level the way out through
/// PlaySceneHandler's exit prompt.
/// </summary>
public class MenuPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject btnExit;
	public GameObject bgmOn;
	public GameObject bgmOff;

	string from;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param is the opener's scene name, "MainScene" or "PlayScene"; only a level offers exit.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		from = (string)param;
		btnExit.SetActive(from == "PlayScene");
		SetBgmIcon();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void SetBgmIcon()
	{
		bgmOn.SetActive(BMSoundHelper.EnableBGM);
		bgmOff.SetActive(!BMSoundHelper.EnableBGM);
	}

	void OnClickBgm()
	{
		BMSoundHelper.Play( "64_common button" );
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		SetBgmIcon();

		// A level runs its own playlist; elsewhere the Director's track follows the setting.
		if (from == "PlayScene")
		{
			Scene.SendMessage<PlaySceneHandler>("OnClickSettingBgm");
		}
		else
		{
			Director.BGMSetting();
		}
	}

	/// <summary>
	/// The exit prompt is queued, so it opens once this menu has closed.
	/// </summary>
	void OnClickExit()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("MenuPopup");
		Scene.SendMessage<PlaySceneHandler>("OnClickExit");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("MenuPopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("MenuPopup");
	}
}
