/*
 * Tells the player why a level failed and which level it was, then reports the choice on close:
 * true for retry, false for close or escape.
 */
using UnityEngine;

public class FailPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;
	
	public tk2dTextMesh missionText;
	public tk2dTextMesh levelNumber;

	Data.Level level;
	
	public void DoDataExchange()
	{
	}
	
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		level = (Data.Level)param;
		// The first matching clear condition wins, in this order; a level with none of these flags
		// gets the clear-all-bubbles message.
		if (level.clearCondition.isBirdRescue)
		{
			missionText.text = "Pigeons to be rescued\nstill captivated...";
		}
		else if (level.clearCondition.isKillWolf)
		{
			missionText.text = "Too sad...\nYou failed to defeat\nNaughty Wolf...";
		}
		else if (level.clearCondition.isGetCarrot)
		{
			missionText.text = "Carrots to be collected\nstill remain...";
		}
		else if (level.clearCondition.isLeadTheDove)
		{
			missionText.text = "You failed\nto lead\nthe pigeon upward...";
		}
		else
		{
			missionText.text = "You failed\nto Clear\nall the bubbles...";
		}
		missionText.Commit();

		// levelNumber is zero-based, so level 4 shows as "Level 5".
		levelNumber.text = string.Format("Level {0}", level.levelNumber + 1);
		levelNumber.Commit();
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickRetry()
	{
		BMSoundHelper.Play( "64_common button" );
		// Checking that the popup is still open keeps a second tap from closing it twice.
		if(Scene.IsPopupOpen("FailPopup"))
		{
			Scene.ClosePopup("FailPopup", true);
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		if(Scene.IsPopupOpen("FailPopup"))
		{
			Scene.ClosePopup("FailPopup", false);
		}
	}
	
	void OnEscape()
	{
		if(Scene.IsPopupOpen("FailPopup"))
		{
			Scene.ClosePopup("FailPopup", false);
		}
	}
}
