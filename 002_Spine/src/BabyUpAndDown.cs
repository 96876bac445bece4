/*
 * Plays an entrance each time this object is enabled. It starts 8.5 units above its Awake position
 * and drops back in, then bobs up and down forever while the child baby sways side to side.
 * OnEnable resets the position and rotation and launches the coroutine, and OnDisable kills both
 * looping sequences and stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class BabyUpAndDown : MonoBehaviour
{
    public GameObject baby;
    Sequence seq = null;
    Sequence swaySeq = null;
    Vector3 orgPos;
    public float duration = 1;
    void Awake()
    {
        orgPos = transform.localPosition;
    }

    void OnEnable()
    {
        // Kills sequences left from an earlier enable so that two loops never drive the same
        // transforms.
        if (seq != null)
            seq.Kill();
        if (swaySeq != null)
            swaySeq.Kill();

        transform.localPosition = orgPos + Vector3.up * 8.5f;
        baby.transform.localRotation = new Quaternion(0, 0, 0, 0);

        StartCoroutine("CoAnimateUpAndDown");
    }
    void OnDisable()
    {
        if (seq != null)
            seq.Kill();
        if (swaySeq != null)
            swaySeq.Kill();
        StopCoroutine("CoAnimateUpAndDown");
    }

    IEnumerator CoAnimateUpAndDown()
    {
        yield return new WaitForSeconds(0.5f);


        // The relative turns of +3, -6 and +3 degrees add up to zero, so each 4-second pass ends
        // at the starting angle and the sway does not drift.
        swaySeq = new Sequence(new SequenceParms().Loops(-1));
        
        swaySeq.Append(Holoville.HOTween.HOTween.To(baby.transform, 1.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 3), EaseType.Linear, true).Beyond360())));
        swaySeq.Append(Holoville.HOTween.HOTween.To(baby.transform, 2.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, -6), EaseType.Linear, true).Beyond360())));
        swaySeq.Append(Holoville.HOTween.HOTween.To(baby.transform, 1.0f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 3), EaseType.Linear, true).Beyond360())));
        

        swaySeq.Play();

        // EaseOutBack with 0.5 overshoots orgPos slightly before settling, and the one-second wait
        // below lets this drop finish before bobbing starts.
        TweenParms parm = new TweenParms().Prop("localPosition", orgPos).Ease(EaseType.EaseOutBack, 0.5f);
        Holoville.HOTween.HOTween.To(transform, 1, parm);

        yield return new WaitForSeconds(1.0f);

        seq = new Sequence(new SequenceParms().Loops(-1));
        seq.Insert(0, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y + 0.2f, orgPos.z)).Ease(EaseType.Linear)));
        seq.Insert(duration, Holoville.HOTween.HOTween.To(transform, duration, new TweenParms().Prop("localPosition", new Vector3(orgPos.x, orgPos.y, orgPos.z)).Ease(EaseType.Linear)));
        // Adds a 0.1 s pause at the end of each up-and-down cycle.
        seq.AppendInterval(0.1f);
        seq.Play();

    }
}
