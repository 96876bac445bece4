using System;
using UnityEngine;

/// <summary>
/// The daily reward of the seven-day streak that WorldMapSceneHandler.ShowRewardPopup keeps:
/// REWARD_START is day 0 and DAILY_REWARD_INDEX the last day claimed. Claiming writes today's day
/// and opens DailySuccessPopup, which grants the reward; this popup closes behind it.
/// </summary>
public class DailyPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh dayText;
	public tk2dSprite rewardIcon;
	public tk2dTextMesh rewardCount;

	int day;
	bool isClickClaim = false;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The world map has already restarted a broken streak, so today's day number is the days
	/// since REWARD_START, from 0 to 6.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		isClickClaim = false;
		day = (DateTime.Today - DateTime.Parse(PlayerPrefs.GetString("REWARD_START"))).Days;

		DailyItem item = new DailyItem(day);
		dayText.text = string.Format("Day {0}", day + 1);
		dayText.Commit();
		rewardIcon.spriteName = item.GetSpriteName();
		rewardCount.text = item.GetRewardCount().ToString();
		rewardCount.Commit();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickClaim()
	{
		if (isClickClaim)
			return;

		isClickClaim = true;
		BMSoundHelper.Play( "64_common button" );

		PlayerPrefs.SetInt("DAILY_REWARD_INDEX", day);
		PlayerPrefs.Save();

		Scene.ShowPopup("DailySuccessPopup", new DailyItem(day), (object close) =>
			{
				Scene.ClosePopup("DailyPopup");
			});
	}

	/// <summary>
	/// Escape claims, as the other reward popups do.
	/// </summary>
	void OnEscape()
	{
		OnClickClaim();
	}
}
