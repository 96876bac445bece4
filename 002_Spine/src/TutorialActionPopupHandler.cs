using UnityEngine;

/// <summary>
/// Shows a level's new mechanic before its first shot: a self-playing demo board runs the level's
/// demo ("CoLevel" + the level's shown number) until the popup is closed.
/// </summary>
public class TutorialActionPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public TutorialPuzzleCtrl tutorialPuzzle;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param is object[]{ TutorialInfo.Tutorial }; the demo follows the current level.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		tutorialPuzzle.gameObject.SetActive(true);
		tutorialPuzzle.PlayTutorial("CoLevel" + (DataContainer<Data.Root>.Data.currentLevel.levelNumber + 1));
	}

	/// <summary>
	/// Deactivating the demo stops its coroutines (TutorialPuzzleCtrl.OnDisable).
	/// </summary>
	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
		tutorialPuzzle.gameObject.SetActive(false);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("TutorialActionPopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("TutorialActionPopup");
	}
}
