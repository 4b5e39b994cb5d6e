/*
 * Reads and writes zip files as System.IO.Packaging packages whose parts map to relative file
 * paths. A relative path becomes a part URI by turning backslashes into slashes and adding a
 * leading slash. The content-types entry is never written as a part. If anything fails, both
 * compress methods delete the whole target file and rethrow. DecompressFileCompatibly reads the
 * archive with plain ZipFile instead and leaves the content-types entry out of its result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;

namespace Sytazo.Storage
{
    /// <summary>
    /// 因为在WindowsBase.dll中不能解压均衡格式中的ContentTypes.xml 因此增加旧方法
    /// </summary>
    internal static class ZipPackage
    {
        #region Private Fields

        /// <summary>
        /// Name of the content-types entry that the packaging API keeps in a package; it is
        /// compared ignoring case and surrounding spaces.
        /// </summary>
        const string ZipContentTypesFileName = @"[Content_Types].xml";

        /// <summary>
        /// Buffer size in bytes used when copying a source file into a part.
        /// </summary>
        const int MaxCopyStreamBufferSize = 8192;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// 删除文件
        /// </summary>
        public static void DeleteFiles(string target, IList<string> filesToDelete)
        {
            // OpenOrCreate makes an empty package when the target is missing, and a path that
            // names no part is skipped. Example: "img\a.png" becomes part "/img/a.png".
            using (var target_package = Package.Open(target, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                foreach (var path in filesToDelete)
                {
                    var uri_target_part = PackUriHelper.CreatePartUri(new Uri("/" + path.Replace('\\', '/'), UriKind.Relative));

                    if (target_package.PartExists(uri_target_part))
                    {
                        target_package.DeletePart(uri_target_part);
                    }
                }
            }
        }

        /// <summary>
        /// 压缩文件【实现文件重定义】
        /// </summary>
        /// <param name="target">目标文件位置</param>
        /// <param name="filesToCompress">待压缩文件</param>
        public static void CompressFiles(string target, IEnumerable<(string, string)> filesToCompress)
        {
            // Adds or replaces parts in a package that may already exist, and keeps parts that are
            // not listed. A listed part that already exists is deleted and written again from its
            // source file.
            try
            {
                using (var target_package = Package.Open(target, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                {
                    foreach (var (sourceFile, relativePath) in filesToCompress)
                    {
                        // 自动添加会导致zip文件打开异常
                        if (relativePath.Trim().Equals(ZipContentTypesFileName, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        var uri_target_part = PackUriHelper.CreatePartUri(new Uri("/" + relativePath.Replace('\\', '/'), UriKind.Relative));
                        if (target_package.PartExists(uri_target_part))
                        {
                            target_package.DeletePart(uri_target_part);
                        }

                        // Parts are stored uncompressed and with an empty content type.
                        var subPart = target_package.CreatePart(uri_target_part, "", CompressionOption.NotCompressed);
                        using (var sourceFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (var targetStream = subPart.GetStream())
                        {
                            sourceFileStream.CopyTo(targetStream, MaxCopyStreamBufferSize);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On any failure the whole target file is removed, including parts it held before
                // this call. The deletion is best effort.
                try
                {
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                }
                catch (IOException)
                {
                    // 无法删除文件，忽略
                }

                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }

        /// <summary>
        /// 压缩文件【保持文件一致。不存在的文件创建，存在的文件不修改】
        /// </summary>
        /// <param name="target">目标文件位置</param>
        /// <param name="filesToCompress">待压缩文件</param>
        public static void CompressFilesByCreate(string target, IEnumerable<(string, string)> filesToCompress)
        {
            try
            {
                // FileMode.Create truncates an existing target, so the package ends up holding
                // only the listed files.
                using (var target_package = Package.Open(target, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    foreach (var (sourceFile, relativePath) in filesToCompress)
                    {
                        // 自动添加会导致zip文件打开异常
                        if (relativePath.Trim().Equals(ZipContentTypesFileName, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        var uri_target_part = PackUriHelper.CreatePartUri(new Uri("/" + relativePath.Replace('\\', '/'), UriKind.Relative));
                        // When a relative path appears twice, the first source file is kept and
                        // later ones are skipped.
                        if (target_package.PartExists(uri_target_part))
                        {
                            continue;
                        }

                        var subPart = target_package.CreatePart(uri_target_part, "", CompressionOption.NotCompressed);
                        using (var sourceFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (var targetStream = subPart.GetStream())
                        {
                            sourceFileStream.CopyTo(targetStream, MaxCopyStreamBufferSize);
                        }
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                }
                catch (IOException)
                {
                    // 无法删除文件，忽略
                }

                throw;
            }
        }

        /// <summary>
        /// 解压文件！路径文件不存在
        /// </summary>
        /// <returns>返回解压文件</returns>
        public static IEnumerable<string> DecompressFile(string target, string outPath)
        {
            var extractFilePaths = new List<string>();
            using (var targetPackage = Package.Open(target, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                foreach (var part in targetPackage.GetParts())
                {
                    if (part.Uri == null)
                    {
                        throw new InvalidOperationException("One Uri of Zip Parts is Null");
                    }

                    // Substring(1) drops the leading slash of the part URI so the path can be
                    // combined under outPath.
                    var filePath = Path.Combine(outPath, part.Uri.OriginalString.Substring(1));
                    extractFilePaths.Add(filePath);
                    var dir = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // FileMode.Create overwrites a file already present at that path.
                    using (var targetStream = new FileStream(filePath, FileMode.Create))
                    using (var sourceStream = part.GetStream())
                    {
                        sourceStream.CopyTo(targetStream);
                    }
                }
            }

            return extractFilePaths;
        }

        /// <summary>
        /// 因存在部分设备解压时会出现问题，不使用Uri的方法进行解压；ContentTypes是WindowsBase中的特殊文件，该方法将不提供解压
        /// </summary>
        /// <param name="target">需要解压的ZIP文件</param>
        /// <param name="outPath">解压的输出路径</param>
        /// <returns>返回解压文件</returns>
        public static IEnumerable<string> DecompressFileCompatibly(string target, string outPath)
        {
            using (var zipArchive = ZipFile.Open(target, ZipArchiveMode.Read))
            {
                // ExtractToDirectory without an overwrite flag throws when any target file already
                // exists, so outPath must not already hold files of the same names.
                var entryFullNames = zipArchive.Entries.Select(e => e.FullName).ToList();
                zipArchive.ExtractToDirectory(outPath);
                // Remove drops only the first exact, case-sensitive match. The content-types file
                // is still extracted to disk but is left out of the returned list.
                entryFullNames.Remove(ZipContentTypesFileName);
                // The existence check filters out entries that produce no file, such as directory
                // entries. The list is built before the archive is disposed.
                return entryFullNames.Where(f => File.Exists(Path.Combine(outPath, f))).Select(f => Path.Combine(outPath, f)).ToList();
            }
        }

        #endregion Public Methods
    }
}
