/*
 * Shows the daily reward result and pays it out in one of two layouts, chosen by whether the
 * wallet holds any "subscription" item. OnEnterPopup reads the item name, count and sprite from
 * the DailyItem parameter, then SetButton fills the matching layout. The claim button or escape
 * decides the payment from there. Subscribers get double the reward with a short reveal, and the
 * popup closes by itself afterwards. Others get the single reward, and the popup closes at once.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio;

public class DailySuccessPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject itemGetEffect;

	public GameObject dealContents;
	public GameObject doubleRewardContents;

	public tk2dSprite rewardItemIcon;
	public tk2dSprite dealItemIcon;
	public tk2dSprite doubleItem;
	public tk2dSprite doubleRewardIcon;

	public tk2dTextMesh rewardItemCount;
	public tk2dTextMesh dealItemCount;
	public tk2dTextMesh doubleItemCount;

	public tk2dTextMesh remainDaysText;

	public AnimateScaleUpAndDown iconDouble;

	string itemName;
	int reward;
	/// <summary>
	/// Set true on entry and cleared in OnDidEnterPopup, so claims are ignored while the popup is
	/// still opening; set true again on the first claim so repeated taps or escape cannot pay
	/// twice.
	/// </summary>
	bool isClickClaim = false;

	string itemSpriteName;
	
	public void DoDataExchange()
	{	
	}
	
	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		isClickClaim = true;
		DailyItem data = (DailyItem)param;
		itemName = data.GetItemName();
		reward = data.GetRewardCount();
		itemSpriteName = data.GetSpriteName();
		SetButton();
	}

	public void OnDidEnterPopup()
	{
		isClickClaim = false;
	}
	
	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
		iconDouble.StopAnimation();
	}

	/// <summary>
	/// Also called after the subscription popup closes, so each branch sets both content roots
	/// itself rather than relying on the previous state.
	/// </summary>
	void SetButton()
	{
		if (Wallet.GetItemCount("subscription") > 0)
		{
			rewardItemIcon.spriteName = itemSpriteName;

			dealContents.SetActive(false);
			doubleRewardContents.SetActive(true);

			rewardItemCount.text = string.Format("{0}", reward);
			rewardItemCount.Commit();

			doubleRewardIcon.gameObject.SetActive(false);

			string limitDate = DataContainer<Data.Root>.Data.userdata.record.subscriptionLimitTime;
			// Days counts whole days from midnight today, so a limit two days and eighteen hours
			// ahead shows "2 Days Left".
			System.DateTime limitTime = System.DateTime.Parse(limitDate);
			System.TimeSpan timeLeft = limitTime - System.DateTime.Today;
			int days = timeLeft.Days;
			remainDaysText.text = string.Format("{0} Days Left", days);
		}
		else
		{
			dealItemIcon.spriteName = itemSpriteName;
			doubleItem.spriteName = itemSpriteName;

			dealItemCount.text = reward.ToString();
			dealItemCount.Commit();

			// The deal layout offers the doubled amount next to the normal one: a reward of 5
			// shows 5 and 10.
			doubleItemCount.text = string.Format("{0}", reward * 2);
			doubleItemCount.Commit();

			dealContents.SetActive(true);
			doubleRewardContents.SetActive(false);
		}

	}

	void OnClickClaim()
	{
		if (isClickClaim)
			return;

		isClickClaim = true;

		BMSoundHelper.Play( "64_common button" );

		if (Wallet.GetItemCount("subscription") > 0)
		{
			// The doubled amount is gained and saved at once; the coroutine only plays the reveal
			// and closes the popup after three seconds.
			StartCoroutine("CoAnimationDoubleReward");
			Wallet.Gain(itemName, reward * 2, "DAILY_REWARD");
			Wallet.Save();
		}
		else
		{
			Wallet.Gain(itemName, reward, "DAILY_REWARD");
			Wallet.Save();


			if (itemName.Equals("bunnycoin"))
			{
				BMSoundHelper.Play( "56_common coin get" );
			}
			else
			{
				BMSoundHelper.Play( "68_item get" );
			}

			Scene.ClosePopup("DailySuccessPopup");
		}
	}

	void OnClickSubscription()
	{
		BMSoundHelper.Play( "64_common button" );

		// When the subscription popup closes, the layout is rebuilt only if the player now holds a
		// subscription.
		Scene.ShowPopup("SubscriptionPopup", SubscriptionPopupHandler.TYPE.DEAL, (object close) =>
			{
				if (Wallet.GetItemCount("subscription") > 0)
				{
					SetButton();
				}
			});
	}

	void OnEscape()
	{
		if (isClickClaim)
			return;


		OnClickClaim();
	}

	/// <summary>
	/// The icon starts invisible at triple size, and from 0.2 s it shrinks to normal size and fades
	/// in over 0.5 s. At 0.7 s the count rolls up to the doubled amount, and the gain sound plays
	/// when the sequence completes.
	/// </summary>
	IEnumerator CoAnimationDoubleReward()
	{
		HOTween.Kill(doubleRewardIcon.transform);

		doubleRewardIcon.gameObject.SetActive(true);
		doubleRewardIcon.color = new Color(1f, 1f, 1f, 0f);
		doubleRewardIcon.transform.localScale = Vector3.one * 3f;

		Sequence seq = new Sequence(new Holoville.HOTween.SequenceParms()
			.OnComplete(() =>
			{
				if (itemName.Equals("bunnycoin"))
				{
					BMSoundHelper.Play( "56_common coin get" );
				}
				else
				{
					BMSoundHelper.Play( "68_item get" );
				}
			}));

		seq.Insert(0.2f, HOTween.To(doubleRewardIcon.transform, 0.5f,
			new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack)));

		seq.Insert(0.2f, HOTween.To(doubleRewardIcon, 0.5f,
			new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));

		seq.InsertCallback(.7f, () =>
			{
				Director.textMeshEx.IncreaseNumberWithAnimation(rewardItemCount, reward * 2, 0.5f);
			});

		seq.Play();

		yield return new WaitForSeconds(3.0f);

		Scene.ClosePopup("DailySuccessPopup");
	}
}
