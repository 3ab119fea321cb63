/*
 * On trigger entry, reports this object's position to the camera controller when the entering
 * collider's root holds the target car.
 */
using UnityEngine;

public class FinishCameraChecker : MonoBehaviour
{
    public CarDragRace targetCar;
    public DragRaceCameraController dragRaceCameraController;

    void OnTriggerEnter(Collider collider)
    {
        CarDragRace checkingCar = collider.transform.root.GetComponent<CarDragRace>();

        if (checkingCar != null && checkingCar == targetCar)
        {
            dragRaceCameraController.reportFinishCamera(this.transform.position);
        }
    }
}
