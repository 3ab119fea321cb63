/*
 * Runs a race's scheduled quick-time events and route rearranges for one car. OnRaceStart queues
 * the actions with the earliest at the end. Each Update then advances the race timer, feeds the
 * current action its elapsed time, pops the next due action and passes camera settings to the
 * registered receiver, while CheckRearrange handles the rearrange list. Input reaches the current
 * action through ActionPerformed, and every change of the current action goes through SwitchTo,
 * which toggles controls, slow motion and the camera. A failed action runs the onMiss listeners.
 */
using UnityEngine;
using System.Collections.Generic;


public class QteManager : CarController {
	[HideInInspector]
	public List<QteAction>		actions;
	[HideInInspector]
	public List<RearrangeInfo>	rearranges;
	public bool					canSkipActions;
	bool						failed;
	List<System.Action>			onMiss					= new List<System.Action>();
	float						timer;
	float						prevCarPos;
	List<QteAction>				queued;
	List<RearrangeInfo>			activeRearranges;
	QteAction					current;
	System.Action<FixedCamera.CamPOIInfo> settingsReceiver;
	System.Func<FixedCamera.CamPOIInfo>		defaultGetter;
	System.Func<RearrangeInfo, RearrangeController.CameraHolder>		rearrangeCamera;
	System.Action				onRearrangeStart;
	System.Action				onRearrangeEnd;
	QteCallbacks				rearrangeActivate;
	QteCamHolder				camholder;
	/// <summary>
	/// Must be set before RRCamera handles a rearrange that has cameras, because RRCamera calls
	/// camholder directly.
	/// </summary>
	internal void InitCamHolder(QteCamHolder camholder) {
		this.camholder = camholder;
	}
	
	public void AddOnMiss(System.Action act) {
		onMiss.Add(act);
	}
	public void RemOnMiss(System.Action act) {
		onMiss.Remove(act);
	}
	
	/// <summary>
	/// Null arguments fall back to the no-op receiver and the default-settings getter;
	/// rearrangeCamera is stored as given, including null.
	/// </summary>
	public void SetCameraListeners(System.Action<FixedCamera.CamPOIInfo> settingsReceiver,
		System.Func<FixedCamera.CamPOIInfo> defaultGetter,
		System.Func<RearrangeInfo, RearrangeController.CameraHolder> rearrangeCamera) {
		this.defaultGetter = (defaultGetter != null) ? defaultGetter : this.SettingsDefault;
		this.settingsReceiver = (settingsReceiver != null) ? settingsReceiver : this.OnCameraDummy;
		this.rearrangeCamera = rearrangeCamera;
	}
	
	public void SetRearrangeListeners(System.Action onOn, System.Action onOff) {
		onRearrangeStart = (onOn != null) ? onOn : this.Dummy;
		onRearrangeEnd = (onOff != null) ? onOff : this.Dummy;
	}
	
	public bool InAction {
		get {return current != null;}
	}
	
	public QteAction Action {
		get {return current;}
	}
	
	void OnCameraDummy(FixedCamera.CamPOIInfo inf) {
	}
	FixedCamera.CamPOIInfo SettingsDefault() {
		return new FixedCamera.CamPOIInfo();
	}
	
	void Dummy() {
	}
	
	/// <summary>
	/// Reloads the single shared camholder, so a second call replaces the camera list set up by the
	/// first.
	/// </summary>
	internal RearrangeController.CameraHolder RRCamera(RearrangeInfo r) {
		if(r.cams.Count == 0)
			return null;
		camholder.Setup(r.cams);
		return camholder;
	}
	
	/// <summary>
	/// The listeners start as no-ops so that Update and SwitchTo can call them before any
	/// Set...Listeners call. ActivateRearrange is added as a finish listener, so rearrange actions
	/// started with rearrangeActivate mark their route change on success.
	/// </summary>
	void Awake() {
		rearrangeActivate = this.GetOrCreate<QteCallbacks>();
		rearrangeActivate.onFinish = ActivateRearrange;
		settingsReceiver = this.OnCameraDummy;
		defaultGetter = this.SettingsDefault;
		onRearrangeStart = onRearrangeEnd = this.Dummy;
	}
	
	public override void OnRaceStart() {
		base.OnRaceStart();
		timer = 0;
		failed = false;
		prevCarPos = car.obstacle.Position();
		queued = new List<QteAction>(actions);
		// The comparison truncates (b.from - a.from)*10 to an int, which sorts by descending from
		// so Update can pop the earliest action from the end. Starts less than 0.1 s apart compare
		// as equal: 2.00 and 2.05 give (int)0.5 = 0, so their order is not fixed.
		queued.Sort((a, b) => (int)((b.from-a.from)*10));
		// Actions popped later in Update are not started again, so this loop is where their timers
		// reset and their OnStart callbacks fire. combineWithNext links queued[i] to queued[i-1],
		// the action scheduled after it.
		for(int i = queued.Count - 1; i >= 0; --i) {
			queued[i].Start(null,
				((i > 0) && queued[i].combineWithNext) ? queued[i-1] : null,
				(queued[i].RearrangeAction()) ? rearrangeActivate : null);
		}
		
		activeRearranges = new List<RearrangeInfo>(rearranges);
		if(!canSkipActions)
			onMiss.Add(OnMiss);
	}
	
	/// <summary>
	/// Clearing queued drops every later action, and failed makes Update return at once, which also
	/// stops the rearrange checks.
	/// </summary>
	void OnMiss() {
		if(!canSkipActions) {
			failed = true;
			queued.Clear();
		}
	}
	
	/// <summary>
	/// A lower priority is ignored. An equal or higher priority fails the running action first,
	/// which fires onMiss. If that failure sets failed, SwitchTo clears current, so the new action
	/// never becomes current.
	/// </summary>
	public void Activate(QteAction action, Collider actor) {
		if(current != null) {
			if(action.priority < current.priority)
				return;
			ProcessActionResult(QteAction.State.Fail);
		}
		action.Start(actor, null, action.RearrangeAction() ? rearrangeActivate : null);
		SwitchTo(action);
	}
	
	public void UpdateRearrangeRefPos(float carPos) {
		prevCarPos = carPos;
	}
	
	void Update() {
		if(failed)
			return;
		
		float dt = Time.deltaTime;
		timer += dt;
		if(current != null) {
			ProcessActionResult(current.Update(dt));
		}
		QteAction next = current;
		if(queued.Count > 0) {
			// theorytime lets an action's camera switch before the action itself. Camera settings
			// go out on the frame whose timer crosses it, as long as the action is still queued.
			// For example, an action at 5 with cameraDelay -1 sends its camera on the frame
			// crossing 4.
			float theorytime = queued[queued.Count-1].from + queued[queued.Count-1].camera.cameraDelay;
			// At most one action is popped per frame, and it replaces any running action without
			// reporting a result for that action.
			if(queued[queued.Count-1].from < timer) {
				next = queued[queued.Count-1];
				queued.RemoveAt(queued.Count-1);
			}
			else if(((timer - dt) < theorytime) && (theorytime <= timer)) {
				var action = queued[queued.Count-1];
				settingsReceiver(new FixedCamera.CamPOIInfo(action.camera.ppParams,
					action.camera.heightOffset, 0, action.CameraPoi,
					action.camera.switchTimeIn, 0f, car.transform));
			}
		}
		SwitchTo(next);
		
		// When CheckRearrange returns true the rearrange-start listener runs. prevCarPos is passed
		// by reference so the call can update it.
		if(this.CheckRearrange<RearrangeInfo>(ref activeRearranges,
			RearrangeInfo.RI2Route,
			RearrangeInfo.RI2State,
			ref prevCarPos,
			car.obstacle.Position(),
			track,
			RearrangeInfo.RI2TimeScale,
			rearrangeCamera,
			onRearrangeEnd)) {
			onRearrangeStart();
		}
	}
	
	/// <summary>
	/// Only the first rearrange with a matching route change is marked; failures and actions
	/// without a routeChange leave the list unchanged.
	/// </summary>
	public void ActivateRearrange(QteAction action, bool state, float progress) {
		if(state && (action.routeChange != null)) {
			foreach(var item in activeRearranges) {
				if(item.rearrange == action.routeChange) {
					item.activated = true;
					break;
				}
			}
		}
	}
	
	public void ActionPerformed(Race.Controls control, bool isPressed, float pressure) {
		if(current != null) {
			ProcessActionResult(current.ProcessPress(control, isPressed, pressure));
		}
	}
	
	void ProcessActionResult(QteAction.State result) {
		switch(result) {
			case QteAction.State.Active:
				break;
			case QteAction.State.Success:
				SwitchTo(null);
				break;
			case QteAction.State.Fail:
				foreach(var act in onMiss)
					act();
				SwitchTo(null);
				break;
		}
	}
	
	/// <summary>
	/// Clears only the current action. Unlike SwitchTo, it sends no camera settings and does not
	/// run onMiss.
	/// </summary>
	public void ResetAction(QteAction action = null) {
		action = (action == null) ? current : action;
		if((action == current) && (action != null)) {
			Race.Instance.ControlsActivate(action.controls, false);
			SloMoManager.Reset(this);
			current = null;
		}
	}
	
	/// <summary>
	/// Settings start from the default getter. Leaving an action sets switchTimeOut and a delay
	/// until that action's end plus cameraDelay; to 8, cameraDelay 0.5 and timer 7 give a delay of
	/// 1.5. An incoming action with a POI overrides the settings but keeps that delay.
	/// </summary>
	void SwitchTo(QteAction next) {
		FixedCamera.CamPOIInfo inf = defaultGetter();
		QteAction checkFor = null;
		if(current != next) {
			if(current != null) {
				inf.duration = current.camera.switchTimeOut;
				inf.delay = (current.to + current.camera.cameraDelay) - timer;
			}
			if((next != null) && (next.CameraPoi != null)) {
				inf = new FixedCamera.CamPOIInfo(next.camera.ppParams,
					next.camera.heightOffset, 0, next.CameraPoi,
					next.camera.switchTimeIn, inf.delay, car.transform);
			}
			
			if(current != null)
				Race.Instance.ControlsActivate(current.controls, false);
			if(!failed) {
				if(next != null) {
					Race.Instance.ControlsActivate(next.controls, true);
					SloMoManager.Set(this, next.timeScale);
					current = next;
				}
				else {
					// current is non-null here because it differs from the null next. If it
					// chained to an action with a POI, that camera is shown at once with zero
					// delay, replacing the outgoing settings.
					checkFor = current.Next;
					SloMoManager.Reset(this);
					current = next;
					if((checkFor != null) && (checkFor.CameraPoi != null)) {
						inf = new FixedCamera.CamPOIInfo(checkFor.camera.ppParams,
							checkFor.camera.heightOffset, 0, checkFor.CameraPoi,
							checkFor.camera.switchTimeIn, 0f, car.transform);
					}
				}
			}
			else {
				// Once failed, no action becomes current; the outgoing controls were already
				// switched off above.
				SloMoManager.Reset(this);
				current = null;
			}
			
			settingsReceiver(inf);
		}
		
		
	}
	
	/// <summary>
	/// Plays a rearrange's cameras in list order. Setup reverses a copy so setNextCam can take from
	/// the end, and it selects the first camera without pushing it. When a camera's duration runs
	/// out, the next one replaces it on CamerasStack. With cams A at 2 s and B at 3 s, B takes over
	/// after 2 s and then stays. The point of interest is the midpoint of t1 and t2.
	/// </summary>
	internal class QteCamHolder : RearrangeController.CameraHolder {
		Transform t1;
		Transform t2;
		List<RearrangeInfo.RearrangeCamera> cams;
		float duration;
		
		public QteCamHolder(Transform t1, Transform t2) {
			this.t1 = t1;
			this.t2 = t2;
		}
		
		void setNextCam(bool activate) {
			if(cams.Count < 1)
				return;
			
			var next = cams[cams.Count - 1];
			
			if(camera) {
				CamerasStack.Pop(camera);
				camState = null;
			}
			
			camera = next.cam;
			if(activate)
				camState = CamerasStack.Push(camera);
			duration = next.duration;
			
			cams.RemoveAt(cams.Count-1);
		}
		
		internal void Setup(List<RearrangeInfo.RearrangeCamera> cams) {
			this.cams = new List<RearrangeInfo.RearrangeCamera>(cams);
			this.cams.Reverse();
			
			setNextCam(false);
		}
		
		public override void Update(float dt) {
			if(duration > 0.0f) {
				duration -= dt;
				if(duration <= 0.0f)
					setNextCam(true);
			}
			base.Update(dt);
		}
		
		public override Vector3 Poi() {
			return (t1.position + t2.position)*0.5f;
		}
	}
}
