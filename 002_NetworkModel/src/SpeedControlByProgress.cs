/*
 * Adjusts a traffic agent's speed so that it reaches its marker when the car reaches the car's
 * marker. Entering volume resolves the agent, turns both markers into distance-to-finish values
 * and starts SpeedControl. Each frame, Update estimates the car's time to its marker and asks for
 * the agent's remaining distance divided by that time. Control ends when the car passes its
 * marker, crashes, or enters volumeOff.
 */
using System;
using UnityEngine;
using dependency;

public class SpeedControlByProgress : MonoBehaviour
{
	[Serializable]
	public class ProgressInfo
	{
		public string name;
		public Transform progressTo;

		internal float to;
		internal float prevDist;

		/// <summary>
		/// Speed comes from the drop in distance-to-finish since the last call. With prevDist 110,
		/// dist 100 and a timeDelta of 0.5, speed is 20, so with to at 60 the result is 2 s. The
		/// result is 0 once the marker is passed.
		/// </summary>
		public float TimeUntil(float dist, float timeDelta)
		{
			if (dist < to)
			{
				prevDist = dist;
				return 0;
			}

			float speed = (prevDist - dist) / timeDelta;
			float result = (dist - to) / speed;
			prevDist = dist;
			return result;
		}

		public void Init(TrackControl trackControl)
		{
			// Uses the track nearest the marker and that track's distance to finish.
			var closestToAgent = trackControl.GetTrack(progressTo.transform.position, -1);
			to = trackControl.DistanceToFinish(closestToAgent._1, closestToAgent._2.globalPosition);
		}
	}

	public SpeedControl control;
	public ProgressInfo carInfo;
	public ProgressInfo agentInfo;

	public Collider volume;
	public Collider volumeOff;

	CarDragRace car;
	TrackControl trackControl;
    TrafficAgent agent;
	bool controlEnabled;
	float prevDist;

	void Start()
	{
		car = CarDragRace.holder.Resolve(carInfo.name);
        trackControl = TrackControl.Instance;

        car.SetupTriggerReaction(OnTrigger);
	}

	void OnTrigger(Collider coll)
	{
		if (!controlEnabled && coll == volume)
		{
			this.ResolveObject(out agent, agentInfo.name);

			carInfo.Init(trackControl);
			agentInfo.Init(trackControl);

			controlEnabled = true;
			control.StartController(this);
			// Seeds the speed estimate with the distance that Update recorded while idle.
			carInfo.prevDist = prevDist;
		}

		if (coll == volumeOff)
		{
			controlEnabled = false;
			control.StopController(this);
		}
	}

	void Update()
	{
		if(!controlEnabled)
		{
			// Records the car's distance while idle, so the first TimeUntil call has a previous
			// sample.
			if (car.obstacle != null)
				prevDist = trackControl.DistanceToFinish(car.obstacle);
			return;
		}

		float dt = Time.deltaTime;
		float dist = trackControl.DistanceToFinish(car.obstacle);
		float timeUntil = carInfo.TimeUntil(dist, dt);

		if (dist > carInfo.to && !car.crashed)
		{
			if (timeUntil > 0)
			{
				float agentDist = trackControl.DistanceToFinish(agent);
				control.SetSpeed((agentDist - agentInfo.to) / timeUntil, this);
			}
		}
		else
		{
			control.StopController(this);
			controlEnabled = false;
		}
	}
}
