/*
 * Shows the email waiting for confirmation and lets the player open that address's mail site. Each
 * enable refills every label from the last pending login. Each button builds a URL from the part
 * of that login after the '@' and opens it in a new tab.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class GSConfirmMailScreen : IScreen
{
    [SerializeField] private System.Collections.Generic.List<UIButton> _openMailButtons;
    [SerializeField] private System.Collections.Generic.List<UILabel> _userEmailTexts;

    private bool _isCanSubmitClick = true;

    private static readonly Regex _emailDomainRegex = new Regex("(?<=@)(.*)$");

    void Awake()
    {
        for (int i = 0; i < _openMailButtons.Count; i++)
        {
            _openMailButtons[i].AddOnPressed(new EventDelegate(OnOpenMailButtonClick));
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < _userEmailTexts.Count; i++)
        {
            _userEmailTexts[i].text = JcConnectionHelper.JcLogin.GetLastAddedLoginToCofirm();
        }
    }

    void OnOpenMailButtonClick()
    {
        // Clicks are ignored on TV builds and while _isCanSubmitClick is false.
        if (Settings.TvVersion || !_isCanSubmitClick)
        {
            return;
        }

        string email = JcConnectionHelper.JcLogin.GetLastAddedLoginToCofirm();

        string url = string.Format("http://www.{0}", _emailDomainRegex.Match(email).Value);

        UIButton.current = null;
        Urlnative.OpenUrlNative.OpenUrlNativeInNewTab(url);
    }

    public override void OnPop()
    {
        if (Race.Instance)
        {
            SloMoManager.Set(Race.Instance, 1, true);
        }

        base.OnPop();
    }
}
