/*
 * Turns touches into swipes, one slot per finger id, and forwards them to registered listeners. On
 * each frame ProcessInput reads up to 16 touches and updates the end point and duration of active
 * swipes. A swipe starts on Began, is offered to listeners on Moved, and ends on Ended or when its
 * finger is no longer present. Each listener has a flag per slot: once its SwipeUpdate returns
 * true for a swipe, it is not asked again and does not receive SwipeEnd for that swipe.
 */
using UnityEngine;
using System.Collections.Generic;
using dependency;

/// <summary>
/// Proxies swipe events to listeners
/// that must be added using Add method
/// </summary>

public struct SwipeInfo
{
	public bool active;
	public Vector2 start;
	public Vector2 end;
	public float duration;

	/// <summary>
	/// The Vector3 is stored as a Vector2, so z is dropped. end is not reset here and keeps its old
	/// value until the next frame's update.
	/// </summary>
	public void Start(Vector3 start)
	{
		active = true;
		duration = 0;
		this.start = start;
	}
}

public class Swipe : MonoBehaviour
{
    /// <summary>
    /// Tracks up to 16 touches, with one touch slot per finger id.
    /// </summary>
    private const int MAX_TOUCHES = 16;

	public int touchCount
	{
        get { return Input.touchCount; }
	}

    private Vector2 TouchPosition(int i)
    {
        return Input.touches[i].position;
    }

    private TouchPhase GetTouchPhase(int i)
    {
        return Input.touches[i].phase;
    }

    class ListenerInfo
	{
        public SwipeListener listener;
        public bool[] processed;
    }

    private List<ListenerInfo> listeners = new List<ListenerInfo>();

    /// <summary>
    /// There are MAX_TOUCHES + 1 slots, so finger ids 0 to 16 index the array directly.
    /// </summary>
    private SwipeInfo[] swipes = new SwipeInfo[MAX_TOUCHES + 1];

    void ProcessSwipe(int swipe)
    {
        foreach (var li in listeners)
        {
            // The OR short-circuits, so SwipeUpdate is not called again once a listener has
            // returned true for this swipe.
            li.processed[swipe] = li.processed[swipe] || li.listener.SwipeUpdate(swipes[swipe]);
        }
    }

    void ResetSwipe(int swipeN)
    {
        SwipeInfo swipe = swipes[swipeN];
        foreach (var li in listeners)
        {
            if (!li.processed[swipeN])
                li.listener.SwipeEnd(swipe);
            // Flags are cleared so the slot starts fresh for that finger's next swipe.
            li.processed[swipeN] = false;
        }
        swipes[swipeN].active = false;
    }

	public void Add(SwipeListener listener)
	{
        listeners.Add(new ListenerInfo{listener=listener, processed=new bool[MAX_TOUCHES+1]});
	}

	public void Remove(SwipeListener listener)
	{
		listeners.RemoveAll(li => li.listener == listener);
	}

	void Awake()
	{
        DependencyInjectionExt.RegisterDependency(this, string.Empty);
    }

	void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }

	// Update is called once per frame
    void Update()
    {
        ProcessInput();
	}

	public void ProcessInput()
    {
        // Marks which finger ids are present this frame, so that lost touches can be ended
        // afterwards.
        bool[] seen = new bool[MAX_TOUCHES + 1];
        int i = 0;
        for (; i < Mathf.Min(touchCount, MAX_TOUCHES); i++)
        {
            int s = Input.GetTouch(i).fingerId;
            // Finger ids outside 0 to 16 are ignored.
            if (s < 0 || s > MAX_TOUCHES)
                continue;
            seen[s] = true;
            // end and duration are updated before the phase switch, so listeners on Moved see the
            // current position and the accumulated Time.deltaTime.
            if (swipes[s].active)
			{
				swipes[s].end = TouchPosition(i);
				swipes[s].duration += Time.deltaTime;
			}

			switch (GetTouchPhase(i))
			{
				case TouchPhase.Began:
					// A new Began on a slot that is still active ends the previous swipe first.
					if (swipes[s].active)
						ResetSwipe(s);
					swipes[s].Start(TouchPosition(i));
					break;
				case TouchPhase.Moved:
					ProcessSwipe(s);
					break;
				// Stationary and Canceled get only the update above. A canceled swipe is ended by
				// the sweep once its finger is absent.
				case TouchPhase.Ended:
					if (swipes[s].active)
						ResetSwipe(s);
					break;
			}           
        }

        // Slots whose finger is not touching this frame have lost their touch, so any active swipe
        // there is ended.
        for (i = 0; i <= MAX_TOUCHES; i++)
        {
            if (swipes[i].active && !seen[i])
                ResetSwipe(i);
        }
    }

}
