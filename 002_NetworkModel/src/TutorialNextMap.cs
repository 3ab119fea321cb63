/*
 * Slides the map selector to newly unlocked maps. On first run Activate records the highest
 * available map. While maps remain beyond that index, it waits for the map screen or a race and
 * sits out any race. After half a second it pages to a newly available map and selects its story
 * pin.
 */
using UnityEngine;

public class TutorialNextMap : TutorialBase
{
    /// <summary>
    /// Static, so the reached index lasts across instances; -1 makes the first Activate seed it
    /// from the map selector.
    /// </summary>
    static int _currentMapIndex = -1; // no tutor was shown yet

    // Activate() must wait until race ends, then proceed with the next map
    private System.Collections.IEnumerator WaitForEndOfRace()
    {
        while (Race.IsRace())
        {
            yield return null;
        }
    }

    protected override System.Collections.IEnumerator Activate()
    {
        yield return StartCoroutine(WaitForScreen<MapScreen>());

        var screen = ScreenController.instance.GetScreen<MapScreen>(true);
        int maxMap = screen.mapSelector.maps.Count - 1;
        if (_currentMapIndex < 0)
        {
            _currentMapIndex = screen.mapSelector.maxAvailableMap;
        }

        while (_currentMapIndex < maxMap)
        {
            yield return StartCoroutine(WaitForScreenOrRace<MapScreen>());
            if (Race.IsRace())
            {
                yield return WaitForEndOfRace();
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                int idx = screen.mapSelector.maxAvailableMap;
                if (idx > _currentMapIndex)
                {
                    ///Enable maxAvailableMap like new map after win a race, lock're on the left
                    screen.mapSelector.maps[idx].SetInitPin(true);
                    // Two seconds per map skipped: going from map 1 to map 3 pages over 4 seconds,
                    // and the coroutine waits out the same delay.
                    float delay = (idx - _currentMapIndex) * 2.0f;
                    screen.mapSelector.GotoPage(idx, delay);
                    screen.mapSelector.maps[idx].SelectPinByMode(MapPin.GameMode.Story);
                    _currentMapIndex = idx;
                    MapScreen.initialSwipe = true;
                    yield return new WaitForSeconds(delay);
                }
                yield return null;
            }
        }
    }
}
