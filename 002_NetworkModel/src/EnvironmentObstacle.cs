/*
 * Scenery physics body that reacts only to its first collision with a collider on the "Cars"
 * layer. It takes an impulse scaled by the car's velocity and its own mass, and an explosion force
 * centred near the averaged contact point. It then moves to the "OnRoadCollision" layer and turns
 * off its collider.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnvironmentObstacle : MonoBehaviour
{

    private bool collided = false;
    public float ForceOther = 1.0f;
    public float ExpForceOther = 1.2f;
    /// <summary>
    /// Layer ids shared by all instances, looked up on the first Awake; -1 means not yet looked up.
    /// </summary>
    private static int layerAfterCollision = -1;
    private static int carCollision = -1;

    private void Awake()
    {
        if (layerAfterCollision == -1)
        {
            layerAfterCollision = LayerMask.NameToLayer("OnRoadCollision");
            carCollision = LayerMask.NameToLayer("Cars");
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first contact's other collider decides whether the hit counts, and the collided
        // flag makes the reaction one-shot.
        var collisionPoint = collision.contacts[0].otherCollider;
        if (collisionPoint.gameObject.layer != carCollision || this.collided)
            return;
        this.collided = true;
        var oldSpeed = collisionPoint.gameObject.GetComponent<Rigidbody>().velocity;
        Vector3 averagePoint = Vector3.zero;
        foreach (var contactPoint in collision.contacts)
        {
            averagePoint += contactPoint.point;
        }
        // Mean of all contact points; a random offset within a unit sphere is added to it to form
        // the explosion centre, with radius 3.
        averagePoint /= collision.contacts.Length;

        this.gameObject.layer = layerAfterCollision;
        // Impulse is the car's velocity times ForceOther times this body's mass, applied at the
        // colliding object's transform position.
        this.GetComponent<Rigidbody>().AddForceAtPosition(oldSpeed * this.ForceOther * this.GetComponent<Rigidbody>().mass, collision.transform.position, ForceMode.Impulse);
        this.GetComponent<Rigidbody>().AddExplosionForce(oldSpeed.magnitude * ExpForceOther * this.GetComponent<Rigidbody>().mass, averagePoint + Random.insideUnitSphere, 3.0f);
        this.gameObject.GetComponent<Collider>().enabled = false;
    }
}
