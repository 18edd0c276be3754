/*
 * Hashes strings to lowercase hex SHA-1 and turns bytes into password-derived AES ciphertext
 * carried as UTF-8 Base64 text, and back. encryptAES draws a fresh random salt on each call,
 * derives key and IV from it with PBKDF2, and puts the salt's Base64 in front of the ciphertext's
 * Base64. decryptAES splits that text at a fixed offset to recover the salt and derive key and IV
 * again.
 */
using System.IO;
using System.Security.Cryptography;
using System;
using System.Text;
using UnityEngine;

public class CryptoUtils
{
    private const string PASSWORD = "CHANGE_ME_AES_PASSWORD";
    public static string sha1(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        byte[] hashBytes = sha1.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {

            // PadLeft keeps leading zeros in each byte: 0x0a gives "a" from Convert.ToString and
            // becomes "0a", so every byte adds exactly two hex digits.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');

        }


        return hashString.PadLeft(32, '0');
    }

    public static byte[] encryptAES(byte[] clearBytes, string password = PASSWORD)
    {
        string hashString;
        using (Aes encryptor = Aes.Create())
        {
            // 15 is a multiple of 3, so the salt's Base64 is always exactly 20 characters with no
            // padding, and decryptAES relies on that length to split the text.
            byte[] bsalt = new byte[15];
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();
            rnd.GetBytes(bsalt);

            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(password, bsalt);
            encryptor.Key = rfc.GetBytes(32);
            encryptor.IV = rfc.GetBytes(16);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                    // Closing the CryptoStream flushes the final padded block into ms before
                    // ToArray reads it.
                    cs.Close();
                }
                hashString = Convert.ToBase64String(bsalt) + Convert.ToBase64String(ms.ToArray());
            }
        }

        // The result is Base64 text as UTF-8 bytes, not the raw ciphertext.
        return System.Text.Encoding.UTF8.GetBytes(hashString);
    }

    public static byte[] decryptAES(byte[] encoded, string password= PASSWORD)
    {

        string encodedString = System.Text.Encoding.UTF8.GetString(encoded);

        // The first 20 characters are the salt written by encryptAES; shorter input makes
        // Substring throw.
        byte[] salt = Convert.FromBase64String(encodedString.Substring(0, 20));
        // Spaces are mapped back to '+' because '+' is a Base64 character that can arrive as a
        // space, and a space itself is not valid Base64.
        byte[] encryptedBytes = Convert.FromBase64String(encodedString.Substring(20).Replace(" ", "+"));

        using (Aes encryptor = Aes.Create())
        {

            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
            encryptor.Key = pdb.GetBytes(32);//clé unique de chiffrement
            encryptor.IV = pdb.GetBytes(16);//pour ne pas avoir de chaines identique à la fin du chiffrement
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(encryptedBytes, 0, encryptedBytes.Length);
                    cs.Close();
                }
                return ms.ToArray();
            }
        }
    }
}
