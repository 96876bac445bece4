/*
 * Drives the level-clear mission panel. Init picks one mission kind from the ClearCondition flags,
 * sets the icon and counter text, and resets the shared count. For bird and carrot missions, the
 * Set methods spawn a feather or icon at the popped bubble and fly it along a curve to the mission
 * sprite. Only when it lands do they raise count and rewrite the "n/total" text. The wolf mission
 * drives a progress bar through SetProgress instead, and MissionClear swaps the counter for a
 * check mark. Init must run before any Set call, because those calls read clearCondition.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 레벨클리어미션 
/// </summary>
public class BubbleMission : MonoBehaviour
{
    /// <summary>
    /// Carrot icons spawned by SetGetCarrotMission. Each one destroys itself on arrival, so the
    /// list can hold destroyed entries until Init clears it.
    /// </summary>
    List<MissionIconHandler> missionIcons = new List<MissionIconHandler>();
    public tk2dSprite missionSprite;
    public tk2dTextMesh missionText;
    public tk2dTextMesh rowsText;
    public tk2dProgress wolfProgress;
    public GameObject wolfProgressEff;
    string[] bubbleName = new string[] { "bbl_red", "bbl_green", "bbl_blue", "bbl_yellow", "bbl_purple" };

    /// <summary>
    /// LightPang
    /// </summary>
    public GameObject missionPang;

    public GameObject checkIcon;


    /// <summary>
    /// 클리어 조건 
    /// </summary>
    private ClearCondition clearCondition;

    /// <summary>
    /// 현재 카운트
    /// </summary>
    private int count = 0;

    /// <summary>
    /// Played once each feather or carrot flight sequence completes.
    /// </summary>
    public ParticleSystem starParticle;

    /// <summary>
    /// 미션 초기화 
    /// </summary>
    public void Init(ClearCondition _clearCondition, int remainCount = -1)
    {
        // remainCount is shown only for the all-burst and dove missions. Bird and carrot missions
        // start at count/total instead.
        this.clearCondition = _clearCondition;
        // count is the number of arrivals so far. Resetting it here makes a reused panel restart
        // at 0 for birds and carrots.
        this.count = 0;

        // Default layout hides the wolf bar and shows the icon group. The wolf branch below
        // inverts both.
        this.wolfProgress.transform.parent.gameObject.SetActive(false);
        this.missionSprite.transform.parent.gameObject.SetActive(true);

        this.missionPang.SetActive(false);
        this.rowsText.gameObject.SetActive(false);
        // Base text position. The dove branch moves the text up to make room for rowsText.
        this.missionText.transform.localPosition = new Vector3(0.28f, 0.020f, -1f);
        this.missionText.gameObject.SetActive(true);
        this.checkIcon.SetActive(false);

        // Flags are checked in this order and only the first true one applies. If none is set,
        // only the default layout above is applied and the object's active state is left as it
        // was.
        if (this.clearCondition.isAllBurst)
        {
            //모든 버블 깨기 
            this.gameObject.SetActive(true);
            this.missionSprite.spriteName = "icn_mission_allclear";
            this.missionText.text = string.Format("{0}", remainCount);
        }
        else if (this.clearCondition.isBirdRescue)
        {
            //모든 새 구출 
            this.gameObject.SetActive(true);
            this.missionSprite.spriteName = "icn_mission_rescuebird";
            this.missionText.text = string.Format("{0}/{1}", this.count, this.clearCondition.getBirdCount);

        }
        else if (this.clearCondition.isGetCarrot)
        {
            //당근 얻기 
            this.gameObject.SetActive(true);
            this.missionSprite.spriteName = "icn_mission_carrot";
            this.missionText.text = string.Format("{0}/{1}", this.count, this.clearCondition.getCarrotCount);

        }
        else if (this.clearCondition.isKillWolf)
        {
            //보스 죽이기 
            this.gameObject.SetActive(true);
            this.wolfProgress.transform.parent.gameObject.SetActive(true);

            // The wolf starts at full life. Later values come from SetWolfMission.
            this.wolfProgress.Percent = 100f;
            // This is the full-life marker spot: SetProgress maps percent 1 to -3 + 6.75 = 3.75.
            this.wolfProgressEff.transform.localPosition = new Vector3(3.75f, 0f, 0f);
            wolfProgressEff.SetActive(false);

            this.missionSprite.transform.parent.gameObject.SetActive(false);

        }
        else if (this.clearCondition.isLeadTheDove)
        {
            //비둘기
            this.gameObject.SetActive(true);
            this.missionSprite.spriteName = "icn_mission_messengerbird";
            this.rowsText.gameObject.SetActive(true);

            this.missionText.text = string.Format("{0}", remainCount);
            this.missionText.transform.localPosition = new Vector3(0.28f, 0.128f, -1f);
        }

        // Runs for every mission kind, so icons left from an earlier level are removed.
        InitClearMissionIcons();
    }

    /// <summary>
    /// 아이콘들 지우고 다시 생성 
    /// </summary>
    private void InitClearMissionIcons()
    {
        for (int i = 0; i < missionIcons.Count; i++)
        {
            if (missionIcons[i] != null)
            {
                // The != null check also skips icons already destroyed on arrival, because Unity
                // reports destroyed objects as null.
                Destroy(missionIcons[i].gameObject);
            }
        }
        missionIcons.Clear();
    }

    public void SetLeadTheDoveMission(int remainLineCount)
    {
        this.missionText.text = string.Format("{0}", remainLineCount);
    }

    /// <summary>
    /// 모든 버블 깨기 . 
    /// </summary>
    /// <param name="remainNormalBubble"></param>
    public void SetAllBurstMission(int remainNormalBubble)
    {
        this.missionText.text = string.Format("{0}", remainNormalBubble);
    }
    public void SetAllBurstMission(BubbleHandler bubble, int remainNormalBubble)
    {
    }

    /// <summary>
    /// The count rises only when a feather lands, so several feathers in flight each add one on
    /// their own completion.
    /// </summary>
    public void SetRescueBirdMission(BubbleHandler bubble )
    {
        // Pooled feather parented to the panel. It is handed back with BMPool.Abandon when its
        // flight ends.
        GameObject feather = BMPool.GetItem("Feather", this.transform);
        feather.transform.position =  bubble.transform.position + Vector3.back ;
        feather.transform.localScale = Vector3.one * Coordinate.sizeX;

        Vector3 amountScale = Vector3.one * 1.5f;

        // Integer Random.Range excludes the upper bound, so the two pigeon sounds have even odds.
        if (UnityEngine.Random.Range(0, 2) == 0)
            BMSoundHelper.Play("51_mission pigeon a");
        else
            BMSoundHelper.Play("52_mission pigeon b");

        Vector3[] path = new Vector3[3];

        // Both ends are shifted 10 units along -z, so the flight draws in front of the bubble and
        // the panel.
        Vector3 from = bubble.transform.position + Vector3.back * 10f;
        Vector3 to = missionSprite.transform.position + Vector3.back * 10f;

        path[0] = from;
        // The middle control point sits 2 units below the start, with up to 2 units of sideways
        // drift, so the curve dips before rising. It also gets another 10 units along -z.
        path[1] = new Vector3(Random.Range(from.x - 2f, from.x + 2f), from.y - 2f, from.z) + Vector3.back * 10f;
        path[2] = to;

        // The sequence's own completion plays the star particle after all three tweens finish.
        Sequence sequence = new Sequence(new SequenceParms().OnComplete(() => { starParticle.Play(); }));
        TweenParms tweenParmsPos = new TweenParms()
                        .Prop("position", new PlugVector3Path(path, PathType.Curved))
                        .Ease(EaseType.EaseInOutSine)
                        .OnComplete(() => {
                            missionPang.SetActive(false);
                            // Switching missionPang off and then on restarts its effect even if an
                            // earlier arrival left it active.
                            missionPang.SetActive(true);
                            BMSoundHelper.Play("mission_comp");
                            count++;

                            if (feather != null)
                            {
                                BMPool.Abandon(feather);
                            }
                            missionText.text = string.Format("{0}/{1}", count, clearCondition.getBirdCount);
                        });


        // 제자리로
        float time = Random.Range(0.9f, 1.1f);
        // With time = 1.0, the feather grows to 1.5 over 0 to 0.5s and shrinks to 1 over 0.5 to
        // 1.0s, while the path tween spans the whole second.
        sequence.Insert(0f, HOTween.To(feather.transform, time / 2f, new TweenParms().Prop("localScale", amountScale)));

        sequence.Insert(time / 2f, HOTween.To(feather.transform, time / 2f, new TweenParms().Prop("localScale", Vector3.one)));
        sequence.Insert(0f, HOTween.To(feather.transform, time, tweenParmsPos));
        sequence.Play();
    }

    /// <summary>
    /// Same flight as SetRescueBirdMission, but with a newly created icon. The icon grows to 3, is
    /// destroyed rather than pooled on arrival, and counts against getCarrotCount.
    /// </summary>
    public void SetGetCarrotMission(BubbleHandler bubble)
    {
        MissionIconHandler missionIcon = Widget.Create<MissionIconHandler>();
        missionIcon.transform.parent = this.transform;

        missionIcon.transform.position = bubble.transform.position;
        missionIcon.transform.localScale = Vector3.one * Coordinate.sizeX;
        missionIcon.name = "missionIcon";
        // Tracked so that Init can remove icons still in flight when the mission is reset.
        this.missionIcons.Add(missionIcon);


        Vector3 amountScale = Vector3.one * 3f;

        BMSoundHelper.Play("48_mission carrot");

        missionIcon.sprite.spriteName = "bbl_carrot";
        Vector3[] path = new Vector3[3];

        Vector3 from = bubble.transform.position + Vector3.back * 10f;
        Vector3 to = missionSprite.transform.position + Vector3.back * 10f;

        path[0] = from;
        path[1] = new Vector3(Random.Range(from.x - 2f, from.x + 2f), from.y - 2f, from.z) + Vector3.back * 10f;
        path[2] = to;

        Sequence sequence = new Sequence(new SequenceParms().OnComplete(() => { starParticle.Play(); }));
        TweenParms tweenParmsPos = new TweenParms()
                        .Prop("position", new PlugVector3Path(path, PathType.Curved))
                        .Ease(EaseType.EaseInOutSine)
                        .OnComplete(() => {
                            missionPang.SetActive(false);
                            missionPang.SetActive(true);
                            BMSoundHelper.Play("mission_comp");
                            count++;
                            Debugger.Assert(missionIcon != null, "SetMission missionIcon == null");

                            if (missionIcon != null)
                            {
                                GameObject.Destroy(missionIcon.gameObject);
                            }
                            missionText.text = string.Format("{0}/{1}", count, clearCondition.getCarrotCount);
                            missionText.Commit();
                        });


        // 제자리로
        float time = Random.Range(0.9f, 1.1f);
        sequence.Insert(0f, HOTween.To(missionIcon.transform, time / 2f, new TweenParms().Prop("localScale", amountScale)));

        sequence.Insert(time / 2f, HOTween.To(missionIcon.transform, time / 2f, new TweenParms().Prop("localScale", Vector3.one)));
        sequence.Insert(0f, HOTween.To(missionIcon.transform, time, tweenParmsPos));
        sequence.Play();
    }

    public void SetWolfMission(int wolfLife)
    {
        // wolfLife is the remaining life. The total comes from clearCondition, which Init sets.
        SetProgress(wolfLife, clearCondition.wolfLife);
        missionText.text = string.Format("{0}/{1}", wolfLife, clearCondition.wolfLife);
        missionText.Commit();
    }

    public void SetProgress(int wolfLife, int initWolfLife)
    {
        // The gauge keeps a 10% floor: percent 0.5 gives 0.5*90+10 = 55, and 0 gives 10. The
        // marker below moves from x = -3 at 0 to 3.75 at full.
        float percent = (float)wolfLife / (float)initWolfLife;
        float gaugePercent = percent * 90 + 10;
        wolfProgressEff.SetActive(true);


        HOTween.To(wolfProgress, 0.3f, new TweenParms().Prop("Percent", gaugePercent));
        HOTween.To(wolfProgressEff.transform, 0.3f, "localPosition", new Vector3(-3f + 6.75f * percent, 0f, 0f));

        // At zero life the marker is hidden as soon as its tween starts.
        if (percent <= 0f)
        {
            wolfProgressEff.SetActive(false);
        }
    }



    public void MissionClear()
    {
        // Init hides the check mark again for the next mission.
        this.missionText.gameObject.SetActive(false);
        this.rowsText.gameObject.SetActive(false);
        this.checkIcon.SetActive(true);

    }


}
