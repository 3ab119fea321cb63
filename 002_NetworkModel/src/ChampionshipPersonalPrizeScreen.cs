/*
 * Shows a personal prize code and opens the device mail client with a fixed recipient and a
 * message that carries that code when the mail button is pressed.
 */
using UnityEngine;

public class ChampionshipPersonalPrizeScreen : IScreen {

    [SerializeField]
    UILabel codeTxt;
    [SerializeField]
    UIButton mailBtn;

    const string email = "winner@prizes.example";
    public string subject = "I`m the Winner!";
    /// <summary>
    /// {0} receives the code; if SetCode was never called, code is null and string.Format inserts
    /// an empty string.
    /// </summary>
    public string body = "My code is \"{0}\"";

    string code;

    void Awake()
    {
        mailBtn.AddOnClick(onMailClick);
    }

    void onMailClick()
    {
        SendEmail();
    }

    public void SetCode(string code)
    {
        this.code = code;
        codeTxt.text = this.code;
    }

    void SendEmail()
    {
        string referenceCode = string.Format(body, code);

        string mailto = string.Format("mailto:{0}?subject={1}&body={2}",
            email,
            MyEscapeURL(subject),
            MyEscapeURL(referenceCode));
        Application.OpenURL(mailto);
    }

    string MyEscapeURL(string url)
        
    {
        // EscapeURL turns spaces into '+', which a mailto body keeps as a literal plus, so spaces
        // are rewritten to %20.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
