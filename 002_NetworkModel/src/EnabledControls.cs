/*
 * Keeps the list of race controls enabled for the player and tells the adviser HUD and Messages
 * whether GEAR is in that list. The first instance to start becomes Race.enabledControls. Later
 * instances copy their own list into that one and disable themselves. Every change to the list
 * goes through UpdateGearCase.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnabledControls : MonoBehaviour
{
    private Race race;
    private ScreenController screenController;
    public List<Race.Controls> controls = new List<Race.Controls>();
    public bool dashboardShow = true;

    void Start()
    {
        race = Race.Instance;
        screenController = ScreenController.instance;

        GameObject go = screenController.gameObject.GetFirstChildByName("Dashboard");

        if (go)
            go.gameObject.SetActive(dashboardShow);

        // Uses Unity's object truth test, so a registered instance that has been destroyed counts
        // as absent.
        if (race.enabledControls)
        {
            race.enabledControls.Set(controls);
            // Disabling affects only this duplicate instance; its list has already been copied
            // into the registered one.
            enabled = false;
        }
        else
        {
            race.enabledControls = this;
            UpdateGearCase();
        }
    }

    void UpdateGearCase()
    {
        bool isGear = controls.Contains(Race.Controls.GEAR);
        PlayerAdviserHud.GearState(isGear);
        Messages.GearState(isGear);
    }

    public void Add(Race.Controls c)
    {
        // Duplicates are ignored. Remove, by contrast, deletes only the first matching entry.
        if (!controls.Contains(c))
        {
            controls.Add(c);
            UpdateGearCase();
        }
    }

    public void Remove(Race.Controls c)
    {
        controls.Remove(c);
        UpdateGearCase();
    }

    public void Clear()
    {
        controls.Clear();
        UpdateGearCase();
    }

    public void Set(List<Race.Controls> newControls)
    {
        // Copies the list, so later changes to the caller's list do not affect this one.
        controls = new List<Race.Controls>(newControls);
        UpdateGearCase();
    }

    public bool Contains(Race.Controls ctrl)
    {
        return controls.Contains(ctrl);
    }

    public List<Race.Controls> GetList()
    {
        // Returns the live list, not a copy.
        return controls;
    }
}
