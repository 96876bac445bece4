/*
 * Announces an obtained item with its sprite, a caption and a scale pulse. OnEnterPopup reads an
 * object array of sprite name, text and a boxed float scale. It positions the icon and shows a
 * head sprite only for costume sprites, then plays the pulse and the effect.
 */
using System;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;


public class RewardSuccessPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    Camera cam;
    
    [SerializeField]
    GameObject curtain;

    public tk2dSprite icon;
    public tk2dSprite head;
    public tk2dTextMesh text;

    public GameObject itemGetEffect;
    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        object[] paramArray = (object[])param;
        this.icon.spriteName = paramArray[0].ToString();
        this.text.text = paramArray[1].ToString();
        // The third element must be a boxed float; a boxed double or int throws on unboxing.
        float powerScale  = (float)paramArray[2];
        
        // Costume icons sit lower and show the head sprite at the same scale; all other icons sit
        // higher and hide the head.
        if ( icon.spriteName.Contains("costume"))
        {
            this.icon.transform.localPosition = new Vector3(0.0f, 0.5f, -1.0f);     
            head.gameObject.SetActive(true);
            head.scale = new Vector3(powerScale, powerScale, 1.0f);
        }
        else
        {
            this.icon.transform.localPosition = new Vector3(0.0f, 1.1f, -1.0f);
            head.gameObject.SetActive(false);
        }
        
        this.icon.scale = new Vector3(powerScale, powerScale, 1.0f);
        
        // The effect is hidden first so the sequence can switch it on at 0.15 s each time the
        // popup opens.
        itemGetEffect.SetActive(false);
        AnimationReward();

        BMSoundHelper.Play("32_popup open");
    }

    public void OnDidEnterScene()
    {
        BMSoundHelper.Play("68_item get");
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("33_popup close");            
    }

    void OnClickOk()
    {
	    BMSoundHelper.Play("64_common button");    
        Scene.ClosePopup("RewardSuccessPopup");
    }
    
    void OnEscape()
    {
        OnClickOk();
    }

    void AnimationReward()
    {
        // Killing earlier tweens on the icon transform stops a reopened popup from stacking
        // pulses.
        HOTween.Kill(this.icon.transform);
        BMSoundHelper.Play("common_congrat");

        var seq = new Sequence();

        seq.InsertCallback(0.15f, () => 
            itemGetEffect.SetActive(true)); 

        // The transform's localScale grows to 1.4 from 0.1 to 0.5 s and returns to 1 by 0.8 s, on
        // top of the sprite scale set from powerScale.
        seq.Insert(0.1f, HOTween.To(this.icon.transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(1.4f, 1.4f, 1.0f))));
        seq.Insert(0.5f, HOTween.To(this.icon.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1.0f))));
        seq.Play();
    }
}
