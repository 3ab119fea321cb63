// Stand-in for the AppsFlyer Unity SDK (global AppsFlyer): keeps the settings it is given, makes the
// install's AppsFlyer ID once (kept in PlayerPrefs) and records tracked events in the log (Debug.Log).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    const string IdKey = "AppsFlyer.id";
    static string appId, customerUserId;
    static bool isDebug;

    public static void setAppsFlyerKey(string key) { }

    public static void setIsDebug(bool isDebug) => AppsFlyer.isDebug = isDebug;

    public static void setAppID(string appleAppId) => appId = appleAppId;

    public static void setCustomerUserID(string id) => customerUserId = id;

    public static void loadConversionData(string callbackObject)
    {
        if (isDebug) Debug.Log("AppsFlyer: conversion data callbacks go to " + callbackObject);
    }

    public static string getAppsFlyerId()
    {
        if (!PlayerPrefs.HasKey(IdKey))
        {
            PlayerPrefs.SetString(IdKey, DateTime.UtcNow.Ticks + "-" + Guid.NewGuid().ToString("N").Substring(0, 16));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(IdKey);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Debug.Log($"AppsFlyer [{appId}] user {customerUserId}: {eventName} " +
                  string.Join(", ", (eventValues ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value)));
}
