/*
 * Spins this object about its Z axis without end while it is enabled, adding a relative 90-degree
 * turn every animateSec seconds; enabling starts the loop and disabling stops it.
 */
using UnityEngine;
using System.Collections;

public class AnimateGate : MonoBehaviour
{
    public float animateSec = 2.0f;
    private void OnEnable()
    {
        // The coroutine is started by name so that OnDisable can stop it by the same name.
        StartCoroutine("CoAnimateGate");
    }
    private void OnDisable()
    {
        StopCoroutine("CoAnimateGate");
    }
    IEnumerator CoAnimateGate()
    {
        while(true)
        {
            if (gameObject.activeSelf == false)
                break;


            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
            parms.Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(0, 0, 90), Holoville.HOTween.EaseType.Linear, true).Beyond360());            
            yield return StartCoroutine(Holoville.HOTween.HOTween.To(transform, animateSec, parms).WaitForCompletion());
        }
    }
}
