/*
 * Turns a string into a self-contained base64 token and back again. Both directions derive the AES
 * key from the key string and the salt stored in the token. A null input returns null without
 * touching the key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GARRORIO.Common
{
    /// <summary>
    /// Encrypts and decrypts stored credentials (plug-in info values, SSRS basic authentication).
    /// AES with a key derived from the key argument (Rfc2898DeriveBytes over a random salt); the
    /// result is base64 of salt + IV + cipher text, so DecryptString needs only the same key.
    /// </summary>
    public static class GARRORIOCrypt
    {
        private const int SaltSize = 16;
        /// <summary>
        /// Decryption must use the same count as encryption, or the derived key differs.
        /// </summary>
        private const int Iterations = 10000;

        public static string EncryptString(string plainText, string key)
        {
            if (plainText == null)
                return null;

            // A fresh salt and IV are made on each call, so encrypting the same text twice gives
            // different tokens.
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (Aes aes = CreateAes(key, salt))
            {
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream writes the final padded block, so ToArray must
                    // come after this block ends.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string DecryptString(string cipherText, string key)
        {
            if (cipherText == null)
                return null;

            // The byte layout is salt in bytes 0 to 15, IV in bytes 16 to 31, and cipher text
            // after that. For example, "hello" (5 bytes) pads to one 16-byte block, which gives 48
            // bytes or 64 base64 characters.
            byte[] all = Convert.FromBase64String(cipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(all, 0, salt, 0, SaltSize);

            using (Aes aes = CreateAes(key, salt))
            {
                // AES has a 128-bit BlockSize, so the IV is 16 bytes and the cipher text starts at
                // offset 32.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        cs.Write(all, offset, all.Length - offset);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        private static Aes CreateAes(string key, byte[] salt)
        {
            Aes aes = Aes.Create();
            // Taking 32 bytes from the derivation selects a 256-bit AES key.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key ?? string.Empty, salt, Iterations))
                aes.Key = derive.GetBytes(32);
            return aes;
        }
    }
}
