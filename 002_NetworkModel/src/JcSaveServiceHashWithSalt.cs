/*
 * Builds a salted digest string. The UTF-16 big-endian bytes of the text and then of the salt are
 * hashed with MD5, and the salt bytes are appended after the 16-byte digest before Base64
 * encoding, so the salt can be read back from the tail. Example: text "ab" (4 bytes) and salt "x"
 * (2 bytes) make a 6-byte hash input, and the 16 + 2 = 18 output bytes encode as 24 Base64
 * characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class JcSaveServiceHashWithSalt
{
    public static string ComputeHash(string plainText, string salt)
    {
        byte[] plainTextBytes = Encoding.BigEndianUnicode.GetBytes(plainText);
        byte[] saltBytes = Encoding.BigEndianUnicode.GetBytes(salt);

        byte[] plainTextWithSaltBytes = 
            new byte[plainTextBytes.Length + saltBytes.Length];

        for (int i = 0; i < plainTextBytes.Length; i++)
            plainTextWithSaltBytes[i] = plainTextBytes[i];

        for (int i = 0; i < saltBytes.Length; i++)
            plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];

        MD5CryptoServiceProvider hash = new MD5CryptoServiceProvider();

        byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

        byte[] hashWithSaltBytes = new byte[hashBytes.Length + 
            saltBytes.Length];

        for (int i = 0; i < hashBytes.Length; i++)
            hashWithSaltBytes[i] = hashBytes[i];

        for (int i = 0; i < saltBytes.Length; i++)
            hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];

        string hashValue = Convert.ToBase64String(hashWithSaltBytes);

        return hashValue;
    }
}
