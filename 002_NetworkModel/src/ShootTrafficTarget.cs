/*
 * Lets the player shoot the parts of a named traffic target. While active, Targeting keeps the
 * sight on the current part and updates its counter, and each press fires through DoShot. After
 * every shot, Reloading blocks the SHOOT control for a cooldown. The stage succeeds once every
 * part is destroyed; otherwise only the base check can end it, as a failure.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class ShootTrafficTarget : CarInputController
{
    public string trafficTarget;

    public int ammoCpacity = 8;
    public float reloadTime = 2;
    public float fullReloadTime = 6;
    public bool showBackSight = true;

    TargetSight targetSight;
    AmmoClip ammoClip;
    FixedCamera camera;

    public AnimationCurve camDistanceReaction;

    public CachedSpline desiredTrack;
    TrafficTarget targetCar;
    Race race;
    int shootCount = 0;

    bool allTargetsDestroyed = false;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            race = Race.Instance;
            DependencyInjectionExt.ResolveObject<TrafficTarget>(this, out targetCar, trafficTarget, true);
            DependencyInjectionExt.ResolveObject<TargetSight>(this, out targetSight);
            DependencyInjectionExt.ResolveObject<AmmoClip>(this, out ammoClip);
            camera = FixedCamera.holder.Resolve("player");
            targetCar.iconsVisible = true;
            targetSight.showBacksight = showBackSight;
            proxy.Add(EventIds.SHOOT, OnPressShoot);

            StartCoroutine(Targeting());

            if (desiredTrack)
            {
                TrackControl track = TrackControl.Instance;
                car.SetTrackId(track.FindTrack(desiredTrack), null);
            }
        }
        else
        {
            targetCar.iconsVisible = false;
            proxy.Remove(EventIds.SHOOT, OnPressShoot);
            // Stopping all coroutines also ends Targeting and any Reloading still running.
            StopAllCoroutines();
        }

        if (ammoClip)
        {
            ammoClip.gameObject.SetActive(state);
        }

        if (targetSight)
        {
            targetSight.gameObject.SetActive(state);
        }
    }

    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        bool res = base.CheckFinished(track, out succedded);
        succedded = allTargetsDestroyed;
        return res || succedded;
    }

    IEnumerator Targeting()
    {
        while (targetCar != null && !targetCar.allTargetsDestroyed)
        {
            GameObject currentTarget = targetCar.GetCurrentTarget();
            // The sight drops its target while SHOOT is disabled, which Reloading does after every
            // shot. The counter shows the part being aimed at, so it reads 3/5 after two hits.
            targetSight.target = race.enabledControls.Contains(Race.Controls.SHOOT) ? currentTarget : null;
            targetSight.countLabel.text = string.Format("{0}/{1}", targetCar.hitedTargets.Count + 1, targetCar.targets.Count);
            yield return new WaitForEndOfFrame();
        }
        // Reached once every part is destroyed or the target is gone.
        allTargetsDestroyed = true;
        targetCar.AllTargetsDestroyed();
    }

    IEnumerator Reloading()
    {
        race.enabledControls.Remove(Race.Controls.SHOOT);
        ammoClip.SetBtnBkg(true);
        // An empty clip waits fullReloadTime (6) and is refilled. Otherwise only reloadTime (2)
        // passes, and no refill happens.
        yield return new WaitForSeconds(ammoClip.isEmpty ? fullReloadTime : reloadTime);
        ammoClip.SetBtnBkg(false);

        if (ammoClip.isEmpty)
        {
            ammoClip.Reload();
        }

        race.enabledControls.Add(Race.Controls.SHOOT);
    }

    void DoShot()
    {
        // Nothing happens when UsePatron fails. A hit counts only when the sight zone index is 0
        // or 1.
        if (ammoClip.UsePatron())
        {
            shootCount++;
            StartCoroutine(Reloading());
            targetSight.OnShot();

            if (targetSight.GetCurrentZoneIdx() <= 1)
            {
                targetCar.HitTarget(targetSight.target);
            }

            if (camera != null)
            {
                camera.SetDO(new FixedCamera.AnimValue(camDistanceReaction));
            }
        }
    }

    private void OnPressShoot(EventIds id, bool isDown, float pressure)
    {
        if (isDown)
        {
            DoShot();
        }
    }
}
