/*
 * Bobs this object between its Awake position and that position plus offset. It starts whenever
 * the component is enabled and stops when it is disabled, and StartAnimation can also restart it
 * by hand.
 */
using UnityEngine;
using Holoville.HOTween;

public class AnimateUpDown : MonoBehaviour
{
    Sequence seq = null;
    public Vector3 offset = new Vector3(0,0.15f,0);
    Vector3 orgPosition;
    public float duration = 1;

    void Awake() {
        orgPosition = transform.localPosition;
    }
    void OnEnable() {
        StartAnimation();
    }
    void OnDisable() {
        StopAnimation();
    }

    public void StartAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }
        transform.localPosition = orgPosition;
        UpDown();
    }
    public void StopAnimation()
    {
        if (seq != null)
        {
            seq.Kill();
        }
    }
    void UpDown()
    {
        // The sequence already ends where it began, so the reversed Yoyo pass repeats the same
        // rise and fall; one full up-and-down takes 2 × duration.
        seq = new Sequence(new SequenceParms().Loops(-1, LoopType.Yoyo));
        seq.Insert(0, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localPosition", orgPosition + offset)));
        seq.Insert(duration, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localPosition", orgPosition)));
        seq.Play();
    }
  
}
