using UnityEngine;

/// <summary>
/// The last-moves cue, shown over play when five moves are left. It closes itself two seconds
/// after entering, or on a tap once entered.
/// </summary>
public class MoveLeftRibbonPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh message;

	private float time;
	private bool isClosable;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		isClosable = false;
		message.text = "5 Moves Left!";
		message.Commit();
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
		Scene.ClosePopup("MoveLeftRibbonPopup");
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
