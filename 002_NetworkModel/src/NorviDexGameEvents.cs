using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Analytics;

/// <summary>
/// Class for game events logging
/// </summary>
public static class NorviDexGameEvents
{
  /// <summary>
  /// Method logs event with parameters "success" (if applicable)
  /// </summary>
  /// <param name="evnt">Event to log</param>
  /// <param name="success">if event is beeng logged while success parameter. Default is <see langword="true"/>,</param>
  public static void LogEvent(GameEvents.Event evnt, bool success = true)
  {
    // The member name, not its number, is sent, so renaming a member changes the reported event
    // name.
    LogEvent(evnt.ToString(), success);
  }
  
  private static void LogEvent(string eventName, string eventValue)
  {
    var tmp = new Dictionary<string, string>();
    // Sent as a single "value" parameter.
    tmp["value"] = eventValue;
    LogEventRich(eventName, tmp);
  }
  
  /// <summary>
  /// Log event by string eventName.
  /// success will be converted into string "success" or "fail"
  /// </summary>
  /// <param name="eventName">Name of event to log. One from GameEvents.Event enum.</param>
  /// <param name="success">if provided value == <see langword="true"/> then "success" string is logged</param>
  public static void LogEvent(string eventName, bool success = true)
  {
    // Becomes "value" = "success" or "fail".
    LogEvent(eventName, success ? "success" : "fail" );
  }
  
  /// <summary>
  /// Log rich event by string eventName with parameters as Dictionary<string, string> dict.
  /// </summary>
  public static void LogEventRich(string eventName, Dictionary<string, string> dict)
  {
    // The AppsFlyer and TagManager sinks catch and log their own exceptions, so a failure in one
    // does not skip the next.
    LogEventRichAppsFlyer(eventName, dict);
    LogEventRichFB(eventName, dict);
    LogEventTagManager(eventName, dict);
  }
  
  private static void LogEventRichAppsFlyer(string eventName, Dictionary<string, string> dict)
  {
    try {
      AppsFlyer.trackRichEvent(eventName, dict);
    } catch (Exception e) {
      Debug.LogError(e.Message);
    }
    
    
  }
  
  
  private static void LogEventRichFB(string eventName, Dictionary<string, string> dict) {
  }
  

  private static void LogEventRichGA(string eventName, Dictionary<string, string> dict)
  {
    try {
      GoogleAnalyticsEvents.LogEvent(eventName, dict);
    } catch (Exception e) {
      Debug.LogError(e.Message);
    }
  }
  
  
  private static void LogEventRichFirebase(string eventName, Dictionary<string, string> dict)
  {
    try {
      Parameter[] data = new Parameter[dict.Count];
      int it = 0;
      foreach (var kv in dict) {
        data[it]=new Parameter(kv.Key, kv.Value);
        it++;
      }
      FirebaseAnalytics.LogEvent(eventName, data);
    } catch (Exception e) {
      Debug.LogError(e.Message);
    }
  }
  
  private static void LogEventTagManager(string eventName, Dictionary<string, string> dict)
  {
    try {
      TagManager.PushEvent(eventName, dict);
    } catch (Exception e) {
      Debug.LogError(e.Message);
    }
  }
  
}
