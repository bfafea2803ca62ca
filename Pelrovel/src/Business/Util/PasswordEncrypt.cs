/*
 * Reversible encryption of the passwords RegistryUtils keeps in the Registry row (login and proxy):
 * AES-256 with the app's fixed key and a fresh random IV per value; the stored text is the Base64
 * of IV + cipher text. DecryptPassword undoes EncryptPassowrd.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Pelrovel.Business.Util
{
    public static class PasswordEncrypt
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Pelrovel.im/Registry/Password"));

        public static string EncryptPassowrd(string password)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(password);
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] stored = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, stored, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, stored, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(stored);
                }
            }
        }

        public static string DecryptPassword(string encrypted)
        {
            byte[] stored = Convert.FromBase64String(encrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(stored, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(stored, iv.Length, stored.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
