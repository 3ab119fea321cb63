/*
 * Scriptable settings asset that holds the develop and production endpoints for the jackpot
 * service and the base64 public key, exposed through static read-only accessors. The asset is
 * loaded lazily from Resources and cached.
 */
using JetBrains.Annotations;
using UnityEngine;

public class JcJackpotServiceSettings : ScriptableObject
{
	#region DATA
    private const string AssetName = "JcJackpotServiceSettings";
    private const string soomSettingsPath = "Resources";
    private const string soomSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "JCServices";

    private static JcJackpotServiceSettings _instance;
	#endregion DATA
	
	#region SETTINGS FIELDS
	/// <summary>
	/// These values are set in the inspector on the asset; a created fallback instance leaves them
	/// empty or zero.
	/// </summary>
	[Header("develop")]
	[SerializeField] private string developServerUrl;
	[SerializeField] private int developServerPort;
	[SerializeField] private string developServerHTTPUrl;

	[Header("production")]
	[SerializeField] private string productionServerUrl;
	[SerializeField] private int productionServerPort;
	[SerializeField] private string productionServerHTTPUrl;

    /// <summary>
    /// Returned by GetRSAB64PublicKey and decoded from base64 by the managers to build their
    /// certificate, so the asset must hold a real value.
    /// </summary>
    public string RSAB64PublicKey = "PUT_SERVICE_BASE64_PUBLIC_KEY";
    #endregion
	
	#region PROPERTIES
    private static JcJackpotServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // Loads "JCServices/JcJackpotServiceSettings" from a Resources folder, without an
                // extension, as Resources.Load expects.
                _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as JcJackpotServiceSettings;
                if (_instance == null)
                {
                    // Without the asset, an in-memory instance with default field values is used,
                    // so callers get defaults rather than null.
                    _instance = CreateInstance<JcJackpotServiceSettings>();
                }
            }
            return _instance;
        }
    }
    #endregion

    #region METHODS
    public static string GetRSAB64PublicKey()
    {
        return Instance.RSAB64PublicKey;
    }
   
    public static string DevelopServerUrl
    {
        get { return Instance.developServerUrl; }
    }

    public static int DevelopServerPort
    {
        get { return Instance.developServerPort; }
    }

    public static string DevelopServerHTTPUrl
    {
        get { return Instance.developServerHTTPUrl; }
    }

    public static string ProductionServerUrl
    {
        get { return Instance.productionServerUrl; }
    }

    public static int ProductionServerPort
    {
        get { return Instance.productionServerPort; }
    }

    public static string ProductionServerHTTPUrl
    {
        get { return Instance.productionServerHTTPUrl; }
    }
    #endregion //methods
}
