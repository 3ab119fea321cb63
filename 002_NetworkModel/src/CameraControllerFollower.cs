/*
 * Resolves the player and opponent cars by their configured names and passes them to the drag race
 * camera controller as track points. When both a close-up trigger and a spline-driven controller
 * resolve, it also wires the trigger so that a close-up request reaches the spline controller and
 * hides the listed objects.
 */
using dependency;
using System.Collections.Generic;
using UnityEngine;

public class CameraControllerFollower : FollowerBase
{
  public DragRaceCameraController controller;
  public bool deactivateController;
  public string car1Name = "player";
  public string car2Name = "opponent1";
  public List<Transform> deactivateOnCloseUp = new List<Transform>();

  private void Start()
  {
    this.Reset(null);
  }

  public void Reset(CarDragRace forcedSecondCar = null)
  {
    CarDragRace dragRace1 = CarDragRace.holder.Resolve(this.car1Name);
    // A forced second car overrides the name lookup, for example when the opponent changes.
    CarDragRace dragRace2 = forcedSecondCar ? forcedSecondCar : CarDragRace.holder.Resolve(this.car2Name);
    this.controller.SetTrackPoints(dragRace1, dragRace2);
    CloseUpCameraTrigger cameraTrigger = this.ResolveType<CloseUpCameraTrigger>(string.Empty, true);
    SplineDrivenCameraController cameraController = this.ResolveType<SplineDrivenCameraController>(string.Empty, true);
    // Without both pieces the track points stay set, but no close-up handling is wired.
    if (cameraTrigger == null || cameraController == null)
      return;
    cameraTrigger.Init(trackControl =>
    {
      cameraController.NotifyCloseUpCameraRequested(trackControl);
      foreach (Component component in this.deactivateOnCloseUp)
        component.gameObject.SetActive(false);
    }, dragRace1, dragRace2);
  }

  private void OnDisable()
  {
    if (!this.deactivateController)
      return;
    this.controller.enabled = false;
  }

  public override Camera SubstituteCamera(Camera cam)
  {
    // Camera substitution is passed through to the controller.
    return this.controller.SubstituteCamera(cam);
  }
}
