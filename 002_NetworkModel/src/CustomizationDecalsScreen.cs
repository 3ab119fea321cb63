/*
 * Runs a screen for editing the decals on a car's custom preset. Each side is a view index: 0 is
 * left, 1 is top and 2 is right, and the active camera flag object decides which one is shown.
 * Start wires the buttons and starts InitDecalList, which waits for the list's placer and then
 * loads the preset's decal set. Each button edits decalsList and writes the list back into that
 * view of the preset. Edits that change the list are wrapped in EndDecalsEdit and BeginDecalsEdit
 * on the car paint. Update tracks layer, selection and colour changes each frame and calls
 * Repaint, while BuyIt turns all three views into network decals and saves them to the profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomizationDecalsScreen : IScreen {

    /// <summary>
    /// Resolved in Start; OnPush only restarts InitDecalList once this is set.
    /// </summary>
    private CarShower carShower;

    public DecalsList decalsList;

    public GameObject carTapZone;

    [Header("Buttons")]
    public UIButton clearButton;
    public UIButton removeButton;
    public UIButton mirrorButton;
    public UIButton flipButton;
    public UIButton buttonShowLeft;
    public UIButton buttonShowRight;
    public UIButton buttonShowTop;
    public UIButton buttonAddDecal;
    public UIButton buttonClearAll;
    public UIButton buyButton;
    public UIButton buttonUpInLayer;
    public UIButton buttonDownInLayer;
    public UIButton buttonView;

    public UIButton buttonMoveDecal;
    public UIButton buttonScaleDecal;
    public UIButton buttonRotateDecal;
    public UIButton buttonApplyDecal;
    public UIButton buttonDuplicate;

    public UIButton buttonLeft;
    public UIButton buttonRight;

    public ColorPickerNgui colorPicker;
    public GameObject blockTopButtons;
    public GameObject blockTvOsButtons;


    [Header("Labels")]
    [Space(5)]
    public UILabel priceLabel;
    public UILabel saveLabel;
    public UILabel saveCenteredLabel;
    public UILabel editDecalLabel;

    public GameObject coinIcon;
    public GameObject moveTipLayout;
    public GameObject rotateTipLayout;
    public GameObject scaleTipLayout;

    [Header("Camera Placers")]
    [Space(5)]
    public GameObject leftDecalsFlag;
    public GameObject rightDecalsFlag;
    public GameObject topDecalsFlag;

    [Header("Params")]
    [Space(5)]
    public int LIMIT_DECALS_PER_SIDE;
    /// <summary>
    /// Seconds that ShowAnotherSide keeps the opposite side on screen after Mirror.
    /// </summary>
    public float anotherSideShowTime;

    private CarDecalLayers decals;
    /// <summary>
    /// The list selection as seen on the previous frame; Update compares it with
    /// decalsList.selectedDecal to detect a new selection and call Repaint.
    /// </summary>
    private DecalsListElement selectedDecal;
    private CarDecalDesc saveDecalDesc;
    /// <summary>
    /// Collects decalsList.isChanged across frames until Repaint resets it; Update also feeds it
    /// into canBuy.
    /// </summary>
    private bool somethingChanged = false;
    /// <summary>
    /// Set by EnableAllButtons(false); while set, RepaintButtons disables every decal editing
    /// button and hides the colour picker.
    /// </summary>
    private bool disableButtons = false;

    /// <summary>
    /// View index being edited (0 left, 2 right, 1 top), recomputed at the end of Update from the
    /// active flag; when it differs from prevDecalLayer, Update calls ShowDecals to reload the
    /// list.
    /// </summary>
    private int currentDecalLayer;
    private int prevDecalLayer;

    /// <summary>
    /// Kept so that OnLoseFocus removes the same delegate instance that Activate added to the back
    /// button.
    /// </summary>
    private EventDelegate onExitDelegate;

    bool needToClear;
    /// <summary>
    /// Stays true from the first change until OnEnable resets it; OnExit then shows the exit popup
    /// instead of just re-enabling the back button.
    /// </summary>
    bool canBuy;

    /// <summary>
    /// OnExit invokes these without a null check, so both must be assigned before the back button
    /// is pressed in TV edit mode or in a move, rotate or scale state.
    /// </summary>
    public System.Action selectDecalAction;
    public System.Action selectEditDecalBtnAction;

    private bool isColorPickerActive;
    /// <summary>
    /// Position of the TV button block saved before Start* moves it off screen; restored when the
    /// state is toggled off or ExitEditMode runs.
    /// </summary>
    private Vector3 topButtonPos;
    /// <summary>
    /// Set by the move, rotate and scale buttons; on TV it lets Update reselect the decal on the
    /// paint every frame. OnExit clears it.
    /// </summary>
    private bool _canSelectDecalToEdit;

    private CarInfoDesk carInfoDesk
    {
        get { return this.GetComponentInChildren<CarInfoDesk>(); }
    }

    private void Awake()
    {
        // The picker starts hidden; RepaintButtons shows it only for a selected shape decal.
        ActivateColorPicker(false);
    }

    void Start()
    {
        carShower = CarShower.holder.Resolve(null);
        clearButton.onClick.Add(new EventDelegate(ClearSide));
        removeButton.onClick.Add(new EventDelegate(Remove));
        flipButton.onClick.Add(new EventDelegate(Flip));
        mirrorButton.onClick.Add(new EventDelegate(Mirror));
        buyButton.onClick.Add(new EventDelegate(BuyIt));
        buttonClearAll.onClick.Add(new EventDelegate(ClearAll));
        buttonUpInLayer.onClick.Add(new EventDelegate(UpInLayer));
        buttonDownInLayer.onClick.Add(new EventDelegate(DownInLayer));
        buttonDuplicate.onClick.Add(new EventDelegate(Duplicate));

        // The arrows step the list selection directly; on TV, RepaintButtons disables them when
        // the side has no decals.
        buttonLeft.onClick.Add(new EventDelegate(decalsList.SelectPrev));
        buttonRight.onClick.Add(new EventDelegate(decalsList.SelectNext));

        buttonApplyDecal.onClick.Add(new EventDelegate(DeactivateTvOsEditMode));

        buttonMoveDecal.onClick.Add(new EventDelegate(StartMove));
        buttonRotateDecal.onClick.Add(new EventDelegate(StartRotate));
        buttonScaleDecal.onClick.Add(new EventDelegate(StartScale));
        editDecalLabel.gameObject.SetActive(false);

        if (Settings.TvVersion)
        {
            // On TV, a click on a list item enters edit mode instead of only selecting it.
            decalsList.onClick += ActivateTvOsEditMode;
        }

        // Width-to-height ratio minus 4:3. A 1024x768 screen gives 0 and moves each flag's first
        // camera point to distance 5.5; 1920x1080 gives about 0.44 and keeps the default.
        float aspect = (float)Screen.width / Screen.height - 4f / 3f;
        if (aspect < 0.1f)
        {
            leftDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            rightDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
            topDecalsFlag.GetComponent<CameraPlacer>().CameraPoints[0].Distance = 5.5f;
        }

        // On later pushes OnPush restarts this coroutine.
        StartCoroutine(InitDecalList());
    }

    public override void OnLoseFocus()
    {
        base.OnLoseFocus();
        // Undoes Activate: OnExit is unhooked from the back button and its ActionButton is enabled
        // again.
        CarInfoDesk.Instance.backButton.onClick.Remove(onExitDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
    }

    public override void Activate()
    {
        // While focused, the back button runs OnExit, and its ActionButton is disabled so only
        // OnExit handles the press.
        base.Activate();
        onExitDelegate = new EventDelegate(OnExit);
        CarInfoDesk.Instance.backButton.onClick.Add(onExitDelegate);
        CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = false;
    }

    private void ActivateTvOsEditMode()
    {
        // The "add_new_decal" item opens the decal picker popup instead of entering edit mode.
        if (decalsList.selectedDecal.name.Equals("add_new_decal"))
        {
            ScreenController.instance.PushPopup("Customisation_decals_select");
            return;
        }
        // Hides navigation, layer, side and buy buttons and shows the TV edit block. The edit
        // button's collider is disabled so it can't be pressed again while editing.
        blockTopButtons.SetActive(false);
        blockTvOsButtons.SetActive(true);
        buttonLeft.gameObject.SetActive(false);
        buttonRight.gameObject.SetActive(false);
        buttonUpInLayer.gameObject.SetActive(false);
        buttonDownInLayer.gameObject.SetActive(false);
        buttonShowLeft.gameObject.SetActive(false);
        buttonShowRight.gameObject.SetActive(false);
        buttonShowTop.gameObject.SetActive(false);
        buyButton.gameObject.SetActive(false);
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = false;

        ActivateColorPicker(false);

        BeginDecalsEdit();

        
    }

    /// <summary>
    /// Also records the state in isColorPickerActive, which Update reads on TV.
    /// </summary>
    private void ActivateColorPicker(bool activate)
    {
        colorPicker.gameObject.SetActive(activate);
        isColorPickerActive = activate;
    }

    /// <summary>
    /// Reverses ActivateTvOsEditMode, showing the arrows and edit label again only on TV. It resets
    /// the edit state and calls Repaint to recompute which buttons are enabled.
    /// </summary>
    private void DeactivateTvOsEditMode()
    {
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);
        if (Settings.TvVersion)
        {
            buttonLeft.gameObject.SetActive(true);
            buttonRight.gameObject.SetActive(true);
            editDecalLabel.gameObject.SetActive(true);
        }
        buttonUpInLayer.gameObject.SetActive(true);
        buttonDownInLayer.gameObject.SetActive(true);
        buttonShowLeft.gameObject.SetActive(true);
        buttonShowRight.gameObject.SetActive(true);
        buttonShowTop.gameObject.SetActive(true);
        buyButton.gameObject.SetActive(true);
        decalsList.buttonEditDecal.GetComponent<BoxCollider>().enabled = true;

        decalsList.buttonEditDecal.gameObject.GetFirstChildByName("ramka_apple_tv").SetActive(true);

        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;

        Repaint();
    }

    /// <summary>
    /// Hides all three flags first so the left flag alone is active when ShowDecals runs, which
    /// selects view 0.
    /// </summary>
    IEnumerator InitDecalList()
    {
        leftDecalsFlag.SetActive(false);
        rightDecalsFlag.SetActive(false);
        topDecalsFlag.SetActive(false);

        // EnableAllButtons writes decalsList.Placer.blocked, so nothing past this point may run
        // before the placer exists.
        while (decalsList.Placer == null)
        {
            yield return new WaitForFixedUpdate();
        }        

        EnableAllButtons(false);

        decalsList.SetCarDecalLayers(carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId));
        leftDecalsFlag.SetActive(true);

        ShowDecals();

        EnableAllButtons(true);

        carShower.carVisual.ApplyPreset(Settings.customPresetId);

        // True when the current car has no bought custom decals on its profile.
        needToClear = (Settings.Instance.currentCar.CustomDecals == null) ? true : false;

        // Centering runs now and again after 0.4 s.
        StartCoroutine(decalsList.CenterOnSelection());

        if (decalsList.Length > 0)
        {
            BeginDecalsEdit();
        }

        yield return new WaitForSeconds(0.4f);

        StartCoroutine(decalsList.CenterOnSelection());
    }
    
	void OnEnable ()
    {
        // Making prev equal to current stops Update from reloading the list on the first frame;
        // canBuy is reset so a new visit starts with no unsaved changes.
        prevDecalLayer = currentDecalLayer;
        blockTopButtons.SetActive(true);
        blockTvOsButtons.SetActive(false);
        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
        canBuy = false;
    }

    public override void OnPush()
    {
        // When carShower is still null, Start has not run yet and starts InitDecalList itself.
        if (carShower != null)
            StartCoroutine(InitDecalList());
    }

    /// <summary>
    /// Returns to the left view, clears the list and empties all three views of the custom preset's
    /// decal set. It then rebuilds the car's custom settings and reapplies the preset.
    /// </summary>
    public override void OnPop()
    {
        rightDecalsFlag.SetActive(false);
        topDecalsFlag.SetActive(false);
        leftDecalsFlag.SetActive(true);

        decalsList.ClearAll();
        needToClear = true;
        if (needToClear)
        {
            CarDecalLayers decal = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            decal.SetLayersForView(0, new List<CarDecalDesc>());
            decal.SetLayersForView(2, new List<CarDecalDesc>());
            decal.SetLayersForView(1, new List<CarDecalDesc>());
        }
        EndDecalsEdit();
        
        carShower.carVisual.settings.InitCustomForCar(carShower.carName);
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
    }

    /// <summary>
    /// Back press, in priority order: leave an active move, rotate or scale state, then leave TV
    /// edit mode, then show the exit popup if there are unsaved changes on this screen; otherwise
    /// re-enable the back button's ActionButton.
    /// </summary>
    void OnExit()
    {
        _canSelectDecalToEdit = false;

        if (DecalPlacer.editState != DecalPlacer.TvOSEditState.Nothing)
        {
            ExitEditMode();
            selectEditDecalBtnAction();
            return;
        }

        if (blockTvOsButtons.activeInHierarchy)
        {
            DeactivateTvOsEditMode();
            selectDecalAction();
            return;
        }
        if (canBuy && ScreenController.instance.currentScreen == this.name)
        {
            ScreenController.instance.PushPopup("Customisation_exit_popup");
        }
        else
        {
            CarInfoDesk.Instance.backButton.GetComponent<ActionButton>().enabled = true;
        }
    }

    void BeginDecalsEdit()
    {
        // Both BeginDecalsEdit and EndDecalsEdit queue WaitAndSelectDecalToEdit, so the selected
        // decal is marked on the paint one frame later.
        carShower.carVisual.carPaint.BeginDecalsEdit();

        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    void EndDecalsEdit()
    {
        carShower.carVisual.carPaint.EndDecalsEdit();
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    public void AddDecal(CarDecalDesc decal)
    {
        // The list change sits between EndDecalsEdit and BeginDecalsEdit, the same pattern as
        // Duplicate, ClearAll, ClearSide and Remove when it empties a side.
        EndDecalsEdit();

        decalsList.AddDecal(decal, false);
        UpdateCar();

        BeginDecalsEdit();
    }

    void Remove()
    {
        decalsList.RemoveSelected();
        UpdateCar();
        decalsList.isChanged = true;

        // Removing the last decal empties the view, steps the selection, and reapplies the preset
        // so the car shows that side with no decals.
        if (decalsList.GetDecals().Count == 0)
        {
            EndDecalsEdit();
            SetLayersForView(currentDecalLayer, new List<CarDecalDesc>());
            decalsList.SelectNext();
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
            BeginDecalsEdit();
        }
    }

    void Duplicate()
    {
        if (decalsList.Length < LIMIT_DECALS_PER_SIDE)
        {
            EndDecalsEdit();
            decalsList.DuplicateSelected();
            UpdateCar();
            BeginDecalsEdit();
        }
    }

    void Flip()
    {
        // Toggles the flag in place on the selected description; isChanged makes Update repaint
        // and set canBuy.
        decalsList.selectedDecal.decalDesc.flipped = !decalsList.selectedDecal.decalDesc.flipped;
        decalsList.isChanged = true;
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    /// <summary>
    /// Copies the current side's decals to the opposite view, reflecting x (0.2 becomes 0.8) and
    /// the angle (30 becomes 330). RepaintButtons disables this button on the top view, so only
    /// left (0) and right (2) are handled.
    /// </summary>
    void Mirror()
    {
        List<CarDecalDesc> curDecal = decalsList.GetDecals();
        List<CarDecalDesc> mirroredDecal = new List<CarDecalDesc>();
        foreach (CarDecalDesc d in curDecal)
        {
            CarDecalDesc dd = new CarDecalDesc();
            dd.CopyFrom(d);
            // Copies from packs whose id contains "Logos" keep their flip state; all others are
            // inverted.
            dd.flipped = d.packId.IndexOf("Logos") >= 0 ? d.flipped : !d.flipped;
            dd.angle = 360 - d.angle;
            dd.x = 1 - d.x;
            mirroredDecal.Add(dd);
        }

        if (leftDecalsFlag.activeInHierarchy)
        {
            SetLayersForView(2, mirroredDecal);
        }

        if (rightDecalsFlag.activeInHierarchy)
        {
            SetLayersForView(0, mirroredDecal);
        }

        // Briefly switches the camera to the other side so the mirrored result is seen.
        StartCoroutine(ShowAnotherSide());
        decalsList.isChanged = true;
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    void UpInLayer()
    {
        decalsList.UpSelected();
        // The whole reordered list is written back so the view keeps the new order.
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
        StartCoroutine(WaitAndSelectDecalToEdit());
    }
    void DownInLayer()
    {
        decalsList.DownSelected();
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
        StartCoroutine(WaitAndSelectDecalToEdit());
    }

    private void StartRotate()
    {
        _canSelectDecalToEdit = true;
        // Pressing the same button again toggles back to Nothing; the move and scale buttons work
        // the same way on their own states.
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Rotate ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Rotate;

        var isActivnig = DecalPlacer.editState == DecalPlacer.TvOSEditState.Rotate;

        rotateTipLayout.SetActive(isActivnig);

        if (isActivnig)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }

        // Moving the block to 100000 on every axis takes it off screen, and TvOSControl is
        // disabled while a state is active; deactivating restores the saved position.
        blockTvOsButtons.transform.position = isActivnig ? 100000f * Vector3.one : topButtonPos;

        TvOSControl.Instance.SetActive(!isActivnig);
    }

    private void StartScale()
    {
        _canSelectDecalToEdit = true;
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Scale ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Scale;

        var isActivnig = DecalPlacer.editState == DecalPlacer.TvOSEditState.Scale;

        scaleTipLayout.SetActive(isActivnig);

        if (isActivnig)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }

        blockTvOsButtons.transform.position = isActivnig ? 100000f * Vector3.one : topButtonPos;

        TvOSControl.Instance.SetActive(!isActivnig);
    }

    private void StartMove()
    {
        _canSelectDecalToEdit = true;
        DecalPlacer.editState = DecalPlacer.editState == DecalPlacer.TvOSEditState.Move ? DecalPlacer.TvOSEditState.Nothing : DecalPlacer.TvOSEditState.Move;

        var isActivnig = DecalPlacer.editState == DecalPlacer.TvOSEditState.Move;

        moveTipLayout.SetActive(isActivnig);

        if (isActivnig)
        {
            topButtonPos = blockTvOsButtons.transform.position;
        }

        blockTvOsButtons.transform.position = isActivnig ? 100000f * Vector3.one : topButtonPos;
        
        TvOSControl.Instance.SetActive(!isActivnig);
    }

    /// <summary>
    /// Clears all three tips and restores the block whichever state was active, then re-enables
    /// TvOSControl.
    /// </summary>
    private void ExitEditMode()
    {
        blockTvOsButtons.transform.position = topButtonPos;
        moveTipLayout.SetActive(false);
        scaleTipLayout.SetActive(false);
        rotateTipLayout.SetActive(false);
        
        TvOSControl.Instance.SetActive(true);

        DecalPlacer.editState = DecalPlacer.TvOSEditState.Nothing;
    }

    void ClearAll()
    {
        EndDecalsEdit();
        decalsList.ClearAll();
        // Empties all three views, while ClearSide empties only currentDecalLayer.
        SetLayersForView(2, new List<CarDecalDesc>());
        SetLayersForView(0, new List<CarDecalDesc>());
        SetLayersForView(1, new List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    void ClearSide()
    {
        EndDecalsEdit();
        decalsList.Clear(false);
        SetLayersForView(currentDecalLayer, new List<CarDecalDesc>());
        carShower.carVisual.ApplyPreset(Settings.customPresetId);
        decalsList.isChanged = true;
        BeginDecalsEdit();
    }

    /// <summary>
    /// Swaps between left and right; if left is not active, the else branch activates left.
    /// </summary>
    void ChangeSide()
    {
        if (leftDecalsFlag.activeInHierarchy)
        {
            leftDecalsFlag.SetActive(false);
            rightDecalsFlag.SetActive(true);
        }
        else
        {
            rightDecalsFlag.SetActive(false);
            leftDecalsFlag.SetActive(true);
        }
    }

    /// <summary>
    /// Writes into the custom preset's decal set, not into the car's current set.
    /// </summary>
    void SetLayersForView(int view, List<CarDecalDesc> dec)
    {
        CarDecalLayers decal = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
        decal.SetLayersForView(view, dec);
    }
    

    /// <summary>
    /// Selection is deferred to the next frame through yield null.
    /// </summary>
    IEnumerator WaitAndSelectDecalToEdit()
    {
        yield return null;
        SelectDecalToEdit();
    }

    void SelectDecalToEdit()
    {
        // Nothing is selected on the paint for no selection, for the add item, or when the
        // description is not found in the current view.
        if (selectedDecal == null)
            return;
        if (selectedDecal.name.Equals("add_new_decal"))
            return;
        int indexDec = carShower.carVisual.settings.DecalSet.GetLayersForView(currentDecalLayer).IndexOf(selectedDecal.decalDesc);
        if (indexDec >= 0)
            carShower.carVisual.carPaint.SelectDecalToEdit(currentDecalLayer, indexDec);
    }

    /// <summary>
    /// Buttons and the placer stay blocked while the other side shows for anotherSideShowTime, then
    /// for 1 s more after switching back, and Repaint then restores the button states.
    /// </summary>
    IEnumerator ShowAnotherSide()
    {
        EnableAllButtons(false);
        ChangeSide();
        yield return new WaitForSeconds(anotherSideShowTime);
        ChangeSide();
        yield return new WaitForSeconds(1);
        EnableAllButtons(true);
        Repaint();
    }

    void RepaintButtons(bool isDecalSelected)
    {
        var isModdelDecal = false;
        if (isDecalSelected)
        {
            // Only decals of type Shape get the colour picker.
            isModdelDecal = DecalLibrary.instance.FindDecal(decalsList.selectedDecal.decalDesc.packId, decalsList.selectedDecal.decalDesc.decalId).decalType == DecalDesc.DecalType.Shape;
        }
        if (Settings.TvVersion)
        {
            var isNoDecals = decalsList.GetDecals().Count < 1;
            buttonLeft.isEnabled = !isNoDecals;
            buttonRight.isEnabled = !isNoDecals;
        }             
    
        if (disableButtons)
        {
            mirrorButton.isEnabled = false;
            removeButton.isEnabled = false;
            flipButton.isEnabled = false;
            ActivateColorPicker(false);
            buttonUpInLayer.isEnabled = false;
            buttonDownInLayer.isEnabled = false;
            buttonDuplicate.isEnabled = false;
        }
        else
        {
            mirrorButton.isEnabled = (currentDecalLayer == 1) ? false : true;
            removeButton.isEnabled = isDecalSelected;
            flipButton.isEnabled = isDecalSelected;
            // The picker also requires the up button to be visible, which ActivateTvOsEditMode
            // prevents by hiding it.
            ActivateColorPicker(isDecalSelected && isModdelDecal && buttonUpInLayer.gameObject.activeInHierarchy);
            buttonUpInLayer.isEnabled = decalsList.MayUpInLayer && !decalsList.selectedDecal.name.Equals("add_new_decal");
            buttonDownInLayer.isEnabled = decalsList.MayDownInLayer && !decalsList.selectedDecal.name.Equals("add_new_decal");
            buttonDuplicate.isEnabled = isDecalSelected;
        }
    }

    void Repaint()
    {
        // The add item counts as no selection.
        bool isDecalSelected = decalsList.selectedDecal == null ? false : !decalsList.selectedDecal.name.Equals("add_new_decal");

        var price = GetPrice();
        // A zero price shows only the centred save label, without the coin, price and plain save
        // label.
        bool canBeSetup = price == new Money(0, 0);

        // With a limit of 10, a side with 10 decals disables the add button.
        bool newButtonState = decalsList.Length >= LIMIT_DECALS_PER_SIDE ? false : true;

        buttonAddDecal.isEnabled = newButtonState;
        priceLabel.text = price.ToStringPremium(true);
        coinIcon.gameObject.SetActive(!canBeSetup);
        priceLabel.gameObject.SetActive(!canBeSetup);
        saveLabel.gameObject.SetActive(!canBeSetup);
        saveCenteredLabel.gameObject.SetActive(canBeSetup);
        bool newBuyButtonState = buyButton.gameObject.activeInHierarchy && selectedDecal != null && !selectedDecal.name.Equals("add_new_decal");

        RepaintButtons(isDecalSelected);
        // Tints the list icon with the decal's colour, so picker changes show in the list.
        if (decalsList.selectedDecal == selectedDecal && selectedDecal != null && !selectedDecal.name.Equals("add_new_decal"))
        {
            decalsList.selectedDecal.icon.color = decalsList.selectedDecal.decalDesc.color;
        }
        
        // Both change flags are consumed here; Update has already moved them into canBuy.
        somethingChanged = false;
        decalsList.isChanged = false;
    }

    void EnableAllButtons(bool state)
    {
        // RepaintButtons reads disableButtons, and the placer is blocked too, so the car can't be
        // edited while the buttons are off.
        disableButtons = !state;
        buttonShowLeft.isEnabled = state;
        buttonShowRight.isEnabled = state;
        buttonShowTop.isEnabled = state;
        buttonClearAll.isEnabled = state;
        clearButton.isEnabled = state;
        buttonView.isEnabled = state;
        decalsList.Placer.blocked = !state;
    }

    /// <summary>
    /// Flags are checked right, then left, then top, so if several are active the last match wins:
    /// top, then left, then right.
    /// </summary>
    void ShowDecals()
    {
        prevDecalLayer = currentDecalLayer;
        if (rightDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(2, true);
            currentDecalLayer = 2;
        }

        if (leftDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(0, true);
            currentDecalLayer = 0;
        }

        if (topDecalsFlag.activeInHierarchy)
        {
            decalsList.SetLayer(1, true);
            currentDecalLayer = 1;
        }
    }

    void UpdateCar()
    {
        SetLayersForView(currentDecalLayer, decalsList.GetDecals());
    }

    void BuyIt()
    {
        var price = GetPrice();

        var saleType = "decal";
        
        // If payment fails, the bank opens with the price; on success the three views are saved as
        // the car's custom decals.
        if (price.SpendIt(Money.SpendType.DesignExterior, saleType, 1))
        {

            List<NetworkModel.Decal> leftDecalsCar = new List<NetworkModel.Decal>();
            CarDecalLayers decalLayers = carShower.carVisual.settings.GetDecalSetById(Settings.customPresetId);
            foreach (CarDecalDesc d in decalLayers.GetLayersForView(0))
            {
                leftDecalsCar.Add(DecalToNetwork(d));
            }

            List<NetworkModel.Decal> rightDecalsCar = new List<NetworkModel.Decal>();
            foreach (CarDecalDesc d in decalLayers.GetLayersForView(2))
            {
                rightDecalsCar.Add(DecalToNetwork(d));
            }

            List<NetworkModel.Decal> topDecalsCar = new List<NetworkModel.Decal>();
            foreach (CarDecalDesc d in decalLayers.GetLayersForView(1))
            {
                topDecalsCar.Add(DecalToNetwork(d));
            }
            // Left comes from view 0, right from view 2 and top from view 1.
            Settings.Instance.currentCar.CustomDecals = new NetworkModel.DecalLayers();
            Settings.Instance.currentCar.CustomDecals.LeftLayer = leftDecalsCar;
            Settings.Instance.currentCar.CustomDecals.RightLayer = rightDecalsCar;
            Settings.Instance.currentCar.CustomDecals.TopLayer = topDecalsCar;

            // The car now has bought decals, matching the needToClear test in InitDecalList.
            needToClear = false;

            NetworkModel.CustomPaintInfo info = new NetworkModel.CustomPaintInfo();
         
            CarVisualPreset preset = carShower.carVisual.settings.GetPresetById(Settings.customPresetId);
            info.PaintId = preset.PaintId;
            info.WheelPaintId = preset.WheelPaintId;
            info.DecalSetId = preset.DecalSetId;
            // The new info object replaces the old one, so OriginalPresetId is carried over from
            // it.
            info.OriginalPresetId = Settings.Instance.currentCar.CustomPresetInfo.OriginalPresetId;
            Settings.Instance.currentCar.CustomPresetInfo = info;
            Settings.Instance.currentCar.PaintId = Settings.customPresetId;
            // The thumbnail is flagged for regeneration before the profile is saved and the screen
            // pops.
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            Settings.Instance.SaveProfile();
            ScreenController.instance.PopScreen(1);
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationDecals, price);
        }
    }

    Money GetPrice()
    {
        return decalsList.GetPrice();
    }

    /// <summary>
    /// Converts a decal to fixed-point shorts and normalizes its angle in place on the passed
    /// description.
    /// </summary>
    NetworkModel.Decal DecalToNetwork(CarDecalDesc decalOnCar)
    {
        NetworkModel.Decal newParams = new NetworkModel.Decal();

        newParams.ShortDecalId = Decal.GetShortDecalId(decalOnCar.decalId);
        // Wraps the angle into 0..360, so 370 becomes 10 and -30 becomes 330.
        while (decalOnCar.angle > 360)
        {
            decalOnCar.angle -= 360;
        }
        while (decalOnCar.angle < 0)
        {
            decalOnCar.angle += 360;
        }
        // At most 360 * 90 = 32400, which fits a short.
        newParams.Angle = (short)(decalOnCar.angle * 90);
        // Scale and position are stored in thousandths, so x 0.5 becomes 500.
        newParams.Scale = (short)(decalOnCar.scale * 1000);
        newParams.X = (short)(decalOnCar.x * 1000);
        newParams.Y = (short)(decalOnCar.y * 1000);
        newParams.Flipped = decalOnCar.flipped;
        newParams.R = (sbyte)decalOnCar.color.r;
        newParams.G = (sbyte)decalOnCar.color.g;
        newParams.B = (sbyte)decalOnCar.color.b;
        Debug.Log("Angle is " + decalOnCar.angle);
        return newParams;
    }
    
    /// <summary>
    /// The order matters. First the list is reloaded if the layer changed, the change flags are
    /// combined and Repaint runs; then the decal is selected, selection and picker colour are
    /// synced, and the layer is recomputed last for the next frame.
    /// </summary>
    void Update ()
    {
        if (carShower.carVisual == null) return;

        if (currentDecalLayer != prevDecalLayer)
            ShowDecals();
        
        somethingChanged = somethingChanged || decalsList.isChanged;
        var shouldSelectDecalToEdit = somethingChanged;
        // Stays true once any change has been seen.
        canBuy = somethingChanged || canBuy;

        if (decalsList.isChanged || selectedDecal != decalsList.selectedDecal)
            Repaint();
        // Cleared after use; a colour change below sets it again for the next frame.
        decalsList.isChanged = false;

        if (Settings.TvVersion)
        {
            // On TV, reselection happens only after an edit button or for a changed shape decal
            // with the picker shown; other platforms reselect every frame.
            if (_canSelectDecalToEdit
                || (isColorPickerActive && shouldSelectDecalToEdit))
            {
                SelectDecalToEdit();
            }
        }
        else
        {
            SelectDecalToEdit();
        }

        bool decalSelectionChanged = selectedDecal != decalsList.selectedDecal;
        if (decalSelectionChanged && decalsList.selectedDecal != null)
        {
            selectedDecal = decalsList.selectedDecal.name.Equals("add_new_decal") ? null : decalsList.selectedDecal;
            // Loading the new decal's colour into the picker before the check below keeps the old
            // picker colour from being written onto the new decal.
            colorPicker.color = decalsList.selectedDecal.decalDesc.color;
        }
        // Overwrites the value set above, so selectedDecal always ends up matching the list.
        selectedDecal = decalsList.selectedDecal;
        if (selectedDecal != null)
        {
            // Compared as Color32, so only changes visible at 8-bit precision count.
            bool colorChanged = !((Color32)colorPicker.color).Equals(decalsList.selectedDecal.decalDesc.color);
            if (colorChanged)
            {
                decalsList.selectedDecal.decalDesc.color = colorPicker.color;
                decalsList.isChanged = true;
            }
        }

        // Left wins over right, right over top, and view 0 is the default when no flag is active.
        currentDecalLayer = leftDecalsFlag.activeInHierarchy ? 0:(rightDecalsFlag.activeInHierarchy ? 2:(topDecalsFlag.activeInHierarchy ? 1:0));
    }
}
