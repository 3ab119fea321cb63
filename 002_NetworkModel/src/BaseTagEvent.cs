/// <summary>
/// Queues a screen event half a second after the component starts or is re-enabled, but only when a
/// subclass's Validate returns true; the base Validate returns false, so nothing is sent by
/// default.
/// </summary>
public class BaseTagEvent : UnityEngine.MonoBehaviour
{
	public ITagEventName eventName;

	protected bool inited;

	private UnityEngine.Coroutine coroutine;

	private static readonly UnityEngine.WaitForSeconds waitForEvent = new UnityEngine.WaitForSeconds(0.5f);

	protected virtual void Start()
	{
		inited = true;
		CheckEvent();
	}

	protected virtual bool Validate()
	{
		return false;
	}

	protected virtual void OnEnable()
	{
		CheckEvent();
	}

	protected virtual void CheckEvent()
	{
		// Stopping the pending send keeps the OnEnable and Start checks on first activation from
		// queuing two events.
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		if (Validate())
		{
			coroutine = StartCoroutine(SendEvent());
		}
	}

	private global::System.Collections.IEnumerator SendEvent()
	{
		yield return waitForEvent;
		string tagEvent = eventName.GetEventName();
		if (!string.IsNullOrEmpty(tagEvent))
		{
			TagManagerEvents.LogScreen(tagEvent);
		}
	}
}
