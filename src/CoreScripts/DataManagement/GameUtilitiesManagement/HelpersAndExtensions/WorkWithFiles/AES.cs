/*
 * Turns a save text into one Base64 string and back. Encrypt draws a fresh salt and IV on every
 * call, so the same text encrypts differently each time; Decrypt reads both from the front of the
 * data to derive the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles
{
    /// <summary>
    /// The save file format: AES-256-CBC over the UTF-8 text, with the key derived from the
    /// password by PBKDF2 (random salt) and a random IV, written as Base64 of salt + IV + cipher.
    /// </summary>
    public static class AES
    {
        private const int SaltSize = 16;
        private const int KeyIterations = 10000;

        public static string Encrypt(string plainText, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using (Aes aes = CreateAes(password, salt))
            {
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

                // The layout is 16 bytes of salt, 16 bytes of IV, then the cipher; for example, 5
                // bytes of text pad to one 16-byte block, giving 48 bytes and 64 Base64
                // characters.
                byte[] result = new byte[SaltSize + aes.IV.Length + cipher.Length];
                salt.CopyTo(result, 0);
                aes.IV.CopyTo(result, SaltSize);
                cipher.CopyTo(result, SaltSize + aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string cipherText, string password)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            byte[] salt = data.AsSpan(0, SaltSize).ToArray();
            using (Aes aes = CreateAes(password, salt))
            {
                // The IV length comes from the block size, 128 bits or 16 bytes, which matches
                // what Encrypt wrote.
                int ivSize = aes.BlockSize / 8;
                byte[] iv = data.AsSpan(SaltSize, ivSize).ToArray();
                byte[] plain = aes.DecryptCbc(data.AsSpan(SaltSize + ivSize), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            Aes aes = Aes.Create();
            // PBKDF2 with SHA-256 and 10000 rounds yields 32 bytes, an AES-256 key.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, KeyIterations, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
