/*
 * Attaches car controllers configured in the inspector to the stages of the current race, and adds
 * a required stats controller to stages that lack one. Process walks Race.Instance.stage through
 * its next links and matches each entry to a stage by the exact runtime type that its Stage value
 * maps to. Plain entries go straight into that stage's controllers; generator entries are handed
 * to a new ControllerGenerator child. A static per-type count, raised in Awake and lowered in
 * OnDestroy, tells CheckForRequiredControllers whether an injector already supplies the required
 * controller.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ControllersInjection : MonoBehaviour
{
    [Serializable]
    public class Controller
    {
        public Stage stage;
        public CarController ctrl;
        /// <summary>
        /// Set once the entry has been added to a stage, so an entry joins only the first matching
        /// stage in the chain and a repeated Process call does not add it again.
        /// </summary>
        internal bool settuped = false;
    }

    public enum Stage
    {
        Welcome = 0,
        Countdown = 1,
        Race = 2,
        RaceOver = 3,
    }

    //##################################################################################################################

    private static Dictionary<Stage, Type> mapper = new Dictionary<Stage, Type>()
    {
        {Stage.Welcome, typeof(Welcome)},
        {Stage.Countdown, typeof(Countdown)},
        {Stage.Race, typeof(RaceStage)},
        {Stage.RaceOver, typeof(RaceOver)}
    };

    /// <summary>
    /// Copied into each ControllerGenerator that Process creates, so generators do not share one
    /// list.
    /// </summary>
    public List<string> generationNames;
    /// <summary>
    /// When true, Process does nothing once the current level counts as complete.
    /// </summary>
    public bool onlyIfNotCompleted = false;
    /// <summary>
    /// Picks whether injection runs in Awake or in Start; either way it runs once per component.
    /// </summary>
    public bool doOnAwake = false;

    [HideInInspector]
    public List<Controller> controllers;

    [HideInInspector]
    public List<Controller> generator;

    //##################################################################################################################

    private void Process(List<Controller> from, List<CarController> ctrls, StageBase stage)
    {
        // Comparison is on the exact runtime type, so a subclass of a mapped stage type receives
        // no entries.
        var type = stage.GetType();

        foreach (var ctrl in from)
            if (!ctrl.settuped && mapper[ctrl.stage].Equals(type))
            {
                ctrl.settuped = true;
                ctrls.Add(ctrl.ctrl);
            }
    }

    //##################################################################################################################

    private void UpdateLoaded(List<Controller> ctrls, int value)
    {
        // Only types already present as keys in the static count are tracked; any other controller
        // type fails TryGetValue and is ignored, so only RaceStatsEventController is counted.
        // Awake passes +1 and OnDestroy -1 for each entry.
        foreach (var ctrl in ctrls)
        {
            int val = 0;
            var type = ctrl.ctrl.GetType();
            if (loaded.TryGetValue(type, out val))
            {
                loaded[type] = val + value;
            }
        }
    }

    //##################################################################################################################

    private void Awake()
    {
        // Counts are raised before any injection, so a CheckForRequiredControllers call made after
        // this Awake sees a positive count and leaves the stages alone.
        UpdateLoaded(controllers, 1);
        UpdateLoaded(generator, 1);
        if (doOnAwake)
        {
            Process();
        }
    }

    private void OnDestroy()
    {
        UpdateLoaded(controllers, -1);
        UpdateLoaded(generator, -1);
    }

    private void Start()
    {
        if (!doOnAwake)
        {
            Process();
        }
    }

    //##################################################################################################################

    private void Process()
    {
        if (onlyIfNotCompleted && LevelsSequence.LevelIsComplete(Settings.Instance.levelData.name))
            return;

        var race = Race.Instance;

        // Every stage in the chain is visited; a stage whose type is not in the mapper simply
        // matches no entries.
        for (var stage = race.stage; stage != null; stage = stage.next)
        {
            Process(controllers, stage.controllers, stage);

            List<CarController> additionalCtrls = new List<CarController>();
            // Generator entries for this stage are collected separately and handed to a
            // ControllerGenerator below.
            Process(generator, additionalCtrls, stage);

            // A generator object is made only for stages that received at least one generator
            // entry; it is parented to this object and registered in the stage's generators.
            if (additionalCtrls.Count > 0)
            {
                var go = new GameObject("Generator_for_" + stage.name);
                var gen = go.AddComponent<ControllerGenerator>();
                go.transform.parent = gameObject.transform;
                gen.toGenerate = additionalCtrls;
                gen.names = new List<string>(generationNames);
                stage.generators.Add(gen);
            }
        }
    }

    //##################################################################################################################

    #region Required controllers injection

    private static Dictionary<Type, List<Tuple<bool, Type>>> requiredMap = new Dictionary<Type, List<Tuple<bool, Type>>>()
    {
        {typeof(Welcome), new List<Tuple<bool, Type>>(){ Tuple.Create(true, typeof(RaceStatsEventController))}},
        {typeof(RaceStage), new List<Tuple<bool, Type>>(){Tuple.Create(true, typeof(RaceStatsEventController))}},
        {typeof(RaceOver), new List<Tuple<bool, Type>>(){Tuple.Create(true, typeof(RaceStatsEventController))}},
    };

    /// <summary>
    /// Gives stages the controllers listed in the static required map, where each stage type maps
    /// to pairs of a bool, which must equal Race.IsRace(), and a controller type.
    /// </summary>
    public static void CheckForRequiredControllers(StageBase stage)
    {
        Process(stage, requiredMap);
    }

    private static void Process(StageBase stage, Dictionary<Type, List<Tuple<bool, Type>>> controllersMap)
    {
        // One instance per controller type is shared by every stage in this call. Example: with
        // IsRace() true and stages Welcome, Countdown, RaceStage, RaceOver, the Welcome pass
        // creates the stats controller, Countdown has no map entry and is skipped, and RaceStage
        // and RaceOver reuse the same instance.
        Dictionary<Type, CarController> createdCache = new Dictionary<Type, CarController>();

        for (; stage != null; stage = stage.next)
        {
            List<Tuple<bool, Type>> reqList;
            if (!controllersMap.TryGetValue(stage.GetType(), out reqList))
                continue;

            foreach (var req in reqList)
            {
                if (req._1 != Race.IsRace())
                    continue;

                var ctrlType = req._2;
                int val;
                // A positive count means some ControllersInjection already lists this type, so
                // nothing is created.
                if (loaded.TryGetValue(ctrlType, out val))
                    if (val > 0)
                        continue;

                // An existing controller of the type already named player satisfies the
                // requirement; one with another name is used as a template instead.
                var requiredController = stage.controllers.Find(item => item.GetType().Equals(ctrlType));
                if (requiredController != null && requiredController.carName == "player")
                    continue;

                CarController created;

                if (!createdCache.TryGetValue(ctrlType, out created))
                {
                    if (requiredController)//need to clone it (handle relative links)
                    {
                        var go = Instantiate(requiredController.gameObject);
                        created = go.GetComponent(ctrlType) as CarController;
                    }
                    else //create from scratch
                    {
                        var go = new GameObject("_required_controller");
                        created = go.AddComponent(ctrlType) as CarController;
                    }

                    createdCache[ctrlType] = created;

                    if (!created)
                    {
                        Debug.LogError("Invalid car controller type + " + ctrlType);
                    }
                    else
                    {
                        // Naming it player makes the Find check above treat these stages as
                        // satisfied on any later call.
                        created.carName = "player";
                    }

                    created.gameObject.SetActive(false);

                    var race = created as RaceStatsEventController;
                    if (race)
                    {
                        race.EmitOnActivate = true;
                    }
                }


                if (created)
                {
                    stage.controllers.Add(created);
                }
            }
        }
    }

    //##################################################################################################################

    //To know if correspond type already added
    private static Dictionary<Type, int> loaded = new Dictionary<Type, int>()
    {
        {typeof(RaceStatsEventController), 0},
    };

    #endregion
}
