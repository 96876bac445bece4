/*
 * Loops a tk2dSprite's alpha between 1 and 0.3 with a HOTween sequence tagged by the sprite's
 * instance ID, so StopFadeInOutAnimation can kill it by that same ID.
 */
using Holoville.HOTween;
using UnityEngine;

public static class CommonAnimation
{
    public static void StartFadeInOutAnimation(tk2dSprite obj, float gapTime = 1f)
    {
        obj.color = new Color(1, 1, 1, 1);
        Sequence fadeSeq = new Sequence(new SequenceParms().Loops(-1).Id(obj.GetInstanceID().ToString()));
        fadeSeq.Insert(0.0f, HOTween.To(obj, gapTime, "color", new Color(1.0f, 1.0f, 1.0f, 0.3f)));
        fadeSeq.Insert(gapTime, HOTween.To(obj, gapTime, "color", new Color(1.0f, 1.0f, 1.0f, 1.0f)));
        fadeSeq.Play();
    }

    public static void StopFadeInOutAnimation(tk2dSprite obj)
    {
        HOTween.Kill(obj.GetInstanceID().ToString());
    }
}
