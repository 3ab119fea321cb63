/*
 * AI driver for drag races. Each fixed step it advances its own race clock, cranks the engine in
 * test races, fires nitro once a chosen gear and rpm are reached, and shifts up when rpm enters
 * the green zone below optimal, except close to the finish. CheckFinished runs every step while
 * racing: it records track progress before and after the line, split times at intermediate
 * distances and finish speed and acceleration. Finished then uses these to interpolate the exact
 * crossing time. Init must run first: InitBase derives the shift coefficient, the nitro gear and
 * the nitro count, and the driver is registered under car.driverName until it is disabled,
 * destroyed, reset or finishes outside test races.
 */
using System.Collections.Generic;
using CarX;
using UnityEngine;

using dependency;

public class AiDrag: CarController 
{
	/// <summary>
	/// Distance to finish, as returned by track.DistanceToFinish, inside which up-shifts are
	/// suppressed.
	/// </summary>
	const float NearFinishDistance = 40f;

	[SerializeField] private bool _nitro = true;
	[SerializeField] private AlternativeFinish _finish;
	/// <summary>
	/// Used as the shift coefficient outside test races; it is copied into _gearSwitchCoeff only by
	/// InitGearSwitch.
	/// </summary>
	[SerializeField] private float _gearCoeff = 1f;
	
	/// <summary>
	/// Fraction of optimal rpm below which a down-shift happens when enableGearDown is set.
	/// </summary>
	private float _gearDownRpmFactor = 0.6f;
	private CarRpmInterpolator _carRpm;
	/// <summary>
	/// After InitNitroGear this is a plain gear number; an override value may carry a SwitchState
	/// in its tens digit, which is split off there.
	/// </summary>
	private int _nitroGear = 2;
	
	private float _progressBefore; // progress on track (0..1) before the finish line
	private float _progressAfter; // [optional] ..and after finish line
	private bool _finished;
	/// <summary>
	/// Only used in test races, where nitro is switched off by this class's own timer instead of by
	/// ApplyNitro's duration.
	/// </summary>
	private float _elapsedNitro;
	/// <summary>
	/// Remaining nitro charges, loaded from CarUpgradeData.nitroCount in InitBase.
	/// </summary>
	private int _nitroCount;
	private CarUpgradeData _carUpgradeData;
	
	/// <summary>
	/// One split time per entry of Opponents.Distance.Lengths; zero means not reached yet. Index 0
	/// is never written by CheckFinished because its loop starts at 1.
	/// </summary>
	private float[] _raceTimes = new float[Opponents.Distance.Lengths.Length];
	/// <summary>
	/// Advanced by every FixedUpdateImpl, but reset in OnRaceStart only when registerStats is set.
	/// </summary>
	private float _raceTime;

	public bool enableGearDown;

	/// <summary>
	/// Scales the green zone width in the up-shift test, so a larger value shifts earlier.
	/// </summary>
	private float _gearSwitchCoeff = 1f;

	public List<KeyValuePair<float, float>> speedByTime = new List<KeyValuePair<float, float>>();

	/// <summary>
	/// Writing this after InitBase has no effect on shifting until InitGearSwitch runs again.
	/// </summary>
	public float GearSwitchInitialCoeff
	{
		get    { return _gearCoeff; }
		set	   { _gearCoeff = value; }
	}
	
	public float GearSwitchCoeff
	{
		get    { return _gearSwitchCoeff; }
		set	   { _gearSwitchCoeff = value;}
	}
	
	/// <summary>
	/// X component of carX.velocity on the last step before progress reached 1, then the value at
	/// the moment of Finished.
	/// </summary>
	public double FinishSpeed
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Finite difference of FinishSpeed over one fixed step; Finished clamps it to zero or above.
	/// </summary>
	public double FinishAccel
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Difference of FinishAccel over one fixed step, set only in Finished and clamped to zero or
	/// below.
	/// </summary>
	public double FinishAccel2
	{
		get;
		private set;
	}
	
	public float[] RaceTimes
	{
		get {return _raceTimes;}
	}

	/// <summary>
	/// Test races take the coefficient from the opponents view; every other race uses the
	/// serialized _gearCoeff.
	/// </summary>
	void InitGearSwitch()
	{
		_gearSwitchCoeff = 1f;
		if (Race.IsTestRace())
		{
			_gearSwitchCoeff = RaceLite.OpponentsView.GearSwitchCoeff();
		}
		else 			
		{ 
			_gearSwitchCoeff = _gearCoeff;
		}
	}

	private int _distance;
	private SwitchState nitroSwitch;

	private bool switchInited = false;
	private float rpmBound;
	
	/// <summary>
	/// Indexed by SwitchState: the fraction of the way from the current rpm to optimal rpm that
	/// sets the nitro rpm bound.
	/// </summary>
	static float[] RpmCoeff = new []{0f, 0.3f, 0.5f, 0.7f};
	public enum SwitchState
	{ 
		AtStart = 0,
		After03 = 1,
		After05 = 2,
		After07 = 3
	}
	
	/// <summary>
	/// Packs a switch state into the tens digit, e.g. gear 3 with After05 gives 23, the same layout
	/// InitNitroGear decodes.
	/// </summary>
	public static int ToExtGear(int gear, SwitchState state)
	{
		return gear + (int)state * 10;
	}
    
	/// <summary>
	/// Sets _distance, used by CheckFinished for split times, then picks the nitro gear. Custom
	/// races use the level's dragDistance for the gear table even though _distance comes from track
	/// length. For example, a 1000 m track gives 1000 / 1609.344 ≈ 0.62 miles, so mile_1_2 and gear
	/// 3.
	/// </summary>
	void InitNitroGear()
	{
		if (Race.IsTestRace())
			_distance = RaceLite.OpponentsView.Distance;
		else if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag)
		{
			_distance = (int)Settings.Instance.levelData.dragDistance;
		}
		else
		{
			const float milesInMeters = 1609.344f;
			// Race length is converted to miles and bucketed: 1 mile or more is mile_1, 0.5 mile_1_2,
			// 0.25 mile_1_4; shorter tracks leave _distance unchanged.
			float dist = Mathf.Round(track.GetRaceLength())/milesInMeters;
			if (dist >=1f)
				_distance = (int)LevelData.DragDistance.mile_1;
			else if (dist >=0.5)
				_distance = (int)LevelData.DragDistance.mile_1_2;
			else if (dist >=0.25)
				_distance = (int)LevelData.DragDistance.mile_1_4;
		}
		// The table values are all below 10, so nitroSwitch stays AtStart unless the test-race
		// override carries a tens digit.
		int dragDistance;
		if (!Race.IsTestRace() &&
		    Settings.Instance.levelData.raceType == LevelData.RaceType.Custom)
			dragDistance = (int)Settings.Instance.levelData.dragDistance;
		else
			dragDistance = _distance;
		switch ((LevelData.DragDistance)dragDistance)
		{
		case LevelData.DragDistance.mile_1_4:
			_nitroGear = 2;
			break;
		case LevelData.DragDistance.mile_1_2:
			_nitroGear = 3;
			break;
		case LevelData.DragDistance.mile_1:
			_nitroGear = 5;
			break;
		default:
			_nitroGear = 4;
			break;
		}

		// A test-race override such as 23 decodes below to nitroSwitch After05 and _nitroGear 3.
		if (Race.IsTestRace() && RaceLite.OpponentsView.NitroGear() > 0)
			_nitroGear = RaceLite.OpponentsView.NitroGear();
		
		nitroSwitch = (SwitchState)(_nitroGear / 10);
		_nitroGear %= 10;
	}
	
	bool IsFinishNear()
	{
		float distToFinish = track.DistanceToFinish(car.obstacle);
		return (distToFinish < NearFinishDistance);
	}
	
	/// <summary>
	/// Fires only with charges left, a positive nitro gear, the current gear at or above it and no
	/// nitro already active. With AtStart it may fire even mid-shift. Other states need a finished
	/// shift and rpm above a bound.
	/// </summary>
	protected void TryUseNitro()
	{
		if (_nitroCount > 0 && _nitroGear > 0 && car.carX.gear >= _nitroGear && !car.IsNitroChargeActive)
		{
		    var validFromGear = !car.carX.isShifting || nitroSwitch == SwitchState.AtStart;

			if (validFromGear)
			{
				bool fired = true;
				if (nitroSwitch != SwitchState.AtStart)
				{
					// The bound is fixed the first time it is needed and only Reset clears
					// switchInited, so every later charge uses it. For example, rpm 4000, optimal
					// 6000 and After05 (0.5) give 5000.
					if (!switchInited)
					{						
						rpmBound = Mathf.Lerp(car.carX.rpm, _carRpm.optimal, RpmCoeff[(int)nitroSwitch]);
						switchInited = true;
					}
					fired = rpmBound < car.carX.rpm;
				}

				if (fired)							
				{
					if (--_nitroCount >= 0)
					{
						// Test races turn nitro on directly and time it in the block below; other
						// races pass the upgrade's duration to ApplyNitro.
						if (Race.IsTestRace())
						{
							_elapsedNitro = 0f;
							car._ApplyNitro(true);
						}
						else
						{
							car.ApplyNitro(_carUpgradeData.nitroDuration);
						}
					}
				}
			}
			
		}

		// A duration of zero or less switches test-race nitro off on the first step it is seen
		// active.
		if (Race.IsTestRace() && car.IsNitroChargeActive)
		{
			_elapsedNitro += Time.fixedDeltaTime;
		
			if (_carUpgradeData.nitroDuration <= 0 || _elapsedNitro >= _carUpgradeData.nitroDuration)
			{
				car._ApplyNitro(false);
				_elapsedNitro = 0;
			}
		}
	}

	public override void Init()
	{
		// The driver is registered under car.driverName only after InitBase, and Unregister
		// removes that same key.
		ResolveDependencies();
		InitBase();
		this.RegisterDependency(car.driverName);
	}

	/// <summary>
	/// _finished is cleared only here, so Finished works again only after InitBase. Zeroing the
	/// split times lets CheckFinished record them afresh.
	/// </summary>
	public void InitBase()
	{
		_finished = false;
		
		InitGearSwitch();
		InitNitroGear();
	
		_carUpgradeData = car.GetComponent<CarUpgradeData>();
		_carRpm = car.rpmInterpolator;
		_nitroCount = _carUpgradeData.nitroCount;
		
		car.carX.autoClutch = true;

		for (int i = 0; i < Opponents.Distance.Lengths.Length; i++)
		{
			_raceTimes[i] = 0.0f;
		}
	}

	// must unregister dependency when self is disabled or destroyed
	public override void OnDisable()
	{
		Unregister();
		base.OnDisable();
	}

	public override void OnDestroy()
	{
		Unregister();
		base.OnDestroy();
	}

	/// <summary>
	/// Called from OnDisable, OnDestroy, Reset and from Finished outside test races; it does
	/// nothing once the car object is gone.
	/// </summary>
	public void Unregister()
	{
		if (car)
			this.UnregisterDependency(car.driverName);
	}

	/// <summary>
	/// Clearing progress keeps Finished from interpolating with the previous race's values.
	/// Clearing switchInited makes the nitro rpm bound be taken again.
	/// </summary>
	public override void Reset()
	{
		Unregister();
		_progressBefore = 0f;
		_progressAfter = 0f;
		engineIsOff = false;
		switchInited = false;
		base.Reset();
	}
	
	bool forcedStarter = false;
	bool engineIsOff;
	
	public override void FixedUpdateImpl()
	{
		_raceTime += Time.fixedDeltaTime;

		if (Race.IsTestRace())
		{
			// The starter is held while the engine is off and released once it runs. forcedStarter
			// makes sure only a starter set here is zeroed.
			if (!car.carX.isEngineWorks)
			{
				forcedStarter = true;
				car.carX.starter = 1.0f;
			}
			else if (forcedStarter)
			{
				car.carX.starter = 0f;
				forcedStarter = false;
			}
		}
		
		// The message is logged once per stop; engineIsOff is only cleared again by Reset.
		if (!engineIsOff && !car.carX.isEngineWorks)
		{
			engineIsOff = true;
			Debug.Log("Engine is off!");
		}
		
		if (_nitro)
		{
			TryUseNitro();
		}

		
		// Shifting is considered only in a forward gear, before the finish and between shifts, so
		// one shift completes before the next.
		if (!IsFinished() && car.carX.gear > 0 
			&& !car.carX.isShifting)
		{
			// With optimal 6000, greenZoneWidth 500 and coefficient 1, it shifts up at 5500 rpm;
			// coefficient 2 moves this to 5000.
			if (car.carX.rpm >= _carRpm.optimal - _carRpm.greenZoneWidth * GearSwitchCoeff)
			{
				if (!IsFinishNear())	
					car.carX.GearUp();
			}
			else if (enableGearDown && car.carX.gear > 1 && car.carX.rpm < _carRpm.optimal * _gearDownRpmFactor)
			{
				car.carX.GearDown();
			}
		}
	}

	public override void OnRaceStart()
	{
		base.OnRaceStart();
		
		if (registerStats)
		{
			_raceTime = 0.0f;
			stats.OnReaction(car);
		}

		speedByTime.Clear();
	}

	/// <summary>
	/// Logs only for test races or the player's car.
	/// </summary>
	void DebugStats()
	{
		if ((Race.IsTestRace() || car.isPlayerCar))
			Debug.Log(string.Format("StatInfo: time {0} Gear {1} Rpm {2} Tc {3} Abs {4} AutoClatch {5} acc {6} tc {7} tp {8}", 
			                        _raceTime, car.carX.gear, car.carX.rpm, car.carX.useTC, car.carX.useABS, car.carX.autoClutch, car.carX.accelerate, 
			                        car.carX.engineTurboCharged, car.carX.engineTurboPressure));
	}

	/// <summary>
	/// Split times are computed only in simulator races and when _distance is not 2. Each
	/// unrecorded checkpoint passed in this step is back-interpolated inside the step. For example,
	/// with a 400 m length, progress moving from 0.49 to 0.51 means 196 to 204 m. A checkpoint at
	/// 201 m gives coeff 3/8, so its time is _raceTime minus 0.375 fixed steps.
	/// </summary>
	public override bool CheckFinished(TrackControl track, out bool result)
	{
		bool ret = true;
		result = true;

		float progress = track.GetProgress(car.obstacle);

		if (Race.IsSimulator(RaceLite.OpponentsView) && _distance != 2)
		{
			float progressInMeters = Opponents.Distance.Lengths[_distance] * progress;
			float progressBeforeInMeters = Opponents.Distance.Lengths[_distance] * _progressBefore;

			for (int i = 1; i < Opponents.Distance.Lengths.Length; i++)
			{
				if ((_raceTimes[i] < Mathf.Epsilon) && 
					(Opponents.Distance.Lengths[i] < progressInMeters))
				{
					float coeff = (progressInMeters - Opponents.Distance.Lengths[i]) / 
						(progressInMeters - progressBeforeInMeters);

					_raceTimes[i] = (_raceTime - coeff * Time.fixedDeltaTime);
				}
			}
		}

		// Before the line each step refreshes _progressBefore and the finish speed and
		// acceleration. After it, only _progressAfter is updated, so Finished sees the last sample
		// on each side.
		if (progress < 1f)
		{
			_progressBefore = progress;

			FinishAccel = (car.carX.velocity.x - FinishSpeed) / Time.fixedDeltaTime;
			FinishSpeed = car.carX.velocity.x;
		}
		else
		{
			_progressAfter = progress;
		}

		// An already finished car short-circuits with result left true. Otherwise a custom finish
		// decides, and may set result, or progress reaching 1 does.
		ret = isFinished ||			  
			(_finish != null ?
				_finish.Finished(car.obstacle.TrackId(), car.obstacle.Position(), out result) : // finish determined by custom finish		 
				(progress >= 1f)); // finish determined by track length

		
		
		return ret;
	}



	/// <summary>
	/// Estimates the remaining time as remaining distance over current speed. A custom finish's
	/// distance is a fraction that is scaled by the spline length. A crashed player with upgrade
	/// data instead gets data.Time minus the elapsed race time.
	/// </summary>
	public override void PredictFinish( TrackControl track, bool playerCrashed)
	{
		if (!isFinished)
		{			
			float distF = 0.0f;
	
			bool result = true;
			if (_finish && _finish.PredictFinish(car.obstacle.TrackId(), car.obstacle.Position(), out result, out distF))
			{
				distF *= track.Track(car.obstacle.TrackId()).Length;
			}
			else
			{
				result = true;
				distF = track.DistanceToFinish(car.obstacle);
			}

			CarUpgradeData data = car.gameObject.GetComponent<CarUpgradeData>();
			if (playerCrashed && data != null)
				Finished(true, (data.Time - stats.GetRaceTime(car)));
			else
				Finished(result, distF/ car.carX.speedMPS);
		}
	}

	/// <summary>
	/// Returns at once on repeated calls. When the car is past the line, coeff is the share of the
	/// last step spent beyond it. For example, progress 0.98 before and 1.02 after gives 0.5, so
	/// half a fixed step is taken off deltaTime. Fast test races replace deltaTime with the
	/// interpolated race clock instead.
	/// </summary>
	public override void Finished(bool success = true, float deltaTime = 0)
	{
		if (_finished)
			return;
		
		_finished = true;

		if (_progressAfter >= 1f)
		{
			float coeff = (_progressAfter - 1f) / (_progressAfter - _progressBefore);
			if (Race.IsTestRace() && RaceLite.OpponentsView.Fast)
				deltaTime = _raceTime - Time.fixedDeltaTime * coeff; 
			else
				deltaTime -= Time.fixedDeltaTime * coeff;
		}

		// Final acceleration and its rate of change, clamped so acceleration is not negative and
		// its change is not positive.
		double tempAccel = (car.carX.velocity.x - FinishSpeed) / Time.fixedDeltaTime;
		FinishAccel2 = (tempAccel - FinishAccel) / Time.fixedDeltaTime;
		FinishAccel = tempAccel;

		FinishSpeed = car.carX.velocity.x;

		FinishAccel = FinishAccel < 0.0 ? 0.0 : FinishAccel;
		FinishAccel2 = FinishAccel2 > 0.0 ? 0.0 : FinishAccel2;

		// Test races stay registered after finishing.
		if (!Race.IsTestRace())
			Unregister();
		
		base.Finished(success, deltaTime);
	}
}
