using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An attach point that shows one effect at a time: Start swaps in an effect prefab (each prefab is
/// instantiated once under the point and reused; its particle systems play as one FxSet), Pause/Play
/// hold and resume it, Stop ends it.
/// </summary>
public class FxContainer
{
    private readonly Transform _attach;
    private readonly Dictionary<GameObject, FxSet> _instances = new Dictionary<GameObject, FxSet>();
    private FxSet _current;

    public FxContainer(Transform attach)
    {
        _attach = attach;
    }

    public void Move(Vector3 position, Vector3 forward)
    {
        _attach.position = position;
        _attach.forward = forward;
    }

    /// <summary>Stops the shown effect and plays the given one from the start; null just stops.</summary>
    public void Start(GameObject effect)
    {
        if (_current != null)
            _current.Stop();
        _current = null;
        if (effect == null)
            return;

        FxSet instance;
        if (!_instances.TryGetValue(effect, out instance) || instance == null)
        {
            GameObject go = Object.Instantiate(effect);
            instance = go.GetComponent<FxSet>();
            if (instance == null)
                instance = go.AddComponent<FxSet>();
            instance.transform.parent = _attach;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            _instances[effect] = instance;
        }
        _current = instance;
        _current.Play();
    }

    /// <summary>Resumes the current effect if it is held.</summary>
    public void Play()
    {
        if (_current != null && !_current.isPlaying)
            _current.Play();
    }

    public void Pause()
    {
        if (_current != null && _current.isPlaying)
            _current.Stop();
    }

    /// <summary>Ends the current effect; Play does not bring it back, only Start.</summary>
    public void Stop()
    {
        if (_current != null)
            _current.Stop();
        _current = null;
    }
}
