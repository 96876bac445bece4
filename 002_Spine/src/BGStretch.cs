/*
 * At start, enlarges this background uniformly when the tk2d camera's width-to-height ratio is
 * above 0.56338, and never shrinks it.
 */
using UnityEngine;

public class BGStretch : MonoBehaviour {

    public tk2dCamera cam;
    // Use this for initialization
    void Start ()
    {
        float aspect = cam.ScreenExtents.width/cam.ScreenExtents.height;
        if (aspect > 0.56338f)
        {
            StretchScale(aspect);
        }
    }

    void StretchScale(float aspect)
    {
        float baseAspect = 0.5633803f;
        // Takes the larger of the two ratios, so the scale is at least 1; an aspect of 0.75 gives
        // 0.75 / 0.5633803 ≈ 1.33.
        float scale = aspect/baseAspect >  baseAspect/aspect ? aspect / baseAspect : baseAspect / aspect;

        transform.localScale = new Vector3(scale, scale, 1);
    }
}
