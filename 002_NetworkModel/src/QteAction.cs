/*
 * Describes one quick-time event and tracks its timing. A manager calls Start to reset the timers
 * and notify the callbacks, then calls Update each frame and ProcessPress on each input; both
 * return Active until the action ends, and each ending goes through Finish, which reports the
 * state and progress to the callbacks. Simple actions succeed on their first listed control and
 * fail on timeout. The other modes succeed on timeout. Repeat fails when presses come too slowly,
 * LongPress succeeds once its press timer passes longPressureTime, and entering finishVolume
 * succeeds at once.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QteAction : TableItem {
	/// <summary>
	/// One repeat phase. Start reads only the first entry's firstPressIn and frequency and sums
	/// every entry's duration; ProcessPress reads the frequency of the entry at itemIdx.
	/// </summary>
	[System.Serializable]
	public class RepeatInfo {
		public float firstPressIn;
		public float duration;
		public float frequency;
	}
	
	public enum Mode {
		Simple,
		Dummy,
		Repeat,
		LongPress
	}
	public enum State {
		Fail,
		Active,
		Success
	}
	[System.Serializable]
	public class CameraSettings {
		public float					cameraDelay;
		public float					switchTimeIn;
		public float					switchTimeOut;
		public float					heightOffset;
		public PostProcessorParams		ppParams;
		internal Transform		poi;
		
		public CameraSettings() {
		}
		/// <summary>
		/// Copy constructor; poi refers to the same Transform as src's.
		/// </summary>
		public CameraSettings(CameraSettings src) {
			this.cameraDelay = src.cameraDelay;
			this.switchTimeIn = src.switchTimeIn;
			this.switchTimeOut = src.switchTimeOut;
			this.heightOffset = src.heightOffset;
			this.poi = src.poi;
			this.ppParams = src.ppParams;
		}
	}
	
	public Mode				mode;
	public float			time;
	public float			duration;
	public float			gapValue;
	public float			gapTime;
	public int				priority;
	public State			onFail;
	public CameraPOI		generatedPoi;
	public CameraSettings	camera;
	public List<Race.Controls>	controls;
	public RouteChange			routeChange;
	public QteCallbacks	callback;
	public bool				combineWithNext;
	public List<RepeatInfo> repeatInfo;
	public float			longPressureTime;
	public float			timeScale				= 1f;
	public Collider			finishVolume;
	
	
	public QteAction() {
		camera = new CameraSettings();
		controls = new List<Race.Controls>();
	}
	
	/// <summary>
	/// camera, controls and repeatInfo get new containers, but the RepeatInfo items, generatedPoi,
	/// routeChange, callback and finishVolume are shared with src. The actor, next and the timers
	/// stay at their defaults until Start.
	/// </summary>
	public QteAction(QteAction src) {
		mode = src.mode;
		time = src.time;
		duration = src.duration;
		gapValue = src.gapValue;
		gapTime = src.gapTime;
		generatedPoi = src.generatedPoi;
		camera = new CameraSettings(src.camera);
		controls = new List<Race.Controls>(src.controls);
		timeScale = src.timeScale;
		combineWithNext = src.combineWithNext;
		routeChange = src.routeChange;
		priority = src.priority;
		callback = src.callback;
		repeatInfo = (src.repeatInfo != null) ? new List<RepeatInfo>(src.repeatInfo) : new List<RepeatInfo>();
		finishVolume = src.finishVolume;
		longPressureTime = src.longPressureTime;
		onFail = src.onFail;
	}
	
	public Collider			Actor {
		get {return actor;}
	}
	
	public QteAction		Next {
		get {return next;}
	}
	
	public float			StartedAt {
		get {return startedAt;}
	}
	
	public float			UntilEnd {
		// Wall-clock seconds left. With startedAt 10, duration 3 and Time.time 12 the result is 1;
		// it becomes negative after the end.
		get {return (startedAt + duration) - Time.time;}
	}
	
	private State Finish(State s, float progress) {
		if(callback != null)
			callback.OnFinish(this, s, progress);
		return s;
	}
	
	public bool RearrangeAction() {
		return (controls.Count >= 1) && (controls[0] == Race.Controls.REARRANGE);
	}
	
	public void Start(Collider actor, QteAction next = null, QteCallbacks forced = null) {
		this.actor = actor;
		this.next = next;
		startedAt = Time.time;
		timer = 0;
		pressTimer = 0;
		// A non-null forced overwrites the callback field, so it also stays in effect for later
		// runs.
		if(forced != null)
			callback = forced;
		if(callback != null)
			callback.OnStart(this);
		if(mode == Mode.Repeat) {
			itemIdx = 0;
			// repeatInfo must not be empty here. The first deadline is the larger of firstPressIn
			// and one press period: firstPressIn 0.5 and frequency 4 give max(0.5, 0.25) = 0.5 s.
			timeToAction = Mathf.Max(repeatInfo[0].firstPressIn, 1f/repeatInfo[0].frequency);
			// In Repeat mode the configured duration is replaced by the sum of the phase
			// durations, which also moves to and UntilEnd.
			duration = 0;
			foreach(var ri in repeatInfo)
				duration += ri.duration;
		}
		finishedByVolume = false;
		// OnActorVolume stays registered on the actor until the actor touches finishVolume.
		if(finishVolume != null)
			actor.SetupTriggerReaction(OnActorVolume);
	}
	
	void OnActorVolume(Collider collider) {
		if(collider == finishVolume) {
			actor.UnsetupTriggerReaction(OnActorVolume);
			finishedByVolume = true;
		}
	}
	
	/// <summary>
	/// The order of checks decides the result. Reaching the volume beats everything, then the mode
	/// checks run, then the overall timeout. Example: in Repeat mode with timeToAction 0.5, going
	/// 0.6 s without a press fails with progress timer/duration.
	/// </summary>
	public State Update(float elapsed) {
		if(finishedByVolume)
			return Finish(State.Success, 1f);
		
		timer += elapsed;
		pressTimer += elapsed;
		switch(mode) {
			case Mode.Repeat:
				if(pressTimer > timeToAction)
					return Finish(State.Fail, timer/duration);
				break;
			case Mode.LongPress:
				if(pressTimer > longPressureTime)
					return Finish(State.Success, 1f);
				break;
		}
		
		// Running out of time is a failure only for Simple; Dummy, Repeat and LongPress treat
		// surviving the full duration as success.
		if(timer > duration)
			return Finish((mode != Mode.Simple) ? State.Success : State.Fail, 1f);
		return State.Active;
	}
	
	/// <summary>
	/// isPressed and pressure are ignored. Simple compares only controls[0], so other listed
	/// controls never succeed, and LongPress ignores presses entirely.
	/// </summary>
	public State ProcessPress(Race.Controls control, bool isPressed, float pressure) {
		switch(mode) {
			case Mode.Simple:
				if((controls.Count > 0) && (controls[0] == control))
					return Finish(State.Success, 1f);
				break;
			case Mode.Repeat:
				pressTimer = 0;
				// A Repeat press restarts the wait and sets the next deadline to one period;
				// frequency 4 gives 0.25 s.
				timeToAction = 1f/repeatInfo[itemIdx].frequency;
				break;
			case Mode.LongPress:
				break;
		}
		return State.Active;
	}
	
	/// <summary>
	/// from and to bound the scheduled window in race time; to uses the current duration, which
	/// Start recomputes in Repeat mode.
	/// </summary>
	internal float			from {
		get {return time;}
	}
	internal float			to {
		get {return time + duration;}
	}
	internal Transform		CameraPoi {
		get {return (generatedPoi != null) ? generatedPoi.transform : null;}
	}
	
	QteAction				next;
	float					timer, pressTimer, startedAt;
	Collider				actor;
	int						itemIdx;
	float					timeToAction;
	bool					finishedByVolume;
}
