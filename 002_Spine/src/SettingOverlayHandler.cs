using System.Collections.Generic;
using UnityEngine;
using PriveLio;

/// <summary>
/// The world map's overlay: a settings panel (music, notices, the Facebook sign-in, the social
/// page, the privacy notice), the costume cards and the minimap of the episodes. One panel is
/// open at a time.
/// </summary>
public class SettingOverlayHandler : MonoBehaviour, IUIOverlay
{
	[SerializeField]
	private Camera cam;
	[SerializeField]
	private GameObject curtain;

	public GameObject settingPanel;
	public GameObject costumePanel;
	public GameObject minimapPanel;
	public GameObject btnFacebookLike;

	public tk2dTextMesh bgmText;
	public tk2dTextMesh noticeText;
	public tk2dTextMesh facebookText;
	public tk2dTextMesh starCount;

	List<Costume> costumes = new List<Costume>();
	List<MinimapItem> minimapItems = new List<MinimapItem>();

	public void DoDataExchange()
	{
	}

	public void OnEnterUIOveray(object param)
	{
		settingPanel.SetActive(false);
		costumePanel.SetActive(false);
		minimapPanel.SetActive(false);

		// One card an outfit, in the order of selectedCostume.
		for (int i = 0; i < Costume.costumeNames.Count; i++)
		{
			Costume card = BMPool.GetItem<Costume>("Costume", costumePanel.transform);
			card.transform.localPosition = new Vector3(3f * i, 0f, -1f);
			card.Init(i, string.Format("costume{0:D2}", i + 1), "setting");
			costumes.Add(card);
		}

		SetStarCount();
		SetOptionText();
	}

	public void OnLeaveUIOveray()
	{
		Abandon(costumes);
		Abandon(minimapItems);
	}

	void SetOptionText()
	{
		bgmText.text = BMSoundHelper.EnableBGM ? "ON" : "OFF";
		bgmText.Commit();
		noticeText.text = DataContainer<Data.Root>.Data.options.record.notice ? "ON" : "OFF";
		noticeText.Commit();
		facebookText.text = FacebookSync.IsLogin() ? "LOGOUT" : "LOGIN";
		facebookText.Commit();
		// The coins for the like are given once.
		btnFacebookLike.SetActive(DataContainer<Data.Root>.Data.tutorialdata.record.isOpendFacebookLike == false);
	}

	void SetStarCount()
	{
		int count = Wallet.GetItemCount("star");
		starCount.text = (count == 0 ? "0" : string.Format("{0:#,###}", count));
		starCount.Commit();
	}

	/// <summary>
	/// A card sends this when tapped, or when a purchase has unlocked it. A locked card opens its
	/// purchase route; otherwise every card redraws, showing the outfit now worn.
	/// </summary>
	void SetCostume(bool isWear, int index)
	{
		if (Wallet.GetItemCount(costumes[index].key) <= 0)
		{
			costumes[index].OnClickBuyCostume();
			return;
		}

		SetCostumeCards();
	}

	void SetCostumeCards()
	{
		for (int i = 0; i < costumes.Count; i++)
		{
			costumes[i].SetUI();
		}
	}

	/// <summary>
	/// Opens the panel, or closes it when it is already open.
	/// </summary>
	void OpenPanel(GameObject panel)
	{
		bool open = !panel.activeSelf;
		settingPanel.SetActive(false);
		costumePanel.SetActive(false);
		minimapPanel.SetActive(false);
		panel.SetActive(open);
	}

	void OnClickSetting()
	{
		BMSoundHelper.Play( "64_common button" );
		OpenPanel(settingPanel);
	}

	void OnClickCostume()
	{
		BMSoundHelper.Play( "64_common button" );
		OpenPanel(costumePanel);
		SetCostumeCards();
	}

	/// <summary>
	/// One item an episode, from the top down.
	/// </summary>
	void OnClickMinimap()
	{
		BMSoundHelper.Play( "64_common button" );
		OpenPanel(minimapPanel);
		Abandon(minimapItems);

		Data.Root root = DataContainer<Data.Root>.Data;
		for (int i = 0; i < root.PackageLength(); i++)
		{
			MinimapItem item = BMPool.GetItem<MinimapItem>("MinimapItem", minimapPanel.transform);
			item.transform.localPosition = new Vector3(0f, -3f * i, -1f);
			item.UpdateItem(root.packages[i]);
			minimapItems.Add(item);
		}
	}

	void Abandon<T>(List<T> items) where T : Component
	{
		for (int i = 0; i < items.Count; i++)
		{
			BMPool.Abandon(items[i].gameObject);
		}
		items.Clear();
	}

	void OnClickBgm()
	{
		BMSoundHelper.Play( "64_common button" );
		BMSoundHelper.EnableBGM = !BMSoundHelper.EnableBGM;
		Director.BGMSetting();
		SetOptionText();
	}

	/// <summary>
	/// Notices are off until the player turns them on; BunnyPopAlarm reads the option.
	/// </summary>
	void OnClickNotice()
	{
		BMSoundHelper.Play( "64_common button" );
		DataContainer<Data.Root>.Data.options.record.notice = !DataContainer<Data.Root>.Data.options.record.notice;
		DataContainer<Data.Root>.Data.options.SaveContext();
		SetOptionText();
	}

	/// <summary>
	/// Signs in, and then AutoSync runs again: it keeps the Facebook user id and syncs the cloud save.
	/// Signed in, the press signs out.
	/// </summary>
	void OnClickFacebook()
	{
		BMSoundHelper.Play( "64_common button" );
		if (FacebookSync.IsLogin())
		{
			FacebookSync.LogOut();
			SetOptionText();
			return;
		}
		Facebook.Unity.FB.LogInWithReadPermissions(new List<string> { "public_profile" }, (result) =>
			{
				if (Facebook.Unity.FB.IsLoggedIn)
				{
					AutoSync.isFinish = false;
					FindObjectOfType<AutoSync>().StartCoroutine("CoDataSync");
				}
				SetOptionText();
			});
	}

	/// <summary>
	/// The result popup follows only when the page was opened from this visit.
	/// </summary>
	void OnClickFacebookLike()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ShowPopup("FacebookLikePopup", null, (object close) =>
			{
				if (DataContainer<Data.Root>.Data.tutorialdata.record.isOpendFacebookLike)
				{
					Scene.ShowPopup("FacebookResultPopup", true);
				}
				SetOptionText();
			});
	}

	void OnClickPrivacy()
	{
		BMSoundHelper.Play( "64_common button" );
		Scene.ShowPopup("GDPRPopup");
	}
}
