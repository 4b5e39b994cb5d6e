/*
 * Encrypts UTF-8 text to Base64 with DES and reverses it. Encrypt and Descrypt both go through
 * Transform, which uses the key's UTF-8 bytes as both key and IV, so they round-trip only with the
 * same key string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sytazo.WebService.Utils
{
    /// <summary>
    /// DES (CBC, PKCS7) with the 8-byte key as both key and IV; the cipher text is Base64.
    /// </summary>
    internal static class DesSecurityUtility
    {
        public static string Encrypt(string text, string key)
        {
            var data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(Transform(data, key, true));
        }

        public static string Descrypt(string text, string key)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), key, false));
        }

        private static byte[] Transform(byte[] data, string key, bool encrypt)
        {
            // DES needs an 8-byte key, so the key string must encode to 8 UTF-8 bytes, where a
            // multi-byte character counts as several.
            var keyBytes = Encoding.UTF8.GetBytes(key);
            using (var des = DES.Create())
            using (var transform = encrypt ? des.CreateEncryptor(keyBytes, keyBytes) : des.CreateDecryptor(keyBytes, keyBytes))
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
