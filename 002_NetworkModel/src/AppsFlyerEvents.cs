/*
 * On wake, sets up the AppsFlyer SDK and requests conversion data with this object's name as the
 * callback target. It then polls each frame until the login service returns a UUID, and sets that
 * UUID as the customer user id.
 */
using System.Collections;
using UnityEngine;

public class AppsFlyerEvents : MonoBehaviour
{
	private void Awake()
	{
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setIsDebug(isDebug: true);
		AppsFlyer.setAppID("com.example.app");
		AppsFlyer.loadConversionData(base.name);
		StartCoroutine(WaitForUUID());
	}

	private IEnumerator WaitForUUID()
	{
		while (string.IsNullOrEmpty(JcLoginServiceWorker.GetUUID()))
		{
			yield return null;
		}
		AppsFlyer.setCustomerUserID(JcLoginServiceWorker.GetUUID());
	}

	public void didReceiveConversionDataWithError(string error)
	{
		print("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
	}
}
