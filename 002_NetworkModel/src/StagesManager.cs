using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the race's current stages and routes race events: the processors set up for an event see it first, in
/// the order they were set up; one answering true takes it, otherwise it goes on to every current stage.
/// Made on first use and lives as long as the scene.
/// </summary>
public class StagesManager : MonoBehaviour
{
    /// <summary>Answers true when it took the event, so later processors and the stages don't get it.</summary>
    public delegate bool EventProcessor(CarDragRace car, StageBase.StageEvent sevent);

    public static StagesManager instance;

    readonly List<StageBase> stages = new List<StageBase>();
    readonly Dictionary<StageBase.StageEvent, List<EventProcessor>> processors = new Dictionary<StageBase.StageEvent, List<EventProcessor>>();

    static StagesManager Instance
    {
        get
        {
            if (!instance)
                new GameObject("StagesManager").AddComponent<StagesManager>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static List<StageBase> CurrentStages()
    {
        return Instance.stages;
    }

    public static void SetupProcessor(EventProcessor processor, StageBase.StageEvent sevent)
    {
        List<EventProcessor> list;
        if (!Instance.processors.TryGetValue(sevent, out list))
            instance.processors[sevent] = list = new List<EventProcessor>();
        if (!list.Contains(processor))
            list.Add(processor);
    }

    public static void RemoveProcessor(EventProcessor processor, StageBase.StageEvent sevent)
    {
        List<EventProcessor> list;
        if (instance && instance.processors.TryGetValue(sevent, out list))
            list.Remove(processor);
    }

    /// <summary>Raises an event; the source is the car it concerns, or a stage or nothing for events of the race itself.</summary>
    public static void ProcessEvent(StageBase.StageEvent sevent, MonoBehaviour source = null)
    {
        Instance.OnEvent(sevent, source as CarDragRace);
    }

    public void OnEvent(StageBase.StageEvent sevent, CarDragRace car)
    {
        List<EventProcessor> list;
        if (processors.TryGetValue(sevent, out list))
            foreach (var p in list.ToArray())
                if (p(car, sevent))
                    return;
        foreach (var s in stages.ToArray())
            s.OnEvent(sevent, car);
    }
}
