/*
 * Shows the booster charge gauge as a fill line that rises inside a round gauge. InitGauge uses
 * costumeIndex to pick one of five booster sprite and effect sets and hides the others. SetGauge
 * moves and resizes the line from popCombo over comboCount. When the gauge fills, it shows the
 * full effects and ignores further calls. Only InitGauge or ClearGauge resets that full flag, and
 * ClearGauge also hides the whole gauge.
 */
using PriveLio;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 꽃밭 부스터 충전 게이지 
/// </summary>
public class ComboProgress : MonoBehaviour
{
    /// <summary>
    /// 겜지 게이지  Root
    /// </summary>
    public GameObject gaugeRoot;

    /// <summary>
    /// 게이지  Item
    /// </summary>
    public GameObject gaugeItem;

    /// <summary>
    /// 게이지 다 채우면 넣는 파티클 
    /// </summary>
    public GameObject gaugeFull;


    /// <summary>
    /// 꽃밭 탐색 버블 이펙트 
    /// </summary>
    public GameObject bubbleSwap;


    /// <summary>
    /// 꽃밭 게이지 라인 
    /// </summary>
    public GameObject gaugeLine;

    /// <summary>
    /// 꽃밭 라인
    /// </summary>
    public GameObject line;

    public tk2dSprite bubbleBurster;

    /// <summary>
    /// 당근미사일
    /// </summary>
    public tk2dSprite carrotMissile;

    /// <summary>
    /// 버블빔 
    /// </summary>
    public tk2dSprite bubbleBeam;

    /// <summary>
    /// 종이비행기 
    /// </summary>
    public tk2dSprite paperplane;

    /// <summary>
    /// 요정
    /// </summary>
    public tk2dSprite fairy;

    /// <summary>
    /// 버블터 이펙트 
    /// </summary>
    public GameObject bubbleBursterEff;
    public GameObject bubbleBursterEffDefault;

    /// <summary>
    /// 당근미사일 이펙트 
    /// </summary>
    public GameObject carrotMissileEff;
    public GameObject carrotMissileEffDefault;

    /// <summary>
    /// 버블빔 이펙트 
    /// </summary>
    public GameObject bubbleBeamEff;
    public GameObject bubbleBeamEffDefault;

    /// <summary>
    /// 종이비행기 이펙트 
    /// </summary>
    public GameObject paperplaneEff;
    public GameObject paperplaneEffDefault;

    /// <summary>
    /// 요정 이펙트 
    /// </summary>
    public GameObject fairyEff;
    public GameObject fairyEffDefault;

    /// <summary>
    /// 부스터 
    /// </summary>
    tk2dSprite boosterItem;

    /// <summary>
    /// 부스터 이펙트 
    /// </summary>
    GameObject boosterEff;

    /// <summary>
    /// Effect shown while charging. boosterEff replaces it once the gauge is full.
    /// </summary>
    GameObject boosterEffDefault;


    /// <summary>
    /// 부스터 인덱스 
    /// </summary>
    int costumeIndex;


    /// <summary>
    /// 게이지 초기화 
    /// </summary>
    public void InitGauge(int _costumeIndex)
    {
        // Values 0 to 4 select the burster, carrot missile, beam, paper plane or fairy. Any other
        // value logs an error and leaves the earlier selection in place.
        this.costumeIndex = _costumeIndex;

        this.gaugeRoot.SetActive(true);
        this.gaugeItem.SetActive(true);
        this.gaugeFull.SetActive(false);
        bubbleSwap.SetActive(false);


        bubbleBurster.gameObject.SetActive(false);
        carrotMissile.gameObject.SetActive(false);
        bubbleBeam.gameObject.SetActive(false);
        // paperplane and fairy are null-checked here, unlike the other three sprites.
        if(this.paperplane != null) paperplane.gameObject.SetActive(false);
        if(this.fairy != null)       fairy.gameObject.SetActive(false);

        bubbleBursterEff.SetActive(false);
        carrotMissileEff.SetActive(false);
        bubbleBeamEff.SetActive(false);
        paperplaneEff.SetActive(false);
        fairyEff.SetActive(false);

        if (this.costumeIndex == 0)
        {
            this.boosterItem = bubbleBurster;
            this.boosterEff = bubbleBursterEff;
            this.boosterEffDefault = bubbleBursterEffDefault;

        }
        else if (this.costumeIndex == 1)
        {
            this.boosterItem = carrotMissile;
            this.boosterEff = carrotMissileEff;
            this.boosterEffDefault = carrotMissileEffDefault;
        }
        else if (this.costumeIndex == 2)
        {
            this.boosterItem = bubbleBeam;
            this.boosterEff = bubbleBeamEff;
            this.boosterEffDefault = bubbleBeamEffDefault;
        }
        else if (this.costumeIndex == 3)
        {
            this.boosterItem = paperplane;
            this.boosterEff = paperplaneEff;
            this.boosterEffDefault = paperplaneEffDefault;
        }
        else if (this.costumeIndex == 4)
        {
            this.boosterItem = fairy;
            this.boosterEff = fairyEff;
            this.boosterEffDefault = fairyEffDefault;
        }
        else
        {
            Debug.LogError("추가하세요!!!!");
        }

        this.boosterItem.gameObject.SetActive(true);
        // The chosen booster starts fully transparent and turns opaque on the first nonzero
        // SetGauge.
        this.boosterItem.color = new Color(1f, 1f, 1f, 0f);

        gaugeLine.SetActive(false);
        gaugeLine.transform.localPosition = new Vector3(0f, -0.6f, -1.5f);
        this.boosterEffDefault.SetActive(false);
        this.isFullGauge = false;
    }


    bool isFullGauge = false;
    /// <summary>
    /// 게이지 진행시킨다. 
    /// </summary>
    public void SetGauge(int comboCount, int popCombo)
    {
        // A popCombo of 0 means no charge, so nothing changes.
        if (popCombo == 0)
            return;

        if (this.isFullGauge == true)
        {
            return;
        }
        
        // Finishing the previous line tween first makes a quick second call start from the final
        // position.
        HOTween.Complete(gaugeLine.transform);
          
        gaugeRoot.transform.localScale = Vector3.one;
        this.boosterItem.color = new Color(1f, 1f, 1f, 1f);

        // Reaching or passing comboCount plays the max sound and pops gaugeItem from 0.1 up to
        // full size.
        if (popCombo >= comboCount)
        {
            BMSoundHelper.Play("16_charging Booster max");
            gaugeItem.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            HOTween.To(gaugeItem.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one));
            gaugeFull.SetActive(true);
        }
        else
        {
            BMSoundHelper.Play("54_common fill");
        }
         


        // The line's y runs from -0.63 to 0.63. Its width is the chord of a radius-0.63 circle at
        // that height (0.3969 = 0.63²), times 1.718. Example: percent 0.5 gives y 0, chord 1.26
        // and scale about 2.16.
        float percent = Mathf.Min(1f, (float)popCombo / (float)comboCount);
        float y = -0.63f + 1.26f * percent;
        float x = 2 * Mathf.Sqrt(0.3969f - y * y);
        float scale = x * 1.718f;

        // Near the ends, 0.3969 - y*y can come out slightly negative and make Sqrt return NaN, so
        // a small width is used instead.
        if (float.IsNaN(scale))
        {
            scale = 0.1f;
        }

        // When full, the line is hidden, the full effect is shown, and isFullGauge blocks later
        // updates.
        if (percent >= 1f)
        {
            gaugeLine.SetActive(false);
            this.boosterEff.SetActive(true);
            this.boosterEffDefault.SetActive(false);
            this.isFullGauge = true;
        }
        else
        {
            line.transform.localScale = new Vector3(scale, 1f, 1f);
            gaugeLine.SetActive(true);
            boosterEffDefault.SetActive(true);
        }

      

        Vector3 localPosition = new Vector3(0f, y, -1.5f);

       

        // The line glides to its new height over 0.3s in both branches.
        HOTween.To(gaugeLine.transform, 0.3f, new TweenParms().Prop("localPosition", localPosition));
    }

    /// <summary>
    /// 게이지 제거
    /// </summary>
    public void ClearGauge()
    {
        // Completing the tween stops it from moving the line after the gauge is hidden. The full
        // flag is cleared so a new charge is accepted.
        HOTween.Complete(gaugeLine.transform);
        gaugeRoot.SetActive(false);
        this.gaugeItem.gameObject.SetActive(false);
        this.gaugeFull.SetActive(false);
        this.bubbleSwap.SetActive(false);
        this.isFullGauge = false;
    }

    /// <summary>
    /// 스왑 이펙트 보인다. 
    /// </summary>
    public void ShowBubbleSwap()
    {
        // Switching off and then on restarts the swap effect on repeated calls.
        this.bubbleSwap.SetActive(false);
        this.bubbleSwap.SetActive(true);
    }
}
