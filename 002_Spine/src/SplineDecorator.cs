/*
 * Fills this object with copies of items placed at even steps along a BezierSpline, going through
 * items frequency times. Clear destroys every child, so Build can be run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplineDecorator : MonoBehaviour
{
	public BezierSpline spline;
	public int frequency;
    public bool lookForward;
	public Transform[] items;
    public Vector3 offset = Vector3.zero;

	public void Clear()
	{
        // Children are collected first, because destroying them while enumerating the transform
        // would change the set being walked.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child =>
        {
            DestroyImmediate(child);
        });
	}

    public void Build()
    {
        if (frequency <= 0 || items == null || items.Length == 0)
        {
            return;
        }

        float stepSize = frequency * items.Length;
        // Example: frequency 2 with 3 items gives 6 copies. An open spline uses a step of 1/5, so
        // the copies reach both ends at 0 and 1. A loop uses 1/6, so the last copy does not land
        // on the first. A single copy uses a step of 1, which avoids 1/0.
        if (spline.Loop || stepSize == 1)
        {
            stepSize = 1f / stepSize;
        }
        else
        {
            stepSize = 1f / (stepSize - 1);
        }

        int position = 0;
        for (int i = 0; i < frequency; i++)
        {
            for (int j = 0; j < items.Length; j++)
            {
                Transform item = Instantiate(items[j]);
                item.name = items[j].name + "_" + position;
                Vector3 itemposition = spline.GetPointByDistance(position * stepSize) + offset;
                // Set before parenting, so this value acts as a world position, and the parent
                // assignment below keeps it.
                item.transform.localPosition = itemposition;
                if (lookForward)
                {
                    item.transform.LookAt(itemposition + spline.GetDirection(position * stepSize));
                }

                item.transform.parent = transform;

                position++;
            }
        }
    }
}
