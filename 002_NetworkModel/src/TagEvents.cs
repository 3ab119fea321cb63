using System;
using UnityEngine;

// Screen tag events for analytics: which name a shown screen is logged under (TagManagerEvents.LogScreen).

/// <summary>Gives the name a screen is logged under; null or empty means "don't log".</summary>
public interface ITagEventName
{
    string GetEventName();
}

/// <summary>A fixed name.</summary>
public class TagEventNameVal : ITagEventName
{
    protected readonly string val;

    public TagEventNameVal(string val)
    {
        this.val = val;
    }

    public virtual string GetEventName()
    {
        return val;
    }
}

/// <summary>A name worked out when the screen is shown.</summary>
public class TagEventNameFunc : ITagEventName
{
    private readonly Func<string> func;

    public TagEventNameFunc(Func<string> func)
    {
        this.func = func;
    }

    public string GetEventName()
    {
        return func();
    }
}

/// <summary>A tournament screen's name: logged only during a tournament (its race, or a championship day).</summary>
public class TagEventTournamentNameVal : TagEventNameVal
{
    public TagEventTournamentNameVal(string val) : base(val)
    {
    }

    public override string GetEventName()
    {
        return Tournament.current || Championship.IsChampionshipDay() ? val : null;
    }
}

/// <summary>The event of a screen type: when a screen of that type comes on top, its name is logged.</summary>
public class TagEventData
{
    public Type screenType;
    public ITagEventName eventName;

    public virtual void Check(GameObject screen)
    {
        TagManagerEvents.LogScreen(eventName.GetEventName());
    }
}

/// <summary>The map's event for one race mode: logged when the selected pin is of that mode, with its chapter as {0}.</summary>
public class TagEventMapPinData : TagEventData
{
    public LevelsSequence.RaceEventMode raceMode;

    public override void Check(GameObject screen)
    {
        var map = screen.GetComponent<MapScreen>();
        var pin = map != null ? map.currentPin : null;
        if (pin == null || pin.levels == null || pin.levels.mode != raceMode)
            return;
        var name = eventName.GetEventName();
        if (!string.IsNullOrEmpty(name))
            TagManagerEvents.LogScreen(string.Format(name, pin.levels.chapter));
    }
}

/// <summary>A paged screen's event: the name of the page shown (eventNames[page]); pages past the list log nothing.</summary>
public class TagEventMultiPageData : TagEventData
{
    public System.Collections.Generic.List<string> eventNames;

    public override void Check(GameObject screen)
    {
        var pages = screen.GetComponentInChildren<MultiPage>();
        if (pages != null && pages.currentIdx >= 0 && pages.currentIdx < eventNames.Count)
            TagManagerEvents.LogScreen(eventNames[pages.currentIdx]);
    }
}

/// <summary>The event of one part of a screen: logged only while the child object named objectName is shown.</summary>
public class TagEventObjectData : TagEventData
{
    public string objectName;

    public override void Check(GameObject screen)
    {
        foreach (var t in screen.GetComponentsInChildren<Transform>(false))
        {
            if (t.name == objectName)
            {
                base.Check(screen);
                return;
            }
        }
    }
}

/// <summary>A tag event sent (after BaseTagEvent's short delay) each time its object is shown, once started.</summary>
public class TagEventOnShow : BaseTagEvent
{
    protected override bool Validate()
    {
        return inited && eventName != null && gameObject.activeInHierarchy;
    }
}
