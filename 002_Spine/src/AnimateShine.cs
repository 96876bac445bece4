/*
 * Turns this object about its Z axis without end while it is enabled, adding 90 degrees to its
 * current rotation every animateSec seconds (8 by default).
 */
using UnityEngine;
using System.Collections;

public class AnimateShine : MonoBehaviour
{
    public float animateSec = 8.0f;
    private void OnEnable()
    {
        StartCoroutine("CoAnimateShine");
    }
    private void OnDisable()
    {
        StopCoroutine("CoAnimateShine");
    }
    IEnumerator CoAnimateShine()
    {
        while (true)
        {
            if (gameObject.activeSelf == false)
                break;
            
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
            // Beyond360 lets the relative rotation keep adding up past a full turn instead of
            // wrapping back.
            parms.Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0, 0, 90), Holoville.HOTween.EaseType.Linear, true).Beyond360());            
            yield return StartCoroutine(Holoville.HOTween.HOTween.To(transform, animateSec, parms).WaitForCompletion());

        }
    }
}
