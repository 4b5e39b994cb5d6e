/*
 * Produces hex digest strings: MD5 of a string's UTF-8 bytes, and MD5 or SHA-1 of a file's
 * contents. Each method hashes with a disposable provider and formats every byte as two lowercase
 * hex digits.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Sytazo.Security
{
    /// <summary>
    /// Md5安全加密工具
    /// </summary>
    public static class Md5SecurityUtility
    {
        /// <summary>
        /// Encrypt the given string using the MD5 algorithm.
        /// <param name="valueToEncrypt">
        /// The string that you want to encrypt.
        /// </param>
        /// <returns>
        /// The string representation in hex of the encrypted string.
        /// </returns>
        /// </summary>
        public static string Encrypt32(string valueToEncrypt)
        {
            if (valueToEncrypt == null) throw new ArgumentNullException(nameof(valueToEncrypt));
            // UTF-8 fixes the bytes for a given string, so the same text always gives the same
            // digest, including characters outside ASCII.
            var byteValuesToEncrypt = Encoding.UTF8.GetBytes(valueToEncrypt);

            using (var md5 = new MD5CryptoServiceProvider())
            {
                var result = md5.ComputeHash(byteValuesToEncrypt);
                var stringBuilder = new StringBuilder();
                for (var i = 0; i < result.Length; i++)
                {
                    // Format x2 with invariant culture gives two lowercase hex digits per byte,
                    // for example 0x0A becomes 0a, so MD5's 16 bytes become 32 characters.
                    stringBuilder.Append(result[i].ToString("x2", CultureInfo.InvariantCulture));
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// 获取文件MD5值
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns>MD5值字符串</returns>
        public static string GetMd5HashFromFile(string filePath)
        {
            // A missing file raises FileNotFoundException with the path as its message; opening
            // can still fail afterwards, for example if access is denied.
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(filePath);
            }

            // The file is opened read-only; the using blocks close it and release the provider
            // even if hashing throws.
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    // ComputeHash reads the stream to its end, so the digest covers the whole
                    // file.
                    var retVal = md5.ComputeHash(file);
                    var stringBuilder = new StringBuilder();
                    for (var i = 0; i < retVal.Length; i++)
                    {
                        stringBuilder.Append(retVal[i].ToString("x2", CultureInfo.InvariantCulture));
                    }
                    return stringBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// 获取文件SHA1值
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <returns>SHA1值字符串</returns>
        public static string GetSha1HashFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(filePath);
            }

            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var sha1 = new SHA1CryptoServiceProvider())
                {
                    var retVal = sha1.ComputeHash(file);
                    var stringBuilder = new StringBuilder();
                    for (var i = 0; i < retVal.Length; i++)
                    {
                        // SHA-1 yields 20 bytes, so the result is 40 hex characters.
                        stringBuilder.Append(retVal[i].ToString("x2", CultureInfo.InvariantCulture));
                    }
                    return stringBuilder.ToString();
                }
            }
        }
    }
}
