using UnityEngine;
using PriveLio;
using PriveLio.Store;

/// <summary>
/// A real-money pack offered by the world map (and the fairy costume card). The store credits the
/// pack's own id; this popup then adds the pack's coins and costume.
/// </summary>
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

	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dTextMesh title;
	public tk2dTextMesh contents;

	// Indexed by TYPE. The beginner id is also the wallet key that hides the beginner pack, and the
	// special pack sells the costume whose ownership hides it.
	static readonly string[] shopIds = { "beginner", "superpack", "weekendpack", "specialpack", "fairypack" };
	static readonly string[] titles = { "Beginner Pack", "Super Pack", "Weekend Pack", "Special Pack", "Fairy Pack" };
	static readonly int[] coins = { 1000, 5000, 3000, 1000, 5000 };
	static readonly string[] costumes = { null, null, null, "costume04", "costume05" };

	TYPE type;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		type = (TYPE)param;
		title.text = titles[(int)type];
		title.Commit();

		string costume = costumes[(int)type];
		contents.text = string.Format("{0:#,###} Coins", coins[(int)type]);
		if (costume != null)
		{
			contents.text += "\n" + Costume.costumeNames[costume] + " Costume";
		}
		contents.Commit();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	/// <summary>
	/// Input stays locked until the store answers; a failed purchase leaves the popup open.
	/// </summary>
	void OnClickBuy()
	{
		BMSoundHelper.Play( "64_common button" );

		var item = UncleBill.GetShopItemByID(shopIds[(int)type]);
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(item, (success) =>
		{
			Scene.Unlock();
			if (success)
			{
				GainContents();
				Scene.ClosePopup("SpecialSalePopup");
			}
		});
	}

	void GainContents()
	{
		Wallet.Gain("bunnycoin", coins[(int)type], "iap");
		if (costumes[(int)type] != null)
		{
			Wallet.Gain(costumes[(int)type], 1, "iap");
		}
		Wallet.Save();

		// The weekend pack is hidden for the rest of the weekend whose key it was shown under.
		if (type == TYPE.WEEKEND_PACK)
		{
			Data.UserData userdata = DataContainer<Data.Root>.Data.userdata;
			userdata.record.weekendPurchasedTime = userdata.record.weekendPackImpressionTime;
			userdata.SaveContext();
		}
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("SpecialSalePopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("SpecialSalePopup");
	}
}
