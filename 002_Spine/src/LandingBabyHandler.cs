/*
 * Drops a Spine baby toward a random spot near a target and chains its landing animations through
 * the Complete event of the skeleton's animation state. Play hides the shadow, stores the target
 * and starts CoLandingAnimation. That coroutine tweens the fall and starts landing_start, then
 * after 1.4 seconds shows the shadow and starts landing_end. EndLandingStart, EndLandingEnd and
 * EndHappy each unsubscribe themselves on their first Complete and pick the next clip. While
 * IsClear is set, Update switches an idle baby to looping landing_happy.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Spine;
public class LandingBabyHandler : BMRecycler
{
    public Spine.Unity.SkeletonAnimation babyAnimator;
    public tk2dSprite shadow;

    GameObject babyPosition;

    public bool IsClear = false;

    void Update()
    {
        if(IsClear)
        {
            // Only an idle baby is switched, so a landing already in progress is left to finish.
            if(babyAnimator.AnimationName == "landing_idle")
            {
                babyAnimator.loop = true;
                babyAnimator.AnimationName = "landing_happy";
            }
        }
    }

    public void DoDataExchange()
    {
    }
    
    public void Play(GameObject _babyPosition)
    {
       shadow.gameObject.SetActive(false);

       this.babyPosition = _babyPosition;
       StartCoroutine(CoLandingAnimation());
    }

    IEnumerator CoLandingAnimation()
    {
        Sequence seq = new Sequence(new SequenceParms().OnComplete(
                    delegate ()
                    {
                    }));
        
        Vector3 targetPos = this.babyPosition.transform.position;
        // The landing y is picked up to one unit below the target.
        targetPos.y = UnityEngine.Random.Range(targetPos.y - 1, targetPos.y);
        // z moves by a hundredth of that drop. For example, landing 0.5 lower gives a z 0.005
        // smaller.
        targetPos.z = targetPos.z + (targetPos.y - this.babyPosition.transform.position.y)/100;

        // x is picked from 2 left to 1.5 right of the target.
        Vector3 landingPos = new Vector3(UnityEngine.Random.Range(targetPos.x - 2 , targetPos.x + 1.5f),targetPos.y,targetPos.z);
        seq.Insert(0.0f, HOTween.To(this.gameObject.transform, 1.5f, new TweenParms().Prop("position", landingPos).Ease(EaseType.EaseInQuad)));

        seq.Play();

        // The handler is attached before the clip is set, so its first Complete is not missed.
        babyAnimator.state.Complete += EndLandingStart;
        babyAnimator.AnimationName = "landing_start";
        
        yield return new WaitForSeconds(1.4f);

        this.shadow.gameObject.SetActive(true);
        // theme is fixed to "forest", so the forest shadow sprite is the one chosen.
        string theme = "forest";


        if (theme.Equals("forest"))
        {
            shadow.spriteName = "shadow_forest";
        }
        else if (theme.Equals("ocean"))
        {
            shadow.spriteName = "shadow_ocean";
        }

        babyAnimator.state.Complete += EndLandingEnd;
        babyAnimator.AnimationName = "landing_end";
    }

    private void EndLandingStart(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        babyAnimator.state.Complete -= EndLandingStart;
        babyAnimator.AnimationName = "landig";
    }
		
	private void EndLandingEnd(Spine.AnimationState state, int trackIndex, int loopCount)
	{
        babyAnimator.state.Complete -= EndLandingEnd;
        // A cleared level loops landing_happy. Otherwise, landing_happy plays once, and EndHappy
        // then returns the baby to looping landing_idle.
        babyAnimator.loop = true;
		if(IsClear)
		{
			babyAnimator.AnimationName = "landing_happy";
		}
		else 
		{
            babyAnimator.loop = false;
            babyAnimator.state.Complete += EndHappy;
            babyAnimator.AnimationName = "landing_happy";
		}
	}

    /// <summary>
    /// The caller must start this with StartCoroutine. After a random 1.9 to 2.5 seconds, an idle
    /// baby plays landing_happy once and then goes back to idle through EndHappy.
    /// </summary>
    public IEnumerator CoHappy()
    {
        float time = UnityEngine.Random.Range(1.9f, 2.5f);
        yield return new WaitForSeconds(time);     
        
        babyAnimator.loop = false;
        if(babyAnimator.AnimationName == "landing_idle")
        {
            babyAnimator.state.Complete += EndHappy;
            babyAnimator.AnimationName = "landing_happy";
        }
    }

    private void EndHappy(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        babyAnimator.loop = true;
        babyAnimator.state.Complete -= EndHappy;
        babyAnimator.AnimationName = "landing_idle";
    }
}
