/*
 * Offers ad removal for purchase, playing popup sounds on enter and leave and a click sound on
 * each button. Buying does nothing if the wallet already holds "adfree"; a cheat-enabled profile
 * is granted the item directly, otherwise the store purchase runs with the scene locked.
 */
using UnityEngine;
using PriveLio;

public class RemoveAdsPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    tk2dCamera cam;
    
    [SerializeField]
    GameObject curtain;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("32_popup open");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("33_popup close");
    }

    void OnClickClose()
    {
	    BMSoundHelper.Play("64_common button");	
        Scene.ClosePopup("RemoveAdsPopup");
    }
    
    void OnClickRemoveads()
    {
        BMSoundHelper.Play("64_common button");            
        // An owned item ends the click here, so it cannot be bought twice.
        if (Wallet.GetItemCount("adfree") > 0)
        {
            return;
        }
        
        if(Profile.IsEnableCheat)
        {
            Wallet.Gain("adfree", 1, "iap");
            Wallet.Save();
        }
        else
        {
            var item = Context.UncleBill.GetShopItemByID("adfree");
            // The lock holds until the purchase callback, which unlocks whatever the result and
            // closes the popup only on success.
            Scene.Lock("Loading");
            StoreService.ProcessBuyItem(item, (succese) =>
            {
                Scene.Unlock();
                if (succese)
                {
                    Scene.ClosePopup("RemoveAdsPopup");
                }
            });
        }
    }
    
    void OnEscape()
    {
        Scene.ClosePopup("RemoveAdsPopup");
    }
}
