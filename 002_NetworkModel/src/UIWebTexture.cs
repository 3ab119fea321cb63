using System.Collections;
using UnityEngine;

/// <summary>
/// A texture widget whose image comes from a URL: Load downloads it and puts it on the UITexture of the
/// same object; a newer Load supersedes one still running, and a failed download leaves it empty.
/// </summary>
public class UIWebTexture : MonoBehaviour
{
    public string url { get; private set; }

    private int _request;

    public void Load(string imageUrl)
    {
        url = imageUrl;
        int request = ++_request;
        var target = GetComponent<UITexture>();
        if (target != null)
            target.mainTexture = null;
        if (string.IsNullOrEmpty(imageUrl) || target == null)
            return;
        if (gameObject.activeInHierarchy)
            StartCoroutine(Download(imageUrl, request, target));
    }

    private void OnEnable()
    {
        // A Load made while inactive starts once the widget is shown.
        var target = GetComponent<UITexture>();
        if (!string.IsNullOrEmpty(url) && target != null && target.mainTexture == null)
            StartCoroutine(Download(url, _request, target));
    }

    private IEnumerator Download(string imageUrl, int request, UITexture target)
    {
        using (var www = new WWW(imageUrl))
        {
            yield return www;
            if (request != _request || !string.IsNullOrEmpty(www.error))
                yield break;
            target.mainTexture = www.texture;
        }
    }
}
