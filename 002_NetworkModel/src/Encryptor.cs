/*
 * Encrypts a file into another file with Rijndael, and reverses the process into a file, into a
 * byte array, or from a byte array. The key is the password constant encoded as UTF-16, and the
 * same bytes serve as both key and IV. Encryption and all three decrypt entry points therefore
 * agree only while that constant stays the same. All decrypting goes through ExecuteDecrypting,
 * which logs failures instead of throwing, so callers get partial or empty output rather than an
 * exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;


public static class Encryptor
{
    const string password = "KEY_HERE"; //< Must be 8 characters long!!

    public static void EncryptFile(string inputFile, string outputFile)
    {
        try
        {
            UnicodeEncoding UE = new UnicodeEncoding();
            // UTF-16 gives two bytes per character, so eight characters yield the 16 bytes that
            // Rijndael's default 128-bit block needs for both key and IV.
            byte[] key = UE.GetBytes(password);

            string cryptFile = outputFile;
            FileStream fsCrypt = new FileStream(cryptFile, FileMode.Create);

            RijndaelManaged RMCrypto = new RijndaelManaged();

            CryptoStream cs = new CryptoStream(fsCrypt,
                RMCrypto.CreateEncryptor(key, key),
                CryptoStreamMode.Write);

            FileStream fsIn = new FileStream(inputFile, FileMode.Open);

            int data;
            while ((data = fsIn.ReadByte()) != -1)
                cs.WriteByte((byte)data);

            fsIn.Close();
            // Closing the CryptoStream writes the final padded block and also closes fsCrypt;
            // without this close the last block would never reach the file.
            cs.Close();
            fsCrypt.Close();

            Debug.LogWarning("Encrypted successfull!!!");
        }
        catch (Exception ex)
        {
            Debug.LogError("Encryption failed! " + ex.Message);
        }
    }

    public static void DecryptFile(string inputFile, string outputFile)
    {
        // The files are opened outside any try, so a missing input throws to the caller, unlike
        // failures during decryption.
        FileStream fsIn = new FileStream(inputFile, FileMode.Open);
        FileStream fsOut = new FileStream(outputFile, FileMode.Create);

        ExecuteDecrypting(fsIn, fsOut);

        fsIn.Close();
        fsOut.Close();
    }

    public static byte[] DecryptFileToMemory(string inputFile)
    {
        FileStream fsIn = new FileStream(inputFile, FileMode.Open);
        MemoryStream msOut = new MemoryStream();

        ExecuteDecrypting(fsIn, msOut);

        byte[] data = msOut.ToArray();

        fsIn.Close();
        msOut.Close();

        return data;
    }

    public static byte[] DecryptBytes(byte[] arr)
    {
        MemoryStream msIn = new MemoryStream(arr);
        MemoryStream msOut = new MemoryStream();

        ExecuteDecrypting(msIn, msOut);

        byte[] data = msOut.ToArray();

        msIn.Close();
        msOut.Close();

        return data;
    }

    static void ExecuteDecrypting(Stream inStream, Stream outStream)
    {
        try
        {
            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] key = UE.GetBytes(password);

            RijndaelManaged RMCrypto = new RijndaelManaged();

            CryptoStream cs = new CryptoStream(inStream,
                RMCrypto.CreateDecryptor(key, key),
                CryptoStreamMode.Read);

            int data;
            while ((data = cs.ReadByte()) != -1)
                outStream.WriteByte((byte)data);

            cs.Close();
            Debug.LogWarning("Decrypted successfull! ");
        }
        catch (Exception ex) { Debug.LogError(ex.Message); }
    }
}
