/*
 * Waits until the current map pin has this component's game mode and a locator, checking every 0.1
 * seconds. It then anchors this widget to that locator.
 */
using System.Collections;
using UnityEngine;

public class TipLocator : MonoBehaviour 
{
    public const float displacement = 195f;
    public MapPin.GameMode gameMode;

    IEnumerator Start()
    {
        
        var waitForSec01 = new WaitForSeconds(0.1f);

        var mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
        // The map is read once here, and the loop below keeps checking that same map's current
        // pin.
        MapLevelSelector curentMap = mapScreen.mapSelector.currentMap;

        while (curentMap.currentPin.gameMode != gameMode)
        {
            yield return waitForSec01;
        }

        // The pin is captured once the mode matches, and only that pin's locator is polled
        // afterwards.
        var pin = curentMap.currentPin;
        Transform locator = pin.locator; 


        while (locator == null)
        {
            yield return waitForSec01;
            locator = pin.locator;
        }


        var wight = GetComponent<UIWidget>();
        wight.SetAnchor(locator);
        wight.leftAnchor.SetHorizontal(locator, 0f);
        wight.leftAnchor.SetVertical(locator, 0f);

        wight.bottomAnchor.SetHorizontal(locator, 0f);
        wight.bottomAnchor.SetVertical(locator, 0f);

        // Left and bottom sit on the locator, while right and top are offset by 195, so the widget
        // spans 195 units from the locator on each axis.
        wight.rightAnchor.SetHorizontal(locator, displacement);
        wight.rightAnchor.SetVertical(locator, displacement);

        wight.topAnchor.SetHorizontal(locator, displacement);
        wight.topAnchor.SetVertical(locator, displacement);
	}
}
