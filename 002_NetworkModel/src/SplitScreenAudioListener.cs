/*
 * Lets one AudioListener serve several split-screen cameras. Each physics step, the listener moves
 * to the weighted mean of the registered camera positions. Each registered car's sound source is
 * parented under the listener and placed at the car-minus-camera offset, so each car sounds as it
 * would from its own camera. Weights start at 1 and fall to 0 once a car crashes, which moves the
 * listener toward the cameras that remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplitScreenAudioListener : MonoBehaviour
{
    public class VirtualListener
    {
        public Camera listener;
        public CarDragRace source;
        public float coeff = 1;

        public void UpdOffset()
        {
            // The offset is set as a local position under the shared listener, so it follows the
            // listener each time it moves.
            source.csound.soundSource.transform.localPosition = source.transform.position - listener.transform.position;
        }

        public float Update()
        {
            UpdOffset();

            if (source.crashed)
            {
                // Falls by decreaseSpeed per second of physics time: at 1, a crashed car's camera
                // stops counting after one second.
                coeff -= decreaseSpeed * Time.fixedDeltaTime;
                coeff = Mathf.Max(coeff, 0);
            }

            return coeff;
        }
    }
    List<VirtualListener> listeners = new List<VirtualListener>();
    public static SplitScreenAudioListener Instance { get; private set; }

    static float decreaseSpeed = 1;

    public AudioListener Listener { get; private set; }

    public void Add(Camera listener, CarDragRace source)
    {
        var li = new VirtualListener { listener = listener, source = source};

        var al = listener.GetComponent<AudioListener>();
        if (al != null)
        {
            // Turns off the camera's own listener so the shared one is the only active listener.
            al.enabled = false;
        }

        source.csound.soundSource.transform.parent = transform;

        li.UpdOffset();

        listeners.Add(li);
    }

    private void Start()
    {
        Instance = this;
        Listener = gameObject.GetComponent<AudioListener>();
        if (Listener == null)
            Listener = gameObject.AddComponent<AudioListener>();
    }

    void FixedUpdate()
    {
        var pos = Vector3.zero;
        float sum = 0;
        for (var i = 0; i < listeners.Count; ++i)
        {
            var l = listeners[i];
            var w = l.Update();
            pos += l.listener.transform.position * w;
            sum += w;
        }
        if (sum > 0)
            pos /= sum;
        transform.position = pos;
    }
}
