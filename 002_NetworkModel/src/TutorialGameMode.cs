/*
 * Guides the player to one game mode's pin on the map with a tip. Activate loops while NeedShowTip
 * holds, waiting for the map screen on each pass. When the mode's pin exists, is available and
 * suits the current car, it locks the screen's input, then pushes and logs the event. It then
 * selects the pin, shows the tip and reopens input on the race button alone.
 */
using UnityEngine;

public class TutorialGameMode : TutorialBase
{
    public MenuTips.TipType tipType;
    public MapPin.GameMode gameMode;
    public LevelData level;
    public GameEvents.Event tutorialEvent;
    public enum LevelCheck { None, Played, Complete }
    public LevelCheck check;


    /// <summary>
    /// With a level set and check left at None, the switch falls through to the shown-tip test, so
    /// None behaves as if no level were assigned.
    /// </summary>
    bool NeedShowTip()
    {
        if( level != null)
        {
            switch (check)
            {
                case LevelCheck.Played: return !LevelsSequence.LevelIsPlayed(level.name);
                case LevelCheck.Complete: return !LevelsSequence.LevelIsComplete(level.name);
            }
        }
        return !TipWasShowed(tipType);
    }

    public bool IsAvailableCar(MapPin pin)
    {
        // Online ladder pins need only some network reachability. Other pins compare the car class
        // of the pin's last available level with the current class, and a missing level or class
        // None lets any car through.
        if (pin.gameMode == MapPin.GameMode.OnlineLadder)
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
        else
        {
            LevelData lvl = pin.levels != null ? pin.levels.LastAvailableLevel() : null;

            return lvl == null || lvl.carClass == InfoCarData.CarClass.None ||
                lvl.carClass == InfoCarData.CurrentCarClass();
        }
    }

    protected override System.Collections.IEnumerator Activate()
    {
       while (NeedShowTip())
        {
            yield return StartCoroutine(WaitForScreen<MapScreen>());
            if (NeedShowTip())
            {
                var screen = ScreenController.instance.GetScreen<MapScreen>(true);
                var map = screen.mapSelector.currentMap;
                var pin = map.GetPinByMode(gameMode);
                if (pin && pin.isAvailable && IsAvailableCar(pin))
                {
                    yield return null;
                    ScreenInputSupport.SetInput(screen, false);
                    yield return null;

                    GameEvents.Push(tutorialEvent);
                    GSGroupGameEvents.LogEvent(tutorialEvent, true);

                    map.SelectPinByMode(gameMode);

                    MenuTips.ShowMenuTip(tipType);
                    yield return null;
                    ScreenInputSupport.SetInput(screen.raceButton, true);                        // Only allow RACE button
                    if (Settings.TvVersion)
                        yield return SelectControlOnScreenTVOS(screen, screen.raceButton);
                }
            }
            yield return null;
        }
    }
}
