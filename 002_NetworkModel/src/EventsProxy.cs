/*
 * Dispatches input events to handlers registered per EventIds, records the last pressure for each
 * id, and then forwards the event to translateTo if one is set. Add and Remove calls made while
 * handlers are running are queued and replayed after the handler loop, so the list is never
 * changed during enumeration. In split-screen, the first instance creates a sibling proxy named
 * after the second player. Every instance registers in the static holder and for dependency lookup
 * under its proxyName.
 */
using System;
using dependency;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Receives events from EventProxies and broadcasts them
/// particular EventProxy can specify which events to send 
/// to avoid overhead
/// </summary>
public class EventsProxy : EventsListener
{
	public delegate void OnPressDelegate(EventIds id, bool isDown, float pressure);

	/// <summary>
	/// Each queued entry is a flag (true means add, false means remove) paired with the id and the
	/// handler.
	/// </summary>
	private List<Tuple<bool, Tuple<EventIds, OnPressDelegate>>> queue = new List<Tuple<bool, Tuple<EventIds, OnPressDelegate>>>();
	private bool iterating = false;

	private Dictionary<EventIds, List<OnPressDelegate>> onPress = new Dictionary<EventIds, List<OnPressDelegate>>();
	private Dictionary<EventIds, float> state = new Dictionary<EventIds, float>();

    public EventsProxy translateTo;
    public string proxyName = "player_input_events";
    public static SingletonesHolder<EventsProxy> holder = new SingletonesHolder<EventsProxy>();

    /// <summary>
    /// Hands a name to the instance created next: that instance's Awake uses it and clears it, so
    /// it does not create a further proxy.
    /// </summary>
    private static string newInstName = null;

    private void Awake()
    {
        if (newInstName != null)
        {
            proxyName = newInstName;
            newInstName = null;
        }
        else if (Settings.SplitScreen)
        {
            newInstName = Race.SplitPlayerNames[1];
            EventsProxy newInst = new GameObject("EventsProxy2").AddComponent<EventsProxy>();
            newInst.transform.parent = transform.parent;
        }
        holder.Register(this, proxyName);
        DependencyInjectionExt.RegisterDependency<EventsListener>(this, proxyName);
    }

    private void OnDestroy()
    {
        holder.Unregister(this);
    }

	#region bajillion methods to set processing of Events

	public void Add(EventIds id, OnPressDelegate handler)
	{
		if (iterating)
		{
			queue.Add(Tuple.Create(true, Tuple.Create(id, handler)));
			return;
		}
		// Duplicates are kept, so a handler added twice runs twice. Remove then deletes every
		// matching copy.
		List<OnPressDelegate> list;
		if (onPress.TryGetValue(id, out list))
			list.Add(handler);
		else
			onPress[id] = new List<OnPressDelegate> { handler };
	}

	public void Remove(EventIds id, OnPressDelegate handler)
	{
		if (iterating)
		{
			queue.Add(Tuple.Create(false, Tuple.Create(id, handler)));
			return;
		}
		List<OnPressDelegate> list;
		if (onPress.TryGetValue(id, out list))
			list.RemoveAll(h => h == handler);
	}

	void processQueue()
	{
		// The flag is cleared first so that the replayed Add and Remove calls change the
		// dictionary directly instead of queueing again.
		iterating = false;
		foreach(var item in queue)
		{
			if (item._1) //add
				Add(item._2._1, item._2._2);
			else 
				Remove(item._2._1, item._2._2);
		}	
		queue.Clear();
	}

	#endregion

	public override void OnPress(EventIds id, bool isDown, float pressure = 1f)
	{
		// Stores the pressure while held and 0 on release. RepeatActive reads these values.
		state[id] = isDown ? pressure : 0f;
		Process(id, isDown, pressure);
	}

	public void RepeatActive()
	{
		// Re-dispatches each id with a non-zero stored value. For example, gas held at 0.8 is sent
		// again as pressed with 0.8. The stored values are not changed.
		foreach (var pair in state)
		{
			if (Mathf.Abs(pair.Value) > Mathf.Epsilon)
				Process(pair.Key, true, pair.Value);
		}
	}

	//в ущерб скорости - обрабатывает такие ситуации, когда оброботчик добавляется
	//во время обработки текущего сигнала
	void Process(EventIds id, bool isDown, float pressure)
	{
		iterating = true;
		try
		{
			List<OnPressDelegate> handlers;
			if (onPress != null && onPress.TryGetValue(id, out handlers))
			{
				foreach (var handler in handlers)
				{
					handler(id, isDown, pressure);
				}
			}
		}
		catch (Exception e)
		{
			// Applies queued changes even when a handler throws, then rethrows the exception.
			processQueue();
			throw e;
		}
		finally
		{
			processQueue();
		}

		// Forwarding happens after the local handlers have run, and only if none of them threw.
		if (translateTo != null)
			translateTo.OnPress(id, isDown, pressure);
	}
}
