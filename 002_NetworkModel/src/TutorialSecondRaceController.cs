/*
 * Tutorial car controller that, on its first activation, looks up the player's adviser HUD and a
 * go-right tip and starts its coroutines. CheckGear turns on the HUD slowdown hint whenever the
 * current gear is in slowdownGears. If rearangeAdviser is set, CheckRearange watches for an
 * obstacle within rearangeDistance in the current lane. When it finds one, it shows the tip and
 * slows time along a curve until the player changes lane.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using dependency;

public class TutorialSecondRaceController : CarController
{
	PlayerAdviserHud playerAdviserHud;
	public List<int> slowdownGears = new List<int> ();
	public float rearangeDistance = 100f;
	public bool rearangeAdviser = false;
	public AnimationCurve slowdownRearange = new AnimationCurve ();
	HudTip rearangeTip;
    bool inited;

	void InitCtrl()
	{
        // SetActive(true) may be called many times, but the lookups and coroutines happen only
        // once.
        if (inited)
        {
            return;
        }
        inited = true;

        DependencyInjectionExt.ResolveObject<PlayerAdviserHud>(this, out playerAdviserHud, car.playerCarId.ToString());
		rearangeTip = HudTip.GetTip (HudTip.TipType.GoRight, car.playerCarId);
		StartCoroutine (CheckGear ());
		if (rearangeAdviser)
			StartCoroutine (CheckRearange ());
	}

	public override void SetActive (bool state)
	{
		base.SetActive (state);

		if (state)
		{
			InitCtrl ();
		}
	}

	IEnumerator CheckRearange()
	{
		while (rearangeAdviser)
		{
			if (isActive)
			{
                // Waits 1 s after activation, then records the current lane as the one to leave.
                yield return new WaitForSeconds(1f);
				int currentTrack = car.desiredTrack.trackId;
				while (isActive)
				{
					var maxSafe = Obstacles.Instance.GetSafeTime (car.obstacle, car.desiredTrack.trackId, 0f);
					// Distance ahead is safe time multiplied by speed. For example, 2 s at 30
					// units per second is 60, which is under the default 100 and shows the tip.
					float dist = maxSafe._1 * car.rigidbody.velocity.magnitude;
					if (dist < rearangeDistance)
					{
						rearangeTip.isVisible = true;
						float elapsed = 0f;
						while (car.desiredTrack.trackId == currentTrack)
						{
							// Uses unscaled time because slow motion changes the scaled clock. The
							// curve is evaluated by the real seconds elapsed.
							elapsed += Time.unscaledDeltaTime;
							SloMoManager.Set (this, slowdownRearange.Evaluate (elapsed));
							yield return null;
						}

						// Once the lane changes, slow motion is reset, the tip is hidden and the
						// coroutine ends, so this advice is given only once.
						SloMoManager.Reset(this, false);
						rearangeTip.isVisible = false;
						yield break;
					}
					else if (car.desiredTrack.trackId != currentTrack)
						yield break;
					yield return null;
				}
			}

			yield return new WaitForSeconds (0.1f);
		}
	}

	IEnumerator CheckGear()
	{
		while (true)
		{
            if (isActive)
            {
                // Casts carX to CarX.Car to read the current gear.
                playerAdviserHud.useSlowdown = slowdownGears.Contains(((CarX.Car)car.carX).gear);
                playerAdviserHud.useHand = true;
            }

            yield return new WaitForSeconds(0.1f);
		}
	}
}
