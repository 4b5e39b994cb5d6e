/*
 * Reads and writes documents stored as zip archives at a file path, with subclasses naming the
 * entry that holds the version and parsing its text. TryLoad extracts the whole archive to a fresh
 * temporary folder, so loaded entries point at extracted copies. The two-argument Save builds a
 * complete archive and swaps it in for the target, while the three-argument Save edits an existing
 * archive by appending and deleting entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Sytazo.Storage
{
    public abstract class CompoundDocumentFileAdapter : ICompoundDocumentAdapter<string>
    {
        protected abstract string VersionPath { get; }

        protected abstract bool GetVersion(string text, out string version);

        protected virtual string TempPath => Path.GetTempPath();

        public bool IsLegal(string target)
        {
            try
            {
                // Legal means it opens as a zip with an entry named exactly VersionPath; any
                // failure yields false.
                using var archive = ZipFile.Open(target, ZipArchiveMode.Read);
                return archive.Entries.Any(z => z.FullName == VersionPath);
            }
            catch (FileFormatException)
            {
                // 获取文件错误说明这不是规定的自定义文件
                return false;
            }
            catch (Exception)
            {
                // 任何异常说明这不是规定的自定义文件
                return false;
            }
        }

        public bool TryGetVersion(string target, out string version)
        {
            try
            {
                using var archive = ZipFile.Open(target, ZipArchiveMode.Read);
                var versionEntry = archive.Entries.FirstOrDefault(z => z.FullName == VersionPath);
                if (versionEntry == null)
                {
                    version = string.Empty;
                    return false;
                }

                using var reader = new StreamReader(versionEntry.Open());
                var versionText = reader.ReadToEnd();

                // Whether the text is accepted as a version is up to the subclass.
                return GetVersion(versionText, out version);
            }
            catch (Exception)
            {
                version = string.Empty;
                return false;
            }
        }

        public bool TryLoad(string target, out CompoundDocument document)
        {
            try
            {
                // A new GUID folder per call keeps separate loads from extracting into each other.
                var tempPath = Path.Combine(TempPath, Guid.NewGuid().ToString());
                ZipPackage.DecompressFileCompatibly(target, tempPath);
                var results = new List<FileItem>();
                LoadFiles(tempPath, string.Empty, results);

                document = new CompoundDocument(results);

                // A missing or unreadable version does not fail the load.
                TryGetVersion(target, out var version);
                document.Version = version;
                // E.g. a target "plan.sdoc" gives the name "plan".
                document.Name = Path.GetFileNameWithoutExtension(target);
                return true;
            }
            catch (Exception)
            {
                document = null;
                return false;
            }
        }

        public virtual void Save(CompoundDocument document, string target)
        {
            var dir = Path.Combine(TempPath, Path.GetRandomFileName() + ".tmp");
            // The temporary copy sits beside the target so the final Move or Replace stays within
            // one directory.
            var tempFile = target + "." + Path.GetRandomFileName() + ".tmp";
            try
            {
                if (File.Exists(dir))
                {
                    File.Delete(dir);
                }

                ZipPackage.CompressFilesByCreate(dir,
                    document.Files.Select(f => (relative:f.AbsolutePath, absolute:f.RelativePath)));

                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }

                File.Move(dir, tempFile);

                // File.Move does not overwrite, so an existing target is replaced in one step.
                if (File.Exists(target))
                {
                    File.Replace(tempFile, target, null);
                }
                else
                {
                    File.Move(tempFile, target);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Only the archive still in the temp folder is removed; cleanup errors are
                    // swallowed so the original exception is rethrown.
                    if (File.Exists(dir))
                    {
                        File.Delete(dir);
                    }
                }
                catch (Exception)
                {
                }

                throw;
            }
        }

        public virtual void Save(CompoundDocument originDocument, string target, CompoundDocument newDocument)
        {
            // Incremental saving needs an archive already written at target.
            if (string.IsNullOrEmpty(target))
            {
                throw new InvalidOperationException("无法对未保存的文档进行增量保存");
            }

            // 追加文件
            var newFiles = newDocument.Files;
            // Appends each new entry not matched by path and hash in the original: original
            // {a(h1), b} and new {a(h2), c} append a and c.
            ZipPackage.CompressFiles(target, 
                newFiles.Where(newFile => !originDocument.IsExist(newFile))
                    .Select(f => (relative:f.AbsolutePath, absolute:f.RelativePath)));

            // 移除文件
            IList<string> removeFiles = originDocument.Files
                .Where(file => newDocument.Files.All(f => f.RelativePath != file.RelativePath))
                .Select(file => file.RelativePath).ToList();
            // Original entries whose relative path is gone from the new document are deleted, but
            // the version entry is kept even when omitted; in the example above only b is deleted.
            if (removeFiles.Contains(VersionPath))
            {
                removeFiles.Remove(VersionPath);
            }

            ZipPackage.DeleteFiles(target, removeFiles);
        }

        private static void LoadFiles(string absoluteDir, string relativeDir, ICollection<FileItem> resultFiles)
        {
            // Files come before subfolders, and relative paths grow by Path.Combine from an empty
            // start, so root/x/y.txt becomes x and y.txt joined by the platform separator.
            foreach (var file in Directory.GetFiles(absoluteDir))
            {
                var fileName = Path.GetFileName(file);
                if (fileName != null)
                {
                    resultFiles.Add(new FileItem(file, Path.Combine(relativeDir, fileName)));
                }
            }

            foreach (var dir in Directory.GetDirectories(absoluteDir))
            {
                LoadFiles(dir, Path.Combine(relativeDir, new DirectoryInfo(dir).Name), resultFiles);
            }
        }
    }
}
