/*
 * Drives a row of paint toggles for one car from that car's visual settings. Setting carName
 * reloads the settings and calls Repaint. Repaint matches each toggle to a filtered preset by
 * index, tints it with the paint's first palette colour and hides the rest. presetId converts
 * between the selected toggle index and a preset Id through that same filtered list, which is
 * rebuilt on every access.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarColorList : ToggleSelector
{
    public enum PresetType
    {
        Stock,
        Race,
        Auto
    }

    public PresetType presetType;

    public bool useOnlySpecialPaints
    {
        get
        {
            return true;
        }
    }

    private string _carName;
    public string carName
    {
        get { return _carName; }
        set
        {
            _carName = value;
            Repaint();
        }
    }

    public CarVisualSettings paintData
    {
        get { return CarVisualSettings.LoadSettingsByCarName(_carName); }
    }

    public int presetId {
        get { return presets[selected].Id; }
        set { selected = presets.FindIndex((CarVisualPreset p) => { return p.Id == value; } ); }
    }

    private List<CarVisualPreset> presets
    {
        get
        {
            // Auto reads the race mod flag from the current car's upgrades; Stock is never a race
            // car.
            bool isRaceCar = presetType == PresetType.Race || (presetType == PresetType.Auto && Settings.Instance.currentCar.Upgrades.RaceMod);
            var presetList = new List<CarVisualPreset>();
            if (paintData != null)
            {
                foreach (var x in paintData.Presets)
                {
                    // A preset is kept only if its RaceOnly flag matches the car type. Because
                    // useOnlySpecialPaints is always true, a race car gets all its race-only
                    // presets and any other car gets only special presets.
                    if (x.RaceOnly == isRaceCar)
                    {
                        if(x.Special == useOnlySpecialPaints || x.RaceOnly)
                        {
                            presetList.Add(x);
                        }
                    }
                }
            }

            return presetList;
        }
    }

    public void Repaint()
    {
        var paint = CarVisualSettings.LoadSettingsByCarName(_carName);
        var presetList = presets;
        for (int i = 0; i < toggles.Count; ++i)
        {
            var toggle = toggles[i];
            // Toggle i always maps to presetList[i], so a hidden custom preset still takes up its
            // index and the toggle indices stay aligned with presetId.
            if (i < presetList.Count && presetList[i].Id != Settings.customPresetId)
            {
                toggle.gameObject.SetActive(true);
                var enableColor = paint.GetCarPaintById(presetList[i].PaintId).palette[0];
                // Forces full opacity whatever alpha the palette entry carries.
                enableColor.a = 1;
                toggle.GetComponent<AnimatedColor>().color = enableColor;
            }
            else
            {
                toggle.gameObject.SetActive(false);
            }
        }
        // Keeps the selection inside the current preset count after the list changes, for example
        // from 5 down to 2 when fewer presets pass the filter.
        selected = Mathf.Clamp(selected, 0, presetList.Count-1);
    }
}
