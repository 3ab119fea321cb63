/// <summary>
/// Forwards named analytics events to Firebase Analytics and flattens their key-value pairs into
/// one string parameter. PushEvent checks the name, adds the user id and passes the event to
/// _PushEvent, which builds the string, logs it and sends it. Start makes sure a TagManagerEvents
/// component exists.
/// </summary>
public class TagManager : SingletonMonoBehaviour<TagManager>
{
	private static readonly global::System.Collections.Generic.Dictionary<string, string> dictEmpty = new global::System.Collections.Generic.Dictionary<string, string>();

	private TagManagerEvents tagManagerEvents;

	private global::System.Collections.Generic.Dictionary<string, object> containersDict = new global::System.Collections.Generic.Dictionary<string, object>();

	private void Start()
	{
		tagManagerEvents = SingletonMonoBehaviour<TagManagerEvents>.instance ?? base.gameObject.AddComponent<TagManagerEvents>();
	}

	public static void PushEvent(string eventName, global::System.Collections.Generic.Dictionary<string, string> dict = null)
	{
		// A bad name is only reported, and the event is still sent.
		if (!global::System.Text.RegularExpressions.Regex.IsMatch(eventName, "^[0-9a-z_]+$", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase))
		{
			UnityEngine.Debug.LogErrorFormat("Bad name for TagManager event ({0})!\nUse only [0-9a-z_]", eventName);
		}
		if (dict == null)
		{
			// The shared empty dictionary is cleared on each call because the userid entry added
			// below would otherwise carry over between calls.
			dictEmpty.Clear();
			dict = dictEmpty;
		}
		if (JcLoginServiceWorker.GetUUID() != null)
		{
			dict["userid"] = JcLoginServiceWorker.GetUUID();
		}
		try
		{
			_PushEvent(eventName, dict);
		}
		catch (global::System.Exception e)
		{
			UnityEngine.Debug.LogError(e.Message);
		}
	}

	private static void _PushEvent(string eventName, global::System.Collections.Generic.Dictionary<string, string> dict)
	{
		global::System.Text.StringBuilder stringBuilder = StringBuilderSingleton.NewString();
		int count = dict.Count;
		int appended = 0;
		foreach (global::System.Collections.Generic.KeyValuePair<string, string> item in dict)
		{
			stringBuilder.Append(item.Key);
			stringBuilder.Append("=");
			stringBuilder.Append(item.Value);
			// The separator goes only between pairs, so the entries a=1 and b=2 give "a=1; b=2".
			if (++appended < count)
			{
				stringBuilder.Append("; ");
			}
		}
		UnityEngine.Debug.Log("_PushEvent " + eventName + "   " + stringBuilder);
		// All pairs travel in a single parameter named "value".
		Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName, "value", stringBuilder.ToString());
	}
}
