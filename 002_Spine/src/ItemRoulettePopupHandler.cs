using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

/// <summary>
/// A prize wheel spun for a rewarded video. A watched video leaves a spin owed
/// (RewardVideoAd's roulette flag) until it is spun. Every spin counts towards the special pack
/// (userdata's rouletteCount), and RewardSuccessPopup shows what was won.
/// </summary>
public class ItemRoulettePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject wheel;

	// One slot every 60 degrees; the pilot costume is the wheel's top prize.
	static readonly string[] prizeKeys = { "bunnycoin", "rainbow", "bunnycoin", "lineburster", "costume04", "twinklebomb" };
	static readonly int[] prizeCounts = { 50, 1, 100, 1, 1, 1 };

	bool isSpinning = false;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );
		isSpinning = false;
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	void OnClickSpin()
	{
		if (isSpinning)
			return;

		BMSoundHelper.Play( "64_common button" );

		if (RewardVideoAd.IsPossibleToRoulette())
		{
			StartCoroutine(CoSpin());
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Scene.ShowPopup("AlertPopup");
			return;
		}

		// Input stays locked until the video callback runs.
		Scene.Lock();
		DWATTHelper.logEvent("RewardAds", "ItemRoulettePopup", "Impression");
		RewardVideoAd.ShowVideo(false, (result) =>
		{
			Scene.Unlock();
			if (result)
			{
				DWATTHelper.logEvent("RewardAds", "ItemRoulettePopup", "Complete");
				RewardVideoAd.SetPossibleToRoulette(true);
				StartCoroutine(CoSpin());
			}
		});
	}

	/// <summary>
	/// The prize is granted and the spin counted before the wheel turns, so closing early loses
	/// nothing.
	/// </summary>
	IEnumerator CoSpin()
	{
		isSpinning = true;
		RewardVideoAd.SetPossibleToRoulette(false);

		int prize = Random.Range(0, prizeKeys.Length);
		string key = prizeKeys[prize];
		Wallet.Gain(key, prizeCounts[prize], "ROULETTE");
		Wallet.Save();

		DataContainer<Data.Root>.Data.userdata.record.rouletteCount++;
		DataContainer<Data.Root>.Data.userdata.SaveContext();

		HOTween.To(wheel.transform, 2f, new TweenParms().Prop("localRotation", Quaternion.Euler(0f, 0f, -60f * prize)).Ease(EaseType.EaseOutQuad));
		yield return new WaitForSeconds(2.5f);

		isSpinning = false;

		string sprite;
		string text;
		if (key.StartsWith("costume"))
		{
			sprite = "img_minibunny_" + key;
			text = Costume.costumeNames[key] + " Costume";
		}
		else
		{
			sprite = key == "bunnycoin" ? "img_coin01" : "img_" + key;
			text = string.Format("{0} x{1}", key, prizeCounts[prize]);
		}
		Scene.ShowPopup("RewardSuccessPopup", new object[] { sprite, text, 1f });
	}

	void OnClickClose()
	{
		if (isSpinning)
			return;

		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("ItemRoulettePopup");
	}

	void OnEscape()
	{
		OnClickClose();
	}
}
