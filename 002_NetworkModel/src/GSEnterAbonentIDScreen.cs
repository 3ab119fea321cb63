/*
 * Lets the player submit an ID code for server validation and shows the outcome. Send and Again
 * both go to onSendClick. It either rejects an empty code locally or shows loading and calls
 * Championship.ValidateDeviceCode. onValidateResponse then passes the result to ShowStatus, which
 * switches the status objects and buttons. OnPop resets everything through Clear.
 */
using com.cyrevex.dragracing.protocol.championship;
using System;
using UnityEngine;

public class GSEnterAbonentIDScreen : IScreen {
    [SerializeField] private UIInput idInput;

    [Space(10)]
    [SerializeField] private UIButton sendButton;
    [SerializeField] private UIButton againButton;
    [SerializeField] private UIButton getPrizeButton;

    [Space(10)]
    [SerializeField] private GameObject loadingGO;
    [SerializeField] private GameObject okStatusGO;
    [SerializeField] private GameObject errorStatusGO;
    [SerializeField] private GameObject failStatusGO;
    [SerializeField] private GameObject alreadyActivatedStatusGO;

    /// <summary>
    /// Set in Activate and never reset in this class, so it stays true for the rest of the run once
    /// the screen has been activated.
    /// </summary>
    public static bool showedAbonentScreenOnThisRun { get; private set; }

    public override void Activate() {
        showedAbonentScreenOnThisRun = true;
    }
    
    private void Awake() {
        sendButton.AddOnClick(new EventDelegate(new EventDelegate.Callback(onSendClick)));
        // Again reuses the send handler, so a retry sends whatever is currently typed in idInput.
        againButton.AddOnClick(new EventDelegate(new EventDelegate.Callback(onSendClick)));
        getPrizeButton.AddOnClick(new EventDelegate(new EventDelegate.Callback(onGetPrizeClick)));
    }

    void onGetPrizeClick() {
        ScreenController.instance.PopScreen();
        ScreenController.instance.PushScreen<GSDealerPrizeScreen>();
    }

    public void onSendClick() {
        // Only a null or empty value fails here. The request is skipped and the generic ERROR
        // status is shown.
        if (!IsInputCodeValid()) {
            ShowStatus(DeviceCodeActivationResult.ERROR);
            return;
        }

        // The loading overlay stays up until onValidateResponse runs.
        ShowLoading(true);
        Championship.Instance.ValidateDeviceCode(idInput.value,
            new Action<DeviceCodeActivationResponse>(
                onValidateResponse));
    }

    private void onValidateResponse(DeviceCodeActivationResponse response) {
        ShowLoading(false);

        // A null response is shown as ERROR, the same as a failed request.
        if (response == null) {
            Debug.LogError("GSEnterAbonentIDScreen  response is null!");
            ShowStatus(DeviceCodeActivationResult.ERROR);
            return;
        }

        ShowStatus(response.Result);
    }

    bool IsInputCodeValid() {
        bool isValidInput = true;
        isValidInput = !String.IsNullOrEmpty(idInput.value);
        return isValidInput;
    }

    private void ShowLoading(bool show) {
        loadingGO.SetActive(show);
        // Input acceptance is switched off while a request is in flight and restored when loading
        // ends.
        input.inputAccept = !show;
    }

    void ShowStatus(DeviceCodeActivationResult status) {
        // A SUCCESS result is recorded in Settings, so the flag outlives this screen.
        if (status == DeviceCodeActivationResult.SUCCESS) {
            Settings.Instance.IsGameKitEnterDeviceIdScreenShowed = true;
        }

        // Each status object matches one result value. A value that none of them match leaves all
        // four hidden.
        okStatusGO.SetActiveSafe(status == DeviceCodeActivationResult.SUCCESS);
        errorStatusGO.SetActiveSafe(status == DeviceCodeActivationResult.ERROR);
        failStatusGO.SetActiveSafe(status == DeviceCodeActivationResult.CODE_NOT_EXIST);
        alreadyActivatedStatusGO.SetActiveSafe(status == DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE);

        // After any result Send is hidden: Get Prize appears on SUCCESS and Again for every other
        // result.
        getPrizeButton.gameObject.SetActive(status == DeviceCodeActivationResult.SUCCESS);
        againButton.gameObject.SetActive(status != DeviceCodeActivationResult.SUCCESS);
        sendButton.gameObject.SetActive(false);
    }

    public override void OnPop() {
        base.OnPop();
        Clear();
        // With no current tournament, closing the screen calls MapScreen.StartTournament(false).
        if (!Tournament.current) SetSolayerMap();

        void SetSolayerMap() {
            var mapScreen = ScreenController.instance.GetScreen<MapScreen>();
            mapScreen.StartTournament(false);
        }
    }

    void Clear() {
        // Restores the starting layout: empty code, only Send visible, and loading and all
        // statuses hidden.
        ShowLoading(false);
        okStatusGO.SetActive(false);
        failStatusGO.SetActive(false);
        errorStatusGO.SetActiveSafe(false);
        alreadyActivatedStatusGO.SetActiveSafe(false);

        idInput.value = string.Empty;
        sendButton.gameObject.SetActive(true);
        againButton.gameObject.SetActive(false);
        getPrizeButton.gameObject.SetActive(false);
    }
}
