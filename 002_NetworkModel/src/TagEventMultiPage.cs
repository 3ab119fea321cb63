/// <summary>
/// Sends the screen event for the page the sibling MultiPage currently shows, and checks again
/// whenever its OnMapChaged fires.
/// </summary>
public class TagEventMultiPage : TagEventOnShow
{
	private MultiPage multiPage;

	public global::System.Collections.Generic.List<string> eventNames;

	private void Start()
	{
		multiPage = GetComponent<MultiPage>();
		multiPage.OnMapChaged += CheckEvent;
		eventName = new TagEventNameFunc(GetEventName);
		base.Start();
	}

	protected override void CheckEvent()
	{
		base.CheckEvent();
	}

	private string GetEventName()
	{
		// An index past the end of eventNames yields null, which SendEvent skips.
		if (multiPage.currentIdx < eventNames.Count)
		{
			return eventNames[multiPage.currentIdx];
		}
		return null;
	}
}
