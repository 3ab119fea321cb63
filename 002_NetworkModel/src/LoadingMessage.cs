/*
 * Routes a loading message to the active screen. PushMessage stores the text in static fields and
 * shows it at once on the current screen, or on the next screen to Activate.
 */
using UnityEngine;
 
public class LoadingMessage : IScreen
{
	private static string loadingMessage = null;
	private static bool persistant = false;
	private static LoadingMessage current = null;
	
	public UILabel message=null;
	public GameObject messageRoot=null;
		
	public LoadingMessage()
	{}
	
	public static void PushMessage(string message, bool persistant = false)
	{
		LoadingMessage.loadingMessage = message;
		LoadingMessage.persistant = persistant;
		
		if (current)
			current.SetMessage();
	}
	
	override public void Activate()
	{
		current = this;
		SetMessage();
	}
	
	override public void OnDeactivate()
	{
		if (current==this)
			current=null;
	}
	
	public void SetMessage()
	{
		if (loadingMessage!=null&&loadingMessage.Length>0)
		{
			message.text = loadingMessage;
			messageRoot.SetActive(true);
			// A non-persistent message is cleared after its first display.
			if (!persistant)
				loadingMessage=null;
		}
	}
}
