/*
 * Keeps a UICenterOnChild from settling on children too near either end of the list. Whenever
 * centering starts, and once on enable, it waits a frame. It then re-centers on the nearest child
 * that is at least offsetNumChild positions from each end. Restarting the coroutine each time
 * means only the latest request runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FixCenterOnChildWithOffset : MonoBehaviour
{
    public UICenterOnChild centerOnChild;
    public GameObject holdingChildren;
    public int offsetNumChild;

    private int _idx = -1;

    private void OnEnable()
    {
        centerOnChild.onStart += WaitAndFixCenter;
        WaitAndFixCenter();
    }

    private void OnDisable()
    {
        centerOnChild.onStart -= WaitAndFixCenter;
    }

    private void WaitAndFixCenter()
    {
        StopAllCoroutines();
        StartCoroutine(FixCenter());
    }

    private IEnumerator FixCenter()
    {
        yield return null;

        GameObject centerObj = centerOnChild.centeredObject;

        var children = new List<Transform>();
        for (int i = 0; i < holdingChildren.transform.childCount; i++)
        {
            children.Add(holdingChildren.transform.GetChild(i));
        }

        if (children.Count == 0)
            yield break;

        // With no centered child, or too few children for a valid range, it centers on index
        // offsetNumChild clamped to the last child, e.g. 3 children with offset 5 center child 2.
        if (centerObj == null || children.Count <= offsetNumChild)
        {
            int offsetIdx = Mathf.Min(children.Count - 1, offsetNumChild);
            CenterOn(offsetIdx, children[offsetIdx]);
        }
        else
        {
            int centerIdx = children.FindIndex(a => a == centerObj.transform);

            int leftBorderIdx = (int)offsetNumChild;
            // With 10 children and offset 2, allowed indexes are 2..7; the right border never
            // falls below the left.
            int rightBorderIdx = Mathf.Max(leftBorderIdx, (int)(children.Count - 1 - offsetNumChild));

            if (centerIdx < leftBorderIdx)
            {
                CenterOn(leftBorderIdx, children[leftBorderIdx]);
            }
            else if (centerIdx > rightBorderIdx)
            {
                CenterOn(rightBorderIdx, children[rightBorderIdx]);
            }
        }
    }

    private void CenterOn(int idx, Transform child)
    {
        // Skips the CenterOn call when the same index is already centered.
        if (_idx != idx || centerOnChild.centeredObject != child.gameObject)
        {
            _idx = idx;
            centerOnChild.CenterOn(child);
        }
    }
}
