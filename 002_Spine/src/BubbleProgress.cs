/*
 * Shows score progress as a bar with one star per threshold. Init takes the threshold scores and
 * places each star along the bar in proportion to its threshold over the last one. SetProgress
 * fills the bar from the current score. For each threshold reached, it animates that star once and
 * writes the star count back into the ScoreInfo. Star sequences share an instance-based id, which
 * Init completes so that any running star animation jumps to its end.
 */
using PriveLio;
using Data;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

/// <summary>
/// 스코어 진행 상황  게이지바 
/// </summary>
public class BubbleProgress : MonoBehaviour
{
    public tk2dProgress scoreProgress;
    public tk2dSprite[] stars;
    public tk2dSprite[] starEffects;
    public GameObject[] starEffectRoots;

    public GameObject progressEff;

    public ParticleSystem[] starParticle;

    Bounds bound;
    /// <summary>
    /// Threshold scores. The last entry counts as the full-bar score.
    /// </summary>
    int[] scores = new int[3];
    /// <summary>
    /// 초기화
    /// </summary>
    public void Init(int[] _scores)
    {
        // Null or empty thresholds leave the bar as it was.
        if (_scores == null || _scores.Length <= 0)
            return;

        HOTween.Complete(this.GetInstanceID().ToString());

        // The bounds start as a point at the bar and grow to its renderer bounds, giving the world
        // width used to place stars.
        this.bound = new Bounds(scoreProgress.transform.position, Vector3.zero);
        this.bound.Encapsulate(scoreProgress.GetComponent<Renderer>().bounds);

        this.scoreProgress.Percent = 0;
        this.progressEff.SetActive(false);
        this.scores = _scores;
        // scores[i] is read per star, so _scores needs at least as many entries as there are
        // stars.
        for (int i = 0; i < stars.Length; i++)
        {
            this.stars[i].spriteName = "img_score_emptystar";
            this.starEffectRoots[i].transform.localPosition = new Vector3(0f, -8f, -3f);
            this.starEffects[i].gameObject.SetActive(false);
            this.starParticle[i].Stop();

            Vector3 pos = stars[i].transform.localPosition;
            // A zero top score would divide by zero, so every star is placed at the left edge.
            if (this.scores[this.scores.Length - 1] == 0)
            {
                pos.x = -(bound.size.x / 2);
            }
            else
            {
                // Example: width 4 with thresholds 1000, 2000 and 4000 places the stars at -1, 0
                // and 2.
                pos.x = -(this.bound.size.x / 2) + (this.scores[i] / (float)this.scores[this.scores.Length - 1]) * this.bound.size.x;
            }
            this.stars[i].gameObject.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// 스코어 
    /// </summary>
    public void SetProgress(ScoreInfo scoreInfo)
    {
        // Wolf levels do not use the score bar.
        if (DataContainer<Root>.Data.currentLevel.clearCondition.isKillWolf)
            return;

        int score = scoreInfo.score;

        float percent = (float)score / (float)this.scores[this.scores.Length - 1];
        this.scoreProgress.Percent = percent * 100;

        this.progressEff.SetActive(true);

        // Percent exceeds 1 once the score passes the top threshold. The marker is then hidden
        // rather than moved past the end.
        if (percent >= 1f)
        {
            this.progressEff.SetActive(false);
        }
        else
        {
            // The marker runs from x = -1.2 at 0 to 2.75 at percent 1.
            this.progressEff.transform.localPosition = new Vector3(-1.2f + 3.95f * percent, 0f, 1f);
        }

        for (int i = 0; i < stars.Length; i++)
        {

            if (score >= scores[i])
            {
                // An active effect marks a star already awarded, so each star animates only once
                // until Init hides the effects.
                if (!this.starEffects[i].gameObject.activeSelf)
                {
                    AnimationStar(i);
                }

                // star ends up as one plus the index of the last threshold reached. If no
                // threshold is reached, star is left unchanged.
                scoreInfo.star = i + 1;
            }
        }
    }

    /// <summary>
    /// 별 애니메이션
    /// </summary>
    void AnimationStar(int index)
    {
        BMSoundHelper.Play("76_get star");
        this.starEffects[index].gameObject.SetActive(true);
        this.starEffects[index].transform.localScale = Vector3.one;

        // The shared id lets Init complete this sequence. On completion, the progress sound and
        // that star's particle play.
        Sequence sequence = new Sequence(new SequenceParms().Id(this.GetInstanceID().ToString()).OnComplete(() => { BMSoundHelper.Play("play_progress"); starParticle[index].Play(); }));


        Vector3[] path = new Vector3[3];

        Vector3 from = this.starEffects[index].transform.position;
        Vector3 via = new Vector3(this.starEffects[index].transform.position.x + 1f, this.starEffects[index].transform.position.y - 0.5f, this.starEffects[index].transform.position.z);
        Vector3 to = this.stars[index].transform.position + Vector3.back * 1f;

        path[0] = from;
        path[1] = via;
        path[2] = to;

        TweenParms tweenParmsPos = new TweenParms()
                        .Prop("position", new PlugVector3Path(path, PathType.Curved));


        TweenParms tweenParmsScale = new TweenParms().Prop("localScale", Vector3.one * 0.6f);
        TweenParms tweenParmsRot = new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, -360f), EaseType.Linear, true).Beyond360());
        // Movement starts at 1.4s. The effect then flies along the curve, shrinks to 0.6 and spins
        // a full turn, all over 0.5s.
        sequence.Insert(1.4f, HOTween.To(starEffectRoots[index].transform, 0.5f, tweenParmsPos));
        sequence.Insert(1.4f, HOTween.To(starEffects[index].transform, 0.5f, tweenParmsScale));
        sequence.Insert(1.4f, HOTween.To(starEffects[index].transform, 0.5f, tweenParmsRot));
        sequence.Play();
    }
}
