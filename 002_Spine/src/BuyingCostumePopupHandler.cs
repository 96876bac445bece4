using UnityEngine;
using PriveLio;

/// <summary>
/// Buys a costume card with what its card shows: index 1 costs Costume.costume2NeedStar stars,
/// index 2 Costume.costume3NeedCoin coins. The param is object[]{ int index, string key }.
/// </summary>
public class BuyingCostumePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public tk2dSprite costume;
	public tk2dTextMesh costumeName;
	public tk2dSprite priceIcon;
	public tk2dTextMesh price;
	public tk2dTextMesh message;

	string key;
	string currency;
	int cost;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play( "32_popup open" );

		object[] data = (object[])param;
		int index = (int)data[0];
		key = (string)data[1];

		if (index == 1)
		{
			currency = "star";
			cost = Costume.costume2NeedStar;
			priceIcon.spriteName = "icn_star_progress";
		}
		else
		{
			currency = "bunnycoin";
			cost = Costume.costume3NeedCoin;
			priceIcon.spriteName = "img_coin01";
		}

		costume.spriteName = "img_minibunny_" + key;
		costumeName.text = Costume.costumeNames[key];
		costumeName.Commit();
		price.text = cost.ToString();
		price.Commit();
		message.text = string.Empty;
		message.Commit();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play( "33_popup close" );
	}

	/// <summary>
	/// Too little to pay leaves the popup open with a message; the card's close callback reads the
	/// wallet either way.
	/// </summary>
	void OnClickBuy()
	{
		BMSoundHelper.Play( "64_common button" );

		if (Wallet.GetItemCount(currency) < cost)
		{
			message.text = currency == "star" ? "Not enough Stars" : "Not enough Coins";
			message.Commit();
			return;
		}

		Wallet.Use(currency, cost);
		Wallet.Gain(key, 1, "COSTUME");
		Wallet.Save();

		// Stars spent are counted as the episode unlock counts them.
		if (currency == "star")
		{
			DataContainer<Data.Root>.Data.userdata.record.consumedStarCount += cost;
			DataContainer<Data.Root>.Data.userdata.SaveContext();
		}

		BMSoundHelper.Play( "68_item get" );
		Scene.ClosePopup("BuyingCostumePopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ClosePopup("BuyingCostumePopup");
	}

	void OnEscape()
	{
		Scene.ClosePopup("BuyingCostumePopup");
	}
}
