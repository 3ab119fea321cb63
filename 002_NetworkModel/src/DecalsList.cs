/*
 * Manages a horizontal, scrolling list of decal entries for three car views (left, right and top),
 * each with its own scroll view and element list, and keeps the selected entry in step with the
 * DecalPlacer on the same object. SetCarDecalLayers builds every view from CarDecalLayers through
 * SetLayer and leaves the top view active. In each list the add-decal button is kept last, so
 * decal entries sit at indices 0 to Count-2. Adding, duplicating, removing and reordering edit the
 * active list and its scroll view children together. Update selects the centered entry once
 * scrolling stops, and LateUpdate lays out the visible children by scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class DecalsList: MonoBehaviour
{
    /// <summary>
    /// Source of the per-view descriptor lists: SetLayer builds entries from it and RemoveSelected
    /// deletes from it.
    /// </summary>
    private CarDecalLayers decals;
    private DecalsListElement _selectedDecal;
    private DecalPlacer decalPlacer;

    /// <summary>
    /// Leaves out the trailing add-decal button, so a list holding only the button has length 0.
    /// </summary>
    public int Length { get { return decalsList == null ? 0 : decalsList.Count - 1; } }
    /// <summary>
    /// Name that marks the add-decal button; HideChilds, Clear, GetDecals and UpdateSelection find
    /// or skip the button by this name.
    /// </summary>
    public const string ADD_NEW_DECAL = "add_new_decal";

    [Header("ScrollView")]
    private UIScrollView activeScrollView;
    public UIScrollView leftScrollView;
    public UIScrollView rightScrollView;
    public UIScrollView topScrollView;
    public GameObject childProto;
    public GameObject addDecalGO;
    public UIButton buttonEditDecal;

    /// <summary>
    /// Points at one of the three per-view lists below and is always switched together with
    /// activeScrollView.
    /// </summary>
    private List<DecalsListElement> decalsList;
    private List<DecalsListElement> leftDecalsList = new List<DecalsListElement>();
    private List<DecalsListElement> rightDecalsList = new List<DecalsListElement>();
    private List<DecalsListElement> topDecalsList = new List<DecalsListElement>();

    /// <summary>
    /// Sum of the prices of the new entries in each view; GetPrice adds the three.
    /// </summary>
    private Money leftPrice;
    private Money rightPrice;
    private Money topPrice;

    private IEnumerator centerSelectionRoutine;

    public List<AudioClip> selectSounds = new List<AudioClip>();
    public float childOffset = 450;
    private float childXScale;
    /// <summary>
    /// Seconds the scroll view must stay still, counted in notMovingElapsed, before Update selects
    /// the centered entry.
    /// </summary>
    private float selectionDelay = 0.5f;
    private float notMovingElapsed;
    private int activeLayer;


    /// <summary>
    /// Local x given to the first visible child in LateUpdate's layout.
    /// </summary>
    private float _wrapOffset;
    /// <summary>
    /// Makes sure the prototype is moved under this transform only once.
    /// </summary>
    private bool _protoInit;
    public delegate void OnClickList();
    public OnClickList onClick;

    private Vector3 scrollViewPrevPosition;
    /// <summary>
    /// Compares against the position that Update stored at the end of the previous frame.
    /// </summary>
    private bool isMoving { get { return scrollViewPrevPosition.x != activeScrollView.transform.localPosition.x; } }

    public DecalPlacer Placer { get { return decalPlacer; } }

    public bool isChanged
    {
        // The flag lives on the DecalPlacer, so the placer and this list share it.
        get { return decalPlacer.needApply; }
        set { decalPlacer.needApply = value; }
    }

    public DecalsListElement selectedDecal
    {
        get { return _selectedDecal; }
        // Assigning the current selection again does nothing; OnEnable calls UpdateSelection
        // directly when it needs to apply it again.
        set
        {
            if (_selectedDecal != value)
                UpdateSelection(value);
        }
    }

	void OnEnable()
	{
        // On re-enable, applies the stored selection again: its highlight, the placer's target and
        // the centering.
        if(_selectedDecal != null)
            UpdateSelection (_selectedDecal);
	}

    void Start()
    {
        leftPrice = new Money(0, 0);
        rightPrice = new Money(0, 0);
        topPrice = new Money(0, 0);

        // UpdateSelection dereferences decalPlacer, so it has to be assigned before any selection
        // is made.
        decalPlacer = gameObject.GetComponent<DecalPlacer>();
        this.StartCoroutine(CenterOnSelection(), ref centerSelectionRoutine);

        // On TV builds the edit button calls OnClick, which then skips touch hit-testing.
        if (Settings.TvVersion)
        {
            buttonEditDecal.onClick.Add(new EventDelegate(OnClick));
        }
    }

    public void SetCarDecalLayers(CarDecalLayers layers)
    {
        decals = layers;
        SetLayer(CarDecalLayers.LEFT);
        SetLayer(CarDecalLayers.RIGHT);
        SetLayer(CarDecalLayers.TOP);
        // Building the lists is not a user edit, so the pending-apply flag is cleared.
        isChanged = false;
    }

    /// <summary>
    /// Switches the shown view and rebuilds its entries from the layer data. markNewElements flags
    /// newly created entries as new so that UpdatePrice counts them.
    /// </summary>
    public void SetLayer(int layer, bool markNewElements = false)
    {
        if (activeScrollView != null)
        {
            activeScrollView.gameObject.SetActive(false);
            // Hiding also cuts each child's name back to its prefix, which lets the loop below
            // find and reuse that child.
            HideChilds();
        }

        activeLayer = layer;
        switch (layer)
        {
            case CarDecalLayers.LEFT:
                activeScrollView = leftScrollView;
                decalsList = leftDecalsList;
                break;
            case CarDecalLayers.RIGHT:
                activeScrollView = rightScrollView;
                decalsList = rightDecalsList;
                break;
            case CarDecalLayers.TOP:
                activeScrollView = topScrollView;
                decalsList = topDecalsList;
                break;
        }
        activeScrollView.gameObject.SetActive(true);

        if (!_protoInit)
        {
            _protoInit = true;
            // The prototype is moved out of the scroll views so it is never taken for a list
            // entry.
            childProto.transform.parent = transform;
        }
       
        int i = 0;
        int cnt = decals.GetLayersForView(layer).Count;
       
        Transform scrollViewTransform = activeScrollView.transform;
        decalsList.Clear();

        Vector3 childProtoScale = childProto.transform.localScale;
        for (int j = 0; j < cnt; j ++)
        {
            CarDecalDesc decal = decals.GetLayersForView(layer)[j];
            // Names have the form decal_<pack>_<decal>_<layer>_<index>; this prefix is what
            // HideChilds leaves behind.
            string prefix = "decal_" + decal.packId + "_" + decal.decalId + "_" + layer + "_";

            Transform child = scrollViewTransform.GetFirstChildByName(prefix);
            bool isNew = false;

            if (child != null)
            {
                // A reused child keeps its icon and isNew flag; only its index suffix and
                // descriptor are renewed.
                child.name = prefix + j;  
                DecalsListElement elem = child.GetComponent<DecalsListElement>();
                elem.decalDesc = decal;
                decalsList.Add(elem);
            } 
            else if(!child)
            {
                child = (Instantiate(childProto) as GameObject).transform;
                child.parent = scrollViewTransform;
                child.localScale = childProtoScale;
                isNew = markNewElements;

                UIWidget widget = child.gameObject.GetComponent<UIWidget>();
                widget.alpha = 1f;

                DecalsListElement elem = child.gameObject.GetComponent<DecalsListElement>();
                elem.SetDecal(decal);
                elem.InitIcon();
                // An entry that is already new is never unflagged here.
                elem.isNew = isNew || elem.isNew;
                decalsList.Add(elem);
               
                // Starting x only, since LateUpdate lays out the children every frame. With
                // childOffset 450 the step is 450·325/500 = 292.5.
                child.localPosition = scrollViewTransform.localPosition + new Vector3(i * (childOffset * 325f / 500f), 0f, 0f);

                child.name = prefix + j;
                i++;
            }

            NGUITools.SetActive(child.gameObject, true);          
        }

        // Moves the add button to the end of the list after the decals.
        ResetAddDecalButtonPosition();

        NGUITools.SetActive(childProto, false);

        // Selects the last decal when there is one. With 3 decals plus the button, Count is 4 and
        // the index is 2; with only the button it is 0.
        int selectIndex = decalsList.Count > 1 ? decalsList.Count - 2 : 0;

        UpdatePrice();
        UpdateSelection(decalsList[selectIndex]);
    }

    public List<CarDecalDesc> GetDecals()
    {
        List<CarDecalDesc> result = new List<CarDecalDesc>();

        for (int i = 0; i < decalsList.Count; i++)
        {
            if (decalsList[i].name == ADD_NEW_DECAL)
                continue;

            result.Add(decalsList[i].decalDesc);
        }

        return result;
    }

    /// <summary>
    /// Deactivates every child of the active view and strips each decal name's trailing index, so
    /// decal_1_2_0_5 becomes decal_1_2_0_.
    /// </summary>
    public void HideChilds()
    {
        Transform scrollViewTransform = activeScrollView.transform;

        int cnt = scrollViewTransform.childCount;
        for (int i = 0; i < cnt; i++)
        {
            Transform child = scrollViewTransform.GetChild(i);

            NGUITools.SetActive(child.gameObject, false);

            if (child.name == ADD_NEW_DECAL)
                continue;

            child.name = child.name.Substring(0, child.name.LastIndexOf("_") + 1);           
        }
    }

    /// <summary>
    /// Destroys every child of the active view except the add button, then leaves the list holding
    /// only the button. skipIndex moves forward only past the button, and the loop runs once per
    /// original child.
    /// </summary>
    public void Clear(bool notUpdateSelection = false)
    {
        int childCount = activeScrollView.transform.childCount;
        int skipIndex = 0;
        for (int i = 0; i < childCount; i++)
        {
         Transform child = activeScrollView.transform.GetChild(skipIndex);
            
            if (child.name != ADD_NEW_DECAL)
                child.gameObject.DeepDestroy(true);
            else
                skipIndex++;
        }
        // The button's component is kept so it can be put back as the only list element.
        DecalsListElement addButton = decalsList.Find(d => d != null && d.name == ADD_NEW_DECAL);
        decalsList.Clear();
        decalsList.Add(addButton);
        UpdatePrice();

        // ClearAll passes true and sets the selection itself afterwards.
        if (notUpdateSelection)
            return;

        if(gameObject.activeInHierarchy)
        {
            UpdateSelection(activeScrollView.transform.GetChild(0).GetComponent<DecalsListElement>());
            CenterOnSelection();
        }
    }

    /// <summary>
    /// Points activeScrollView and decalsList at each view in turn so that Clear works on it, then
    /// restores the pair for activeLayer.
    /// </summary>
    public void ClearAll()
    {
        //Clear all layers
        activeScrollView = leftScrollView;
        decalsList = leftDecalsList;
        Clear(true);
        UpdatePrice();

        activeScrollView = rightScrollView;
        decalsList = rightDecalsList;
        Clear(true);
        UpdatePrice();

        activeScrollView = topScrollView;
        decalsList = topDecalsList;
        Clear(true);
        UpdatePrice();

        //Set for active layer
        switch (activeLayer)
        {
            case CarDecalLayers.LEFT:
                activeScrollView = leftScrollView;
                decalsList = leftDecalsList;
                break;
            case CarDecalLayers.RIGHT:
                activeScrollView = rightScrollView;
                decalsList = rightDecalsList;
                break;
            case CarDecalLayers.TOP:
                activeScrollView = topScrollView;
                decalsList = topDecalsList;
                break;
        }

        // With the hierarchy inactive the selection is left unchanged.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        UpdateSelection(activeScrollView.transform.GetChild(0).GetComponent<DecalsListElement>());
        CenterOnSelection();
    }

    public void AddDecal(CarDecalDesc decal, bool isCopy = false)
    {
        // A new decal starts with angle 0 and x 0.5; a copy keeps the placement it was copied
        // with.
        if (!isCopy)
        {
            decal.angle = 0f;
            decal.x = 0.5f;
        }

        isChanged = true;
        Transform child = childProto.transform;
        // The prototype is switched on so its clone is active, and switched off again after
        // placing.
        NGUITools.SetActive(child.gameObject, true);   

        child = (Instantiate(childProto) as GameObject).transform;
        child.parent = activeScrollView.transform;
        child.localScale = childProto.transform.localScale;
        // Count-1 is the index the new entry takes when it goes in before the add button.
        string prefix = "decal_" + decal.packId + "_" + decal.decalId + "_" + activeLayer + "_" + (decalsList.Count - 1);

        UIWidget widget = child.gameObject.GetComponent<UIWidget>();
        widget.alpha = 1f;

        DecalsListElement elem = child.gameObject.GetComponent<DecalsListElement>();
        elem.SetDecal(decal);
        elem.InitIcon();
        elem.isNew = true;

        // A copy goes right after the selected entry, both in the list and in sibling order; the
        // siblings of the later entries are each pushed back by one.
        if (isCopy)
        {
            elem.gameObject.transform.SetSiblingIndex(selectedDecal.gameObject.transform.GetSiblingIndex() + 1);
            int selected = decalsList.IndexOf(selectedDecal);
            for (int i = selected + 1; i < decalsList.Count; i++)
            {
                decalsList[i].gameObject.transform.SetSiblingIndex(decalsList[i].gameObject.transform.GetSiblingIndex() + 1);
            }
            decalsList.Insert(selected + 1, elem);
        }
        else
        {
            // The new entry takes the add button's sibling slot, pushing the button after it;
            // ResetAddDecalButtonPosition then moves the button back to the end of the list.
            elem.gameObject.transform.SetSiblingIndex(decalsList[decalsList.Count - 1].gameObject.transform.GetSiblingIndex());
            decalsList.Add(elem);
        }

        child.localPosition = childProto.transform.localPosition + new Vector3((decalsList.Count - 1) * childOffset, 0, 0);
        child.name = prefix;

        ResetAddDecalButtonPosition();

        NGUITools.SetActive(childProto, false);

        UpdatePrice();

        UpdateSelection(decalsList[decalsList.IndexOf(elem)]);

        // Stops the coroutines already running on this component before starting a new centering.
        StopAllCoroutines();
        StartCoroutine(CenterOnSelection());
    }

    public void DuplicateSelected()
    {
        CarDecalDesc copyDecal = new CarDecalDesc();
        copyDecal.CopyFrom(selectedDecal.decalDesc);
        AddDecal(copyDecal, true);
    }

    /// <summary>
    /// Deletes the selected decal from the layer data and from the list, then selects a neighbour.
    /// With [A,B,C,button], removing C (index 2 = Count-2) selects B; removing A keeps index 0,
    /// which becomes B; removing the only decal gives -1, clamped to 0, the button.
    /// </summary>
    public void RemoveSelected()
    {
        if (selectedDecal == null || selectedDecal.name == ADD_NEW_DECAL)
            return;

        decals.GetLayersForView(activeLayer).Remove(selectedDecal.decalDesc);
        DecalsListElement deleteDecal = decalsList.Find(p => p == selectedDecal);
        DecalsListElement tempDecal = selectedDecal;
        int index = decalsList.FindIndex(p => p == selectedDecal);
        index += index == decalsList.Count - 2 ? -1 : 0;
        index = index < 0 ? 0 : index;
        decalsList.Remove(deleteDecal);
        selectedDecal = decalsList[index];
        tempDecal.DeepDestroy(true);
        UpdatePrice();
    }

    /// <summary>
    /// True while another decal, not the button, follows the selection.
    /// </summary>
    public bool MayUpInLayer
    {
        get
        {
            int index = decalsList.IndexOf(_selectedDecal);
            return (index < decalsList.Count - 2) ? true : false;
        }
    }

    public bool MayDownInLayer
    {
        get
        {
            int index = decalsList.IndexOf(_selectedDecal);
            return (index > 0) ? true : false;
        }
    }

    /// <summary>
    /// Swaps the selection with the previous entry in the list and in sibling order, and renames
    /// both so their suffixes match their new indices.
    /// </summary>
    public void DownSelected()
    {
        int index = decalsList.IndexOf(_selectedDecal);
        if (index > 0)
        {
            CarDecalDesc descriptor = decalsList[index].decalDesc;
            CarDecalDesc animableObject = decalsList[index - 1].decalDesc;

            string prefix = "decal_" + descriptor.packId + "_" + descriptor.decalId + "_" + activeLayer + "_" + (index - 1);
            string prefix2 = "decal_" + animableObject.packId + "_" + animableObject.decalId + "_" + activeLayer + "_" + index;

            decalsList.Swap(index, index - 1);

            int currentIndex = decalsList[index].gameObject.transform.GetSiblingIndex();
            int moveToIndex = decalsList[index - 1].gameObject.transform.GetSiblingIndex();

            decalsList[index].gameObject.transform.SetSiblingIndex(moveToIndex);
            decalsList[index - 1].gameObject.transform.SetSiblingIndex(currentIndex);

            decalsList[index].gameObject.name = prefix2;
            decalsList[index - 1].gameObject.name = prefix;

            isChanged = true;

            StartCoroutine(CenterOnSelection());
        }
    }

    /// <summary>
    /// Mirror of DownSelected: swaps the selection with the next entry, which can never be the
    /// button.
    /// </summary>
    public void UpSelected()
    {
        int index = decalsList.IndexOf(_selectedDecal);
        if (index < decalsList.Count - 2)
        {
            CarDecalDesc descriptor = decalsList[index].decalDesc;
            CarDecalDesc descriptor2 = decalsList[index + 1].decalDesc;
            string prefix = "decal_" + descriptor.packId + "_" + descriptor.decalId + "_" + activeLayer + "_" + (index + 1);
            string prefix2 = "decal_" + descriptor2.packId + "_" + descriptor2.decalId + "_" + activeLayer + "_" + (index);

            decalsList.Swap(index, index + 1);
            decalsList[index].gameObject.name = prefix2;

            int currentIndex = decalsList[index].gameObject.transform.GetSiblingIndex();
            int moveToIndex = decalsList[index + 1].gameObject.transform.GetSiblingIndex();

            decalsList[index].gameObject.transform.SetSiblingIndex(moveToIndex);
            decalsList[index + 1].gameObject.transform.SetSiblingIndex(currentIndex);

            decalsList[index + 1].gameObject.name = prefix;

            isChanged = true;
            StartCoroutine(CenterOnSelection());
        }
    }

    public void SelectNext()
    {
        int index = decalsList.IndexOf(_selectedDecal);
        // Wraps to the start. Landing on the button on non-TV builds is redirected by
        // UpdateSelection to the last decal.
        UpdateSelection(decalsList[(index + 1) % decalsList.Count]);
    }

    public void SelectPrev()
    {
        int index = decalsList.IndexOf(_selectedDecal);
        // Adding Count keeps the value positive: index 0 with Count 4 gives 3.
        UpdateSelection(decalsList[(index + decalsList.Count - 1) % decalsList.Count]);
    }

    /// <summary>
    /// Off TV, turns the touch pixel position into viewport 0–1, then world space, then panel-local
    /// space, and selects the first entry within half a childOffset of it. When the list holds only
    /// the button it returns with no sound or callback.
    /// </summary>
    void OnClick()
    {
        UIPanel scrollViewTransform = activeScrollView.GetComponent<UIPanel>();

        Vector3 touchPos = addDecalGO.transform.position;
        Vector3 touchWorldPos = addDecalGO.transform.position;

        if (!Settings.TvVersion)
        {
            touchPos = new Vector3(Mathf.Clamp01(UICamera.currentTouch.pos.x / Screen.width), Mathf.Clamp01(UICamera.currentTouch.pos.y / Screen.height), 0f);
        
            if(decalsList.Count < 2)
            {
                return;
            }

            touchWorldPos = UICamera.currentCamera.ViewportToWorldPoint(touchPos);

            Vector3 scrollViewTouchPos = scrollViewTransform.cachedTransform.InverseTransformPoint(touchWorldPos);

            DecalsListElement selectElem = decalsList.Find(a => Vector3.Distance(a.transform.localPosition, scrollViewTouchPos) <= childOffset / 2f);

            if (selectElem != null)
            {
                selectedDecal = selectElem;
            }
        }

        AudioTools.PlayRandomSound(selectSounds);

        if (onClick != null)
        {
            onClick();
        }
    }

    /// <summary>
    /// Waits for the next fixed update, then has the view's UICenterOnChild center on the selection
    /// if there is one.
    /// </summary>
    public IEnumerator CenterOnSelection()
    {
        yield return new WaitForFixedUpdate();
		if(_selectedDecal)
		{
	        UICenterOnChild ch = activeScrollView.GetComponent<UICenterOnChild>();
	        ch.CenterOn(_selectedDecal.transform);
		}
    }

    /// <summary>
    /// Removes the old highlight and on non-TV builds turns a pick of the add button into a pick of
    /// the last decal. When no decal exists, it disables the placer and only centers the view.
    /// Otherwise it highlights the entry and gives its descriptor and the view to the placer.
    /// </summary>
    void UpdateSelection(DecalsListElement newSelection)
    {
        decalPlacer.enabled = true;
        if (_selectedDecal)
        {
            _selectedDecal.SetSelection(false);
        }

        _selectedDecal = newSelection;
        if (!Settings.TvVersion && newSelection.name == ADD_NEW_DECAL && decalsList.Count > 1)
        {
            newSelection.SetSelection(false);
            _selectedDecal = decalsList[decalsList.Count - 2];
        } 
        else if(!Settings.TvVersion && newSelection.name == ADD_NEW_DECAL)
        {
            decalPlacer.enabled = false;
            StartCoroutine(CenterOnSelection());
            return;
        }

        _selectedDecal.SetSelection(true);

        decalPlacer.SetCarDecalDesc(_selectedDecal.decalDesc, activeLayer);

        this.StartCoroutine(CenterOnSelection(), ref centerSelectionRoutine);
    }

    void Update()
    {
        if (activeScrollView == null)
        {
            return;
        }

        // Any horizontal movement resets the still-time; unscaled time keeps the count going while
        // timeScale is 0.
        notMovingElapsed = isMoving ? 0f : (notMovingElapsed + Time.unscaledDeltaTime);

        // Off TV, once the view has stayed still long enough, the entry UICenterOnChild has
        // centered becomes the selection.
        if (!Settings.TvVersion && notMovingElapsed > selectionDelay)
        {
            UICenterOnChild centerOnChild = activeScrollView.GetComponent<UICenterOnChild>();
            if (centerOnChild.centeredObject)
            {
                DecalsListElement elem = centerOnChild.centeredObject.GetComponent<DecalsListElement>();
                if ((elem != selectedDecal) && elem)
                {
                    UpdateSelection(elem);
                }
            }
        }

        // Stored last so the next frame's isMoving compares against this frame.
        scrollViewPrevPosition = activeScrollView.transform.localPosition;
    }

    /// <summary>
    /// Lays out the active, non-transparent children in sibling order. Each gap is
    /// childOffset·(scaleA+scaleB+0.25)/2; with both scales 1 and offset 450 the gap is 506.25.
    /// </summary>
    void LateUpdate()
    {
        if (activeScrollView == null)
        {
            return;
        }

        float prevPos = 0f;
        float prevScale = 0f;
        int activeChilds = 0;

        int childCount = activeScrollView.transform.childCount;
       
        for (int i = 0; i < childCount; i++)
        {
            Transform child = activeScrollView.transform.GetChild(i);
            Transform child1 = child.transform;

            if (!child.gameObject.activeInHierarchy || child.GetComponent<UIWidget>().alpha == 0f)
            {
                continue;
            }
            
            float thisScale = child1.localScale.x;

            float childpos = _wrapOffset;

            if (activeChilds > 0)
            {
                childpos = prevPos + childOffset * ((thisScale + prevScale + 0.25f) / 2);
            }
            
            child.transform.localPosition = new Vector3(childpos, child.transform.localPosition.y, child.transform.localPosition.z);

            prevPos = child1.localPosition.x;
            prevScale = child1.localScale.x;

            activeChilds ++;
        }
    }

    /// <summary>
    /// Adds up the library prices of the entries flagged isNew and stores the total in the slot for
    /// activeLayer.
    /// </summary>
    void UpdatePrice()
    {
        Money price = new Money(0, 0);

        foreach (var deca in decalsList)
        {
            if (deca.isNew)
            {
                Decal d = DecalLibrary.instance.FindDecal(deca.decalDesc.packId, deca.decalDesc.decalId);
                price += d.price;
            }
        }

        switch (activeLayer)
        {
            case CarDecalLayers.LEFT:
                leftPrice = price;
                break;
            case CarDecalLayers.RIGHT:
                rightPrice = price;
                break;
            case CarDecalLayers.TOP:
                topPrice = price;
                break;
        }
    }

    /// <summary>
    /// Finds the add button under this transform, moves it into the active view, and removes and
    /// re-adds it so it is the list's last element.
    /// </summary>
    void ResetAddDecalButtonPosition()
    {
        Transform addButtonTransform = transform.GetFirstChildByName(ADD_NEW_DECAL);
        addButtonTransform.parent = activeScrollView.transform;
        DecalsListElement addButtonInList = decalsList.Find(p => p.name == ADD_NEW_DECAL);
        if (addButtonInList != null)
        {
            decalsList.Remove(addButtonInList);
        }
        NGUITools.SetActive(addButtonTransform.gameObject, true);
        DecalsListElement elem = addButtonTransform.GetComponent<DecalsListElement>();
        elem.name = ADD_NEW_DECAL;
        decalsList.Add(elem);
        NGUITools.SetActive(childProto, false);
    }

    /// <summary>
    /// Total over all three views.
    /// </summary>
    public Money GetPrice()
    {
        return rightPrice + leftPrice + topPrice;
    }
}
