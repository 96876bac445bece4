using UnityEngine;

public class ContinuePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	/// <summary>
	/// STOP gives up the level; COIN and AD both continue, and only AD counts toward the ads cap.
	/// </summary>
	public enum CONTINUEPOPUP_RESULT
	{
		STOP,
		COIN,
		AD,
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
	}

	public void OnLeavePopup()
	{
	}
}
