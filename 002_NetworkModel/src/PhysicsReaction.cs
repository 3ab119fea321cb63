using System;
using UnityEngine;

/// <summary>
/// Passes its object's trigger and collision messages on to the handlers other components register
/// through SetupTriggerReaction / SetupCollisionReaction (see ObjectExtensions).
/// </summary>
public class PhysicsReaction : MonoBehaviour
{
    public Action<Collider> triggerEnter;
    public Action<Collider> triggerExit;
    public Action<Collision> collisionEnter;
    public Action<Collision> collisionStay;

    void OnTriggerEnter(Collider other)
    {
        triggerEnter.SafetyInvoke(other);
    }

    void OnTriggerExit(Collider other)
    {
        triggerExit.SafetyInvoke(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        collisionEnter.SafetyInvoke(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        collisionStay.SafetyInvoke(collision);
    }
}
