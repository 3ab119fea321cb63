/*
 * Shows the pending support code and enables the request button only after a configured number of
 * minutes since the last request. It refreshes when enabled and whenever SupportRequest records a
 * new answer through the static Instance.
 */
using System;
using NetworkModel;
using UnityEngine;

public class SupportRequestButton : MonoBehaviour {

    public static SupportRequestButton Instance { get; private set; }
    [SerializeField]
    UILabel supportCode;
    [SerializeField]
    GameObject supportCodeRoot;
    [SerializeField]
    UIButton request;
    [SerializeField]
    int timeout_mins;

    void Awake()
    {
        Instance = this;
        // Each click sends a support request with default parameters.
        request.onClick.Add(new EventDelegate(SupportRequest.OnSendRequestNoParams));
    }

    void OnEnable()
    {
        ServiceData sdata = Settings.Instance.profile.ServiceData;
        OnServiceData(sdata);
    }
    //
    public static void OnServiceData(ServiceData sdata)
    {
        if (Instance) Instance._OnServicerData(sdata);
    }
    //
    void _OnServicerData(ServiceData sdata)
    {
        supportCodeRoot.SetActive(sdata.RequestId != null);
        // A RequestTime of 0 gives a DateTime in year 1, so the elapsed minutes are huge and the
        // button is enabled.
        double timeOut = UnbiasedTime.Instance.Now().Subtract(new DateTime(sdata.RequestTime)).TotalMinutes;
        // Strictly greater: with timeout_mins 30, a request 12 minutes old keeps the button
        // disabled, while one 31 minutes old enables it.
        request.enabled = timeOut > timeout_mins;
        if (sdata.RequestId != null)
            supportCode.text = sdata.RequestId;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
