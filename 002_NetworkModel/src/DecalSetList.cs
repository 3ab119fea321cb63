/*
 * Builds a horizontal strip of decal pack icons and tracks which one is selected. Init filters and
 * orders the DecalLibrary packs, reuses or clones child objects named after each pack id, lays
 * them out and selects the first. Later calls only resync the selection to the centered child.
 * Clicks, the toggle selector and the end of centering all change the selection through
 * UpdateSelection, which moves the highlight. The selected property maps the selected element's
 * name back to its pack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DecalSetList : MonoBehaviour
{
	float childXScale;
	public GameObject childProto;

	private List<DecalsListElement> decalsList;

	#region Inspector variables
	public UIGrid grid;

	#region GUI
	[SerializeField]
	private ToggleSelector           toggleSelector;
	[SerializeField]
	private UICenterOnChild          centerOnChild;
	#endregion
	#endregion

	#region Private variables	

	/// <summary>
	/// Horizontal spacing between pack icons, in grid-local units.
	/// </summary>
	float       childOffset        = 500.0f;

	bool _protoInit;
	bool initialized;
	IEnumerator centerSelectionRoutine;

    /// <summary>
    /// Packs whose lowercased id contains any of these entries, ignoring case, are moved to the
    /// front.
    /// </summary>
    [SerializeField]
    private List<string> firstPrefix = new List<string>();
    #endregion

    #region Public variables
    public List<AudioClip> selectSounds = new List<AudioClip>();
	#endregion
	DecalsListElement _selectedDecal;
	public DecalsListElement selectedDecal
	{
		get { return _selectedDecal; }
		set
		{
			if (_selectedDecal != value)
				UpdateSelection(value);
		}
	}

    #region MonoBehaviour
    void Start()
    {
        if (toggleSelector)
        {
            toggleSelector.AddListener(OnToggleSelected);
        }

        centerOnChild.onFinished += UICenterOnChild_onFinished;
    }
	void UICenterOnChild_onFinished ()
	{
		UpdateSelection (centerOnChild.centeredObject.GetComponent<DecalsListElement>());
	}
    private void OnToggleSelected()
    {
        if (toggleSelector.selected < decalsList.Count && toggleSelector.selected >= 0)
        {
            UpdateSelection(decalsList[toggleSelector.selected]);
        }
    }

    #endregion		

    /// <summary>
    /// Matches the selected element's name, which Init set to the pack id, against the library.
    /// When nothing matches it falls back to the first pack.
    /// </summary>
    public DecalPack selected
	{
		get 
		{
			for (int i = 0; i <  DecalLibrary.instance.packs.Length; i++)
			{
				if (DecalLibrary.instance.packs [i].packId == _selectedDecal.name)
				{
					return DecalLibrary.instance.packs [i];
				}								
			}
			return DecalLibrary.instance.packs [0];			
		}	
	}

	public void Init()
	{
		if (initialized)
		{
			// Repeat calls do not rebuild the strip; they select whatever UICenterOnChild
			// currently has centered.
			UICenterOnChild centerOnChild = grid.GetComponent<UICenterOnChild> ();

			if (centerOnChild.centeredObject)
			{
				DecalsListElement element = centerOnChild.centeredObject.GetComponent<DecalsListElement>();
				if (element)
					UpdateSelection (element);
			}
			return;

		}
			
		if (decalsList == null)
		{
			decalsList = new List<DecalsListElement> ();
		}

        if (!_protoInit)
        {
            _protoInit = true;

            // The prototype is reparented once and hidden at the end of Init. Its local position
            // is the origin of the layout.
            childXScale = childProto.transform.localScale.x;

            childProto.transform.parent = transform;
        }

        // init objects on screen to init
        int count = 1;

        var listIds = new List<string>();

        var adjIndex = 0;
        for (int i = 0; i < DecalLibrary.instance.packs.Length; i++)
        {
            var packId = DecalLibrary.instance.packs[i].packId;
            // The four named packs, packs with no decals and ids containing the checked substring
            // are left out of the strip.
            if (packId == "Pack24_special" ||
                packId == "Pack25_special2" ||
                packId == "Pack26_special3" ||
                packId == "pack26_words" || 
                DecalLibrary.instance.packs[i].decals.Length == 0) continue;
            if (packId.Contains("Instagram")) continue;

            var isFirst = false;
            var checkPack = packId.ToLower();

            foreach (var item in firstPrefix)
            {
                isFirst = checkPack.Contains(item.ToLower());
                if (isFirst) break;
            }

            // Prefixed packs are inserted at adjIndex, so they keep library order among
            // themselves. For example, library order A, B, C, D with B and D prefixed gives B, D,
            // A, C.
            if (isFirst)
            {
                listIds.Insert(adjIndex, packId);
                adjIndex++;
            }
            else
            {
                listIds.Add(packId);
            }
        }

        for (int i = 0; i < listIds.Count; i++)
        {
            var packId = listIds[i];

            // A child already named after the pack is reused instead of being cloned again.
            var objFound = grid.transform.GetFirstChildByName(packId);

            if (!objFound)
            {
                objFound = GameObject.Instantiate(childProto).transform;
                objFound.parent = grid.transform;
                objFound.localScale = childProto.transform.localScale;
            }

            NGUITools.SetActive(objFound.gameObject, true);

            UIWidget childWidget = objFound.GetComponent<UIWidget>();

            childWidget.alpha = 1.0f;

            DecalsListElement childLogic = objFound.GetComponent<DecalsListElement>();
            childLogic.icon.mainTexture = DecalLibrary.instance.FindDecalPack(packId).icon;
            childLogic.icon.name = packId;
            decalsList.Add(childLogic);

            // Icon i sits i × 500 units to the right of the prototype.
            objFound.localPosition = childProto.transform.localPosition + new Vector3(i * childOffset, 0.0f, 0.0f);

            objFound.name = packId;
			// Removing the handler before adding it keeps a reused child from getting it twice.
			childLogic.OnClickElement -= DecalIcon_OnClickElement;
			childLogic.OnClickElement += DecalIcon_OnClickElement;

			count++;
		}

        if (toggleSelector)
        {
            toggleSelector.RebuildSelector(() => {
                toggleSelector.selected = 0;
            });
        }

        // Requires at least one pack to survive the filter.
        UpdateSelection (decalsList [0]);

        NGUITools.SetActive (childProto, false);

		initialized = true;
	}
	private void DecalIcon_OnClickElement(DecalsListElement selectedIcon)
	{				
		if (selectedIcon != null)
		{
			selectedDecal = selectedIcon;
			UpdateSelection(selectedDecal);
		}
		AudioTools.PlayRandomSound (selectSounds);				
	}
	/// <summary>
	/// newSelection must not be null. The previous selection, if any, is unhighlighted first.
	/// </summary>
	private void UpdateSelection(DecalsListElement newSelection)
	{		
		if (_selectedDecal)
			_selectedDecal.SetSelection (false);
		
		_selectedDecal = newSelection;			
		
		_selectedDecal.SetSelection (true);			
	}
}
