/*
 * Compares two compound documents, for debugging only: it throws unless the debug flag is on. It
 * then checks size, name and version, and then each file, paired by relative path, by reading the
 * text of both files from disk.
 */
using System;
using System.IO;
using System.Linq;
using Sytazo.ComponentModel;

namespace Sytazo.Storage
{
    internal static class CompoundDocumentExtension
    {
        #region Public Methods

        /// <summary>
        /// 判断两个document对象内容是否一致
        /// </summary>
        [Obsolete("该方法仅用于调试")]
        public static bool AreEqual(this CompoundDocument document, CompoundDocument otherDocument)
        {
            if (!DebuggingProperties.IsDebug)
            {
                throw new InvalidOperationException("调试方法不可在非debug下运行");
            }

            if (document.Size != otherDocument.Size)
            {
                return false;
            }

            if (document.Name != otherDocument.Name)
            {
                return false;
            }

            if (document.Version != otherDocument.Version)
            {
                return false;
            }

            // Both lists are sorted by relative path so that files are compared in pairs by
            // position, whatever order each document holds them in. Example: [b, a] and [a, b]
            // both become [a, b].
            var files = document.Files.OrderBy(item => item.RelativePath).ToList();
            var otherFiles = otherDocument.Files.OrderBy(item => item.RelativePath).ToList();

            if (files.Count != otherFiles.Count)
            {
                return false;
            }

            for (var index = 0; index < files.Count; index++)
            {
                if (files[index].RelativePath != otherFiles[index].RelativePath)
                {
                    return false;
                }

                var filePath = files[index].AbsolutePath;
                var otherFilePath = otherFiles[index].AbsolutePath;

                // When both files exist their text is compared, and a read failure counts as a
                // mismatch. When only one exists the documents differ. When neither exists the
                // pair counts as equal.
                if (File.Exists(filePath) && File.Exists(otherFilePath))
                {
                    try
                    {
                        var fileContent = File.ReadAllText(filePath);
                        var otherFileContent = File.ReadAllText(otherFilePath);

                        if (fileContent != otherFileContent)
                        {
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else if (File.Exists(filePath) || File.Exists(otherFilePath))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion Public Methods
    }
}
