/*
 * Shows the single bar that matches the selected pin's mode. Show treats professional career pins
 * as StoryBoss and activates each general bar whose mode matches. A story bar is activated only
 * when its mode matches and its list index equals the map selector's current index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapBarColorManager : MonoBehaviour
{
    [SerializeField]
    private List<MapBarItem> items;
    
    [SerializeField]
    private List<MapBarItem> itemsStory;
    
    private MapScreen _mapScreen;

    /// <summary>
    /// Found lazily in the parent objects on first use.
    /// </summary>
    private MapScreen mapScreen
    {
        get
        {
            if (_mapScreen == null)
                _mapScreen = GetComponentInParent<MapScreen>();

            return _mapScreen;
        }
    }
    
    public void Show(MapPin pin)
    {
        var mode = pin.gameMode;
        if (pin is MapPinCareerProfessional)
            mode = MapPin.GameMode.StoryBoss;
        
        foreach (var item in items)
        {
            item.bar.SetActive(item.mode == mode);
        }
        
        for (int i = 0; i < itemsStory.Count; i++)
        {
            var item = itemsStory[i];
            item.bar.SetActive(item.mode == mode && mapScreen.mapSelector.currentIdx == i);
        }
    }

    [Serializable]
    class MapBarItem
    {
        public MapPin.GameMode mode;
        public GameObject bar;
    }
}
