/*
 * Labels a pooled conveyor marker with its group and index. A master marker hides its index and,
 * every frame, lets the mouse wheel change GroupIndex and redraw the group label.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ConveyorHandler : BMRecycler
{
    public tk2dTextMesh textGroupIndex;
    public tk2dTextMesh textIndex;

    bool isMaster;
    public int GroupIndex;

    void Update()
    {
        if (isMaster)
        {
            TrackingMouseWheel();
        }
    }

    void TrackingMouseWheel()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll == 0)
        {
            return;
        }
        else if (scroll < 0)
        {
            // Scrolling down raises the group, and scrolling up lowers it with a floor of 0. For
            // example, at 0 a scroll up stays at 0.
            GroupIndex++;
        }
        else
        {
            GroupIndex = Mathf.Max(0, GroupIndex - 1);
        }

        textGroupIndex.text = string.Format("{0}", GroupIndex);
        textGroupIndex.Commit();
    }



    /// <summary>
    /// SetData writes only the labels, not the GroupIndex field, so wheel changes continue from
    /// whatever GroupIndex already holds.
    /// </summary>
    public void SetData(bool _isMaster, int _groupIndex, int _index)
    {
        isMaster = _isMaster;
        textGroupIndex.text = string.Format("{0}", _groupIndex);
        textGroupIndex.Commit();
        if (isMaster)
        {
            textIndex.text = string.Empty;
        }
        else
        {
            textIndex.text = string.Format("{0}", _index);
        }

        textIndex.Commit();
    }
}
