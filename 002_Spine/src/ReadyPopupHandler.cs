using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Before a level: its number, its mission and the outfit cards. Play closes with
/// { "isPlay": true, "addMoveCount" }, close and escape with isPlay false. A watched rewarded
/// video adds five moves to this play.
/// </summary>
public class ReadyPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh levelNumber;
	public tk2dTextMesh missionText;
	public GameObject btnVideo;
	public Costume[] costumes;

	int addMoveCount;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be the Data.Level to play.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		Data.Level level = (Data.Level)param;
		addMoveCount = 0;

		levelNumber.text = string.Format("Level {0}", level.levelNumber + 1);
		levelNumber.Commit();

		// The first true condition wins, in the order the puzzle checks them.
		if (level.clearCondition.isAllBurst)
		{
			missionText.text = "Clear All the Bubbles!";
		}
		else if (level.clearCondition.isBirdRescue)
		{
			missionText.text = "Match the Blue Birds to Rescue them!";
		}
		else if (level.clearCondition.isGetCarrot)
		{
			missionText.text = "Hit the carrots to collect them!";
		}
		else if (level.clearCondition.isKillWolf)
		{
			missionText.text = "Defeat the Wolf, Jack!";
		}
		else if (level.clearCondition.isLeadTheDove)
		{
			missionText.text = "Lead the Blue Bird, BiBi Upward";
		}
		missionText.Commit();

		btnVideo.SetActive(RewardVideoAd.IsPossibleToShowVideo());

		// Card i shows outfit i, whose wallet key is costume01..costume05.
		for (int i = 0; i < costumes.Length; i++)
		{
			costumes[i].Init(i, string.Format("costume0{0}", i + 1), "ready");
		}
		SetCostume();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	/// <summary>
	/// Sent by a card (Scene.SendMessage) when the worn outfit or an outfit's ownership changed.
	/// </summary>
	void SetCostume()
	{
		for (int i = 0; i < costumes.Length; i++)
		{
			costumes[i].SetUI();
		}
	}

	void OnClickVideo()
	{
		BMSoundHelper.Play( "64_common button" );

		// Input stays locked until the video callback runs.
		Scene.Lock();
		RewardVideoAd.ShowVideo(false, (result) =>
		{
			Scene.Unlock();
			if (result)
			{
				addMoveCount = 5;
				btnVideo.SetActive(false);
			}
		});
	}

	void OnClickPlay()
	{
		BMSoundHelper.Play( "64_common button" );
		Close(true);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Close(false);
	}

	void OnEscape()
	{
		Close(false);
	}

	void Close(bool isPlay)
	{
		Scene.ClosePopup("ReadyPopup", new Dictionary<string, object>() {
			{ "isPlay", isPlay },
			{ "addMoveCount", addMoveCount }
		});
	}
}
