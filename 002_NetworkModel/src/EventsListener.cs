/*
 * Base class for components that receive press and release input events by event id.
 */
using UnityEngine;


public abstract class EventsListener : MonoBehaviour
{
    public abstract void OnPress(EventIds id, bool isDown, float pressure = 1f);
}
