/*
 * Keeps the account login, its password, and a map of logins awaiting confirmation with their
 * passwords, stored under three KeyValueStorage keys. Instances come only from Load, which reads
 * the keys, fills in the supplied defaults when the login or password is empty, and writes them
 * back. Changes persist only through Save, which rewrites all three keys and stores the map as
 * JSON through JsonUtility.
 */
using System;
using Soomla;
using UnityEngine;

public class JcLogin
{
    public SerializableDictionary<string, string> _loginWithPassToConfirm;

    public const string FakeLoginPostfix = "@fake.nns";

    #region Init

    private const string PasswordKey = "JcConnectionHelper.Pass";
	private const string LoginKey = "JcConnectionHelper.Login";
    private const string LoginWithPassToConfirmKey = "JcConnectionHelper.LoginWithPassToConfirm";
    
	private JcLogin()
	{
	}

	public string Login { get; set; }
	public string Password { get; set; }

	public static JcLogin Load(string defaultLogin, string defaultPass)
	{
		var login = new JcLogin();

        string loginWithPassToConfirm = null;
        // Any storage exception is swallowed. Values read before it are kept and the rest stay
        // null, so the empty checks below treat them as missing.
        try
		{
			login.Password = KeyValueStorage.GetValue(PasswordKey);
            login.Login = KeyValueStorage.GetValue(LoginKey);
            loginWithPassToConfirm = KeyValueStorage.GetValue(LoginWithPassToConfirmKey);
		}
		catch (Exception)
		{
		}

        if (string.IsNullOrEmpty(loginWithPassToConfirm))
        {
            login._loginWithPassToConfirm = new SerializableDictionary<string, string>();
        }
        else
        {
            login._loginWithPassToConfirm = JsonUtility.FromJson<SerializableDictionary<string, string>>(loginWithPassToConfirm);
        }

		// Both values are replaced together even if only one is missing, so a stored login is
		// never paired with a default password.
		if (string.IsNullOrEmpty(login.Login) || string.IsNullOrEmpty(login.Password))
		{
			login.Login = defaultLogin;
			login.Password = defaultPass;
			login.Save();
		}

		return login;
	}

    public bool IsTempLogin()
    {
        return Login.Contains(FakeLoginPostfix);
    }

	#endregion

    #region LoginWithPassToConfirm

    /// <summary>
    /// This only clears memory; call Save to store the empty map.
    /// </summary>
    public void ClearLoginToCofirm()
    {
        _loginWithPassToConfirm.Clear();
    }

    public string GetLastAddedLoginToCofirm()
    {
        string lastAdded = null;
        // Returns the last key the map enumerates, or null when the map is empty.
        foreach (var key in _loginWithPassToConfirm.Keys)
        {
            lastAdded = key;
        }

        return lastAdded;
    }

    public void AddLoginToWaitConfirm(string login, string pass)
    {
        if (_loginWithPassToConfirm.ContainsKey(login))
        {
            _loginWithPassToConfirm[login] = pass;
        }
        else
        {
            _loginWithPassToConfirm.Add(login, pass);
        }

        Save();
    }

    public string TryGetPasswordFromWaitToConfirmLogin(string login)
    {
        string pass;
        if (_loginWithPassToConfirm.TryGetValue(login, out pass))
        {
            return pass;
        }

        return null;
    }

    #endregion

    #region Save

    public void Save()
	{
		KeyValueStorage.SetValue(PasswordKey, Password);
		KeyValueStorage.SetValue(LoginKey, Login);
        KeyValueStorage.SetValue(LoginWithPassToConfirmKey, JsonUtility.ToJson(_loginWithPassToConfirm));
	}
	#endregion
}
