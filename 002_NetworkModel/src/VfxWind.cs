/*
 * Places wind particle emitters beside the car and scales their emission with speed, but only
 * after Enable has been called.
 */
using UnityEngine;

[AddComponentMenu("Vfx/Wind")]
public class VfxWind : MonoBehaviour
{
    [SerializeField] private ParticleSystem[] emitters;
    [SerializeField] private float cutoutSpeedMin = 50.0f;
    [SerializeField] private float cutoutSpeedMax = 150.0f;
    [SerializeField] private float emitterMaxIntensity = 100.0f;
    [SerializeField] private float distance = 50.0f;

    private bool _isActive;
    private CarX.Car _carX;

    public void Enable()
    {
        _isActive = true;
    }
    
    private void Awake()
    {
        _carX = gameObject.GetComponentOnParent<CarDragRace>().carX;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Enable only sets the flag; the emitters are played here, so they start on the next enable
    /// after Enable was called.
    /// </summary>
    private void OnEnable()
    {
        if (_isActive)
        {
            foreach (var emitter in emitters)
            {
                emitter.Play(true);
            }
        }
    }

    private void Update()
    {
        if (!_isActive)
        {
            return;
        }

        Vector3 pos = _carX.transform.position;
        // Keeps a fixed offset along x at ground level, tracking the car's x and z.
        transform.position = new Vector3(pos.x + distance, 0.0f, pos.z);

        // Linear ramp between the cutout speeds: at 100 mph intensity is 0.5 and emission is 50.
        // Below 50 mph it is 0, and above 150 mph it is 100.
        float intensity = Mathf.Clamp01((_carX.speedMPH - cutoutSpeedMin) / (cutoutSpeedMax - cutoutSpeedMin));

        foreach (var emitter in emitters)
        {
            emitter.emissionRate = intensity * emitterMaxIntensity;
        }
    }
}
