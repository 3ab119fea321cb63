/*
 * Provides the save-service connection settings from a ScriptableObject asset, loaded lazily from
 * Resources at JCServices/JcSaveServiceSettings. If the asset is missing, a blank in-memory
 * instance is created instead, so the getters return null strings and zero ports rather than
 * failing. Static properties expose the develop and production address, port and HTTP URL, plus
 * the Base64 certificate data that the managers decode.
 */
using UnityEngine;

public class JcSaveServiceSettings : ScriptableObject
{
	private const string AssetName = "JcSaveServiceSettings";
	private const string soomSettingsPath = "Resources";
	private const string soomSettingsAssetExtension = ".asset";
	private const string subSettingsFolder = "JCServices";

	private static JcSaveServiceSettings _instance;
	
	private static JcSaveServiceSettings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as JcSaveServiceSettings;

				if (_instance == null)
				{
					_instance = ScriptableObject.CreateInstance<JcSaveServiceSettings>();
				}
			}

			return _instance;
		}
	}

	[Header("develop")]
	[SerializeField]
	private string developServerUrl;

	[SerializeField]
	private int developServerPort;

	[SerializeField]
	private string developServerHTTPUrl;

	[Header("production")]
	[SerializeField]
	private string productionServerUrl;

	[SerializeField]
	private int productionServerPort;

	[SerializeField]
	private string productionServerHTTPUrl;

	/// <summary>
	/// Base64 text that the save-service managers decode into an X509Certificate2. It is public, so
	/// it is serialized and editable in the inspector.
	/// </summary>
	public string RSAB64PublicKey = "PUT_SERVICE_BASE64_PUBLIC_KEY";
	
	public static string GetRSAB64PublicKey()
	{
		return Instance.RSAB64PublicKey;
	}
	
	public static string DevelopServerUrl { get { return Instance.developServerUrl; } }
	public static int DevelopServerPort { get { return Instance.developServerPort; } }
	public static string DevelopServerHTTPUrl { get { return Instance.developServerHTTPUrl; } }

	public static string ProductionServerUrl { get { return Instance.productionServerUrl; } }
	public static int ProductionServerPort { get { return Instance.productionServerPort; } }
	public static string ProductionServerHTTPUrl { get { return Instance.productionServerHTTPUrl; } }
}
