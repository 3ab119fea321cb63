/*
 * Pages through the maps, one MapLevelSelector per page, and ties the garage camera to the page
 * strip. Swipes step past unavailable maps, and changing pages plays a slide sound. Clicking a pin
 * turns the camera to that pin's angle a frame later. Update looks the camera controller up by tag
 * until it is found, then moves its point of interest with the first page's offset every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapSelector : MultiPage
{
	/// <summary>
	/// A new list is built on every access, one entry per page in page order.
	/// </summary>
	public List<MapLevelSelector> maps
	{
		get
		{
			var res = new List<MapLevelSelector>();
			foreach (var p in pages)
			{
				res.Add(p.GetComponent<MapLevelSelector>());
			}
			return res;
		}
	}

	public override List<UIWidget> availablePages
	{
		get
		{
			List<UIWidget> pages = new List<UIWidget>();
			foreach (var page in visiblePages)
			{
				if (page.GetComponent<MapLevelSelector>().isAvailable)
				{
					pages.Add(page);
				}
			}
			return pages;
		}
	}

	public List<UIWidget> indicatorsOff = new List<UIWidget>();

	public MapLevelSelector currentMap
	{
		get { return currentPage.GetComponent<MapLevelSelector>(); }
	}

	/// <summary>
	/// Index just before the first unavailable map, so maps 0 to 2 open with map 3 locked gives 2;
	/// the result is -1 if map 0 is locked.
	/// </summary>
	public int maxAvailableMap
	{
		get
		{
			for (int i = 0; i < maps.Count; ++i)
			{
				if (!maps[i].isAvailable)
				{
					return i - 1;
				}
			}

			return maps.Count - 1;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		InfoCarData.CarClass currentClass = InfoCarData.CurrentCarClass();
		int idx = maps.FindIndex((MapLevelSelector map)=>map.isAvailable && map.carClass == currentClass);
		if(idx >= 0)
		{
			currentIdx = idx;
		}

		foreach(var map in maps)
		{
			map.OnMapPinClick += Item_OnMapPinClick;
		}
	}

	void Item_OnMapPinClick ()
	{
		StartCoroutine(WaitAndSelectPin());
	}

	/// <summary>
	/// workerId lets only the latest of several quick clicks apply the angle, after a one-frame
	/// wait before the pin is read.
	/// </summary>
	IEnumerator WaitAndSelectPin()
	{
		while (cameraController == null)
		{
			yield return null;
		}

		int curId = ++workerId;

		yield return null;

		if(curId == workerId)
		{
			if (currentMap.currentPin == null)
			{
				Debug.LogError("currentPin is null!");
				yield break;
			}
			cameraController.polarMin = currentMap.currentPin.Angel;
			cameraController.polarMax = currentMap.currentPin.Angel;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		for (int i = 0; i < indicatorsOff.Count; ++i)
		{
			indicatorsOff[i].gameObject.SetActive(i <= maxAvailableMap);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (cameraController != null)
		{
			cameraController.SaveCurrentPositionToInitial();
		}
	}

	protected override void Update()
	{
		base.Update();
		MoveCamera();
	}

	private void MoveCamera()
	{
		if (cameraController == null)
		{
			GameObject cam = GameObject.FindGameObjectWithTag("CameraController");
			if (cam)
			{
				cameraController = cam.GetComponent<GarageFreeViewCameraController>();
				startPos = cameraController.pointOfInterest.position;
				// The z offset is 0.00057 times the first page's local x, so the camera follows
				// the page strip as it slides.
				cameraController.pointOfInterest.position = startPos + new Vector3(0,0,0.00057f * pages[0].cachedTransform.localPosition.x);
				cameraController.Rewind();
			}
		}
		else
		{
			cameraController.pointOfInterest.position = startPos + new Vector3(0,0,0.00057f * pages[0].cachedTransform.localPosition.x);
		}
	}

	public override void SwipeRight()
	{
		int i1 = currentIdx + 1;
		// Moves one step when the next map exists and is available; otherwise SwipeMap is passed
		// 3.
		int idx = (i1 < pages.Count && maps[i1].isAvailable) ? 1 : 3;
		SwipeMap(idx, false);
	}

	public List<AudioClip> slideMapSounds = new List<AudioClip>();

	protected override void StartAnim(float xFrom, float xTo, float time)
	{
		base.StartAnim(xFrom, xTo, time);
		if (goTo != currentIdx)
			AudioTools.PlayRandomSound(slideMapSounds);
	}

	GarageFreeViewCameraController cameraController;
	int workerId;
	Vector3 startPos = Vector3.zero;
}
