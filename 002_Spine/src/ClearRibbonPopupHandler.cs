using UnityEngine;

/// <summary>
/// The level-clear ribbon. It closes itself two seconds after entering, or on a tap once entered;
/// the caller then opens ClearPopup.
/// </summary>
public class ClearRibbonPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh levelNumber;

	private float time;
	private bool isClosable;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		isClosable = false;
		Data.Level level = (Data.Level)param;
		levelNumber.text = string.Format("Level {0}\nClear!", level.levelNumber + 1);
		levelNumber.Commit();
	}

	void OnDidEnterPopup()
	{
		isClosable = true;
		time = 0.0f;
	}

	public void OnLeavePopup()
	{
		isClosable = false;
	}

	void OnClickClose()
	{
		if (isClosable == false)
			return;

		isClosable = false;
		Scene.ClosePopup("ClearRibbonPopup");
	}

	void OnEscape()
	{
		OnClickClose();
	}

	void Update()
	{
		time += Time.deltaTime;

		if (isClosable == true && time >= 2.0f)
		{
			OnClickClose();
		}
	}
}
