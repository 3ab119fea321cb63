using UnityEngine;

/// <summary>
/// A particle effect made of the particle systems under this object, played, stopped and tuned as one.
/// </summary>
public class FxSet : MonoBehaviour
{
    private ParticleSystem[] _systems;

    private ParticleSystem[] systems
    {
        get
        {
            if (_systems == null)
                _systems = GetComponentsInChildren<ParticleSystem>();
            return _systems;
        }
    }

    public bool isPlaying
    {
        get
        {
            foreach (var ps in systems)
                if (ps.isPlaying)
                    return true;
            return false;
        }
    }

    /// <summary>Same simulation speed for every system.</summary>
    public float playbackSpeed
    {
        set
        {
            foreach (var ps in systems)
                ps.playbackSpeed = value;
        }
    }

    /// <summary>Same lifetime, in seconds, for particles every system emits from now on.</summary>
    public float startLifetime
    {
        set
        {
            foreach (var ps in systems)
                ps.startLifetime = value;
        }
    }

    public void Play()
    {
        gameObject.SetActive(true);
        foreach (var ps in systems)
            ps.Play(false);
    }

    public void Stop()
    {
        foreach (var ps in systems)
            ps.Stop(false);
    }
}
