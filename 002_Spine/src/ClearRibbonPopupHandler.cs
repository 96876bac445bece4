using UnityEngine;

/// <summary>
/// The level-clear ribbon. It closes itself two seconds after entering, or on a tap once entered;
/// the caller then opens ClearPopup. MoveLeftRibbonPopup is the same ribbon with its own text.
/// </summary>
public class ClearRibbonPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh message;

	protected string popupName = "ClearRibbonPopup";
	private float time;
	private bool isClosable;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be the cleared Data.Level.
	/// </summary>
	public virtual void OnEnterPopup(object param)
	{
		Data.Level level = (Data.Level)param;
		Show(string.Format("Level {0}\nClear!", level.levelNumber + 1));
	}

	protected void Show(string text)
	{
		isClosable = false;
		message.text = text;
		message.Commit();
	}

	/// <summary>
	/// The handlers the framework calls by name are protected, so the derived ribbon has them too.
	/// </summary>
	protected void OnDidEnterPopup()
	{
		isClosable = true;
		time = 0.0f;
	}

	public void OnLeavePopup()
	{
		isClosable = false;
	}

	protected void OnClickClose()
	{
		if (isClosable == false)
			return;

		isClosable = false;
		Scene.ClosePopup(popupName);
	}

	protected void OnEscape()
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
