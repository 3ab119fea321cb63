/*
 * Turns on at most one place icon from a list, chosen by the championship's current prize index,
 * and shows none while the player is unrated.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipPlaceIcon : MonoBehaviour
{
    [SerializeField]
    List<GameObject> placeIconList;

    Championship championship { get { return Championship.Instance; } }

    public void ShowPlaceIcon(int index)
    {
        for (var i = 0; i < placeIconList.Count; i++)
        {
            placeIconList[i].SetActive(i == index);
        }
    }

    public void HideAll()
    {
        // Count is never a valid index, so every icon is switched off.
        ShowPlaceIcon(placeIconList.Count);
    }

    public void ShowChampionshipCurrentPlace()
    {
        if (championship.isRated) ShowPlaceIcon(championship.currentPrizeIndex);
        else HideAll();
    }

}
