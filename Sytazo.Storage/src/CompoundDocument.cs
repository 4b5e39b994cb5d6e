/*
 * Keeps a named, versioned list of file entries, each pairing a path on disk with a path inside
 * the document, and answers lookups, size and a combined hash over them. A list passed to a
 * constructor is stored as is, so AddFile and Clear also change the caller's list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Sytazo.Storage
{
    public class CompoundDocument
    {
        public string Name { get; set; }

        public string Version { get; internal set; }

        public string Hash
        {
            get
            {
                // Sorting the per-file hashes makes the result independent of list order: hashes
                // "a1" and "b2" in either order join as "b2a1" before Encrypt32.
                var sortedHash = Files.OrderByDescending(f => f.Hash).Select(f => f.Hash);
                var builder = new StringBuilder();
                foreach (var hash in sortedHash)
                {
                    builder.Append(hash);
                }

                return Md5SecurityUtility.Encrypt32(builder.ToString());
            }
        }

        /// <summary>
        /// Entries whose file no longer exists on disk count as zero bytes instead of failing.
        /// </summary>
        public long Size => Files.Sum(f => File.Exists(f.AbsolutePath) ? new FileInfo(f.AbsolutePath).Length : 0);

        public IList<FileItem> Files { get; }

        public CompoundDocument() : this(null)
        {
        }

        public CompoundDocument(string name, string version, IList<FileItem> files)
        {
            Name = name;
            Version = version;
            Files = files ?? new List<FileItem>();
        }

        public CompoundDocument(IList<FileItem> files)
        {
            Files = files ?? new List<FileItem>();
        }

        public bool IsExist(FileItem fileItem)
        {
            // Matches on relative path and hash together, so the same path with changed content
            // counts as absent; the incremental Save relies on this to pick files to append.
            return Files.Any(file =>
                file.RelativePath == fileItem.RelativePath && file.Hash == fileItem.Hash);
        }

        public bool IsExist(string absolutePath)
        {
            return Files.Any(file => file.AbsolutePath == absolutePath);
        }

        public void AddFile(FileItem file)
        {
            if (file == null)
            {
                return;
            }

            // No duplicate check: adding the same entry twice lists it twice.
            Files.Add(file);
        }

        public void AddFile(string absolutePath, string relativePath)
        {
            if (absolutePath == null || relativePath == null)
            {
                return;
            }

            Files.Add(new FileItem(absolutePath, relativePath));
        }

        /// <summary>
        /// 通过相对路径获得文件
        /// </summary>
        /// <param name="relativePath">相对路径</param>
        /// <param name="fileItem">文件</param>
        /// <returns>如果存在则为 true，否则为 false</returns>
        public bool TryGetFile(string relativePath, out FileItem fileItem)
        {
            fileItem = Files.FirstOrDefault(f => PathComparisonHelper.IsSameRelativePath(f.RelativePath, relativePath));
            return fileItem != null;
        }

        public IList<FileItem> GetFiles(string relativeDir)
        {
            return Files.Where(f => PathComparisonHelper.IsStartWithRelativePath(f.RelativePath, relativeDir)).ToList();
        }

        public IList<FileItem> GetAllFiles()
        {
            // Returns a separate list, so callers can change it without touching Files.
            return Files.ToList();
        }

        public void Clear()
        {
            Files.Clear();
        }
    }
}
