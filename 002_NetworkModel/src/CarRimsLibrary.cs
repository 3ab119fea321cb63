/*
 * Holds the serialized list of rim items and loads each rim's data asset from Resources. Access
 * goes through a lazily created singleton: in play mode the library prefab is instantiated, while
 * in the editor the prefab's own component is used. OnDestroy clears the reference, so the next
 * access creates it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarRimsLibrary : MonoBehaviour
{
	[System.Serializable]
	public class CarRimItem
	{
		public string         rimId;
		public Money          price;
		public string         iconPath;

		public Texture2D      icon
		{
			get
			{
				if (string.IsNullOrEmpty(iconPath))
					return null;
				
				return ResourcesLoader.Load(iconPath) as Texture2D;
			}
		}

		/// <summary>
		/// Rim category flags come from substrings of the id, matched without regard to case.
		/// </summary>
		public bool           isBBS
		{
			get
			{
				return rimId.ToLowerInvariant().Contains("_bbs");
			}
		}

		public bool           isExclusive
		{
			get
			{
				return rimId.ToLowerInvariant().Contains("exclusive");
			}
		}

		public bool           isSelectable
		{
			get
			{
				return rimId.ToLowerInvariant().Contains("_sc");
			}
		}
	}

	[SerializeField]
	private CarRimItem[]        _rims;

	private static GameObject   _libraryPrefab;
	private static CarRimsLibrary    _instance;

	public CarRimItem[] rims
	{
		get { return _rims; }
	}

	public static CarRimsLibrary instance
	{
		get
		{
			if (_instance == null)
			{
				if (_libraryPrefab == null)
				{
					_libraryPrefab = ResourcesLoader.Load<GameObject>("Rims/RimsLibrary");
				}

				var gameObj = Application.isPlaying ? GameObject.Instantiate(_libraryPrefab) : _libraryPrefab;

				_instance = gameObj.GetComponent<CarRimsLibrary>();
			}

			return _instance;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Looks in the Race or Garage folder depending on isRace. If the asset is missing it logs an
	/// error and returns null; otherwise it returns the asset's rim data and unloads the asset.
	/// </summary>
	public CarRimsData Load(string rimId, bool isRace)
	{
		var rimsAsset = ResourcesLoader.Load<CarRimsAsset>("Rims/"+(isRace ? "Race/" : "Garage/")+rimId);

		if (rimsAsset == null)
		{
			Debug.LogError("Failed to load rim: "+rimId);

			return null;
		}

		CarRimsData rimsData = rimsAsset.rimsData;

		Resources.UnloadAsset(rimsAsset);

		return rimsData;
	}

	/// <summary>
	/// Replaces the item list but keeps the old price of any item whose id matches. The old list is
	/// copied from the singleton before _rims is reassigned, which matters when this object is that
	/// singleton.
	/// </summary>
	public void Init(CarRimItem[] rims)
	{
		List<CarRimItem> oldRims = new List<CarRimItem>(instance.rims);

		_rims = rims;

		foreach ( var rim in _rims )
		{
			var oldRim = oldRims.Find(p => p.rimId == rim.rimId);

			if (oldRim != null && rim != null )
			{
				rim.price = oldRim.price;
			}
		}
	}
}
