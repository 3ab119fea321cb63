using UnityEngine;

/// <summary>
/// Pauses the particle system on this object while its renderer is off screen and resumes it when it
/// is seen again, so invisible effects cost nothing.
/// </summary>
public class ParticleSystemOptimizer : MonoBehaviour
{
    private ParticleSystem _system;
    private bool _pausedByMe;

    private void Awake()
    {
        _system = GetComponent<ParticleSystem>();
    }

    private void OnBecameInvisible()
    {
        if (_system != null && _system.isPlaying)
        {
            _system.Stop(false);
            _pausedByMe = true;
        }
    }

    private void OnBecameVisible()
    {
        if (_system != null && _pausedByMe)
        {
            _system.Play(false);
            _pausedByMe = false;
        }
    }
}
