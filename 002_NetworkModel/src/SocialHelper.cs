using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Front for the game network (the SocialBase the object carries: GooglePlay, GSGroupSocial or
/// SocialBaseTricolor; this build's own is SocialBaseTricolor, which keeps the profile in the
/// publisher's cloud save): sign-in state, player identity, achievements, the cloud copy of each saved
/// profile. Long operations run as coroutines and keep busy set until they end.
/// </summary>
public class SocialHelper : MonoBehaviour
{
    static SocialHelper _instance;

    /// <summary>Created, on a lasting object, when first asked for.</summary>
    public static SocialHelper instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("SocialHelper");
                DontDestroyOnLoad(go);
                go.AddComponent<SocialHelper>();
            }
            return _instance;
        }
    }

    SocialBase social;
    int running;

    public bool busy { get { return running > 0; } }
    public bool isSignIn { get { return social.IsSignIn(); } }
    public string userId { get { return social.UserId(); } }
    public string userName { get { return social.UserName(); } }
    public string deviceId { get { return social.DeviceId(); } }
    public string avatarUrl { get { return social.AvatarUrl(); } }
    public Texture2D avatar { get { return social.Avatar(); } }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        social = GetComponent<SocialBase>() ?? gameObject.AddComponent<SocialBaseTricolor>();
        Settings.Instance.OnSave += OnProfileSaved;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
        if (Settings.WeakInstance != null)
            Settings.WeakInstance.OnSave -= OnProfileSaved;
    }

    void OnProfileSaved()
    {
        social.needSave = true;
    }

    /// <summary>A saved profile goes to the cloud once no other operation runs.</summary>
    void Update()
    {
        if (social.needSave && !busy)
            StartCoroutine(Run(social.SaveToCloud(false)));
    }

    public void AssociateWithGameNetwork()
    {
        StartCoroutine(Run(social.AssociateWithGameNetwork()));
    }

    public void UpdateAchievements(Dictionary<string, float> data)
    {
        StartCoroutine(Run(social.UpdateAchievements(data)));
    }

    IEnumerator Run(IEnumerator operation)
    {
        running++;
        try
        {
            yield return social.StartCoroutine(operation);
        }
        finally
        {
            running--;
        }
    }
}
