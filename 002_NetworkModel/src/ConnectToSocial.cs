/*
 * Shows a sign-in button for the game network on one chosen platform. It deactivates itself on
 * every other platform. The button stays visible only while a SocialHelper exists, is not signed
 * in and is not busy. Pressing it runs a coroutine that shows a progress popup, starts the
 * association, waits for the helper to finish and then shows errorText if sign-in did not happen.
 */
using UnityEngine;
using System.Collections;

public class ConnectToSocial : MonoBehaviour
{
    public RuntimePlatform  platform;
    public UIButton         button;
    
    [Multiline(8)]
    public string           errorText;
    
    GameObject              _cachedButtonGO;
    
    void Awake()
    {
         gameObject.SetActive(Application.platform == platform);
        _cachedButtonGO = button.gameObject;
    }
    
    void Start()
    {
        button.onClick.Add(new EventDelegate(Connect));
        // Sets the button's visibility before the first frame is drawn.
        Update();
    }
    
    void Update()
    {
        if(!_cachedButtonGO)
            return;
        _cachedButtonGO.SetActive(SocialHelper.instance != null && !SocialHelper.instance.isSignIn && !SocialHelper.instance.busy);
	}

    void Connect()
    {
        CoroutineStarter.StartCoroutine(_Connect());
    }

    IEnumerator _Connect()
    {
        ProgressPopup.Show(ProgressPopup.Type.Connecting);
        Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = false;
        SocialHelper.instance.AssociateWithGameNetwork();
        // Polls once per frame until the helper reports it is no longer busy.
        while (SocialHelper.instance.busy)
        {
            yield return null;
        }
        if (!SocialHelper.instance.isSignIn)
        {
            MsgBox.ShowMsgBox(errorText);
        }
        ProgressPopup.Hide();
    }
}
