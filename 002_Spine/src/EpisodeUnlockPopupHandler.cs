/*
 * Offers to unlock the next episode package with stars once the current one is complete.
 * OnEnterPopup takes a two-element array of the current and next package and shows the cost and
 * the star balance. OK either spends the stars and plays a star flying from the balance icon to
 * the package icon, or opens NeedMoreStarPopup when the balance is short. The close result tells
 * the opener whether the next package is unlocked.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio;

public class EpisodeUnlockPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh unlockStarCount;
	public tk2dTextMesh message;
	public tk2dTextMesh starcount;

	public GameObject starIcon;
	public GameObject starStart;
	public GameObject starEnd;
	public GameObject starRoot;
	public GameObject star;
	public GameObject btnClose;

	public tk2dSprite icon;

	Data.Package curPackage;
	Data.Package nextPackage;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		object[] data = (object[])param;
		curPackage = (Data.Package)data[0];
		nextPackage = (Data.Package)data[1];

		// On the first package the close button is hidden and escape acts as OK, so the offer
		// cannot be dismissed.
		if (curPackage.index == 0)
		{
			btnClose.SetActive(false);
		}
		else
		{
			btnClose.SetActive(true);
		}

		message.text = string.Format("\"{0}\" Complete!\nGO NEXT for {1} Stars!", curPackage.name, nextPackage.unLockStarCount);
		message.Commit();

		starRoot.SetActive(false);

		SetStarCount();

		unlockStarCount.text = nextPackage.unLockStarCount.ToString();
		unlockStarCount.Commit();

	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void UpdateSetText()
	{
		int count = Wallet.GetItemCount("star");
		Director.textMeshEx.IncreaseNumberWithAnimation(starcount, count, .5f);
	}

	void SetStarCount()
	{
		int count = Wallet.GetItemCount("star");
		// The "#,###" format turns zero into an empty string, hence the explicit "0"; 1234 shows
		// with a group separator.
		starcount.text = (count == 0 ? "0" : string.Format("{0:#,###}", count));
		starcount.Commit();
	}

	void OnClickOk()
	{
		// starRoot is hidden on entry and shown when the animation starts, so this blocks a second
		// unlock and a second payment.
		if (starRoot.activeSelf)
			return;

		BMSoundHelper.Play( "64_common button" );

		// With 30 stars and a cost of 25 the remainder is 5 and the unlock goes ahead; with 20 it
		// is -5 and the player is asked for 5 more.
		int remainCount = Wallet.GetItemCount("star") - nextPackage.unLockStarCount;
		if (remainCount >= 0)
		{
			StartCoroutine(CoShowStarAnimation());
		}
		else
		{
			Scene.ShowPopup("NeedMoreStarPopup", nextPackage.unLockStarCount - Wallet.GetItemCount("star"), null);
		}
	}

	IEnumerator CoShowStarAnimation()
	{
		// The unlock, the payment and the consumed-star record are all saved before the animation
		// starts.
		nextPackage.record.locked = false;
		nextPackage.SaveContext();

		Wallet.Use("star", nextPackage.unLockStarCount);
		Wallet.Save();

		DataContainer<Data.Root>.Data.userdata.record.consumedStarCount += nextPackage.unLockStarCount;
		DataContainer<Data.Root>.Data.userdata.SaveContext();

		starRoot.transform.position = starIcon.transform.position + Vector3.back;
		starEnd.transform.position = icon.transform.position + Vector3.back;

		starEnd.SetActive(false);
		starStart.SetActive(true);
		starRoot.SetActive(true);
		star.SetActive(false);
		star.transform.localPosition = Vector3.zero;


		Sequence seq = new Sequence();

		Vector3[] path = new Vector3[3];
		path[0] = starIcon.transform.position + Vector3.back;
		path[2] = icon.transform.position + Vector3.back;
		// The middle point lies a third of the way along x and two thirds along y, which bends the
		// path: from (0,0) to (3,3) it is (1,2).
		path[1] = new Vector3(
			(2.0f * path[0].x + path[2].x) / 3.0f,
			(path[0].y + 2.0f * path[2].y) / 3.0f,
			path[0].z);

		TweenParms tp = new TweenParms().Prop("position",
			new Holoville.HOTween.Plugins.PlugVector3Path(path, PathType.Curved));

		seq.InsertCallback(.6f, () =>
			{
				star.SetActive(true);
			});

		seq.Insert(0.6f, HOTween.To(star.transform, .9f, tp));

		// At 1.5 s, when the 0.9 s flight begun at 0.6 s ends, the moving star hides, the end
		// effect shows and the balance counts to its new, lower value.
		seq.InsertCallback(1.5f, () =>
			{
				star.SetActive(false);
				starEnd.SetActive(true);
				UpdateSetText();

				BMSoundHelper.Play( "68_item get" );
			});

		seq.Play();

		yield return new WaitForSeconds(3.0f);

		// Closes with true to report the unlock; close and escape report whether the unlock was made.
		Scene.ClosePopup("EpisodeUnlockPopup", true);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("EpisodeUnlockPopup", !nextPackage.record.locked);
	}

	void OnEscape()
	{
		if (curPackage.index == 0)
		{
			OnClickOk();
		}
		else
		{
			Scene.ClosePopup("EpisodeUnlockPopup", !nextPackage.record.locked);
		}
	}
}
