/*
 * Draws one level button on the world map from a Data.Package and a Data.Level. SetData stores the
 * data, resets the effects, and shows a gift box on the package's last level until its reward is
 * taken. It then calls DoDataExchange, which picks button and icon sprites from the lock state and
 * clear condition, shows earned and empty stars, and marks an open but uncleared level. A click
 * goes to the WorldMapSceneHandler found from the parent's scene root. A locked first level of a
 * locked package may instead queue an unlock popup. ShowOpenState, ShowClearStageStar and
 * coTresureAnimation play the unlock, star and treasure effects.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Spine;
using PriveLio;
public class LevelHandler : BMRecycler
{
	public tk2dSprite btnSprite;
    public tk2dSprite iconSprite;

	public tk2dTextMesh levelnum;
	
	public Data.Package package;
	public Data.Level level;

    public int themeIndex;

	public GameObject[] star;
	public GameObject[] emptyStar;

    public Spine.Unity.SkeletonAnimation box;
    public ParticleSystem particle;

    public GameObject hereStateEff;
    public GameObject openStateEff;
    public Animator clearStateAnimator;
    
	public float splinePos;

	public void SetData (int _themeIndex,Data.Package _package ,Data.Level _level)
	{
        themeIndex = _themeIndex;
		package = _package;
		level = _level;

        this.clearStateAnimator.enabled = false;
        hereStateEff.SetActive(false);
        openStateEff.SetActive(false);

		// levelNumber is shown plus one; for example, 0 displays "1".
		levelnum.text = string.Format("{0}",level.levelNumber+1);

        // Only the last level gets the gift box. With 20 levels, that is num 19.
        if(level.num == package.levels.Length -1)
        {
            if(package.record.isGainReward)
            {
                box.gameObject.SetActive(false);
            }
            else
            {
                box.gameObject.SetActive(true);
                box.loop = true;
                box.AnimationName = "ani_giftbox_idle";
            }
        }
        else
        {
            box.gameObject.SetActive(false);
        }
                

        this.transform.localScale = Vector3.one;
		DoDataExchange();
	}

	
	public void DoDataExchange ()
	{
        // In both branches, the wolf condition wins over the others, then bird rescue, carrot and
        // dove in that order. With none of these set, the clear-all-bubbles icon is used.
        if(this.level.record.locked)
        {
            if(this.level.clearCondition.isKillWolf)
            {
                this.btnSprite.spriteName = "lvbtn_boss";
                this.iconSprite.spriteName = "icn_boss_lv";
            }
            else 
            {
                this.btnSprite.spriteName = "btn_level-off";
                if(this.level.clearCondition.isBirdRescue)
                {
                    this.iconSprite.spriteName = "icn_rescuebird_lv";
                }
                else if(this.level.clearCondition.isGetCarrot)
                {
                    this.iconSprite.spriteName = "icn_carrot_boss";
                }
                else if(this.level.clearCondition.isLeadTheDove)
                {
                    this.iconSprite.spriteName = "icn_letter_lv";
                }
                else
                {
                    this.iconSprite.spriteName = "icn_clearallbubble_lv";
                }
             }
        }
        else
        {
            if(this.level.clearCondition.isKillWolf)
            {
                this.btnSprite.spriteName = "lvbtn_boss_clear";
                this.iconSprite.spriteName = "icn_boss_clear";
            }
            else 
            {
                this.btnSprite.spriteName = "btn_level-on";
                if(this.level.clearCondition.isBirdRescue)
                {
                    this.iconSprite.spriteName = "icn_rescuebird_clear";
                }
                else if(this.level.clearCondition.isGetCarrot)
                {
                    this.iconSprite.spriteName = "icn_carrot_clear";
                }
                else if(this.level.clearCondition.isLeadTheDove)
                {
                    this.iconSprite.spriteName = "icn_letter_clear";
                }
                else
                {
                    this.iconSprite.spriteName = "icn_clearallbubble_clear";
                }
            }
        }

        // emptyStar is indexed with star's length, so it needs at least as many entries. All stars
        // are hidden first.
        for(int i = 0; i < star.Length ; i++)
        {
            this.star[i].SetActive(false);
            this.emptyStar[i].SetActive(false);
        }

        for (int i = 0; i < star.Length; i++)
        {
            // For example, a cleared level with starCount 2 and three slots fills slots 0 and 1
            // and shows an empty star in slot 2. An uncleared level shows only the stars it has
            // earned.
            if(this.level.record.starCount > i)
            {
                this.star[i].SetActive(true);
            }
            else if(level.record.isClear)
            {
                this.emptyStar[i].SetActive(true);
            }

        }

        
        // The "here" marker appears only on a level that is open but not yet cleared.
        if(!this.level.record.locked && !level.record.isClear)
        {
            hereStateEff.SetActive(true);
        }
	}

    public void ShowOpenState()
    {
        // The unlock is saved before redrawing. SetData hides openStateEff, so the effect is
        // switched on after it.
        level.record.locked = false;
        level.SaveContext();
        SetData(themeIndex, package, level);
        openStateEff.SetActive(true);
    }

	public void InactiveStar()
	{
		for(int i = 0; i < star.Length ; i++)
		{
			this.star[i].SetActive(false);
			this.emptyStar[i].SetActive(false);
		}
	}
	public void ShowClearStageStar(int starCount)
	{
	    // SetData disables this animator, so it is re-enabled here.
	    this.clearStateAnimator.enabled = true;
		this.clearStateAnimator.Play("idle");
		// The follow-up clip is named from the count; for example, 3 gives "3star".
		StartCoroutine(CoWaitAnimation(clearStateAnimator, starCount + "star"));
	}
	
	private IEnumerator CoWaitAnimation(Animator animator,string nextClip)
	{
		// The do-while yields at least one frame before checking, so it tests the state started by
		// Play.
		do
		{
			yield return null;
		}
		while(AnimatorIsPlaying(animator));
		
		yield return new WaitForSeconds(0.5f);
        this.clearStateAnimator.Play(nextClip);
		
	}
	private bool AnimatorIsPlaying(Animator animator)
	{
		// normalizedTime counts the clip's loops, so the clip has ended once it reaches 1.
		return 1f > animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	void OnClick_Self ()
	{
		BMSoundHelper.Play("64_common button", false);
		
		// The handler is looked up on the scene root above the button's parent.
		WorldMapSceneHandler parent = Scene.FindSceneRoot(this.transform.parent.gameObject).GetComponent<WorldMapSceneHandler>();

		// In cheat mode, the level opens through the cheat path whatever its lock state.
		if(Profile.IsEnableCheat)
		{
			parent.OnClickCheatLevel(package,level);
		}
		else
		{
			if(this.level.record.locked)
			{
                // Only the first level of a locked package can offer an unlock, and only when the
                // previous package exists and is cleared.
                if(level.num == 0 && package.record.locked)
                {
                    Data.Package prev = PackageInfo.PrevPackage(package);
                    if(prev != null && prev.record.isClear)
                    {
                        Scene.QueuePopup("EpisodeUnlockPopup",new object[]{ prev, package },delegate(object isOk) {

                            // The popup passes back a bool. On true, both package and level are
                            // unlocked and saved before the map is told.
                            if((bool)isOk)
                            {
                                package.record.locked = false;
                                package.SaveContext();
                                level.record.locked = false;
                                level.SaveContext();
                                parent.OnEpisodeUnlock(package);
                            }
                        });
                    }
                }
				// A locked level never opens here, even when a popup was queued.
				return;
			}
            parent.OnClickLevel(package,level);
		}
	}

    /// <summary>
    /// Plays the gift box burst, a treasure sound after 1 s, and particles with a coin sound at 1.6
    /// s, ending at 3.1 s. A caller can yield on it to wait for the whole effect.
    /// </summary>
    public IEnumerator coTresureAnimation(int hintCount)
    {
        box.loop = false;
        box.AnimationName = "ani_giftbox_pang";
        yield return new WaitForSeconds(1f);
        BMSoundHelper.Play("59_common treasure",false);
        yield return new WaitForSeconds(0.6f);
        particle.Play();
        BMSoundHelper.Play("56_common coin get",false);
        yield return new WaitForSeconds(1.5f);
    }

}
