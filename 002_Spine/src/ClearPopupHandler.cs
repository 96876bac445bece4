using UnityEngine;

/// <summary>
/// Level-clear result: the stars and score of this play and the level's best score, with next,
/// replay and close. The record is already saved by the caller.
/// </summary>
public class ClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh levelNumber;
	public tk2dTextMesh score;
	public tk2dTextMesh bestScore;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// The param must be object[]{ Data.Level, ScoreInfo }.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		object[] data = (object[])param;
		Data.Level level = (Data.Level)data[0];
		ScoreInfo scoreInfo = (ScoreInfo)data[1];

		levelNumber.text = string.Format("Level {0}", level.levelNumber + 1);
		levelNumber.Commit();

		score.text = string.Format("{0:#,##0}", scoreInfo.score);
		score.Commit();
		bestScore.text = string.Format("Best {0:#,##0}", level.record.bestScore);
		bestScore.Commit();

		star1.SetActive(scoreInfo.star >= 1);
		star2.SetActive(scoreInfo.star >= 2);
		star3.SetActive(scoreInfo.star >= 3);
		if (scoreInfo.star > 0)
		{
			BMSoundHelper.Play( "76_get star" );
		}
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickNext()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ClearPopup", ClearType.Next);
	}

	void OnClickReplay()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ClearPopup", ClearType.Replay);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ClearPopup", ClearType.Close);
	}

	void OnEscape()
	{
		Scene.ClosePopup("ClearPopup", ClearType.Close);
	}
}
