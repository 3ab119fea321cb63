/*
 * Shows championship progress across a row of toggles, each paired with a dark background object
 * at the same index. Show marks earlier slots as completed and shows the class label on the
 * current slot. It hides every later slot, and HideAll hides them all. bkgDarkList must be at
 * least as long as toggleList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipToggleController : MonoBehaviour
{
    [SerializeField]
    List<ChampionshipToggle> toggleList;

    [SerializeField]
    List<GameObject> bkgDarkList;

    /// <summary>
    /// With four toggles and index 2, slots 0 and 1 are completed and darkened, slot 2 shows
    /// carClass with no dark background, and slot 3 is hidden and darkened. index must be a valid
    /// position in both lists.
    /// </summary>
    public void Show(int index, InfoCarData.CarClass carClass)
    {
        activate(index, true);
        for (int i = 0; i < index; ++i)
        {
            if (i < toggleList.Count)
            {
                Complete(i);
            }
        }
        ShowCurrent(index, carClass);
        for (int i = index + 1; i < toggleList.Count; ++i)
        {
            Hide(i);
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < toggleList.Count; ++i)
        {
            Hide(i);
        }
    }

    void Hide(int index)
    {
        activate(index, false);
        bkgDarkList[index].SetActive(true);
    }

    void Complete(int index)
    {
        activate(index, true);

        toggleList[index].Complete();
        bkgDarkList[index].SetActive(true);
    }

    void ShowCurrent(int index, InfoCarData.CarClass carClass)
    {
        toggleList[index].Show(carClass);
        bkgDarkList[index].SetActive(false);
    }

    void activate(int index, bool state)
    {
        toggleList[index].gameObject.SetActive(state);
    }
}
