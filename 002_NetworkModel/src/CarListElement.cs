/*
 * Displays one car in the list: its thumbnail, class, rating and name, taken from the bound
 * CarData and the car's info record. Clicks are raised both on a static event, which CarList hears
 * for every element, and on a per-instance action. Selecting through the toggle or SetSelection
 * centers the element in its scroll view.
 */
using UnityEngine;
using System;

[RequireComponent (typeof(UIToggle))]
public class CarListElement : MonoBehaviour {
    [Serializable]
    public class CarClassIcon {
        public InfoCarData.CarClass carClass;
        public UIWidget icon;
    }

    [Serializable]
    public class CarModificationIcon
    {
        public InfoCarData.CarModification carMod;
        public UIWidget icon;
    }

    public UITexture icon;
    public UISprite iconSelect;

    public CarClassLabel carClassLabel;
    public CarRaitingLabel carRaitingLabel;

    public bool baseRatingOnly = false;

    public UILabel carNameLabel;

    public static event Action<CarListElement> OnClickElement;
    public event Action OnClickAction;

    [SerializeField]
    public UIToggle toggle;
    [SerializeField]
    UICenterOnClick centerOnClick;

    /// <summary>
    /// Reads false when no select sprite is assigned, and setting it then does nothing.
    /// </summary>
    public bool iconSelectShow {
        get { 
            return iconSelect != null ? iconSelect.gameObject.activeSelf : false;
        }
        set {
            if (iconSelect)
				iconSelect.gameObject.SetActive(value);
		}
	}

    public CarList.CarData carInstaData
    {
        get;
        set;
    }
    private InfoCarData.CarInfo _carInfo;
    public InfoCarData.CarInfo carInfo
    {
        get
        {
            return _carInfo;
        }
        // Every assignment repaints the labels.
        set
        {
            _carInfo = value;
            Repaint();
        }
    }
    /// <summary>
    /// Clears the texture so the first thumbnail check sees null and loads one; missing references
    /// fall back to components on this object.
    /// </summary>
    private void Awake() {
		icon.mainTexture = null;
		if (!toggle)
			toggle = GetComponent<UIToggle> ();

		toggle.onChange.Add (new EventDelegate (OnToggle));

		if (!centerOnClick)
			centerOnClick = GetComponent<UICenterOnClick> ();
	}

	public void Repaint() {
		if (carClassLabel)
			carClassLabel.carClass = carInfo.carClass;

		// Rating priority: a positive forcedRating first, then the player's own car rating unless
		// baseRatingOnly is set, then the base rating from Opponents.
		if (carRaitingLabel) {
			if (carInstaData != null && carInstaData.forcedRating > 0) {
				carRaitingLabel.rating = carInstaData.forcedRating;
			} else {
				var ownCar = Settings.Instance.GetMyCar (carInfo.id);
				if (ownCar != null && !baseRatingOnly)
					carRaitingLabel.rating = (float)ownCar.Rating;
				else {
					carRaitingLabel.rating = Opponents.Instance.GetBaseRating(carInfo.id, false);
				}
			}
		}

        carNameLabel.text = carInfo.fullName;
	}

	/// <summary>
	/// Only a true value does anything, centering this element; deselection needs no action.
	/// </summary>
	public void SetSelection(bool isSelect) {
		if (isSelect && centerOnClick)
			centerOnClick.OnClick ();
	}

	private void OnToggle() {
		SetSelection (toggle.value);
	}

	/// <summary>
	/// Links data and element both ways, and loads a thumbnail only when the current texture is
	/// missing or belongs to another car or preset.
	/// </summary>
	public void BindCar(CarList.CarData data) {
		carInstaData = data;
		carInfo = InfoCarData.instance.CarInfoByName (data.name);
		data.icon = this;
		var textureName = CarThumbnails.ToTexName (data.name, data.presetId);

		if (icon.mainTexture == null || icon.mainTexture.name != textureName)
		{
			InfoCarData.instance.carThumbnails.GetThumbnailForCar(data.name, data.presetId, (res) => {
				icon.mainTexture = res;
			});

		}
	}

	/// <summary>
	/// Raised by NGUI's click message; the static event fires before the instance action.
	/// </summary>
	private void OnClick() {
		if (OnClickElement != null)
			OnClickElement (this);
		if (OnClickAction != null)
			OnClickAction();
	}
}
