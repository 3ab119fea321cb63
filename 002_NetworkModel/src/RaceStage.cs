using System.Collections;
using UnityEngine;

/// <summary>
/// The race itself: the controllers start the cars; each physics step the race controllers are asked whether their
/// car crossed the finish (Finished is raised for it). When the player cars are through (with no player car in the
/// race, every race car), or the player crashed, was busted, ran out of time or the boss fight ended, the other cars
/// get a predicted finish, RaceOver is raised and the next stage starts; a stage with no next one stays current for
/// whoever runs the race to end it.
/// </summary>
public class RaceStage : StageBase
{
    /// <summary>Seconds between the player's accident and the end of the race.</summary>
    public float accidentDelay = 2f;

    bool _over;
    bool _accident;

    protected override void InitStage()
    {
        _over = _accident = false;
        base.InitStage();
        foreach (var c in controllers.ToArray())
            if (c)
                c.OnRaceStart();
    }

    protected override UpdateStageState UpdateStage()
    {
        return _over && next ? UpdateStageState.NextStage : UpdateStageState.Wait;
    }

    static bool Racing(CarController c)
    {
        return c && c.RaceCtrl() && c.isActive && !c.IsFinished() && c.Car;
    }

    public override void FixedUpdateImpl()
    {
        var track = TrackControl.Instance;
        if (!stageActive || _over || !track)
            return;
        bool playerRacing = false, playerSeen = false, racing = false, seen = false;
        foreach (var c in controllers.ToArray())
        {
            if (!Racing(c))
            {
                playerSeen |= c && c.RaceCtrl() && c.Car && c.Car.isPlayerCar;
                seen |= c && c.RaceCtrl() && c.Car;
                continue;
            }
            seen = true;
            bool success;
            if (c.CheckFinished(track, out success))
            {
                var car = c.Car;
                c.Finished(success);
                StagesManager.ProcessEvent(StageEvent.Finished, car);
            }
            else
            {
                racing = true;
                playerRacing |= c.Car.isPlayerCar;
            }
            playerSeen |= c.Car && c.Car.isPlayerCar;
        }
        if (playerSeen ? !playerRacing : seen && !racing)
            EndRace(false);
    }

    public override void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
    {
        base.OnEvent(eventId, correspondingCar);
        if (_over)
            return;
        switch (eventId)
        {
            case StageEvent.CarAcciedent:
                if (correspondingCar && !correspondingCar.isPlayerCar)
                    break;
                if (correspondingCar)
                    correspondingCar.crashed = true;
                FinishPlayers(false);
                StartCoroutine(OnPlayerAcciedent());
                break;
            case StageEvent.Busted:
            case StageEvent.TimeEnded:
            case StageEvent.BossGone:
                FinishPlayers(false);
                EndRace(false);
                break;
            case StageEvent.BossDefeated:
                FinishPlayers(true);
                EndRace(false);
                break;
        }
    }

    void FinishPlayers(bool success)
    {
        foreach (var c in controllers.ToArray())
            if (Racing(c) && c.Car.isPlayerCar)
            {
                var car = c.Car;
                c.Finished(success);
                if (success)
                    StagesManager.ProcessEvent(StageEvent.Finished, car);
            }
    }

    /// <summary>Lets the crash play out for accidentDelay seconds, then ends the race.</summary>
    protected IEnumerator OnPlayerAcciedent()
    {
        if (_accident)
            yield break;
        _accident = true;
        yield return new WaitForSeconds(accidentDelay);
        EndRace(true);
    }

    void EndRace(bool playerCrashed)
    {
        if (_over)
            return;
        _over = true;
        var track = TrackControl.Instance;
        foreach (var c in controllers.ToArray())
            if (Racing(c))
            {
                if (c.Car.isPlayerCar)
                    c.Finished(false);
                else if (track)
                    c.PredictFinish(track, playerCrashed);
            }
        StagesManager.ProcessEvent(StageEvent.RaceOver, CarDragRace.holder.Resolve("player"));
    }
}
