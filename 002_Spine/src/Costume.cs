/*
 * Drives one slot in a costume list. Init stores the slot index, wallet key and the name of the
 * opening screen, and it must run before SetUI or any click, because those read all three. SetUI
 * works out locked, wearing or owned from the wallet count and the saved selectedCostume, then
 * restyles the sprites, buttons and labels. Clicks either select the costume (saving it and
 * messaging ReadyPopupHandler or SettingOverlayHandler) or send a locked slot to a purchase popup
 * chosen by index. Every popup close callback re-runs SetUI and selects the costume if it is now
 * unlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;

public class Costume : MonoBehaviour
{
    public GameObject checkImg;
    public GameObject lockImg;

    public tk2dSprite bg1;
    public tk2dSprite bg2;
    public tk2dSprite head;
    public tk2dSprite costume;
    public tk2dSprite buyIcon;

    public tk2dTextMesh costumeName;
    public tk2dTextMesh buttonName;
    public tk2dTextMesh needCount;

    public GameObject wear;
    public GameObject buy;

    public BoxCollider collider;

    /// <summary>
    /// Shown as the price of slot index 1, next to the star icon.
    /// </summary>
    public const int costume2NeedStar = 50;
    /// <summary>
    /// Static rather than const, so one value is shared by every slot and can change at runtime. It
    /// is shown as the price of slot index 2.
    /// </summary>
    public static int costume3NeedCoin = 2000;

    /// <summary>
    /// Compared with "ready" to pick the ready popup flow over the settings overlay flow. If Init
    /// was never called, from.Equals throws a NullReferenceException.
    /// </summary>
    string from;

    /// <summary>
    /// Set only by SetUI and read by the click handlers, so it keeps its old value until SetUI runs
    /// again.
    /// </summary>
    bool isLock;

    public int index;
    public string key;

    /// <summary>
    /// SetUI looks names up here by key, so a key missing from this table throws
    /// KeyNotFoundException.
    /// </summary>
    static public Dictionary<string, string> costumeNames = new Dictionary<string, string>(){
        {"costume01", "Blue"},
        {"costume02", "Winter"},
         {"costume03", "Adventure"},
          {"costume04", "Pilot"},
       {"costume05", "Fairy"}
    };

    public void Init(int _index, string _key, string _from)
    {
        index = _index;
        key = _key;
        from = _from;
    }

    public void SetUI()
    {
        // The slot counts as locked when the wallet holds zero or fewer of the costume item.
        isLock = Wallet.GetItemCount(key) <= 0;

        // Slot 0 is free: if it is missing, one item is granted and saved, so the first costume
        // never shows as locked.
        if(index == 0 && isLock)
        {
            Wallet.Gain(key, 1, null);
            Wallet.Save();
            
            isLock = false;
        }

        // selectedCostume stores the slot index, not the key, so slots must keep a stable index
        // order.
        bool isWearing = DataContainer<Data.Root>.Data.userdata.record.selectedCostume == index;
        costume.spriteName = "img_minibunny_" + key;
        costumeName.text = costumeNames[key];
        costumeName.Commit();

        // The lock check comes first, so a locked slot whose index matches selectedCostume still
        // shows as locked.
        if (this.isLock)
        {
            bg1.spriteName = "bg_lock_costume";
            bg2.spriteName = "bg_lock_costume";
            checkImg.SetActive(false);
            lockImg.SetActive(true);
            wear.SetActive(false);
            buy.SetActive(true);
            costume.color = new Color(1f, 1f, 1f, 0.589f);
            head.color = new Color(1f, 1f, 1f, 0.589f);
            SetButtonUI();
        }
        else if (isWearing)
        {
            bg1.spriteName = "bg_costume_select";
            bg2.spriteName = "bg_costume_select";
            checkImg.SetActive(true);
            lockImg.SetActive(false);
            wear.SetActive(true);
            buy.SetActive(false);
            buttonName.text = "Wearing";
            buttonName.Commit();
            costume.color = new Color(1, 1, 1, 1);
            head.color = new Color(1, 1, 1, 1);
        }
        else
        {
            bg1.spriteName = "bg_have_costume";
            bg2.spriteName = "bg_have_costume";
            checkImg.SetActive(false);
            lockImg.SetActive(false);
            wear.SetActive(true);
            buy.SetActive(false);
            buttonName.text = "Change";
            buttonName.Commit();
            costume.color = new Color(1, 1, 1, 1);
            head.color = new Color(1, 1, 1, 1);
        }

        // In the ready popup both buttons are hidden, overriding the state set above, and the name
        // moves from y 1.62 down to y -1.24.
        if (from.Equals("ready"))
        {
            costumeName.transform.localPosition = new Vector3(-0.09f, -1.24f, -1);
            wear.SetActive(false);
            buy.SetActive(false);
        }
        else
        {
            costumeName.transform.localPosition = new Vector3(-0.09f, 1.62f, -1);
        }
    }

    void SetButtonUI()
    {
        // Only indices 1 to 4 set a price. Any other index leaves buyIcon and needCount unchanged.
        if (index == 1)
        {
            buyIcon.gameObject.SetActive(true);
            buyIcon.spriteName = "icn_star_progress";
            buyIcon.scale = new Vector3(0.33f, 0.33f, 1f);

            needCount.transform.localPosition = new Vector3(0.28f, 0.0323f, -1);
            needCount.text = costume2NeedStar.ToString();
            needCount.Commit();
        }
        else if (index == 2)
        {
            buyIcon.gameObject.SetActive(true);
            buyIcon.spriteName = "img_coin01";
            buyIcon.scale = new Vector3(0.5f, 0.5f, 1f);

            needCount.transform.localPosition = new Vector3(0.28f, 0.0323f, -1);

            // Example: 2000 becomes 2000/1000f = 2, and "{0:#.#}" drops the zero decimal, giving
            // "2K". 1500 gives "1.5K".
            if (costume3NeedCoin>999)
            {
                needCount.text = string.Format("{0:#.#}K", costume3NeedCoin /1000f);
            }
            else
            {
                needCount.text = costume3NeedCoin.ToString();
            }
            needCount.Commit();
        }
        else if (index == 3)
        {
            buyIcon.gameObject.SetActive(false);
            needCount.transform.localPosition = new Vector3(-0.04f, 0.0323f, -1);
            needCount.text = "Roulette";
            needCount.Commit();
        }
        else if (index == 4)
        {
            buyIcon.gameObject.SetActive(false);
            needCount.transform.localPosition = new Vector3(-0.04f, 0.0323f, -1);
            needCount.text = "US$24.99";
            needCount.Commit();
        }
    }

    /// <summary>
    /// In the ready flow, a locked slot goes to purchase and returns before the change-cloth sound
    /// plays. Every other path ends with that sound.
    /// </summary>
    void OnClickWear(tk2dUIItem item)
    {
        if (from.Equals("ready"))
        {
            if(isLock)
            {
                BMSoundHelper.Play("64_common button", false, 1f);
                OnClickBuyCostume();
                return;
            }
            else
            {
                DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
                Scene.SendMessage<ReadyPopupHandler>("SetCostume");
            }
        }
        else
        {
            // Outside the ready flow, the overlay is messaged with {true, index} even when the
            // slot is locked and nothing was saved.
            if(!isLock)
            {
                DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                DataContainer<Data.Root>.Data.userdata.SaveContext();
            }
            Scene.SendMessage<SettingOverlayHandler>("SetCostume", new object[] { true, index });
        }

        BMSoundHelper.Play("69_change cloth", false, 1f);
    }

    /// <summary>
    /// Picks the purchase route by index: 4 opens the special sale with FAIRY_PACK, 3 opens the
    /// roulette, and any other index opens BuyingCostumePopup with index and key. Each close
    /// callback calls SetUI first, so isLock matches the wallet after the popup.
    /// </summary>
    public void OnClickBuyCostume()
    {
        if(index == 4)
        {
            Scene.ShowPopup("SpecialSalePopup", SpecialSalePopupHandler.TYPE.FAIRY_PACK, (close)=>
             {
                 if (from.Equals("ready"))
                 {
                     SetUI();
                     if (!isLock)
                     {
                         DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                         DataContainer<Data.Root>.Data.userdata.SaveContext();
                         Scene.SendMessage<ReadyPopupHandler>("SetCostume");
                     }
                 }
                 else
                 {
                   
                     SetUI();
                     if (!isLock)
                     {
                         DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                         DataContainer<Data.Root>.Data.userdata.SaveContext();
                         Scene.SendMessage<SettingOverlayHandler>("SetCostume", new object[] { true, index });
                     }
                 }
             });
             // Without this return, index 4 would also fall into the else branch below and open
             // BuyingCostumePopup.
             return;
        }

        if (index == 3)
        {
            Scene.ShowPopup("ItemRoulettePopup", null, (close) =>
             {
                 if (from.Equals("ready"))
                 {
                     SetUI();
                     if (!isLock)
                     {
                         DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                         DataContainer<Data.Root>.Data.userdata.SaveContext();
                         Scene.SendMessage<ReadyPopupHandler>("SetCostume");
                     }
                 }
                 else
                 {

                     SetUI();
                     if (!isLock)
                     {
                         DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                         DataContainer<Data.Root>.Data.userdata.SaveContext();
                         Scene.SendMessage<SettingOverlayHandler>("SetCostume", new object[] { true, index });
                     }
                 }
             });
        }
        else
        {
            Scene.ShowPopup("BuyingCostumePopup", new object[]
        {
            index,
            key,
        },
        (close) => {
            // Sent on every close of the buying popup, whether or not anything was bought.
            Scene.SendMessage<SettingOverlayHandler>("SetStarCount");
            if(from.Equals("ready"))
            {
                SetUI();
                if(!isLock)
                {
                    DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                    Scene.SendMessage<ReadyPopupHandler>("SetCostume");
                }
            }
            else
            {
                SetUI();
                if (!isLock)
                {
                    DataContainer<Data.Root>.Data.userdata.record.selectedCostume = index;
                    DataContainer<Data.Root>.Data.userdata.SaveContext();
                    Scene.SendMessage<SettingOverlayHandler>("SetCostume", new object[] { true, index });
                }
            }
        });
        }
    }
}
