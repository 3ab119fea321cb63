/*
 * Forwards UI press and scroll messages to an EventsListener under a fixed event id. If no
 * listener is assigned, Start looks one up by name: listenerName alone when playerId is 0 or less,
 * otherwise listenerName with the id appended, such as "player2".
 */
using JetBrains.Annotations;
using UnityEngine;
using dependency;

/// <summary>
/// simple script to pass the button click to events manager
/// </summary>

public class EventProxy : MonoBehaviour
{
	public EventsListener listener;
    public string listenerName = "player";
    public int playerId = 0;
	public EventIds id;
	public bool sendZeroOnScroll = false;

	public void Start ()
	{
		if (listener == null)
			DependencyInjectionExt.ResolveObject<EventsListener>(this, out listener, playerId <= 0 ? listenerName : listenerName + playerId);
	}

    [UsedImplicitly] 
    void OnPress(bool isDown) 
    { 
		if (enabled)
			listener.OnPress(id, isDown, 1f);		
	}

	void OnScroll(float val)
	{
		if (!enabled)
			return;			
		// Any non-zero scroll value counts as a press, and the value itself is sent as the
		// pressure.
		bool isDown = Mathf.Abs (val) > float.Epsilon;
		if (sendZeroOnScroll || isDown)
			listener.OnPress (id, isDown, val);
	}

	void OnDisable()
	{
		// Sends a release on disable so the listener does not keep this id marked as held.
		if (listener)
			listener.OnPress(id, false, 0);
	}

}
