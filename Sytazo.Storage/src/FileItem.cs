/*
 * Describes one file by its absolute path on disk and its relative path inside the package. Its
 * MD5, SHA-1 and size are computed from disk on first access and then cached. Each of these values
 * can instead be supplied through an init accessor or the three-argument constructor, which avoids
 * reading the disk.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;

namespace Sytazo.Storage;

/// <summary>
/// 用于描述文件的信息，绝对路径、相对路径以及文件的hash值。<br></br>相对路径是根节点的文件夹为start的相对路径
/// </summary>
[DebuggerDisplay("FileItem: {RelativePath}")]
public record FileItem(string AbsolutePath, string RelativePath)
{
    /// <summary>
    /// 包含绝对路径（文件信息在本地的存储位置），相对路径（文件信息在包内的存储位置）和哈希值的文件信息
    /// </summary>
    /// <param name="absolutePath">绝对路径</param>
    /// <param name="relativePath">相对路径</param>
    /// <param name="hash">哈希值</param>
    public FileItem(string absolutePath, string relativePath, string hash) : this(absolutePath, relativePath)
    {
        Hash = hash;
    }

    private string _md5;

    /// <summary>
    /// md5哈希值
    /// </summary>
    public string Hash
    {
        // The first result is cached by ??=. That includes the empty string for a missing file, so
        // creating the file later won't change the value.
        get => _md5 ??= File.Exists(AbsolutePath) ? Md5SecurityUtility.GetMd5HashFromFile(AbsolutePath) : "";
        init => _md5 = value;
    }

    private string _sha1;

    /// <summary>
    /// sha1 哈希值
    /// </summary>
    public string Sha1Hash
    {
        get => _sha1 ??= File.Exists(AbsolutePath) ? Md5SecurityUtility.GetSha1HashFromFile(AbsolutePath) : "";
        init => _sha1 = value;
    }

    private long? _size;

    /// <summary>
    /// 文件大小
    /// </summary>
    public long Size
    {
        // _size is nullable so that a 0 for a missing file is cached just like a real length.
        get => _size ?? (_size =  File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0).Value;
        init => _size = value;
    }
}
