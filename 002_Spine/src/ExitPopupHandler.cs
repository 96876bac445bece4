/*
 * Asks whether to leave and returns an EXIT_RESULT to whoever opened it. In MainScene it offers
 * staying. Elsewhere it offers a retry and shows the current level. The close button and escape
 * both return STAY.
 */
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum EXIT_RESULT
	{
		STAY,
		RETRY,
		QUIT,
	}

	[SerializeField]
	private tk2dCamera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject stay;
	public GameObject retry;
	public tk2dTextMesh levelNumber;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		// The scene name picks both the opening sound and which buttons are shown.
		if (Scene.CurrentScene().name == "MainScene")
		{
			BMSoundHelper.Play( "32_popup open" );

			stay.SetActive(true);
			retry.SetActive(false);
			levelNumber.gameObject.SetActive(false);
		}
		else
		{
			BMSoundHelper.Play( "62_play exit" );

			stay.SetActive(false);
			retry.SetActive(true);

			// levelNumber is zero-based, so level 0 shows as "Level 1".
			levelNumber.text = string.Format("Level {0}", DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1);
			levelNumber.gameObject.SetActive(true);
		}
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ExitPopup", EXIT_RESULT.STAY);
	}

	void OnClickOk()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ExitPopup", EXIT_RESULT.QUIT);
	}

	void OnClickRetry()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ExitPopup", EXIT_RESULT.RETRY);
	}

	void OnEscape()
	{
		Scene.ClosePopup("ExitPopup", EXIT_RESULT.STAY);
	}
}
