/*
 * Pulses this object's scale from its Awake value up to upScale and back, looping forever once
 * StartAnimation is called. Nothing starts it automatically, and StopAnimation halts it wherever
 * the scale happens to be.
 */
using UnityEngine;
using Holoville.HOTween;

public class AnimateScaleUpAndDown : MonoBehaviour
{
    Sequence seq = null;
    public Vector3 upScale = new Vector3(1.1f,1.1f, 1);
    Vector3 orgScale;
    public float duration = 0.45f;

    void Awake()
    {
        orgScale = transform.localScale;
    }
    public void StartAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }
        // Restores the Awake scale so a restarted pulse begins from rest, not from mid-pulse.
        transform.localScale = orgScale;
        ScaleUpAndDown();
    }
    public void StopAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }
    }
    void ScaleUpAndDown()
    {
        // Loops(-1) repeats forever, and one cycle lasts 2 × duration, which is 0.9 s by default.
        seq = new Sequence(new SequenceParms().Loops(-1));

        seq.Insert(0, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localScale", upScale).Ease(EaseType.EaseOutQuad)));
        seq.Insert(duration, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localScale", orgScale).Ease(EaseType.EaseOutQuad)));
        
        seq.Play();
    }
  
}
