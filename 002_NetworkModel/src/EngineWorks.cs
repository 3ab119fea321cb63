/*
 * Logs the engine-running flag of the CarDragRace on the same object at start, then logs an error
 * on each frame that flag changes.
 */
using UnityEngine;

public class EngineWorks : MonoBehaviour
{
    private CarDragRace car;
    private bool state;

    void Start()
    {
        car = this.gameObject.GetComponent<CarDragRace>();
        if (car)
        {
            state = car.carX.isEngineWorks;
            Debug.Log("Initial state = " + state);
        }
    }

    void Update()
    {
        if (state != car.carX.isEngineWorks)
        {
            state = car.carX.isEngineWorks;
            Debug.LogError("State changed state = " + state);
        }
    }
}
