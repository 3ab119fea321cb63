/*
 * On a car accident, marks the player and the reporting car as crashed. It then fails every
 * controller that is not kept alive, ends the race for the others and starts the player-accident
 * coroutine.
 */
using UnityEngine;

public class RadioStage : RaceStage
{

    public override void OnEvent(StageEvent eventId, CarDragRace correspondingCar)
    {
        base.OnEvent(eventId, correspondingCar);
        if (eventId == StageEvent.CarAcciedent)
        {
            CarDragRace player = CarDragRace.holder.Resolve("player");
            player.crashed = true;
            correspondingCar.crashed = true;

            foreach (CarController controller in controllers)
            {
                if (!controller.KeepAlive())
                {
                    controller.Finished(false);
                }
                else
                {
                    controller.RaceFinished();
                }
            }

            StartCoroutine(OnPlayerAcciedent());
        }
    }
}
