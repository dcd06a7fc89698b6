/*
 * Stores strings in PlayerPrefs under the uppercase hex MD5 of the key, with values encrypted by
 * DESEncryption under the caller's password. Reads hash the key the same way and decrypt, and
 * HasKey checks the hashed key.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Text;

public static class SecurePlayerPrefs
{
    public static void SetString(string key, string value, string password)
    {
        var crypto = new DESEncryption();

        var md5Key = GenerateMD5(key);  
        // Encrypt throws on a null value or an empty password.
        var cipherText = crypto.Encrypt(value, password);
 
        PlayerPrefs.SetString(md5Key, cipherText);
    }

    public static string GetString(string key, string password)
    {
        string md5Key = GenerateMD5(key);

        if(PlayerPrefs.HasKey(md5Key))
        {
            var crypto = new DESEncryption();
            var cipherText = PlayerPrefs.GetString(md5Key);

            string plainText;
            // The success flag is ignored; a failed decrypt leaves plainText empty, so a wrong
            // password or corrupt entry returns the same empty string as a missing key.
            crypto.TryDecrypt(cipherText, password, out plainText);
            return plainText;
        }

        return string.Empty;
    }

    /// <summary>
    /// Unlike the two-argument overload, which returns an empty string for a missing key, this
    /// returns defaultValue.
    /// </summary>
    public static string GetString(string key, string defaultValue, string password)
    {
        if(HasKey(key))
        {
            return GetString(key, password);
        }

        return defaultValue; 
    }

    public static bool HasKey(string key)
    {
        string md5Key = GenerateMD5(key);

        bool hasKey = PlayerPrefs.HasKey(md5Key);

        return hasKey;
    }
    
    static string GenerateMD5(string text)
    {
        MD5 ms = MD5.Create();
        byte[] originalBytes = Encoding.UTF8.GetBytes(text);
        byte[] encodedBytes = ms.ComputeHash(originalBytes);

        //Convert bytes to hex format string
        StringBuilder sb = new StringBuilder();
        for(int i = 0; i < encodedBytes.Length; i++)
            sb.Append(encodedBytes[i].ToString("X2"));
        
        return sb.ToString();
    }
}
