using System.Security.Cryptography;

namespace Sytazo.Net.WebServices.Files.Utils;

internal static class SecurityUtility
{
    /// <summary>文件内容的 MD5，小写十六进制。</summary>
    public static string GetMd5HashFromFile(string filePath)
    {
        using var stream = File.OpenRead(filePath);
        return Convert.ToHexStringLower(MD5.HashData(stream));
    }
}
