using UnityEngine;

public class SubscriptionPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum TYPE
	{
		DEAL,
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
