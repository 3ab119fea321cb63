using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage of a race (Welcome, Countdown, RaceStage, RaceOver), linked through <see cref="next"/>.
/// The stage object stays inactive until <see cref="activate"/>; while current it activates its controllers,
/// gives its camera followers to the players, runs UpdateStage every frame and moves on to the next stage
/// when UpdateStage answers NextStage. A stage is a physics handler, so what it checks each physics step runs in the
/// step of whoever drives the physics (the engine's fixed step, or a hidden race's own loop).
/// </summary>
public class StageBase : PhysicsHandler, IControllersHolder
{
    public enum StageEvent
    {
        None,
        GoodLaunch,
        PerfectLaunch,
        GoodShift,
        PerfectShift,
        RevShift,
        NearMiss,
        Jump,
        CarAcciedent,
        Busted,
        TimeEnded,
        Finished,
        RaceOver,
        StartFlyOverEnd,
        BossDefeated,
        BossGone,
    }

    protected enum UpdateStageState
    {
        Wait,
        NextStage,
    }

    public StageBase next;
    public List<CarController> controllers = new List<CarController>();
    public List<ControllerGenerator> generators = new List<ControllerGenerator>();
    /// <summary>Camera follower of each player (index = CarDragRace.playerCarId) while this stage runs.</summary>
    public List<FollowerBase> followers = new List<FollowerBase>();

    bool _active;
    bool _generated;
    readonly Dictionary<int, FollowerBase> _switched = new Dictionary<int, FollowerBase>();

    public bool stageActive { get { return _active; } }

    /// <summary>The controls the player has during this stage (the stage's own EnabledControls, which hands them to
    /// the race when the stage's object wakes).</summary>
    public EnabledControls controls { get { return GetComponent<EnabledControls>(); } }

    /// <summary>Makes this the current stage: shows its object, joins the current stages and starts it.</summary>
    public void activate()
    {
        if (_active)
            return;
        _active = true;
        gameObject.SetActive(true);
        StagesManager.CurrentStages().Add(this);
        InitStage();
    }

    /// <summary>Ends this stage: its controllers still active and its followers stop and it leaves the current stages
    /// (a controller already reset, as a hidden race resets them, stays as it is).</summary>
    public void Deactivate()
    {
        if (!_active)
            return;
        _active = false;
        foreach (var c in controllers.ToArray())
            if (c && c.isActive)
                c.SetActive(false);
        foreach (var f in followers)
            if (f)
                f.enabled = false;
        StagesManager.CurrentStages().Remove(this);
        gameObject.SetActive(false);
    }

    /// <summary>Ends the race from this stage: RaceOver is raised and the last stage of the chain starts.</summary>
    public void GameOver()
    {
        if (!_active || !next)
            return;
        StagesManager.ProcessEvent(StageEvent.RaceOver, CarDragRace.holder.Resolve("player"));
        var last = next;
        while (last.next)
            last = last.next;
        Deactivate();
        last.activate();
    }

    protected virtual void InitStage()
    {
        // Generators make their controllers for the named drivers once, when the stage first starts.
        if (!_generated)
        {
            _generated = true;
            foreach (var g in generators)
                if (g)
                    g.Generate(ref controllers, null);
        }
        foreach (var c in controllers.ToArray())
            if (c)
                c.SetActive(true);
        foreach (var f in followers)
            if (f)
                f.enabled = true;
    }

    public override void FixedUpdateImpl()
    {
    }

    protected virtual UpdateStageState UpdateStage()
    {
        return UpdateStageState.Wait;
    }

    /// <summary>An event of the race that no processor took; stages react to it in their overrides.</summary>
    public virtual void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
    {
    }

    protected void NextStage()
    {
        if (!_active)
            return;
        Deactivate();
        if (next)
            next.activate();
    }

    protected virtual void Update()
    {
        if (_active && UpdateStage() == UpdateStageState.NextStage)
            NextStage();
    }

    public List<CarController> Controllers()
    {
        return controllers;
    }

    public FollowerBase StageFollower(int playerId)
    {
        return playerId >= 0 && playerId < followers.Count ? followers[playerId] : null;
    }

    public FollowerBase StageFollower(CarDragRace car)
    {
        return car ? StageFollower(car.playerCarId) : null;
    }

    /// <summary>Gives the car's player another camera follower (on), or gives back the one it replaced (off).</summary>
    public void SwitchFollower(CarDragRace car, FollowerBase follower, bool on)
    {
        if (!car || car.playerCarId < 0 || !follower)
            return;
        int id = car.playerCarId;
        while (followers.Count <= id)
            followers.Add(null);
        var current = followers[id];
        if (on)
        {
            if (current == follower)
                return;
            if (!_switched.ContainsKey(id))
                _switched[id] = current;
            followers[id] = follower;
        }
        else
        {
            if (current != follower || !_switched.ContainsKey(id))
                return;
            followers[id] = _switched[id];
            _switched.Remove(id);
        }
        if (!_active)
            return;
        if (current)
            current.enabled = false;
        if (followers[id])
            followers[id].enabled = true;
    }
}
