/*
 * Holds the session state and timing constants for a login-service worker MonoBehaviour. The
 * nickname passes through a property whose setter raises OnNickNameChanged on every assignment,
 * including null or an unchanged value, on whichever thread makes it. OnDisconnect is a static
 * event object shared by all workers.
 */
using System;
using com.selsario.services;
using UnityEngine;

// ReSharper disable once CheckNamespace
// ReSharper disable once FieldCanBeMadeReadOnly.Local

public abstract class JcLoginServiceWorkerAbstract : MonoBehaviour
{
    public event Action<string> OnNickNameChanged;
    
    #region Consts

    /// <summary>
    /// The time a request thread may run before the watchdog aborts it, in milliseconds (15 s).
    /// </summary>
    protected const int CustomTimeOut = 15000;

    /// <summary>
    /// The sleep between ping requests in one loop, in milliseconds.
    /// </summary>
    protected const int PingSleepTimeMs = 2500;

    protected const int DelayForServerInitMs = 50;


    #endregion

    #region Fields

    // Server access flag

    protected bool _isConnected;
    // Access Token we should send on each server request
    protected string _accessToken;

    // User UUID get after success login
    protected string _userUUID;

    private string __userNickName;
    
    protected string _userNickName
    {
        get => __userNickName;
        // Raises the event on every set with no equality check, so assigning the same nickname
        // notifies listeners again.
        set
        {
            __userNickName = value;
            OnNickNameChanged.SafetyInvoke(value);
        }
    }

    protected bool _isConnectedBeforeFocusLost;

    #endregion

    #region Events

    // Called after disconnect from server

    public static JcDisconnectEvent OnDisconnect = new JcDisconnectEvent();

    #endregion
}
