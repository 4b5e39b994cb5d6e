/*
 * DeparseToFile writes content to a new file under buildPath and returns its path, and
 * ParseFromFile turns that file back into text. BuildParserSaveInfo and LoadParserInfo carry what
 * a parser needs to read its files again. The empty and Base64 parsers hold no state. The AES
 * parser holds a key derived from its password and a salt; Initialize sets the salt when saving,
 * and LoadParserInfo sets it when opening.
 */
using System.Security.Cryptography;
using System.Text;

namespace Sytazo.Storage.Encryption;

/// <summary>
/// 不做编码的解析器：内容以 UTF-8 文本原样写入。
/// </summary>
public sealed class EmptyFileContentParser : IFileContentParser
{
    public static EmptyFileContentParser Instance { get; } = new();

    private EmptyFileContentParser()
    {
    }

    public string Name => "Empty";

    public string FileExtensionName => ".xml";

    public string DeparseToFile(string buildPath, string content)
    {
        // A fresh GUID in "N" format (32 hex digits, no hyphens) names the file, so each call
        // writes a new file instead of overwriting an earlier one.
        var path = System.IO.Path.Combine(buildPath, Guid.NewGuid().ToString("N") + FileExtensionName);
        TextFileWriter.WriteAllTextSafety(path, content);
        return path;
    }

    public string ParseFromFile(string fileAbsolutePath)
    {
        return File.ReadAllText(fileAbsolutePath, Encoding.UTF8);
    }

    public FileContentParserSaveInfo BuildParserSaveInfo()
    {
        return new FileContentParserSaveInfo { ParserName = Name };
    }

    public void LoadParserInfo(FileContentParserSaveInfo parserInfo)
    {
    }

    public void Initialize()
    {
    }
}

/// <summary>
/// Base64 解析器：内容的 UTF-8 字节以 Base64 文本写入。
/// </summary>
public class Base64FileContentParser : IFileContentParser
{
    public string Name => "Base64";

    public string FileExtensionName => ".base64";

    public string DeparseToFile(string buildPath, string content)
    {
        var path = System.IO.Path.Combine(buildPath, Guid.NewGuid().ToString("N") + FileExtensionName);
        // Base64 turns every 3 bytes into 4 characters, so 300 UTF-8 bytes are written as 400
        // characters.
        File.WriteAllText(path, Convert.ToBase64String(Encoding.UTF8.GetBytes(content)));
        return path;
    }

    /// <summary>
    /// Text that is not Base64 throws FileContentParseException.
    /// </summary>
    public string ParseFromFile(string fileAbsolutePath)
    {
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(fileAbsolutePath)));
        }
        catch (FormatException e)
        {
            throw new FileContentParseException(fileAbsolutePath + " is not Base64 content.", e);
        }
    }

    public FileContentParserSaveInfo BuildParserSaveInfo()
    {
#pragma warning disable CS0618
        return new Base64FileContentParserSaveInfo(Name);
#pragma warning restore CS0618
    }

    public void LoadParserInfo(FileContentParserSaveInfo parserInfo)
    {
    }

    public void Initialize()
    {
    }
}

/// <summary>
/// AES 解析器：以密码派生的密钥加密内容。首次保存时（<see cref="Initialize"/>）生成盐并记录在解析器信息中，
/// 打开文档时沿用文档中的盐，使增量保存保留的旧文件仍可读取。每个文件以由内容导出的 IV 开头，
/// 相同内容得到相同的文件，增量保存因而只写入变化的部分。打开时需要同样的密码。
/// </summary>
public class AesFileContentParser : IFileContentParser
{
    private const int Iterations = 10000;

    private readonly string _password;
    private byte[] _key;
    private string _salt;

    public AesFileContentParser(string password)
    {
        _password = password;
    }

    public string Name => "Aes";

    public string FileExtensionName => ".aes";

    public string DeparseToFile(string buildPath, string content)
    {
        Initialize();
        var path = System.IO.Path.Combine(buildPath, Guid.NewGuid().ToString("N") + FileExtensionName);
        var bytes = Encoding.UTF8.GetBytes(content);
        using var aes = Aes.Create();
        aes.Key = _key;
        // The IV is the first 16 bytes (one AES block) of the 32-byte HMAC-SHA256 of the plaintext
        // under the key, so equal content under the same key yields an equal IV and an equal file.
        using (var hmac = new HMACSHA256(_key)) aes.IV = hmac.ComputeHash(bytes).Take(16).ToArray();
        using var file = File.Create(path);
        // The IV is stored in the clear ahead of the ciphertext; ParseFromFile reads back
        // BlockSize/8 = 16 bytes from the start.
        file.Write(aes.IV, 0, aes.IV.Length);
        // The using declarations dispose in reverse order, crypto first, which writes the final
        // padded block into file before file is closed.
        using var crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write);
        crypto.Write(bytes, 0, bytes.Length);
        return path;
    }

    /// <summary>
    /// A wrong password or damaged content throws FileContentParseException.
    /// </summary>
    public string ParseFromFile(string fileAbsolutePath)
    {
        // No file can be read until LoadParserInfo or Initialize has derived a key.
        if (_key == null) throw new FileContentParseException("The AES parser info has not been loaded.");
        try
        {
            using var aes = Aes.Create();
            using var file = File.OpenRead(fileAbsolutePath);
            var iv = new byte[aes.BlockSize / 8];
            // A file shorter than one block becomes a CryptographicException, so the catch below
            // reports it like any other decryption failure.
            if (file.Read(iv, 0, iv.Length) != iv.Length) throw new CryptographicException("Missing IV.");
            aes.Key = _key;
            aes.IV = iv;
            using var crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read);
            using var reader = new StreamReader(crypto, Encoding.UTF8);
            return reader.ReadToEnd();
        }
        catch (CryptographicException e)
        {
            throw new FileContentParseException("Cannot decrypt " + fileAbsolutePath + ".", e);
        }
    }

    public FileContentParserSaveInfo BuildParserSaveInfo()
    {
        // _salt stays null until a key has been derived. A record saved in that state carries no
        // salt, and LoadParserInfo then derives nothing from it.
        return new AesFileContentParserSaveInfo { ParserName = Name, Salt = _salt };
    }

    public void LoadParserInfo(FileContentParserSaveInfo parserInfo)
    {
        // Only an AES record with a non-null salt derives a key. Any other record leaves the
        // current key unchanged.
        if (parserInfo is AesFileContentParserSaveInfo { Salt: { } salt })
        {
            DeriveKey(salt);
        }
    }

    public void Initialize()
    {
        // A key already derived from an opened document's salt is kept, so the next save reuses
        // that salt.
        if (_key != null) return;
        // The 16 random salt bytes are kept as Base64 text (24 characters) to fit the string-typed
        // Salt member.
        var salt = new byte[16];
        using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
        DeriveKey(Convert.ToBase64String(salt));
    }

    private void DeriveKey(string salt)
    {
        // PBKDF2 with Iterations rounds turns the password and the decoded salt into 32 bytes, an
        // AES-256 key. The same password and salt always give the same key.
        using var derive = new Rfc2898DeriveBytes(_password, Convert.FromBase64String(salt), Iterations);
        _key = derive.GetBytes(32);
        _salt = salt;
    }
}
