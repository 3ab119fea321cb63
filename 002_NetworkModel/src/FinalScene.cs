/*
 * Scripted end of a boss race. OnRaceStart hooks two StagesManager events and resolves the camera
 * and the boss by name. Whichever event arrives first sets activated, and the other is refused
 * until the sequence ends. Each handler moves both cars with RearrangeController to points ahead
 * on the track splines and stops their throttle and steering. The player's onFinish callback sets
 * brakes, stops listed traffic agents and, after the settings' delay, FinishRace passes the event
 * back to StagesManager and clears activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dependency;
using UnityEngine;

public class FinalScene : CarController
{
	[Serializable]
	public class SceneSettings
	{
		public AnimationCurve timeScaleAnimation;
		public float bossWay = 50f;
		public float playerAddWay = 5f;
		public float timeScale = 0.2f;
		public float playerCurve1 = 1f;
		public float playerCurve2 = 0.2f;
		public float delayBeforeScreen = 2f;
		public float forwardOffset = 10f;
		public float forwardOffsetLast = 3f;
		public float cameraHeight;
		public float moveAfter = 0.3f;
		public float moveDuration = 0.3f;

		public List<Transform> stopAgents;
	}

	/// <summary>
	/// Name used to resolve the boss car in OnRaceStart.
	/// </summary>
	public string opponentName = "opponent1";

	protected float timer;
	public SceneSettings winSettings;
	public SceneSettings loseSettings;
	protected CarDragRace boss;
	/// <summary>
	/// None means no ending sequence is running; both handlers check it.
	/// </summary>
	protected StageBase.StageEvent activated;
	protected List<Transform> stopAgents;
	protected RearrangeController rearrange;

	protected FixedCamera camera2setup;

	public override void OnRaceStart()
	{
		base.OnRaceStart();
		activated = StageBase.StageEvent.None;
		StagesManager.SetupProcessor(BossDefeated, StageBase.StageEvent.BossDefeated);
		StagesManager.SetupProcessor(BossWin, StageBase.StageEvent.BossGone);

		camera2setup = FixedCamera.holder.Resolve(this.carName);
		boss = CarDragRace.holder.Resolve(opponentName);
	}

	/// <summary>
	/// Slows movement as progress nears 1: progress 0 gives 1.05×, 0.75 gives 0.55× and 1 gives
	/// 0.05×.
	/// </summary>
	protected float SpeedCorrector(float original, float progress)
	{
		return original * (Mathf.Sqrt(1 - progress) + 0.05f);
	}

	/// <summary>
	/// Maps progress 0 to 0.01 and 0.9 to 1.0, rising quadratically.
	/// </summary>
	protected float BrakeProgress(float progress)
	{
		return (progress + 0.1f) * (progress + 0.1f);
	}

	protected bool BossDefeated(CarDragRace a, StageBase.StageEvent sevent)
	{
		if (activated != StageBase.StageEvent.None)
			return false;

		DoDefeat(car, boss);
		activated = sevent;

		return true;
	}
	
	/// <summary>
	/// Takes every distance and timing from winSettings. The boss target is bossWay ahead along its
	/// spline: dividing by spline length turns metres into a spline parameter, and DirectionMul
	/// gives the travel direction. The player goes playerAddWay further, heading fwdBoss plus twice
	/// its sideways perpendicular, about 63° off the boss's line for a horizontal unit fwdBoss.
	/// toRight picks the side.
	/// </summary>
	protected void DoDefeat(CarDragRace player, CarDragRace boss, bool setupCam = true)
	{
		DisableHealth();

		CachedSpline s1 = track.Track(boss.desiredTrack.trackId);

		bool toRight = Vector3.Cross(player.transform.position - boss.transform.position, player.transform.forward).y < 0f;

		Vector3 fwdBoss, p1Boss;

		s1.GetPositionOnSpline(boss.obstacle.Position() + winSettings.bossWay / s1.Length * track.DirectionMul, out p1Boss, out fwdBoss);
		boss.GetOrCreate<RearrangeController>().Activate(boss, p1Boss, fwdBoss, 0f, 0.5f, 1f, speedCorrector:SpeedCorrector, progress2Brakes: BrakeProgress);

		Vector3 p2 = s1.GetPositionOnSpline(boss.obstacle.Position()  + (winSettings.bossWay + winSettings.playerAddWay) / s1.Length * track.DirectionMul);
		Vector3 posSpeed = (fwdBoss + ((toRight ? 1 : -1) * 2) * Vector3.Cross(fwdBoss, Vector3.up)).normalized;
		
		// The player's target is moved one unit back along that heading.
		p2 -= posSpeed * 1f;

		rearrange = player.GetOrCreate<RearrangeController>();
		rearrange.Activate(player, p2, posSpeed,
		                   winSettings.playerCurve1, winSettings.playerCurve2, winSettings.timeScale, speedCorrector: SpeedCorrector, 
			onFinish: OnRearrangeFinish, progress2Brakes: BrakeProgress, timeScaleCurve: winSettings.timeScaleAnimation);

		if (setupCam)
			camera2setup.SetSecondPOI(new FixedCamera.CamPOIInfo(null, heightOffset: winSettings.cameraHeight, distanceOffset: winSettings.forwardOffset, 
			                                                     secPoi: boss.transform, duration: winSettings.moveDuration));

		player.carX.accelerate = 0f;
		boss.carX.accelerate = 0f;
		DisableSteering(boss);
		DisableSteering(player);

		// The delay and agent list are saved for OnRearrangeFinish and FinishRace.
		timer = winSettings.delayBeforeScreen;
		stopAgents = winSettings.stopAgents;

	}

	/// <summary>
	/// Switches off the car's TrackSteering object if the car has one.
	/// </summary>
	private void DisableSteering(CarDragRace cc)
	{
		TrackSteering ts = cc.GetController<TrackSteering>();
		if (ts)
			ts.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the boss health object when one can be resolved.
	/// </summary>
	private void DisableHealth()
	{
		BossHealth bh = this.ResolveType<BossHealth>(string.Empty, true);
		if (bh != null)
			bh.gameObject.SetActive(false);
	}

	/// <summary>
	/// p1 and t1 lie at parameter pos on s1; p2 and t2 are what s2 returns for the world point p1.
	/// </summary>
	protected void GetPositions(CachedSpline s1, CachedSpline s2, float pos, 
		out Vector3 p1, out Vector3 t1, 
		out Vector3 p2, out Vector3 t2)
	{
		s1.GetPositionOnSpline(pos, out p1, out t1);
		float tmpPos;

		s2.GetPositionOnSpline(p1, out tmpPos, out p2, out t2);
	}
	#region WIN
	/// <summary>
	/// Takes every value from loseSettings. The boss is placed midway between its own lane and the
	/// player's lane, bossWay ahead. The player moves playerAddWay ahead on its own spline under a
	/// FinalCam camera. Afterwards the boss is switched onto the player's track.
	/// </summary>
	protected bool BossWin(CarDragRace a, StageBase.StageEvent sevent)
	{
		if (activated != StageBase.StageEvent.None)
			return false;

		DisableHealth();

		var player = car;

		CachedSpline s1 = track.Track(boss.desiredTrack.trackId);
		CachedSpline s2 = track.Track(player.desiredTrack.trackId);

		Vector3 p1, p2, t1, t2;
		float pos = boss.obstacle.Position() + loseSettings.bossWay / s1.Length * track.DirectionMul;

		GetPositions(s1, s2, pos, out p1, out t1, out p2, out t2);

		rearrange = boss.GetOrCreate<RearrangeController>();
		rearrange.Activate(boss, (p1 + p2) * 0.5f, t1, 
			loseSettings.playerCurve1, loseSettings.playerCurve2);

		Vector3 pp1, pp2, pt1, pt2;
		pos = car.obstacle.Position() + loseSettings.playerAddWay / s2.Length * track.DirectionMul;

		GetPositions(s2, s1, pos, out pp1, out pt1, out pp2, out pt2); 

		// The heading is bent a tenth of the lane offset toward the boss's lane before
		// normalising.
		Vector3 playerForward = (pt1 + (pp2 - pp1) * 0.1f).normalized;
		Vector3 playerPos = pp1;

		player.GetOrCreate<RearrangeController>().Activate(player, playerPos, playerForward, loseSettings.playerCurve1, loseSettings.playerCurve2, loseSettings.timeScale, camHolder: 
			new FinalCam(loseSettings, transform, car, camera2setup), speedCorrector: SpeedCorrector, onFinish:OnRearrangeFinish, progress2Brakes:BrakeProgress, timeScaleCurve: loseSettings.timeScaleAnimation);

		player.carX.accelerate = 0f;
		player.GetController<TrackSteering>().gameObject.SetActive(false);
		player.GetController<Pursuit>().gameObject.SetActive(false);

		boss.SetTrackId(player.desiredTrack.trackId, null);
		activated = sevent;

		timer = loseSettings.delayBeforeScreen;
		stopAgents = loseSettings.stopAgents;

		return true;
	}
	#endregion

	/// <summary>
	/// Only the player's RearrangeController gets this callback. After a defeat both cars brake
	/// fully; otherwise brakes are released. Each listed agent's parent TrafficAgent is forced to
	/// stop.
	/// </summary>
	protected void OnRearrangeFinish()
	{
		if (activated == StageBase.StageEvent.BossDefeated)
		{	
			car.carX.brake = 1f;
			boss.carX.brake = 1f;
		}
		else
		{
			car.carX.brake = 0f;
			boss.carX.brake = 0f;
		}

		if (activated != StageBase.StageEvent.None)
		{
			if (stopAgents !=null)
			{
				foreach (var s in stopAgents)
				{
					if (s != null)
					{
						var ta = s.parent.gameObject.GetComponent<TrafficAgent>();
						if (ta != null)
						{
							ta.forceStop = true;
						}
					}
				}
			}
			StartCoroutine(FinishRace(timer));
		}
	}

	/// <summary>
	/// Clearing activated after the event is forwarded lets a new ending start.
	/// </summary>
	protected IEnumerator FinishRace(float time)
	{
		yield return new WaitForSeconds(time);
		StagesManager.ProcessEvent(activated);
		activated = StageBase.StageEvent.None;
	}

	/// <summary>
	/// Camera used during the lose sequence. Start places it forwardOffset ahead of the car. Update
	/// waits moveAfter seconds, then glides to forwardOffsetLast over moveDuration and stays in
	/// Last, where Update does nothing.
	/// </summary>
	public class FinalCam : RearrangeController.CameraHolder
	{
		enum State
		{ Wait, Move, Last }

		FinalScene.SceneSettings settings;

		Transform transform;
		CarDragRace car;
		State state;
		float stateTimer;
		float moveTime;

		Vector3 startPos, fwd;

		FixedCamera camera2setup;

		public FinalCam(FinalScene.SceneSettings settings, Transform transform, CarDragRace car, FixedCamera camera2setup)
		{
			this.camera2setup = camera2setup;
			this.settings = settings;
			this.transform = transform;
			this.car = car;
		}

		/// <summary>
		/// fwd is captured once in SetupCamera, so the offset direction stays fixed while the car's
		/// position is followed.
		/// </summary>
		Vector3 Position(float forwardOffset)
		{
			return car.transform.position + settings.cameraHeight * Vector3.up + forwardOffset * fwd; 
		}

		void SetupCamera()
		{
			fwd = car.transform.forward;
			transform.position = Position(settings.forwardOffset);
			// This object's transform is set as the primary point of interest, with the car as the
			// second.
			camera2setup.SetSecondPOI(new FixedCamera.CamPOIInfo(null, heightOffset: 0f, distanceOffset: 0f, secPoi: car.transform, duration: 0f, primaryPoi: transform));

			stateTimer = settings.moveAfter;
			state = State.Wait;
		}

		public override void Start(int playerCarId)
		{
			SetupCamera();
		}

		public override void Stop(int playerCarId)
		{
			
		}

		public override void Update(float dt)
		{
			switch (state)
			{
				case State.Wait:
					stateTimer -= dt;
					if (stateTimer < 0f)
					{
						state = State.Move;
						stateTimer = 0f;
						startPos = transform.position;
					}
					break;
				case State.Move:
					moveTime += dt;
					// For example, with moveDuration 0.3, after 0.15 s of moving the camera is
					// halfway between its start and the final offset point.
					transform.position = Vector3.Lerp(startPos, Position(settings.forwardOffsetLast), Mathf.Clamp(moveTime/settings.moveDuration, 0f, 1f));
					if (moveTime > settings.moveDuration)
					{
						state = State.Last;
					}
					break;
			}
		}
	}
}
