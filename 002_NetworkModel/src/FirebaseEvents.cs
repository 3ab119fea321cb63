/*
 * Sets up Firebase Analytics once the SDK's dependencies check out. It then tags analytics with
 * the login UUID as the user id and the AppsFlyer id as a user property. Start checks the
 * dependencies and, if they are not available, runs the async repair and checks again before
 * calling InitializeFirebase. Two coroutines then poll every frame until their ids are non-empty.
 */
using System.Collections;
using Firebase;
using Firebase.Analytics;
using UnityEngine;

public class FirebaseEvents : MonoBehaviour {
  
  /// <summary>
  /// Holds a not-available value until Start replaces it with a real check result.
  /// </summary>
  DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

  // Start is called before the first frame update
  void Start() {
    dependencyStatus = FirebaseApp.CheckDependencies();
    if (dependencyStatus != DependencyStatus.Available) {
      // The continuation checks again, because the repair finishing does not by itself mean every
      // dependency is now available.
      FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus == DependencyStatus.Available) {
          InitializeFirebase();
        } else {
          Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
        }
      });
    } else {
      InitializeFirebase();
    }
  }

  private void InitializeFirebase() {
    Debug.Log("Firebase. Enabling data collection.");
    FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
    Debug.Log("Set user properties.");
    FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
    StartCoroutine(WaitForUUID());
    StartCoroutine(WaitForAppsFlyerId());

  }
    
    IEnumerator WaitForUUID() {
    while (string.IsNullOrEmpty(JcLoginServiceWorker.GetUUID()))
    {
      yield return null;
    }

    FirebaseAnalytics.SetUserId(JcLoginServiceWorker.GetUUID());
  }

  

  IEnumerator WaitForAppsFlyerId() {
    while (string.IsNullOrEmpty(AppsFlyer.getAppsFlyerId()))
    {
      yield return null;
    }     
    string appsFlyerid = AppsFlyer.getAppsFlyerId();
      
    Debug.Log("AppsFlyerDeviceID =>" + appsFlyerid);
    FirebaseAnalytics.SetUserProperty("AppsFlyerDeviceID",appsFlyerid);
  }
}
