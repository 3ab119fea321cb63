/*
 * Drives a car by hand. At race start it switches to front drive, a manual gearbox and drift mode,
 * with mass 1000. Every frame Space holds handbrake and clutch, the up arrow gives full throttle,
 * and the arrows or the stick steer.
 */
using UnityEngine;

public class ManualController : CarController
{


    public override void SetActive(bool state)
    {
        base.SetActive(state);
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        car.carX.gearType = CarX.GearType.Front;
        car.carX.gearShifting = CarX.GearShiftType.Manual;

        car.carX.driftMode = true;

        car.rigidbody.mass = 1000;

    }

    // Update is called once per frame
    void Update()
    {
        if (car != null)
        {
            // Both values are written every frame, so releasing Space sets handbrake and clutch
            // back to 0 at once.
            if (Joystick.GetKey(KeyCode.Space))
            {
                car.carX.handbrake = 1;
                car.carX.clutch = 1;
            }
            else
            {
                car.carX.handbrake = 0;
                car.carX.clutch = 0;
            }
           
           if (Joystick.GetKey(KeyCode.UpArrow))
            {

                car.carX.accelerate = 1f;
            }else
            {
                car.carX.accelerate = 0f;
            }
            // Right is checked first, so with both arrows held the steer is -1; left alone gives
            // +1.
            if(Joystick.GetKey(KeyCode.RightArrow))
            {
                car.carX.SetSteer(-1f, false);
            }
            else if (Joystick.GetKey(KeyCode.LeftArrow))
            {
                car.carX.SetSteer(1f, false);
            }
            else
            {
                // With no arrow key held, the stick steers.
                car.carX.SetSteer(Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, Joystick.JoysicId.Joysic1, Joystick.JoysticType.All), false);
            }
            // The stick's vertical axis works the throttle, as the up arrow does.
            car.carX.accelerate = Mathf.Max(car.carX.accelerate, Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, Joystick.JoysicId.Joysic1, Joystick.JoysticType.All));
        }
    }
}
