/*
 * Grants a one-time reward for opening a social page. OpenUrl checks connectivity and opens the
 * link, then marks the page as opened in the saved profile. After about one second it calls
 * CheckReward, which applies the rewards. Per-page state lives in the profile's Social dictionary,
 * keyed by the GameObject name.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FollowSocialReward : MonoBehaviour
{
    public enum SocialType
    {
        Facebook,
        Twitter,
        Youtube,
        Instagram,
        Last,
    }

    public SocialType type = SocialType.Facebook;
    public string social { get { return name; } }

    public string url;
    public List<Reward> rewards = new List<Reward>();

    public NetworkModel.SocialData GetSocialData()
    {
        var socials = Settings.Instance.profile.Account.Social;
        var key = social.ToString();

        // A missing entry is created on first use, so callers always get a stored SocialData that
        // later profile saves persist.
        if (!socials.ContainsKey(key))
            socials.Add(key, new NetworkModel.SocialData(key));

        return socials[key];
    }

    public bool OpenUrl()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            MsgBox.ShowMsgBoxNetworkNotReachable();
            return false;
        }
        CoroutineStarter.StartCoroutine(_OpenUrl());
        return true;
    }

    IEnumerator _OpenUrl()
    {
        Application.OpenURL(url);
        var data = GetSocialData();
        data.OpenUrl = true;
        Settings.Instance.SaveProfile();

        // Unscaled time keeps the one-second wait running even when the time scale is zero.
        var time = 1f;
        while (time > 0f)
        {
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        CheckReward();
    }

    public void CheckReward()
    {
        var data = GetSocialData();
        // GaveReward is set and saved before the bonus screen shows, so any later call grants
        // nothing more.
        if (data.OpenUrl && !data.GaveReward)
        {
            data.GaveReward = true;
            foreach (var r in rewards)
            {
                r.Apply();
            }
            Settings.Instance.SaveProfile();
            if (rewards.Count > 0)
            {
                GetBonusScreen.ShowBonusScreen(rewards);
            }
        }
    }
}
