/*
 * Writes analytics events as one Debug.Log line; every public overload ends in the private
 * LogEventRich. With once set, a PlayerPrefs flag per event name is checked and stored first, so
 * later calls on this device log nothing.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Analytics events for the publisher's GameKit reporting. An event logged with once = true is sent
/// only the first time on this device.
/// </summary>
public static class GSGroupGameEvents
{
    const string sentKeyPrefix = "GSGroupGameEvents_sent_";

    public static void LogEvent(string eventName, bool once = false)
    {
        LogEventRich(eventName, null, once);
    }

    public static void LogEvent(GameEvents.Event gameEvent, bool once = false)
    {
        // The enum member's name becomes the event name, so it shares its once flag with the same
        // string.
        LogEvent(gameEvent.ToString(), once);
    }

    public static void LogEventRich(string eventName, Dictionary<string, string> parameters)
    {
        LogEventRich(eventName, parameters, false);
    }

    static void LogEventRich(string eventName, Dictionary<string, string> parameters, bool once)
    {
        if (once)
        {
            if (PlayerPrefs.GetInt(sentKeyPrefix + eventName, 0) != 0)
                return;
            // Saved before logging, so the flag holds even if the app ends right after this call.
            PlayerPrefs.SetInt(sentKeyPrefix + eventName, 1);
            PlayerPrefs.Save();
        }
        // Example: event "Win" with parameters {level: 3} logs "GS event Win level=3".
        var sb = new StringBuilder("GS event ").Append(eventName);
        if (parameters != null)
            foreach (var kv in parameters)
                sb.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
        Debug.Log(sb.ToString());
    }
}
