/*
 * Spins the object continuously and fades arrow1 in and out on a cycle. A coroutine started in
 * OnEnable rotates the transform a further -180 degrees every 2 seconds. While isAnimation is
 * false, Update counts about a second and then starts a sequence that shows arrow1 and later fades
 * it out. That sequence's completion clears isAnimation, so the cycle repeats. StartAnimation
 * restarts the wait, and StopAnimation halts the cycle and fades the arrow out.
 */
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using System.Collections;
using UnityEngine;

/// <summary>
/// 돋보기 
/// </summary>
public class ChangeShine : MonoBehaviour
{
    public tk2dSprite arrow1;
    float time = 0f;

    /// <summary>
    /// While true, Update does nothing. It is set while a shine runs or after StopAnimation.
    /// </summary>
    public bool isAnimation = false;

    void OnEnable()
    {

        this.StartCoroutine("CoAnimateShine");
        this.arrow1.color = new Color(1f, 1f, 1f, 0f);
        this.StopShine();
    }
    void OnDisable()
    {
        this.StopCoroutine("CoAnimateShine");
    }

    void Update()
    {
        if (!isAnimation && time <= 1)
        {
            time += Time.deltaTime;
        }
        else if (!isAnimation && time >= 1)
        {
            StartShine();
            isAnimation = true;
        }
    }

    public void StartAnimation()
    {
        time = 0f;
        isAnimation = false;
    }
    public void StopAnimation()
    {
        isAnimation = true;
        StopShine();
    }
    void StartShine()
    {
        // Killing by instance id drops any running fade, so two sequences never drive arrow1 at
        // once.
        HOTween.Kill(this.GetInstanceID().ToString());

        Sequence sequence = new Sequence(new SequenceParms().Id(this.GetInstanceID().ToString()).OnComplete(() =>
        {
            time = 0f;
            isAnimation = false;
        }));
        sequence.Insert(0f, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.Linear)));
        // The arrow stays fully visible from 1s to 5s, then fades out over 1s.
        sequence.Insert(5f, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
        sequence.Play();
    }
    void StopShine()
    {
        HOTween.Kill(this.GetInstanceID().ToString());
 
        Sequence sequence = new Sequence(new SequenceParms().Id(this.GetInstanceID().ToString()).OnComplete(() =>
        {
            // Only time is reset here, so the cycle stays stopped until StartAnimation clears
            // isAnimation.
            time = 0f;
        }));
        sequence.Insert(0f, HOTween.To(arrow1, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)));
        sequence.Play();
    }

    IEnumerator CoAnimateShine()
    {
        float animateSec = 2f;
        while (true)
        {
            if (!this.gameObject.activeSelf) break;
            var parms = new TweenParms();
            parms.Prop("localRotation", new PlugQuaternion(new Vector3(0f, 0f, -180f), EaseType.Linear, true).Beyond360());
            // Each pass waits for the 2s rotation to finish before starting the next, so the spin
            // never overlaps itself.
            yield return StartCoroutine(HOTween.To(transform, animateSec, parms).WaitForCompletion());
        }
    }
}
