/*
 * Charges a turbo value while the button is held outside a jump. When the car enters a
 * JumpTrigger-layer collider, it launches the first listed jump whose threshold is below the
 * charge. The jump coroutine pushes up and forward at four corners until InJump turns false.
 * framesFilter keeps InJump true for 5 physics steps after entering a trigger. Listeners receive
 * the charge whenever it changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CarX;
using dependency;
using System;

public class TurboJump : CarController
{
    public float forceCoeff = 1.0f;
    public delegate void OnTurbostateChange(float state);
    [Serializable]
    public class JumpInfo
    {
        public float accumulatedPower;
        public AnimationCurve force;
    }

    public List<JumpInfo> jumps = new List<JumpInfo>();

    List<OnTurbostateChange> listeners = new List<OnTurbostateChange>();
    public float chargeSpeed = 1;
    public AnimationCurve balancer;
	public AnimationCurve forwardImpulse;
	public float dischargeInIdleSpeed;

    float massCoeff = 90000;
    float accumulated = 0;
    bool isTurboPressed = false;
    bool previousInJump = false;
    int triggersCount = 0, jumpLayer;
    int framesFilter = 0;

    float massPercents;

    public void Add(OnTurbostateChange l)
    {
        listeners.Add(l);
    }

    public void Rem(OnTurbostateChange l)
    {
        listeners.Remove(l);
    }

	override public void SetActive(bool state)
	{
        base.SetActive(state);

        accumulated = 0;
        isTurboPressed = previousInJump = false;

		CarDesc carDesc;
		car.carX.GetCarDesc(out carDesc);
		// Front weight fraction, e.g. 55 percent becomes 0.55, used to split jump force between
		// front and rear.
		massPercents = carDesc.weight.frontPercent / 100.0f;

		if (state)
        {
            triggersCount = 0;
            framesFilter = 0;
            jumpLayer = LayerMask.NameToLayer("JumpTrigger");
            proxy.Add(EventIds.TURBO, OnTurbo);
            car.SetupTriggerReaction(OnTrigger, OnEndTrigger);
        }
        else
        {
            proxy.Remove(EventIds.TURBO, OnTurbo);
        }
    }

    void OnTrigger(Collider trigger)
    {
        if (trigger.gameObject.layer == jumpLayer)
        {
            framesFilter = 5;
            triggersCount++;
        }
    }

    void OnEndTrigger(Collider trigger)
    {
        if (trigger.gameObject.layer == jumpLayer)
        {
            triggersCount--;
        }
    }

    internal void OnTurbo(EventIds id, bool isPressed, float pressure)
    {
        isTurboPressed = isPressed;
        car.ApplyTurbo(isPressed);
    }

    bool InJump()
    {
        return triggersCount > 0 || framesFilter > 0;
    }

    IEnumerator Jump(AnimationCurve force)
    {
        // The JumpBalancer is switched off for the duration of the jump.
        var jbalancer = car.GetController<JumpBalancer>();
        if (jbalancer)
            jbalancer.enabled = false;

        float timer = 0;
        float massOffset = 0;

        while (InJump())
        {
            Vector3 fwd = car.transform.forward; ;
            Vector3 right = car.transform.right;
            Vector3 pos = car.transform.position + Vector3.up * 2;

            // Front share plus a pitch-rate correction: 0.55 plus 0.05 gives the front pair 0.6 of
            // the force and the rear pair 0.4.
            massOffset = massPercents + balancer.Evaluate(car.rigidbody.angularVelocity.x);

			float fwdForce = forwardImpulse.Evaluate(car.rigidbody.velocity.magnitude);
			Vector3 inFwd = car.transform.forward;

            // Upward force tilted forward by 0.1 plus a speed-based term, shaped over time by the
            // chosen curve.
            Vector3 val = (Vector3.up + inFwd * (0.1f + fwdForce)) *
                force.Evaluate(timer) * massCoeff * forceCoeff / 4;
            
			car.rigidbody.AddForceAtPosition(val * 2 * massOffset, pos + fwd * 2 + right);
            car.rigidbody.AddForceAtPosition(val * 2 * massOffset, pos + fwd * 2 - right);
            car.rigidbody.AddForceAtPosition(val * 2 * (1 - massOffset), pos - fwd * 2 + right);
            car.rigidbody.AddForceAtPosition(val * 2 * (1 - massOffset), pos - fwd * 2 - right);

            yield return new WaitForFixedUpdate();
            timer += Time.fixedDeltaTime;
        }

        if (jbalancer)
            jbalancer.enabled = true;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        float prev = accumulated;

        // Decrements every step, so the value can go negative; InJump only checks whether it is
        // above zero.
        framesFilter--;

        if (!InJump())
        {
            if (previousInJump)
            {
                previousInJump = false;
                // The charge is cleared on leaving a jump.
                accumulated = 0;
            }
            // With turbo released the charge falls, but not below zero.
            accumulated = Mathf.Max(0, accumulated + (isTurboPressed ? chargeSpeed : -dischargeInIdleSpeed) * dt);
        }
        else
        {
            if (!previousInJump)
            {
                Debug.Log("Car speed " + car.rigidbody.velocity.magnitude);
                // List order decides the jump: with thresholds 3 then 1 and a charge of 2, the
                // second entry is used. The comparison is strict.
                foreach (JumpInfo info in jumps)
                {
                    if (info.accumulatedPower < accumulated)
                    {
                        StartCoroutine(Jump(info.force));
                        break;
                    }
                }
            }
            previousInJump = true;
            // The charge is held at zero for as long as the car stays in the jump.
            accumulated = 0;
        }

        // Listeners are notified only when the charge actually changes.
        if (Mathf.Abs(prev - accumulated) > Mathf.Epsilon)
            foreach (OnTurbostateChange listener in listeners)
                listener(accumulated);
    }
}
