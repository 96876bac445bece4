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
	public GameObject costumeRoot;

	List<Costume> costumes = new List<Costume>();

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

		// Offered on every opening; offline its press only tells so.
		btnVideo.SetActive(true);

		// One card an outfit, in the order of selectedCostume; the wallet keys are costume01..05.
		for (int i = 0; i < Costume.costumeNames.Count; i++)
		{
			Costume card = BMPool.GetItem<Costume>("Costume", costumeRoot.transform);
			card.transform.localPosition = new Vector3(1.2f * i, 0f, -1f);
			card.Init(i, string.Format("costume{0:D2}", i + 1), "ready");
			costumes.Add(card);
		}
		SetCostume();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );

		for (int i = 0; i < costumes.Count; i++)
		{
			BMPool.Abandon(costumes[i].gameObject);
		}
		costumes.Clear();
	}

	/// <summary>
	/// Sent by a card (Scene.SendMessage) when the worn outfit or an outfit's ownership changed.
	/// </summary>
	void SetCostume()
	{
		for (int i = 0; i < costumes.Count; i++)
		{
			costumes[i].SetUI();
		}
	}

	void OnClickVideo()
	{
		// The button is hidden once the video has been watched.
		if (btnVideo.activeSelf == false)
			return;

		BMSoundHelper.Play( "64_common button" );

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Scene.ShowPopup("AlertPopup");
			return;
		}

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
