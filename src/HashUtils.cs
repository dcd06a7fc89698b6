/*
 * Returns the SHA-1 digest of the UTF-8 bytes of input as a lowercase hexadecimal string.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.Text;


public static class HashUtils
{
    public static string Sha1Sum(string input)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(input);

        SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();

        byte[] hashBytes = sha.ComputeHash(bytes);

        string hashString = string.Empty;
        for(int x = 0; x < hashBytes.Length; x++)
        {
            // Each byte becomes two base-16 digits, so 0x0a gives "0a" and the 20-byte digest
            // gives 40 characters.
            hashString += System.Convert.ToString(hashBytes[x], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
