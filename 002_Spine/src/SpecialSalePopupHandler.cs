using UnityEngine;

public class SpecialSalePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	public enum TYPE
	{
		BEGINNER_PACK,
		SUPER_PACK,
		WEEKEND_PACK,
		SPECIAL_PACK,
		FAIRY_PACK,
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
