/*
 * Builds and drives a scrolling picker of wheel rims. RebuildIcons fills a grid with
 * RimListElements for the rim ids in CarRimsLibrary, reusing children found by name and merging
 * ids that share a base before "_sc" into one element with several variations. Toggle changes
 * polled in Update, finished centering, and SelectItem, SelectFirst and SelectRandomItem all lead
 * to UpdateSelection, which moves the highlight, stores the id and runs selectedRimDelegates.
 * RimListElement holds the variation ids and loads the chosen one's icon from the library.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RimList : MonoBehaviour
{
    public string selectedRimId;
    public RimListElement selectedRim;
    private List<RimListElement> rimIcons = new List<RimListElement>();
    [SerializeField]
    private GameObject childProto;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private UICenterOnChild centerOnChild;
    [SerializeField]
    private ToggleSelector toggleSelector;
    private RimListElement _currentIcon;
    public List<EventDelegate> selectedRimDelegates = new List<EventDelegate>();

    public List<AudioClip> selectSounds = new List<AudioClip>();
    /// <summary>
    /// Only library rims whose isBBS flag equals this value are listed.
    /// </summary>
    public bool isBBS;

    private const int StockRimCommonPrice = 1000;
    private const float SelectionDelay = .5f;
    private IEnumerator updateRimRoutine;
    /// <summary>
    /// Rim ids that contain any of these prefixes, ignoring case, are put first while
    /// GetSortedByNameRimList collects rims.
    /// </summary>
    public List<string> firstPrefix = new List<string>();

    public event Action onClick;
    /// <summary>
    /// When false, the next OnEnable skips the rebuild once, and the flag then resets to true.
    /// </summary>
    public bool isSetupRimsOnEnable = true;

    public CarVisualSettings paintData { get { return CarVisualSettings.LoadSettingsByCarName(name); } }

    /// <summary>
    /// Assigning goes through UpdateSelection, so setting this has the full side effects of a
    /// selection.
    /// </summary>
    private RimListElement currentIcon
    {
        set { UpdateSelection(value); }
        get { return _currentIcon;}
    }

    /// <summary>
    /// The last toggle index Update acted on; -1 makes the first Update sync the selection from the
    /// toggles.
    /// </summary>
    private int seltol = -1;

    private void Awake()
    {
        // The prototype is moved under this object and hidden, so NGUITools.AddChild can clone it
        // while the prototype itself never shows as a rim.
        childProto.transform.parent = transform;
        childProto.SetActive(false);
    }

    private void OnEnable()
    {
        if(isSetupRimsOnEnable)
            SetupRims();
        isSetupRimsOnEnable = true;
        RimListElement.OnClickElement += RimListElement_OnClickElement;
        // The onFinished handler is attached only after a frame, so centering that finishes before
        // then does not change the selection.
        StartCoroutine(WaitFrameAndShowScrollView());
    }

    private void OnDisable()
    {
        centerOnChild.onFinished -= UICenterOnChild_onFinished;
        RimListElement.OnClickElement -= RimListElement_OnClickElement;
        if (_currentIcon)
        {
            _currentIcon.SetSelection(false);
            _currentIcon = null;
        }
    }

    void RimListElement_OnClickElement(RimListElement element)
    {
        AudioTools.PlayRandomSound(selectSounds);
        if (onClick != null) onClick();
    }

    private void UICenterOnChild_onFinished()
    {
        // Reads the element from whichever child the centering settled on, so every centered child
        // must carry a RimListElement.
        UpdateSelection(centerOnChild.centeredObject.GetComponent<RimListElement>());
    }

    private IEnumerator WaitFrameAndShowScrollView()
    {
        yield return null;

        if (currentIcon)
            UpdateSelection(currentIcon);

        centerOnChild.onFinished += UICenterOnChild_onFinished;
    }

    private void UpdateSelection(RimListElement newSelection)
    {
        // Reselecting the current element does nothing, so the delegates fire only on a real
        // change.
        if (_currentIcon == newSelection)
            return;

        if (_currentIcon)
            _currentIcon.SetSelection(false);
        _currentIcon = newSelection;
        selectedRimId = newSelection.rimId;
        selectedRim = newSelection;
        _currentIcon.SetSelection(true);
        EventDelegate.Execute(selectedRimDelegates);

        ObjectExtensions.StartCoroutine(this, UpdateRims(), ref updateRimRoutine);
    }

    private IEnumerator UpdateRims()
    {
        yield return new WaitForSeconds(SelectionDelay);
    }

    public void UnloadAllAssets()
    {
        foreach(RimListElement icon in rimIcons)
        {
            if(icon.icon != null)
                Resources.UnloadAsset(icon.icon.mainTexture);
        }
    }

    /// <summary>
    /// Empty ids cost zero and the stock rim has a fixed price. Other ids are matched against the
    /// library ignoring case, so Rim_A and rim_a find the same item.
    /// </summary>
    public Money GetPriceById(string rimId)
    {
        if (string.IsNullOrEmpty(rimId))
            return new Money(0, 0);

        if (rimId == CarWheels.StockRimId)
            return new Money(StockRimCommonPrice, 0);

        rimId = rimId.ToLower();
        var item = System.Array.Find(CarRimsLibrary.instance.rims, p => p.rimId.ToLower() == rimId);
        var price = item.price;

        return price;
    }

    /// <summary>
    /// Scans elements in order. An exact match on an element's current id selects it through the
    /// toggle selector and centers it. Otherwise, a selectable element that lists the id among its
    /// variations switches to it. _currentIcon is cleared first so UpdateSelection runs even though
    /// only the variation changed.
    /// </summary>
    public void SelectItem(string rimId)
    {
        for (int i = 0; i < rimIcons.Count; i++)
        {
            if (rimIcons[i].rimId == rimId)
            {
                var toogleIndex = toggleSelector.toggles.FindIndex(p => p.GetComponent<RimListElement>().rimId == rimId);
                toggleSelector.Select(toogleIndex);
                selectedRim = rimIcons[i];
                centerOnChild.CenterOn(rimIcons[i].gameObject.transform);
                UpdateSelection(rimIcons[i]);
                return;
            }

            if (rimIcons[i].isSelectable)
                foreach (string name in rimIcons[i].rims)
                {
                    if (name == rimId)
                    {
                        rimIcons[i].rimId = name;
                        if (_currentIcon == rimIcons[i])
                            _currentIcon = null;
                        centerOnChild.CenterOn(rimIcons[i].gameObject.transform);
                        UpdateSelection(rimIcons[i]);
                        return;
                    }
                }
        }
    }

    public void SelectFirst()
    {
        // Needs a non-empty list; after RebuildIcons, index 0 is the stock element.
        SelectItem(rimIcons[0].rimId);
        toggleSelector.Select(0);
    }

    public void SelectRandomItem()
    {
        // The int overload of Range excludes the upper bound, so the index stays within rimIcons.
        int randomIndex = UnityEngine.Random.Range(0, rimIcons.Count);
        var center = grid.GetComponent<UICenterOnChild>();
        center.CenterOn(rimIcons[randomIndex].gameObject.transform);
        toggleSelector.Select(randomIndex);
        UpdateSelection(rimIcons[randomIndex]);
        selectedRimId = rimIcons[randomIndex].rimId;
    }

    void SetupRims()
    {
        RebuildIcons();
    }

    private void Update()
    {
        // Polls the toggle selector each frame and acts only when its selected index has changed.
        if (seltol != toggleSelector.selected)
        {
            string rimId = toggleSelector.toggles[toggleSelector.selected].GetComponent<RimListElement>().rimId;
            SelectItem(rimId);
            UnityEngine.Debug.Log(rimId);
            seltol = toggleSelector.selected;
        }
    }

    private void RebuildIcons()
    {
        // All grid children are hidden and reset first, and only those matched again below are
        // reactivated, so rims that are no longer listed stay hidden.
        rimIcons.Clear();
        foreach (Transform child in grid.transform)
        {
            child.gameObject.SetActive(false);
            child.localPosition = Vector3.zero;
        }

        AddStockRims();

        var cars = GetSortedByNameRimList();

        Transform icon = null;
        UIToggle toggle = null;

        for (int i = 0; i < cars.Count; i++)
        {
            var rim = cars[i];
            var rimId = rim.rimId;
            // Keeps the first letter and lowercases the rest, e.g. "ABC_Red" becomes "Abc_red";
            // this form names the icon object.
            rimId = rimId[0] + rimId.ToLowerInvariant().Substring(1, rimId.Length - 1);

            if (rim.isBBS != isBBS)
                continue;

            if (rim.isExclusive || rimId == CarWheels.StockRimId)
                continue;

            // Selectable ids are cut at "_sc", so all variations share one icon, e.g. "Abc_sc_red"
            // and "Abc_sc_blue" both use rimIcon_Abc.
            if(rim.isSelectable)
                rimId = rimId.Substring(0, rimId.IndexOf("_sc"));

            icon = grid.transform.GetFirstChildByName("rimIcon_" + rimId, false);

            // Comparing a Transform with false uses Unity's implicit bool conversion, so this is
            // true when no child was found.
            if (icon == false)
            {
                icon = NGUITools.AddChild(grid.gameObject, childProto).transform;
                icon.localScale = childProto.transform.localScale;
            }

            UIWidget widget = icon.GetComponent<UIWidget>();
            widget.alpha = 1f;
            RimListElement rimListElement = icon.GetComponent<RimListElement>();

            // Selectable rims build up as variations on the shared element; other rims replace its
            // id list with their single id.
            if (rim.isSelectable)
                rimListElement.AddVariation(rim.rimId);
            else
                rimListElement.rimId = rim.rimId;

            icon.name = "rimIcon_" + rimId;
            toggle = icon.GetComponent<UIToggle>();

            // The Contains checks keep toggles and elements unique when one child is reused for
            // several variations or across rebuilds.
            if (!toggleSelector.toggles.Contains(toggle))
                toggleSelector.toggles.Add(toggle);

            if (!rimIcons.Contains(rimListElement))
                rimIcons.Add(rimListElement);

            icon.gameObject.SetActive(true);
        }

        grid.repositionNow = true;
    }

    private List<CarRimsLibrary.CarRimItem> GetSortedByNameRimList()
    {
        // Ids that match a firstPrefix are inserted at the front in the order met, others are
        // appended, and ids containing "fetty" are skipped. The list is then sorted by rimId with
        // the default string comparison.
        List<CarRimsLibrary.CarRimItem> cars = new List<CarRimsLibrary.CarRimItem>();
        int counterStartRim = 0;

        foreach (CarRimsLibrary.CarRimItem rim in CarRimsLibrary.instance.rims)
        {
            bool cont = false;             
            string rimname = rim.rimId.ToLower();

            foreach(string firstPref in firstPrefix)
            { 
                cont |= rimname.Contains(firstPref.ToLower());
                if (cont == true)
                    break;
            }

            if (rimname.Contains("fetty"))
                continue;

            if (cont)
            {
                cars.Insert(counterStartRim, rim);
                counterStartRim++;
            }
            else
                cars.Add(rim);

        }
        cars.Sort((x, y) => x.rimId.CompareTo(y.rimId));

        return cars;
    }

    private void AddStockRims()
    {
        // Expects a child named rimIcon_Stock already in the grid; it is added before any library
        // rim.
        var icon = grid.transform.GetFirstChildByName("rimIcon_Stock", false);
        RimListElement rimListElement = icon.GetComponent<RimListElement>();
        var toggle = icon.GetComponent<UIToggle>();

        if (!toggleSelector.toggles.Contains(toggle))
            toggleSelector.toggles.Add(toggle);

        rimListElement.rimId = CarWheels.StockRimId;
        rimIcons.Add(rimListElement);

        icon.gameObject.SetActive(true);
    }
}

public class RimListElement : MonoBehaviour
{
    public UITexture icon;
    public UISprite iconSelect;

    private List<string> _rimId;
    public int selectedIdx = 0;

    static Dictionary<string, int> colorOrder = null;

    public static event Action<RimListElement> OnClickElement;

    public RimListElement(string rimID)
    {
        _rimId = new List<string>();
        _rimId.Add(rimID);
        SelectIdx(0);
    }

    public bool isSelectable { private set; get; }

    public List<string> rims {
        get { return _rimId; }
    }

    public int size {
        get { return _rimId.Count; }
    }

    public string rimId
    {
        // A null entry at the selected index reads as the stock rim id.
        get { return (_rimId[selectedIdx] != null) ? _rimId[selectedIdx] : CarWheels.StockRimId; }
        // Setting an id already in the list just selects it. An unknown id replaces the whole list
        // with that one id, which drops the variations.
        set
        {
            if (this._rimId == null)
                this._rimId = new List<string>();

            int index = this._rimId.IndexOf(value);
            if (index < 0)
            {
                this._rimId = new List<string>();
                this._rimId.Add(value);
                SelectIdx(0);
            }
            else
            {
                SelectIdx(index);
            }
        }
    }
    public void SelectIdx(int idx)
    {
        this.selectedIdx = idx;
        // The icon changes only when the library has an exact, case-sensitive match; otherwise the
        // previous texture stays.
        var libItem = System.Array.Find(CarRimsLibrary.instance.rims, p => p.rimId == _rimId[selectedIdx]);        

        if (libItem == null)
            return;

        icon.mainTexture = libItem.icon;
    }

    public void AddVariation(string newRimID)
    {
        if (this._rimId == null)
            this._rimId = new List<string>();

        if(this._rimId.IndexOf(newRimID) >= 0)
            return;
        
        _rimId.Add(newRimID);
        // Variations stay sorted, and the selection returns to index 0, the first id in that
        // order.
        _rimId.Sort();

        if (_rimId.Count > 1) // isSelectable
            isSelectable = true;

        SelectIdx(0);
    }

    public bool iconSelectShow
    {
        get { return iconSelect != null ? iconSelect.gameObject.activeSelf : false; }
        set
        {
            if (iconSelect)
                iconSelect.gameObject.SetActive(value);
        }
    }

    public Color[] GetColors()
    {
        Color[] colors = new Color[_rimId.Count];

        int index = 0;
        foreach (string name in _rimId)
        {
            // The color comes from the text after the last underscore, e.g. "Abc_sc_red" gives
            // red. Unknown or capitalized names give gray.
            int wordIndex = name.LastIndexOf("_") + 1;
            string rimColor = name.Substring(wordIndex, name.Length - wordIndex);
            colors[index++] = GetColorByName(rimColor);
        }
        return colors;
    }

    private Color GetColorByName(string colorName)
    {
        switch (colorName)
        {
            case "white"    : return Color.white;
            case "green"    : return Color.green;
            case "red"      : return Color.red;
            case "magenta"  : return Color.magenta;
            case "gray"     : return Color.gray;
            case "yellow"   : return Color.yellow;
            case "black"    : return Color.black;
            case "blue"     : return Color.blue;
        }
        return Color.gray;
    }

    public void SetSelection(bool isSelect)
    {
        Animator animator = GetComponent<Animator>();
        // Drives the toggleOn animator parameter, so the element needs an Animator component.
        animator.SetBool("toggleOn", isSelect);

        UIKeyNavigation keyNavigation = GetComponent<UIKeyNavigation>();
        if (keyNavigation)
        {
            // When key navigation is present, the selected element becomes the starting selection
            // and navigation is refreshed.
            keyNavigation.startsSelected = isSelect;

            if (isSelect)
                UIKeyNavigation.UpdateSelection();
        }
    }

    private void Update()
    {
        // On every frame with no texture set, retries the library lookup for the selected id.
        if(icon.mainTexture == null) 
        {
            var libItem = System.Array.Find(CarRimsLibrary.instance.rims, p => p.rimId == _rimId[selectedIdx]);
            if (libItem == null)
                return;
            icon.mainTexture = libItem.icon;
        }
    }
}
