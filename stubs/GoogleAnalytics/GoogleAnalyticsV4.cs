// Stand-in for the Google Analytics for Unity plugin (GAv4 component, global GoogleAnalyticsV4):
// hits are recorded in the log (Debug.Log) while a session is open.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    string userId;
    bool sessionOpen;

    void Hit(string what) => Debug.Log($"GoogleAnalyticsV4 [{bundleVersion}] user {userId}{(sessionOpen ? "" : " (no session)")}: {what}");

    public void SetUserIDOverride(string userID) => userId = userID;

    public void StartSession() { sessionOpen = true; Hit("session start"); }

    public void StopSession() { Hit("session end"); sessionOpen = false; }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Hit($"event {eventCategory}/{eventAction}/{eventLabel} = {value}");

    public void LogScreen(string title) => Hit("screen " + title);

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode) =>
        Hit($"transaction {transID} {affiliation} revenue {revenue} tax {tax} shipping {shipping} {currencyCode}");

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode) =>
        Hit($"item {transID} {name} {sku} {category} {price} x{quantity} {currencyCode}");
}
