/*
 * Daily quest that counts finished races and can lead the player to a matching map pin. Progress
 * comes from onRaceFinish while the component is enabled. ShowQuestOnMap opens the map screen and
 * waits a frame. It then finds the available pin for gameMode, turns to that page, waits another
 * frame and selects the pin.
 */
using System.Collections;
using UnityEngine;


public class DailyQuestRace : DailyQuest {
	public LevelsSequence.RaceEventMode raceMode;
	public MapPin.GameMode gameMode;
    public bool win;

    public override bool isAvailable {
        get {
            return levels.Find(a => a.ChapterIsAvailable(false)) != null;
        }
    }

	protected virtual void OnEnable() {
		EventsServer.onRaceFinish += OnRaceFinish;
	}

	protected virtual void OnDisable() {
		EventsServer.onRaceFinish -= OnRaceFinish;
	}

	void OnRaceFinish() {
		LevelData levelData = Settings.Instance.levelData;
		// Last acts as a wildcard, so any race counts even outside a sequence; other modes need
		// the current level's sequence to match.
		if (raceMode != LevelsSequence.RaceEventMode.Last) {
			if (levelData.levelsSequence == null || levelData.levelsSequence.mode != raceMode) {
				return;
			}
		}
        // With win set, a lost race adds nothing.
        if (win && !Race.Instance.GetResult())
        {
            return;
        }

        AddNumberEvents(1);
	}

    private int mapIdx;

	MapPin FindMapPin() {
		if (!ScreenController.instance) {
			return null;
		}
		MapScreen screen = ScreenController.instance.GetScreen<MapScreen>(true);
        var maps = screen.mapSelector.maps;
        // Scans from the last map back, so a later map's pin wins; mapIdx keeps its page for
        // _ShowQuestOnMap.
        for (int m = maps.Count - 1; m >= 0; m--)
        {
            MapPin pin = maps[m].GetPinByMode(gameMode);
            if (pin != null && pin.isAvailable)
            {
                mapIdx = m;
                return pin;
            }
        }
		return null;
	}

    public System.Collections.Generic.List<LevelsSequence> levels = new System.Collections.Generic.List<LevelsSequence>();

    public override void ShowQuestOnMap()
	{
		StopAllCoroutines();
		StartCoroutine(_ShowQuestOnMap());
	}

	IEnumerator _ShowQuestOnMap() {
		if (!ScreenController.instance.IsTop<MapScreen>()) {
			ScreenController.instance.PushScreen<MapScreen>(true, true);
		}
		yield return null;
		MapScreen screen = ScreenController.instance.GetScreen<MapScreen>(true);
        MapPin pin = FindMapPin();
		if (pin) {
            screen.mapSelector.SetPage(mapIdx);
			yield return null;
			screen.mapSelector.currentMap.SelectPinByMode(this.gameMode);
		}
	}
}
