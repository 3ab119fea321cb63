/*
 * Turns a trigger volume into a jump camera for player cars: entering records the car, and leaving
 * the ground pushes a randomly chosen camera onto the camera stack and drives slow motion from the
 * timeScale curve. Each player (two in split screen, otherwise one) has its own Context, indexed
 * by playerCarId, holding state, camera, heights and target. Update moves each context through
 * BeforeJump, Jump, Fall and JumpEnded, and SetState carries out the side effects of each change.
 * Leaving the volume ends any jump in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BarrelCameraVolume : MonoBehaviour
{
  /// <summary>
  /// Cameras to choose from at takeoff; in split screen each one is cloned in Start for the second
  /// player.
  /// </summary>
  public List<Camera> cameras;
  private List<Camera> secondCameras;
  public AnimationCurve timeScale = new AnimationCurve();
  public float switchOffHeight = 1f;
  public CachedSpline switchToTrackSpline;
  /// <summary>
  /// Track index to move the car onto at takeoff; -1 means no switch, and Start replaces it when a
  /// spline is assigned.
  /// </summary>
  public int switchToTrack = -1;
  public bool switchOffSteering;
  private Context[] contexts;

  /// <summary>
  /// The car counts as airborne when fewer than two wheels touch the ground; with no target it
  /// never does.
  /// </summary>
  protected virtual bool isJump(Context ctx)
  {
    if (ctx.target != null)
      return ctx.target.wheelsWithCollision < 2;
    return false;
  }

  /// <summary>
  /// Slow motion runs only while airborne, in the Jump and Fall states.
  /// </summary>
  protected virtual bool isSlowMo(Context ctx)
  {
    if (ctx.state != State.Jump)
      return ctx.state == State.Fall;
    return true;
  }

  private void Start()
  {
    if (Settings.SplitScreen)
    {
      this.contexts = new Context[2]
      {
        new Context()
        {
          state = State.BeforeJump
        },
        new Context()
        {
          state = State.BeforeJump
        }
      };
      this.secondCameras = new List<Camera>();
      foreach (Camera camera in this.cameras)
        this.secondCameras.Add(UnityEngine.Object.Instantiate<GameObject>(camera.gameObject).GetComponent<Camera>());
    }
    else
      this.contexts = new Context[1]
      {
        new Context() { state = State.BeforeJump }
      };
    // Gives a parent that has a BoxCollider a StaticObstacle, unless it already has one.
    if (this.transform.parent && (this.transform.parent.GetComponent<Collider>() as BoxCollider) && this.transform.parent.GetComponent<StaticObstacle>() == null)
      this.transform.parent.gameObject.AddComponent<StaticObstacle>();
    if (this.switchToTrackSpline == null)
      return;
    this.switchToTrack = TrackControl.Instance.FindTrack(this.switchToTrackSpline);
  }

  private void OnTriggerEnter(Collider other)
  {
    CarDragRace component = other.GetComponent<CarDragRace>();
    if (!component || !component.isPlayerCar)
      return;
    // playerCarId indexes contexts directly, so it must be 0, or 1 in split screen.
    Context context = this.contexts[component.playerCarId];
    // Resetting to BeforeJump first pops any camera left over from an earlier pass, before the new
    // target is stored.
    this.SetState(State.BeforeJump, component.playerCarId);
    context.target = component;
  }

  private void OnTriggerExit(Collider other)
  {
    CarDragRace component = other.GetComponent<CarDragRace>();
    if (!component || !component.isPlayerCar)
      return;
    Context context = this.contexts[component.playerCarId];
    if (component == context.target)
    {
      // If the car never took off, no camera was pushed, so none is popped.
      if (context.state != State.BeforeJump)
        this.SetState(State.JumpEnded, component.playerCarId);
      context.target = null;
    }
  }

  protected void CamDeactivated(int i)
  {
    // Called by the camera stack when this context's barrel camera is deactivated, so slow motion
    // is cleared for that player.
    SloMoManager.Reset(this.contexts[i], false);
  }

  private void Update()
  {
    for (int playerId = 0; playerId < this.contexts.Length; ++playerId)
    {
      Context context = this.contexts[playerId];
      if (context.target != null)
      {
        if (context.target.crashed)
          SloMoManager.Reset(context, false);
        // After JumpEnded nothing restarts a jump until the car re-enters the volume, because
        // takeoff is only accepted from BeforeJump.
        if (this.isJump(context) && context.state == State.BeforeJump)
          this.SetState(State.Jump, context.target.playerCarId);
        else if (!this.isJump(context) && context.state != State.BeforeJump)
          this.SetState(State.JumpEnded, playerId);
        else if (context.state == State.Jump)
        {
          float y = context.target.transform.position.y;
          // Tracks the peak height; a drop of 0.3 below it counts as falling, e.g. a peak of 5.0
          // gives Fall once y goes below 4.7.
          if (y > context.maxHeight)
          {
            context.maxHeight = y;
          }
          else if ((double) y < (double) context.maxHeight - 0.300000011920929)
          {
            this.SetState(State.Fall, playerId);
          }
        }
        else if (context.state == State.Fall)
        {
          // The jump ends when the car comes back below takeoff height plus switchOffHeight, e.g.
          // takeoff at 2 with switchOffHeight 1 ends below 3.
          if ((double) context.target.transform.position.y < (double) context.startHeight + (double) this.switchOffHeight)
            this.SetState(State.JumpEnded, playerId);
        }
        // Elapsed time does not advance while the game is paused, and the curve is sampled by time
        // since takeoff.
        if (this.isSlowMo(context) && Time.timeScale > 0f)
        {
          context.barrelElapsed += Time.deltaTime;
          SloMoManager.Set(context, this.timeScale.Evaluate(context.barrelElapsed), false);
        }
        // While the barrel camera is in its virtual state, the player's main camera is turned to
        // face the car.
        if (context.barrelCamera && context.camState.virtualState)
          Race.Instance.MainCameras[playerId].transform.LookAt(context.target.transform.position);
      }
    }
  }

  private void SetState(State newState, int playerId)
  {
    Context context = this.contexts[playerId];
    // Repeating the current state does nothing, so side effects run once per change.
    if (newState == context.state)
      return;
    switch (newState)
    {
      case State.BeforeJump:
        if (context.barrelCamera != null)
        {
          CamerasStack.Pop(context.barrelCamera, playerId);
          context.barrelCamera = null;
          context.camState = null;
          break;
        }
        break;
      case State.Jump:
        if (this.switchOffSteering)
        {
          TrackSteering controller = context.target.GetController<TrackSteering>();
          if (controller)
            controller.enabled = false;
        }
        if (this.switchToTrack >= 0)
          context.target.SetTrackId(this.switchToTrack, null, 0.0f);
        // Takeoff height is both the start height and the first peak, the references used by the
        // Fall and JumpEnded checks.
        context.maxHeight = context.startHeight = context.target.transform.position.y;
        // The second split-screen player takes its own copy of the drawn camera.
        context.barrelCamera = (playerId == 1 ? this.secondCameras : this.cameras)[UnityEngine.Random.Range(0, this.cameras.Count)];
        // The callback captures playerId, so deactivation resets the right player's slow motion.
        context.camState = CamerasStack.Push(context.barrelCamera, playerId, null, new Action(() => this.CamDeactivated(playerId)), false);
        SloMoManager.Set(context, this.timeScale.Evaluate(0.0f), false);
        context.barrelElapsed = 0.0f;
        break;
      case State.JumpEnded:
        if (this.switchOffSteering)
        {
          TrackSteering controller = context.target.GetController<TrackSteering>();
          if (controller)
            controller.enabled = true;
        }
        CamerasStack.Pop(context.barrelCamera, playerId);
        context.barrelCamera = null;
        context.camState = null;
        break;
    }
    // The state is stored only after the side effects, which read the old state's camera.
    context.state = newState;
  }

  /// <summary>
  /// Per-player jump data, kept separate so two split-screen cars can jump independently.
  /// </summary>
  protected class Context
  {
    internal Camera barrelCamera;
    internal CameraVirtualState camState;
    internal float barrelElapsed;
    internal BarrelCameraVolume.State state;
    internal float startHeight;
    internal float maxHeight;
    internal CarDragRace target;
  }

  internal enum State
  {
    BeforeJump,
    Jump,
    Fall,
    JumpEnded,
  }
}
