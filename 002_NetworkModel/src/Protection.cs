/*
 * Holds the process-wide RSA public key and an AES provider used to protect session data. The
 * component is a lazily created, persistent singleton whose Awake loads the public key from the
 * "public_rsa" resource. GenerateSessionAes must run before Decrypt, because it creates the shared
 * AES provider. Compare and ToKey are standalone byte helpers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class Protection : MonoBehaviour
{
    #region SUB CLASSES
    /// <summary>
    /// aes_key and IV are the plain session key and IV; aes_sec_key is the same key encrypted with
    /// the RSA public key.
    /// </summary>
    public class ProtectionInfo
    {
        public byte[] aes_key;
        public byte[] aes_sec_key;
        public byte[] IV;
    }
    #endregion
    
     #region VARIABLES
    private static RSACryptoServiceProvider csp;
    private static AesCryptoServiceProvider aes;

    private static Protection _instance;
    
    #endregion
    
    #region PROPERTIES
    public static Protection Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Protection").AddComponent<Protection>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
	#endregion
	
	#region MONO
	void Awake()
    {
        // A second component leaves the existing singleton and its key in place.
        if (_instance != null && _instance != this) return;
        _instance = this;

        var publicKeyParam = LoadRsa();
        csp = new RSACryptoServiceProvider();
        csp.ImportParameters(publicKeyParam);
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
    #endregion
    
    #region METHODS
    private static RSAParameters LoadRsa()
    {
        var publicKeyParamDat = Resources.Load("public_rsa") as TextAsset;
        MemoryStream x509ds = new MemoryStream(publicKeyParamDat.bytes);
        // The resource must contain RSAParameters serialized as XML.
        XmlSerializer xs = new XmlSerializer(typeof (RSAParameters));
        return (RSAParameters) xs.Deserialize(x509ds);
    }

    public ProtectionInfo GenerateSessionAes()
    {
        // The key size is chosen only once; later calls reuse the provider and just generate a new
        // key.
        if(aes == null)
        {
            aes = new AesCryptoServiceProvider();
            var supportedKeys = aes.LegalKeySizes;
            int targetKeyLength = 0;
            if (supportedKeys.Length == 0) return null;
            var keyRange = supportedKeys[0];
            if (keyRange.SkipSize == 0)
                targetKeyLength = keyRange.MaxSize;
            else
            {
                // For example, a legal range of 128 to 256 bits in steps of 64 gives 2 variants,
                // so 128, 192 or 256 is drawn, and the cap below reduces it to at most 128.
                var variants = (keyRange.MaxSize - keyRange.MinSize) / keyRange.SkipSize;
                targetKeyLength = keyRange.MinSize + (UnityEngine.Random.Range(0, variants + 1) * keyRange.SkipSize);
                targetKeyLength = Mathf.Min(targetKeyLength, 128);
            }
            aes.KeySize = targetKeyLength;
        }
        
        var info = new ProtectionInfo();
        aes.GenerateKey();
        info.aes_key = aes.Key;
        info.IV = aes.IV;
        // false selects PKCS#1 v1.5 padding rather than OAEP.
        info.aes_sec_key = csp.Encrypt(info.aes_key, false);
        return info;
    }
    
    public byte[] Encrypt(byte[] data)
    {
        return csp.Encrypt(data, false);
    }

    /// <summary>
    /// Uses the shared provider only as a decryptor factory; the key and IV come from pInfo.
    /// </summary>
    public static byte[] Decrypt(ProtectionInfo pInfo, byte[] EncryptedValue)
    {
        var decryptor = aes.CreateDecryptor(pInfo.aes_key, pInfo.IV);
        var msDecrypt = new System.IO.MemoryStream();
        var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write);
        csDecrypt.Write(EncryptedValue, 0, EncryptedValue.Length);
        csDecrypt.FlushFinalBlock();
        msDecrypt.Position = 0;
        byte[] DecryptData = new byte[msDecrypt.Length];
        msDecrypt.Read(DecryptData, 0, DecryptData.Length);
        msDecrypt.Close();
        return DecryptData;
    }

    public static int Compare(byte[] b1, byte[] b2)
    {
        // Counts the length difference plus mismatched positions. For example, {1,2,3} against
        // {1,9} gives 1 + 1 = 2, and 0 means the arrays are equal.
        int result = 0;
        result += Mathf.Abs(b1.Length - b2.Length);
        for (int i = 0; i < Mathf.Min(b1.Length, b2.Length); i++)
        {
            if (b1[i] != b2[i]) result++;
        }
        return result;
    }
    
    public static byte[] ToKey(string str)
    {
        var key = new byte[16];
        var chars = str.ToCharArray();
        int r = Mathf.Min(chars.Length, 16);
        for (int i = 0; i < r; i++)
            key[i] = (byte) (chars[i] - 'a' + 1);
        if (r < 16)
            key[r] = 0;
        return key;
    }
    #endregion
}
