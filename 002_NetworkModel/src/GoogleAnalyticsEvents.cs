/*
 * Wraps one Google Analytics tracker, created from a prefab, behind static logging calls. Awake
 * stamps the app version on the prefab, instantiates it under this object and keeps it in a static
 * field. A coroutine then sets the login UUID as the user id once it is non-empty, and focus
 * changes start or stop the session. Until some Awake has run, each static call logs an error and
 * drops its data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GoogleAnalyticsEvents : MonoBehaviour
{
  [SerializeField] private GoogleAnalyticsV4 googleAnalyticPrefab;

  private static GoogleAnalyticsV4 googleAnalytic;

  void Awake()
  {
    // Set on the prefab before Instantiate so that the new copy carries the version.
    googleAnalyticPrefab.bundleVersion = JCSystemInfo.SystemInfo.Version;
    googleAnalytic = Instantiate(googleAnalyticPrefab);
    googleAnalytic.transform.parent = transform;
    
    StartCoroutine(WaitForUUID());
  }
  
IEnumerator WaitForUUID(){
    while (string.IsNullOrEmpty(JcLoginServiceWorker.GetUUID()))
    {
      yield return null;
    }
    
      googleAnalytic.SetUserIDOverride( JcLoginServiceWorker.GetUUID() );
  }

  void OnApplicationFocus(bool focusStatus)
  {
    if (focusStatus)
    {
      googleAnalytic.StartSession();
    }
    else
    {
      googleAnalytic.StopSession();
    }
  }

  public static void LogEvent(string eventName, Dictionary<string, string> dict)
  {
    if (googleAnalytic == null)
    {
      Debug.LogError("GoogleAnalyticsEvents is null!!!!");
      return;
    }

    // Flattens the dictionary into one label string; for example, {level: 3, car: A} becomes
    // "level=3;car=A;", following dictionary enumeration order. The category is fixed to
    // UserAction and the value to 100.
    var sb = new StringBuilder();
    foreach (var kvp in dict)
    {
      sb.Append(kvp.Key);
      sb.Append("=");
      sb.Append(kvp.Value);
      sb.Append(";");
    }
    googleAnalytic.LogEvent(eventName, "UserAction", sb.ToString(), 100);
  }

  public static void LogScreen(string screenName)
  {
    if (googleAnalytic == null)
    {
      Debug.LogError("GoogleAnalyticsEvents is null!!!!");
      return;
    }

    googleAnalytic.LogScreen(screenName);
  }

  public static void LogTransaction(string transacId, string affiliation, double price, string currency)
  {
    Debug.LogWarning(string.Format("LogTransaction  transacId={0}  affiliation={1}  price={2}  currency={3} ", transacId, affiliation, price, currency));
    if (googleAnalytic == null)
    {
      Debug.LogError("GoogleAnalyticsEvents is null!!!!");
      return;
    }

    // Passes zero for the two numeric arguments between the price and the currency.
    googleAnalytic.LogTransaction(transacId, affiliation, price, 0, 0, currency);
  }
  
  public static void LogItem(string transacId, string productName, string sku, string category, double price, long quantity, string currency)
  {
    Debug.LogWarning(string.Format("LogItem  transacId={0}  productName={1}  sku={2}  category={3}   price ={4}  quantity = {5} ", transacId, productName, sku, category, price, quantity));
    if (googleAnalytic == null)
    {
      Debug.LogError("GoogleAnalyticsEvents is null!!!!");
      return;
    }
    
    googleAnalytic.LogItem(transacId, productName, sku, category, price, quantity, currency);
  }
}
