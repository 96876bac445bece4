/*
 * Shows a completion reward of coins that a rewarded video can double, then flies a coin to the
 * coin counter and closes. OnEnterPopup takes an object array holding the int coin amount and a
 * type name, stores the amount in rewardCoin, and fills the button layout, coin total and star
 * total. The video callback doubles rewardCoin and CoShowCoinAnimation adds it to the wallet. Once
 * claiming starts, coinRoot is active, and both click handlers check this to refuse further input.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio;

public class RewardPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    Camera cam;
    
    [SerializeField]
    GameObject curtain;

    public tk2dTextMesh coinText;
    public tk2dTextMesh rewardCoinText;
    public tk2dTextMesh addCoinText;
    public tk2dTextMesh message;
    public tk2dTextMesh coincount;
    public tk2dTextMesh starcount;
    public GameObject coinIcon;
    public GameObject coinStart;
    public GameObject coinEnd;
    public GameObject coinRoot; 
    public GameObject coin;
    public GameObject btnVideo;
    public GameObject btnClaim1;
    public GameObject btnClaim2;
    public GameObject rewardTag;
    public tk2dSprite icon;

    private int rewardCoin;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
	    BMSoundHelper.Play("32_popup open");        
        // The param must be an object array whose first element is a boxed int; the second may be
        // any object, since only its ToString is used.
        var parameters = (object[])param;
        rewardCoin = (int)parameters[0];

        var type = parameters[1].ToString();
        this.message.text = string.Format("You have completed\nthe {0}!", type);

        SetRewardVideoState();

        coinRoot.SetActive(false);
        SetText();
        SetStarCount();
    }

    public void OnLeavePopup()
    {
	    BMSoundHelper.Play("33_popup close");        
    }

    void SetRewardVideoState()
    {        
        // When a video can be shown, the double and claim buttons appear together; otherwise only
        // the plain claim button appears.
        if (RewardVideoAd.IsPossibleToShowVideo())
        {
            this.addCoinText.text = string.Format("+{0}", rewardCoin);
            btnClaim1.SetActive(false);
            btnVideo.SetActive(true);
            btnClaim2.SetActive(true);
        }
        else
        {
            btnClaim1.SetActive(true);
            btnVideo.SetActive(false);
            btnClaim2.SetActive(false);
        }

        rewardTag.SetActive(false);
        coinText.gameObject.SetActive(true);
        rewardCoinText.gameObject.SetActive(false);
        
        coinText.text = string.Format("{0} Coins", this.rewardCoin);
        // The doubled-view text is built now from the undoubled amount, so 50 coins reads "
        // 50\n+50 Coins" even after rewardCoin becomes 100.
        rewardCoinText.text = string.Format(" {0}\n+{1} Coins", this.rewardCoin, this.rewardCoin); 
    }

    // set bunny coin 
    void SetText()
    {
        var count = Wallet.GetItemCount("bunnycoin");

        // The "#,###" pattern prints nothing for zero, hence the explicit "0"; 1234567 prints as
        // "1,234,567".
        this.coincount.text = count == 0 ? "0" : string.Format("{0:#,###}", count);        
        this.coincount.Commit();
    }

    void UpdateSetText()
    {
        var count = Wallet.GetItemCount("bunnycoin");
        // This runs after the wallet gain, so the count passed is the new total and 0.5 is the
        // animation time.
        Director.textMeshEx.IncreaseNumberWithAnimation(this.coincount, count, 0.5f);
    }

    void SetStarCount()
    {
        var starCount = DataContainer<Data.Root>.Data.StarCount();
        this.starcount.text = starCount == 0 ? "0" : string.Format("{0:#,###}", starCount);        
        this.starcount.Commit();
    }

    void OnClickOk()
    {
        // An active coinRoot means the reward was already granted, so repeated taps cannot add it
        // again.
        if (coinRoot.activeSelf == true)
            return;
        
	    BMSoundHelper.Play("64_common button");        
	    StartCoroutine(this.CoShowCoinAnimation());
    }

    void OnClickRewardVideo()
    {
        if (coinRoot.activeSelf == true)
            return;
        
        BMSoundHelper.Play("64_common button");
        
        // Going offline shows an alert before any lock or ad call is made.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Scene.ShowPopup("AlertPopup");
            return;
        }
        
        // The lock holds until the video callback, which unlocks on both success and failure.
        Scene.Lock();
        DWATTHelper.logEvent("RewardAds", "RewardPopup", "Impression");

        RewardVideoAd.ShowVideo(false, (result) =>
        {
            Scene.Unlock();
            
            if (result == true)
            {
                DWATTHelper.logEvent("RewardAds", "RewardPopup", "Complete");

                // Doubling the reward is the only change to the amount; on failure the entry
                // layout is restored and the amount stays the same.
                this.rewardCoin = this.rewardCoin + this.rewardCoin;
                
                btnClaim1.SetActive(true);
                btnVideo.SetActive(false);
                btnClaim2.SetActive(false);

                rewardTag.SetActive(true);
                coinText.gameObject.SetActive(false);
                rewardCoinText.gameObject.SetActive(true);
            }
            else
            {
                SetRewardVideoState();
            }
        });
    }

    IEnumerator CoShowCoinAnimation()
    {
        // Coins are added and saved before the animation starts, not when it ends.
        Wallet.Gain("bunnycoin", this.rewardCoin, null);
        Wallet.Save();

        // Both markers are moved to -5 on z from their anchors, the same offset the flight path
        // uses.
        this.coinRoot.transform.position = this.icon.transform.position + Vector3.back * 5;
        this.coinEnd.transform.position = this.coinIcon.transform.position + Vector3.back * 5;
        this.coinEnd.SetActive(false);
        this.coinStart.SetActive(true);
        coinRoot.SetActive(true);
        
        coin.SetActive(false);
        this.coin.transform.localPosition = Vector3.zero;

        var seq = new Sequence();
        var path = new Vector3[3];
        path[0] = this.icon.transform.position + Vector3.back * 5;    
        path[2] = this.coinIcon.transform.position + Vector3.back * 5;
        // The control point sits a third of the way across in x and two thirds of the way in y; a
        // start of (0,0) and an end of (3,6) give (1,4), so the coin rises early and then drifts
        // across.
        path[1] = new Vector3((2.0f * path[0].x + path[2].x) / 3.0f, (path[0].y + 2.0f * path[2].y) / 3.0f , path[0].z);
 
        var tp = new TweenParms();
        tp.Prop("position", new PlugVector3Path(path, PathType.Curved));

        // At 0.6 s the coin appears and flies for 0.9 s, so it lands at 1.5 s, when it is hidden,
        // the end marker shows, the counter animates and the coin sound plays.
        seq.InsertCallback(0.6f, () =>  this.coin.SetActive(true));
        seq.Insert(0.6f, HOTween.To(this.coin.transform, 0.9f, tp));      
        
        seq.InsertCallback(1.5f, () =>
        {
            this.coin.SetActive(false);
            this.coinEnd.SetActive(true);
            this.UpdateSetText();
            BMSoundHelper.Play("56_common coin get");
        });
        seq.Play();

        // The close waits 3 s of real coroutine time, independent of the tween sequence, leaving
        // time after the 1.5 s landing.
        yield return new WaitForSeconds(3.0f);
        
        Scene.ClosePopup("RewardPopup");
    }
    
    void OnEscape()
    {
        // Escape acts like OK, so it is likewise ignored once claiming has begun.
        OnClickOk();
    }
}
