/*
 * Drives a wheel's smoke particle set from the car's speed and the wheel's smoke flag. Start moves
 * the emitter to the wheel's contact point and reparents it to the car. LateUpdate scales playback
 * speed and particle lifetime with speed, and starts or stops the set when the smoke condition
 * changes.
 */
using CarX;
using UnityEngine;

public class TireSmoke : MonoBehaviour
{
    private FxSet particles;
    private CarDragRace car;
    private WheelAccessor wheelAccessor;
    
    public float playbackSpeedMin = 1f;
    public float playbackSpeedMax = 4f;
    public float playbackSpeedKoef = 0.02f;
    
    public float lifeTimeMin = 0.5f;
    public float lifeTimeMax = 1.0f;
    public float lifeTimeKoef = 200;

    private void Start()
    {
        car = gameObject.GetComponentOnParent<CarDragRace>();
        // Expects the wheel accessor on the grandparent transform.
        wheelAccessor = transform.parent.parent.GetComponent<WheelAccessor>();

        particles = GetComponent<FxSet>();

        if (!particles)
        {
            particles = GetComponentInChildren<FxSet>();
        }

        if (!particles)
        {
            Debug.LogError("FxSet not found!");
            return;
        }

        particles.Stop();

        // Offsets from the wheel centre down by the radius and sideways by the width, then
        // reparents to the car body facing backward, so the emitter follows the car rather than
        // the wheel transform.
        transform.position = transform.parent.position;
        transform.position -= transform.up * wheelAccessor.wheel.radius;
        transform.position += transform.right * wheelAccessor.wheel.width;

        transform.parent = car.transform;
        transform.localRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
    }
    
    private void LateUpdate()
    {
        if (!particles)
        {
            return;
        }

        var speed = car.carX.speedKMH;
        
        // At 100 km/h playback is 2, and lifetime is 200/100 = 2 clamped to 1. At 300 km/h
        // lifetime is about 0.67. At zero speed the division gives infinity, which clamps to
        // lifeTimeMax.
        particles.playbackSpeed = Mathf.Clamp(speed * playbackSpeedKoef, playbackSpeedMin, playbackSpeedMax);
        particles.startLifetime = Mathf.Clamp(lifeTimeKoef / speed, lifeTimeMin, lifeTimeMax);

        bool smoke = wheelAccessor.wheel.GetSmoke() && car.SmokeOnStartEffectEnabled;

        // Play or Stop is called only on a change, so a running effect is not restarted every
        // frame.
        if (particles.isPlaying != smoke)
        {
            if (smoke)
            {
                particles.Play();
            }
            else
            {
                particles.Stop();
            }
        }
    }
}
