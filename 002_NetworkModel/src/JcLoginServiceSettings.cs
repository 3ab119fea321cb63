/*
 * Supplies server addresses, ports and client versions from a ScriptableObject asset through
 * static getters. The asset is loaded lazily from Resources at
 * "JCServices/JcLoginServiceSettings". If no asset is found, an in-memory instance is created and
 * cached, so the getters return null or 0 for the server fields and the inline defaults for the
 * fixed addresses. Every getter reads through Instance, so the first access of any getter triggers
 * the load.
 */
using UnityEngine;

public class JcLoginServiceSettings : ScriptableObject
{
    private const string AssetName = nameof(JcLoginServiceSettings);
    private const string raltadexSettingsPath = "Resources";
    private const string raltadexSettingsAssetExtension = ".asset";
    private const string subSettingsFolder = "JCServices";

    /// <summary>
    /// Cached after the first access of Instance and never reloaded, including when it holds the
    /// empty fallback instance.
    /// </summary>
    private static JcLoginServiceSettings _instance;

    private static JcLoginServiceSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                // Resources.Load takes a path relative to a Resources folder and without the file
                // extension.
                _instance = Resources.Load($"{subSettingsFolder}/{AssetName}") as JcLoginServiceSettings;

                if (_instance == null)
                {
                    // The fallback is never saved as an asset, so values edited on it at runtime
                    // are lost when the application stops.
                    _instance = CreateInstance<JcLoginServiceSettings>();
                }
            }

            return _instance;
        }
    }


    /// <summary>
    /// Develop values are exposed here, but JcLoginServiceManagerHTTP reads only the production
    /// ones.
    /// </summary>
    [Header("develop")]
    [SerializeField]
    private string developServerUrl;

    [SerializeField]
    private int developServerPort;

    [SerializeField]
    private int developClientVersion;

    [SerializeField]
    private string developServerHTTPUrl;

    [Header("production")]
    [SerializeField]
    private string productionServerUrl;

    [SerializeField]
    private int productionServerPort;

    [SerializeField]
    private int productionClientVersion;

    [SerializeField]
    private string productionServerHTTPUrl;

    /// <summary>
    /// These initializers apply to the fallback instance; a loaded asset uses its own serialized
    /// values instead.
    /// </summary>
    [Header("fixed addresses")]
    [SerializeField]
    private string pingAddress = "8.8.8.8";

    [SerializeField]
    private string analyticsServerUrl = "analytics.example";

    [SerializeField]
    private int analyticsServerPort = 159;

    public static string DevelopServerUrl
    {
        get { return Instance.developServerUrl; }
    }

    public static int DevelopServerPort
    {
        get { return Instance.developServerPort; }
    }

    /// <summary>
    /// Widens the int field to long, whereas ProductionClientVersion returns int and is widened by
    /// its callers.
    /// </summary>
    public static long DevelopClientVersion
    {
        get { return Instance.developClientVersion; }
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

    public static int ProductionClientVersion
    {
        get { return Instance.productionClientVersion; }
    }   
    
    public static string ProductionServerHTTPUrl
    {
        get { return Instance.productionServerHTTPUrl; }
    }   

    public static string PingAddress
    {
        get { return Instance.pingAddress; }
    }

    public static string AnalyticsServerUrl
    {
        get { return Instance.analyticsServerUrl; }
    }

    public static int AnalyticsServerPort
    {
        get { return Instance.analyticsServerPort; }
    }
}
