/*
 * Manages the pins of one map as a toggle selection, keeping one UIToggle per pin in the same
 * order so a toggle index is also a pin index. Awake drops null pins, builds the toggles, hides
 * unavailable pins and forwards each pin click through OnMapPinClick. OnEnable refreshes
 * visibility and restores the previous selection unless the map screen is doing its initial swipe.
 * On the first launch or an initial swipe it selects a default pin instead. The remaining methods
 * look up pins by mode and report map data, tournament data and progress events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Coroutine = System.Collections.IEnumerator;
using UnityEngine;

public class MapLevelSelector : ToggleSelector
{
    /// <summary>
    /// Static, so it is shared by every selector: the first SetInitPin that runs clears it for all
    /// maps.
    /// </summary>
    public static bool firstLaunch = true;
    public List<MapPin> pins = new List<MapPin>();

    public MapPin currentPin
    {
        get
        {
            // Rebuilds the toggle list if it is still empty; a selected index outside the list,
            // such as -1, gives null.
            if (toggles.Count == 0)
            {
                InitToggleList();
            }
            
            if (selected >= 0 && selected < toggles.Count)
            {
                return toggles[selected].GetComponent<MapPin>();
            }
            else
            {
                return null;
            }
        }
    }

    public bool isAvailable
    {
        get
        {
            var count = pins.Count;
            
            for (int i = 0; i < count; i++)
            {
                if (pins[i] != null && pins[i].isAvailable)
                {
                    return true;
                }
            }
            
            return false;
        }
    }

    public float width
    {
        get
        {
            return GetComponent<UIWidget>().width;
        }
    }

    public InfoCarData.CarClass carClass
    {
        get
        {
            var storyPin = GetPinByMode(MapPin.GameMode.Story);

            // The Story pin's first level decides the class; a map without a Story pin reports
            // All.
            return storyPin ? storyPin.levels.levelsSequence[0].carClass : InfoCarData.CarClass.All;
        }
    }
    
    protected override void Awake ()
	{
        // Nulls are removed first so the toggle list built next lines up with the pins index for
        // index.
        pins.RemoveAll((MapPin p) =>
        {
            return p == null;
        });

        InitToggleList();
        
        UpdateToggles();
        
        foreach (var pin in pins)
        {
            pin.OnClickAction += Pin_OnClickAction;
        }
    }

    private void Pin_OnClickAction()
    {
        if (this.OnMapPinClick != null)
            this.OnMapPinClick();
    }

    void InitToggleList ()
    {
        toggles = new List<UIToggle>();
        foreach (var pin in pins)
        {
            toggles.Add(pin.GetComponent<UIToggle>());
        }
    }

    public event Action OnMapPinClick;

    public void SetInitPin(bool doit = true)
    {
        if (!doit) return;
        
        // The default is the first uncompleted Story pin, else the first Slalom pin, else -1 from
        // FindIndex, which is assigned as is.
        var idx = pins.FindIndex((MapPin p) =>
        {
            return p.gameMode == MapPin.GameMode.Story && !p.isCompleted;
        });

        if (idx < 0)
        {
            idx = pins.FindIndex((MapPin p) =>
            {
                return p.gameMode == MapPin.GameMode.Slalom;
            });
        }

        selected = idx;
        firstLaunch = false;
    }

    protected override void OnEnable()
    {
        UpdateToggles();
        if (!MapScreen.initialSwipe)
        {
            RestoreSelection();
        }
        
        // Runs after RestoreSelection, so a default pin overrides the restored one on the first
        // launch or an initial swipe.
        SetInitPin(firstLaunch || MapScreen.initialSwipe);
    }

    private void UpdateToggles()
    {
        foreach (var pin in pins)
        {
            pin.gameObject.SetActive(pin.isAvailable);
        }
    }

    public MapPin GetPinByMode(MapPin.GameMode mode)
    {
        return pins.Find((MapPin p) =>
        {
            return p.gameMode == mode;
        });
    }
    
    public void SelectPinByMode(MapPin.GameMode mode)
    {
        var pin = GetPinByMode(mode);
        if (pin != null && pin.isAvailable)
        {
            UpdateToggles();
            // A completed pin is not selected; the default pin from SetInitPin is chosen instead.
            if (pin.isCompleted)
            {
                SetInitPin(true);
            }
            else
            {
                // Matched by GameObject because the toggle and the pin are components of the same
                // object.
                selected = toggles.FindIndex((UIToggle toggle) =>
                {
                    return toggle.gameObject == pin.gameObject;
                });
            }
        }
    }

    public string MapId()
    {
        var pin = GetPinByMode(MapPin.GameMode.Story);

        return pin.levels.name;
    }

    public TournamentData GetCurrentTournament()
    {
        var pin = GetPinByMode(MapPin.GameMode.Tournament);

        return (pin as MapPinTournament).tournamentData;
    }

    /// <summary>
    /// Finds the first pin whose level sequence completes with this event and pushes the event with
    /// a payload. The payload holds Lvl and the fame level, then a mode name and completed-level
    /// count for each pin whose mode is listed in reportProgressOnComplete and whose chapter is
    /// available, e.g. Lvl, 12, Story, 5. Returns false if no pin matches.
    /// </summary>
    public bool ProcessEvent(GameEvents.Event evt)
    {
        foreach (MapPin pin in pins)
        {
            if (pin.levels.onComplete == evt)
            {
                List<string> list = new List<string>{"Lvl", Fame.instance.level.ToString()};
                foreach (LevelsSequence.RaceEventMode rem in pin.levels.reportProgressOnComplete)
                {
                    foreach (MapPin pin2 in pins)
                    {
                        if (pin2.levels && pin2.levels.mode == rem && pin2.levels.ChapterIsAvailable(false))
                        {
                            list.Add(pin2.gameMode.ToString());
                            list.Add(pin2.levels.GetCompletedLevels().Count.ToString());
                        }
                    }
                }
                GameEvents.Push(evt, true, list.ToArray());
                return true;
            }
        }
        return false;
    }
}
