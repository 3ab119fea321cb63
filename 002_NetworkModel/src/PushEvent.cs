/*
 * Pushes a configured GameEvents event with a false flag on Awake, on Start, or whenever Push is
 * called. The value Last means no event, so Push does nothing when tutorEvent is Last.
 */
using UnityEngine;

public class PushEvent : MonoBehaviour
{

    public bool onStart = false;
    public bool onAwake = false;
    public GameEvents.Event tutorEvent = GameEvents.Event.Last;

    // Use this for initialization
    void Awake()
    {
        if (onAwake)
        {
            Push();
        }
    }

    void Start()
    {
        if (onStart)
        {
            Push();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Push()
    {
        if (tutorEvent != GameEvents.Event.Last)
        {
            GameEvents.Push(tutorEvent, false);
        }
    }
}
