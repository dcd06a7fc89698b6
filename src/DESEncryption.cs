/*
 * Encrypts strings with DES under a password-derived key and decrypts them back. Encrypt picks a
 * random IV, derives an 8-byte key from the password with PBKDF2 (IV as salt, 1000 iterations),
 * and returns Base64 of the IV followed by the ciphertext. TryDecrypt reads the IV back from the
 * front and derives the same key.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

public class DESEncryption : IEncryption
{
    private const int Iterations = 1000;

    public DESEncryption()
    {
    }

    public string Encrypt(string plainText, string password)
    {
        if(plainText == null)
            throw new ArgumentNullException("plainText");

        if(string.IsNullOrEmpty(password))
            throw new ArgumentNullException("password");


        DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
        provider.GenerateIV();


        // The IV also serves as the salt, so TryDecrypt can rebuild the key from the stored bytes
        // and the password alone.
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, provider.IV, Iterations);
        byte[] key = pdb.GetBytes(8); // 8 bytes


        using(MemoryStream memStream = new MemoryStream())
        {
            using(CryptoStream encStream = new CryptoStream(memStream, provider.CreateEncryptor(key, provider.IV), CryptoStreamMode.Write))
            {
                // The IV must go into the buffer before any plaintext enters the CryptoStream so
                // it fills the first 8 bytes; with the default CBC mode and PKCS7 padding, a
                // 5-byte text gives 8 IV bytes plus one 8-byte block, 16 bytes or 24 Base64
                // characters.
                memStream.Write(provider.IV, 0, provider.IV.Length);
                byte[] textBytes = Encoding.UTF8.GetBytes(plainText);
                encStream.Write(textBytes, 0, textBytes.Length);
                encStream.FlushFinalBlock();

                return Convert.ToBase64String(memStream.ToArray());
            }
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText)
    {
        if(string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
        {
            plainText = string.Empty;
            return false;
        }


        try
        {
            // Invalid Base64 or a decryption error throws into the catch below, which logs it and
            // returns false with an empty result.
            byte[] cryptedBytes = Convert.FromBase64String(cipherText);
            using(MemoryStream memStream = new MemoryStream(cryptedBytes))
            {
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                byte[] iv = new byte[8]; // 8 bytes is the IV size for the DESCryptoServiceProvider
                // After this read the stream sits at the ciphertext, which the CryptoStream
                // consumes from here.
                memStream.Read(iv, 0, iv.Length);

                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, iv, Iterations);
                byte[] key = pdb.GetBytes(8);

                using(CryptoStream decStream = new CryptoStream(memStream, provider.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    using(StreamReader sw = new StreamReader(decStream))
                    {
                        var decryptedText = sw.ReadToEnd();
                        plainText = decryptedText;
                        return true;
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Console.WriteLine(ex);
            plainText = string.Empty;
            return false;
        }

    }
}
