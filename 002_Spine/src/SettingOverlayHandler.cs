using UnityEngine;

public class SettingOverlayHandler : MonoBehaviour, IUIOverlay, IHandlerBase
{
	public void DoDataExchange()
	{
	}

	public void OnEnterUIOveray(object param)
	{
	}

	public void OnLeaveUIOveray()
	{
	}

	void SetCostume(object[] param)
	{
	}

	void SetStarCount()
	{
	}
}
