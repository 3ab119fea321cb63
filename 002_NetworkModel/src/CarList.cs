/*
 * Builds and maintains a scrollable NGUI grid of car icons from a list of CarData entries. It
 * keeps the cars list and the carIcons list index-aligned, so position i in one always pairs with
 * position i in the other. Assigning cars copies the list and may sort it, then a coroutine reuses
 * existing grid children, clones the prototype for missing ones, destroys surplus ones and appends
 * a shop tile. Selection always passes through UpdateSelection, whether it comes from the
 * centering callback, SelectCar or the restore after a rebuild, and each change runs
 * selectedCarDelegates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CarList : MonoBehaviour
{
	/// <summary>
	/// Per-car entry in the list; presetIdx is an index into the car's paint presets, while
	/// presetId converts to and from that preset's Id.
	/// </summary>
	public class CarData {
		public string name;
		public int presetIdx;
		public int racePresetId;
		internal CarListElement icon;

		public readonly List<LocalMultiplayerCarSettings.UpgradeInfo> categories;

		/// <summary>
		/// Goes through the presetId setter, so an id with no matching preset leaves presetIdx at
		/// -1, and presetId then reads 0.
		/// </summary>
		public CarData(string carName, int id) {
			this.name = carName;
			this.presetId = id;
		}

		/// <summary>
		/// Always picks the preset whose Id is 1 and seeds forcedRating from the info's rating;
		/// icon is not bound yet, so no repaint happens.
		/// </summary>
		public CarData(LocalMultiplayerCarSettings.CarInfo carInfo) {
			this.name = carInfo.carName;
			this.presetId = 1;
			this.forcedRating = carInfo.rating;
			this.categories = carInfo.categories;
		}

		/// <summary>
		/// Copies field by field; categories and icon end up as the same references as in the
		/// source, not duplicates.
		/// </summary>
		public CarData(CarData copy) {
			this.name = copy.name;
			this.presetIdx = copy.presetIdx;
			this.racePresetId = copy.racePresetId;
			this.icon = copy.icon;
			this.categories = copy.categories;
			this.forcedRating = copy.forcedRating;
		}

		public bool SameCar(string carName, int id) {
			return (this.name == carName && this.presetId == id);
		}

		public InfoCarData.CarInfo info {
			get { return InfoCarData.instance.CarInfoByName(name);}
		}

		public CarVisualSettings paintData {
			get {
				return CarVisualSettings.LoadSettingsByCarName(name, true);
			}
		}

		/// <summary>
		/// Uses presetIdx as its index, the same index that presetId uses into Presets.
		/// </summary>
		public CarPaintDesc paintDescr
		{
			get { return paintData.Paints[presetIdx]; }
		}

		/// <summary>
		/// The getter maps presetIdx to the preset's Id, or 0 when presetIdx is negative; the
		/// setter searches Presets by Id, so setting 7 where Presets holds Ids {1, 7} stores
		/// presetIdx 1.
		/// </summary>
		public int presetId {
			get { return presetIdx >= 0 
					? paintData.Presets[presetIdx].Id 
					: 0; 
			}
			set {
				presetIdx = paintData.Presets.FindIndex(a => a.Id == value);
			}
		}

		/// <summary>
		/// An explicit non-zero racePresetId wins; otherwise the first preset flagged RaceOnly
		/// supplies the Id.
		/// </summary>
		public int RacePresetId {
			get { 
				return (racePresetId != 0) ? racePresetId
					: paintData.Presets.Find(p => p.RaceOnly).Id; 
			}
			set { racePresetId = value; }
		}

		internal float _forcedRating = 0;
		/// <summary>
		/// Setting it repaints the bound icon, if there is one, so the rating label follows the new
		/// value.
		/// </summary>
		public float forcedRating {
			get { return _forcedRating; }
			set {
				_forcedRating = value;
				if (icon)
					icon.Repaint ();
			}
		}
	}

	/// <summary>
	/// Treats entries as equal by name alone, so two entries for the same car with different paint
	/// presets count as duplicates.
	/// </summary>
	public class CarDataComparer: IEqualityComparer<CarData> {
		public bool Equals (CarData car1, CarData car2) {
			return car1.name == car2.name;
		}

		public int GetHashCode (CarData car) {
			return car.name.GetHashCode ();
		}
	}

	[SerializeField]
	private GameObject childProto;

	[SerializeField]
	private UIGrid grid;

	/// <summary>
	/// Chooses whether selection follows the centering component's onFinished or onStart callback;
	/// see updateDelegate.
	/// </summary>
	[SerializeField]
	private SelectionMode updateSelectionMode;

	enum SelectionMode {
		OnFinish,
		OnStart
	}

	[SerializeField]
	private UICenterOnChild centerOnChild;

    [SerializeField] 
    private ToggleSelector toggleSelector;

    [SerializeField]
    private GameObject shopItem;

	public event System.Action onClick;

    public List<EventDelegate> selectedCarDelegates = new List<EventDelegate>();

	[SerializeField]
	private bool savePosition = true;

	private float notMovingElapsed = 0;

	private float selectionDelay = 0.5f;

	private List<CarData> _cars = new List<CarData>();
	public List<CarData> cars {
		get { return _cars; }
		set { SetupCars (value); }
	}

    /// <summary>
    /// Moves the icon and the car together to keep both lists index-aligned, then rebuilds, which
    /// re-binds grid children to cars by position.
    /// </summary>
    public void MoveCar(int from, int to)
    {
        if (from == to)
            return;

        var icon = carIcons[from];
        var car = _cars[from];
        carIcons.RemoveAt(from);
        _cars.RemoveAt(from);

        carIcons.Insert(to, icon);
        _cars.Insert(to, car);
        RebuildIcons();
    }

    public CarShower carShower;

    private CarListElement _currentIcon = null;
	private CarListElement currentIcon {
		get { return _currentIcon; }
		set { UpdateSelection (value); }
	}

	private string _prevCar;

    public bool sortCarsByPrice = false;
    public bool doNotSort = false;

    private CarThumbnails carThumbnails {
		get { return InfoCarData.instance.carThumbnails; }
	}

	private List<CarListElement> carIcons = new List<CarListElement>();

	public List<AudioClip> selectSounds = new List<AudioClip>();

	/// <summary>
	/// Parents both templates under this object and hides them, so they never show as grid entries;
	/// rebuilds make copies from them.
	/// </summary>
	private void Awake() {
		if (shopItem) {
			shopItem.transform.parent = transform;
            shopItem.SetActive(false);
        }

        if (childProto) {
			childProto.transform.parent = transform;
            childProto.SetActive(false);
        }
    }

    /// <summary>
    /// Position of the selected icon in carIcons, or -1 when nothing is selected or the icon is no
    /// longer in the list.
    /// </summary>
    public int currentIdx {
        get {
            if (currentIcon != null)
                return carIcons.IndexOf(currentIcon);
            return -1;
        }
	}

    /// <summary>
    /// Relies on cars and carIcons sharing indexes, so the icon's position picks the car.
    /// </summary>
    public CarData currentCar
    {
        get
        {
            int idx = currentIdx;
            return idx >= 0 ? cars[idx] : null;
        }
    }

    public bool clickedOnShop
    {
        get;
        set;
    }

    private void onClickShop(GameObject go)
    {
        clickedOnShop = true;
    }

    /// <summary>
    /// Listens to clicks from every CarListElement through the static event, starts a rebuild, and
    /// only hooks the centering callback a frame later.
    /// </summary>
    private void OnEnable() {
        CarListElement.OnClickElement += CarListElement_OnClickElement;
        RebuildIcons ();
		StartCoroutine (WaitFrameAndShowScrollView ());
	}

	/// <summary>
	/// Unhooks both callbacks; with savePosition off, the selection is dropped, so the next enable
	/// starts with nothing selected.
	/// </summary>
	private void OnDisable() {
		updateDelegate -= UICenterOnChild_onFinished;
        CarListElement.OnClickElement -= CarListElement_OnClickElement;

        if (!savePosition && _currentIcon) {
			_currentIcon.SetSelection (false);
			_currentIcon = null;
		}
	}

	private void CarListElement_OnClickElement(CarListElement element) {
		AudioTools.PlayRandomSound (selectSounds);

		if (onClick != null)
			onClick ();
	}

	/// <summary>
	/// Waits one frame before attaching the centering callback, so the rebuild started in OnEnable
	/// has had a frame to run.
	/// </summary>
	private IEnumerator WaitFrameAndShowScrollView() {
		yield return null;
		if (currentIcon)
			UpdateSelection (currentIcon);

		updateDelegate += UICenterOnChild_onFinished;
	}

	/// <summary>
	/// Reads or writes whichever UICenterOnChild callback updateSelectionMode names, so += on this
	/// property combines with that field and replaces it.
	/// </summary>
	private SpringPanel.OnFinished updateDelegate {
		get {
			switch (updateSelectionMode) {
				case SelectionMode.OnFinish:
					return centerOnChild.onFinished;
				case SelectionMode.OnStart:
					return centerOnChild.onStart;
			}
			return null;
		}
		set {
			switch (updateSelectionMode) {
				case SelectionMode.OnFinish:
					centerOnChild.onFinished = value; break;
                case SelectionMode.OnStart:
                    centerOnChild.onStart = value;
					break;
			}
		}
	}

	/// <summary>
	/// Selects the icon under the center, or the first icon when nothing is centered.
	/// </summary>
	private void UICenterOnChild_onFinished() {
		if (centerOnChild.centeredObject != null) {
			UpdateSelection (centerOnChild.centeredObject.GetComponent<CarListElement> ());
		} else {
			UpdateSelection (carIcons [0]);
		}
	}

	/// <summary>
	/// Null and the already-selected icon are ignored, so repeated notifications do not rerun
	/// selectedCarDelegates; otherwise the old icon is deselected before the new one is selected
	/// and centered.
	/// </summary>
	private void UpdateSelection(CarListElement newSelection) {
		if (newSelection == null)
			return;

		if (_currentIcon == newSelection)
			return;

		if (_currentIcon != null)
			_currentIcon.SetSelection (false);

		_currentIcon = newSelection;
		_currentIcon.SetSelection (true);

        EventDelegate.Execute(selectedCarDelegates);
	}

	/// <summary>
	/// Works on a copy of the given list, and doNotSort overrides sortCarsByPrice. The price
	/// comparer truncates the difference to int, so prices 100.7 and 100.2 give 0 and compare as
	/// equal.
	/// </summary>
	private void SetupCars(List<CarData> list) {
		_cars = new List<CarData>(list);
        if (!doNotSort)
        {
            if (sortCarsByPrice)
            {
                _cars.Sort((CarData a, CarData b) => (int)(a.info.priceCommon - b.info.priceCommon));
            }
            else
            {
                _cars.Sort((CarData a, CarData b) => a.info.CompareTo(b.info));
            }
        }
        RebuildIcons();
	}

	private void RebuildIcons() {
		StartCoroutine (RebuildIconsEnumerator ());
	}

	/// <summary>
	/// Rebuilds icons in place. The shop tile appended last time is taken to be the final grid
	/// child and destroyed, then one frame passes so childCount no longer counts it.
	/// </summary>
	private IEnumerator RebuildIconsEnumerator() {
		clickedOnShop = false;

		carIcons.Clear ();
        if (!Settings.TvVersion && shopItem && grid.transform.childCount > 0)
        {
            Destroy(grid.transform.GetChild(grid.transform.childCount - 1).gameObject);
            yield return null;
        }
		
		// Walks over whichever is longer, the cars or the existing children. With 3 cars and 5
		// children, children 0-2 are reused and 3-4 destroyed; with 5 cars and 3 children, two
		// children are cloned from childProto.
		int maxIdx = Mathf.Max (cars.Count, grid.transform.childCount);

		for (int i = 0; i < maxIdx; i++) {
			var carName = i < cars.Count ? cars [i].name : string.Empty;
			Transform currentTransformChild = i < grid.transform.childCount ? grid.transform.GetChild (i) : null;

			if (carName != string.Empty) {
				// Prepares each car's visual settings before its icon is bound.
				CarVisualSettings.LoadSettingsByCarName (cars [i].name, true).InitCustomForCar (cars [i].name);

				if (!currentTransformChild) {
					currentTransformChild = NGUITools.AddChild (grid.gameObject, childProto).transform;
					currentTransformChild.localScale = childProto.transform.localScale;
				}

				currentTransformChild.name = "carIcon_" + i;

                CarData car = cars[i];
                var carIcon = currentTransformChild.GetComponent<CarListElement>();
                // Links icon and car both ways; setting carInfo also repaints the icon's labels.
                carIcon.carInstaData = car;
                car.icon = carIcon;
                carIcon.carInfo = InfoCarData.instance.CarInfoByName(car.name);
                carIcons.Add(carIcon);
                currentTransformChild.gameObject.SetActive(true);
			}
			else if (currentTransformChild) {
				// Destroy is deferred to the end of the frame, so GetChild indexes stay valid for
				// the rest of this loop.
				Destroy (currentTransformChild.gameObject);
			}
		}

        // The shop tile goes after the cars, which the destroy at the start of the next rebuild
        // relies on.
        if (!Settings.TvVersion && shopItem)
        {
            GameObject item = NGUITools.AddChild(grid.gameObject, shopItem);
            item.transform.localScale = shopItem.transform.localScale;
            item.name = shopItem.name;
            item.SetActive(true);

            UIEventListener.Get(item).onClick += onClickShop;
        }

        grid.repositionNow = true;
		
		NGUITools.SetActive (childProto, false);
		
		// Keeps the previous selection before the toggle selector is rebuilt; with no icons there
		// is nothing to restore.
		var selection = carIcons.Count > 0 ? currentIcon : null;

		UpdateIcons ();

        if (toggleSelector) {
			System.Action selectToggle = null;
			// The index is captured now and applied once the selector has been rebuilt.
			if (savePosition) {
				int idx = currentIdx;
				selectToggle = () => toggleSelector.selected = idx;
			}
			toggleSelector.RebuildSelector (selectToggle);
		}

        if (savePosition) {
			UpdateSelection (selection);
		}

		yield return null;
	}

	/// <summary>
	/// Refreshes ownership markers and thumbnails for each icon, pairing carIcons[i] with cars[i].
	/// </summary>
	public void UpdateIcons() {
		for (int i = 0; i < carIcons.Count; i++) {
			var carIcon = carIcons [i];
			var carType = carIcon.carInfo.id;

			// The select marker shows only on an owned car that is also the current car in
			// Settings.
			if (Settings.Instance.HasCar (carType))
				carIcon.iconSelectShow = carType == Settings.Instance.currentCar.Model;
			else
				carIcon.iconSelectShow = false;

			if (cars.Count > i) {
				var car = cars [i];
				carIcon.carInstaData = car;
				var textureName = CarThumbnails.ToTexName (car.name, car.presetId);
				// A thumbnail is requested when the texture is missing or named for another car or
				// preset, when the preset is the custom one whose paint may change under the same
				// name, or when the label shows another car.
				bool needUpdate = carIcon.icon.mainTexture == null || carIcon.icon.mainTexture.name != textureName 
					|| (car.presetIdx >= 0 && car.paintDescr.Id == Settings.customPresetId)
					|| carIcon.carNameLabel.text != car.name;

				if (needUpdate){
                    // Thumbnails arrive through a callback, so the texture changes whenever the
                    // lookup completes.
                    carThumbnails.GetThumbnailForCar(car.name, car.presetId, (Texture res) => {
                        carIcon.icon.mainTexture = res;
                    });
                }
            }
        }
    }

	/// <summary>
	/// carInfo.id is matched against carName, and paintId -1 accepts any preset. With no match the
	/// first icon is selected, and the toggle selector is synced to the new index.
	/// </summary>
	public void SelectCar(string carName = "", int paintId = -1) {
        if (carIcons.Count > 0) {
            var found = carIcons.Find(a => a.carInfo.id == carName && (paintId == -1 || a.carInstaData.presetId == paintId));
            currentIcon = found != null ? found : carIcons[0];
            if (toggleSelector)
                toggleSelector.selected = currentIdx;
        }
	}

	/// <summary>
	/// Changes the current car's preset index and refreshes thumbnails; the texture name then
	/// differs, so the thumbnail reloads.
	/// </summary>
	public void SetPaintIdx(int idx) {
		currentCar.presetIdx = idx;
		UpdateIcons ();
	}
}
