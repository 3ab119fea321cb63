using System;
using System.Security.Cryptography;

/// <summary>MD5 digests of data, as used to recognise an uploaded save.</summary>
public static class MD5Util
{
    public static byte[] GetMD5(byte[] data)
    {
        using (var md5 = MD5.Create())
            return md5.ComputeHash(data);
    }

    public static string GetMD5InBase64(byte[] data)
    {
        return Convert.ToBase64String(GetMD5(data));
    }
}
