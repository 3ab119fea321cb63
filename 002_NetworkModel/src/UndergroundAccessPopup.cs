/*
 * A popup that chooses its text, its buttons and a prize or countdown area from the static
 * `accessType` and the championship state. Start wires the race button and repaints, and later
 * enables repaint again. Character textures are loaded on each repaint and released in OnDisable.
 * The race button either closes the popup inside a tournament or goes to the map and restores the
 * tournament pin after a short delay.
 */
using UnityEngine;
using System.Collections;

public class UndergroundAccessPopup : IScreen
{
	public enum AccessType{
		None,
		Underground,
		MapScreen,
		GoToChamp
	}
	
	/// <summary>
	/// Static and shared by all instances. Callers set it before the popup shows, and Repaint reads
	/// it.
	/// </summary>
	public static AccessType accessType = AccessType.Underground;

	[SerializeField]
	UITexture personFettyTexure;
	[SerializeField]
	UITexture personMontyTexure;

	[Space(5)]
	[SerializeField]
	GameObject mapText;
	[SerializeField]
	GameObject undergroundText;
	[SerializeField]
	GameObject goToChampText;
		
	[Header("Prize")]
	[SerializeField]
	GameObject rootPrize;
	[SerializeField]
	UIWebTexture url1;
	[SerializeField]
	UIWebTexture url2;
	[SerializeField]
	UIWebTexture url3;
	
	[Header("Timer")]
	[SerializeField]
	GameObject rootChampNextTimer;
	[SerializeField]
	TimerContainer champNextTimer;

	[Header("Buttons")]
	[SerializeField]
	UIButton okBtn;
	[SerializeField]
	UIButton raceBtn;
	[SerializeField]
	UIButton backBtn;

	bool _inited = false;

	void Start()
	{
		raceBtn.AddOnClick(new EventDelegate(onRaceClick));
		_inited = true;

		Repaint();
	}

	void onRaceClick()
	{
		// Inside a tournament the popup simply closes. Otherwise the stack returns to GarageMenu,
		// MapScreen is pushed, and the tournament pin is restored later.
		if (Tournament.current != null)
		{
			// this in tournament!!!
			ScreenController.instance.PopScreen();
		}
		else
		{
			ScreenController.instance.PopScreenTo<GarageMenu>();
			ScreenController.instance.PushScreen<MapScreen>(true, true);

			// The coroutine runs on CoroutineStarter instead of this popup, which has just been
			// popped.
			CoroutineStarter.StartCoroutine(WaitAndRestoreMapPin());
		}
	}

	IEnumerator WaitAndRestoreMapPin()
	{
		// Waits 0.2 s of scaled time after the MapScreen push before caching and restoring the
		// pin.
		yield return new WaitForSeconds(0.2f);
		MapScreen.CachePin(MapPin.GameMode.Tournament);

		MapScreen map = ScreenController.instance.GetScreen<MapScreen>(true);
		map.RestoreCachedPin();
	}
	
	void OnEnable()
	{
		// On first activation OnEnable runs before Start. `_inited` skips that call, so the first
		// Repaint comes from Start after the button is wired.
		if (_inited) Repaint();
	}

	private void Repaint()
	{
		Debug.Log("UndergroundAccessPopup.Repaint = " + accessType);
		personFettyTexure.mainTexture = ResourcesLoader.Load<Texture>("LoadingTextures/Char_Fetty_Wap");
		personMontyTexure.mainTexture = ResourcesLoader.Load<Texture>("LoadingTextures/Char_Monty");
		
		mapText.SetActive(accessType == AccessType.MapScreen);
		goToChampText.SetActive (accessType == AccessType.GoToChamp);
		undergroundText.SetActive(accessType == AccessType.Underground);
		
		// A started championship shows the prize images. Otherwise the countdown shows only for a
		// signed-in user.
		bool isInticonTime = Championship.Instance.Started;
		rootPrize.SetActive(isInticonTime);
		rootChampNextTimer.SetActive(!isInticonTime);
		
		if(isInticonTime)
		{
			var info = Championship.Instance.Info;

			if ( info != null )
			{
				url1.Load(info.prizeUrl1);
				url2.Load(info.prizeUrl2);
				url3.Load(info.prizeUrl3);
			}
			else 
			{
				rootPrize.SetActive(false);
				Debug.LogError("Championship info is null !!!");
			}
		}else if (SocialHelper.instance.isSignIn)
		{
            rootChampNextTimer.SetActive(true);
            // The lambda reads StartsInSeconds, cast to int, each time the timer calls it.
            champNextTimer.StartTimer(() => { return (int)Championship.Instance.StartsInSeconds;});
            
        }
		else
		{
			rootChampNextTimer.SetActive(false);
		}
		
		// GoToChamp shows the race and back buttons in place of OK.
		okBtn.gameObject.SetActive(accessType != AccessType.GoToChamp);
		raceBtn.gameObject.SetActive(accessType == AccessType.GoToChamp);
		backBtn.gameObject.SetActive(accessType == AccessType.GoToChamp);
	}

	void OnDisable()
	{
		UnloadTexture(personFettyTexure);
		UnloadTexture(personMontyTexure);
	}

	void UnloadTexture(UITexture uitexture)
	{
		Texture tex = uitexture.mainTexture;
		// The reference is cleared on the widget before the asset is unloaded.
		uitexture.mainTexture = null;
		ResourcesLoader.UnloadAsset(tex);
	}
}
