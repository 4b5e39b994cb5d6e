/*
 * Helpers for staging a download in a temporary file. GetTempPathDirectory ensures the target's
 * folder exists, and GetFileNamePattern builds a regex for temp files named after the target.
 * FileCheck checks an optional MD5 hash, then moves the temp file onto the target path.
 * DeleteTempFile swallows every exception, so cleanup never fails the caller.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Sytazo.Net.WebServices.Files.Utils
{
    internal static class CommonFileHelper
    {
        public static void DeleteTempFile(string tempPath)
        {
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        // Create directory for download file
        public static DirectoryInfo GetTempPathDirectory(string filePath)
        {
            var tempPath = new DirectoryInfo(filePath).Parent;
            // Parent is null for a root path, so the root itself is returned.
            if (tempPath == null)
            {
                tempPath = new DirectoryInfo(filePath);
            }
            else if (!tempPath.Exists)
            {
                tempPath = Directory.CreateDirectory(tempPath.FullName);
            }

            return tempPath;
        }

        /// <summary>
        /// Convert the associated file name to a regular expression
        /// </summary>
        public static string GetFileNamePattern(string filePath)
        {
            // For "a.txt" this yields "a\.txt.*.tmp"; only the file name is escaped.
            return $"{Regex.Escape(Path.GetFileName(filePath))}.*.tmp";
        }

        public static void FileCheck(string tempPath, string filePath, string hash)
        {
            // Perform file Hash check
            if (!string.IsNullOrWhiteSpace(hash))
            {
                var tempFileHash = SecurityUtility.GetMd5HashFromFile(tempPath);
                // Case is ignored, so upper- or lower-case hex digests both match.
                if (!string.Equals(tempFileHash, hash, StringComparison.OrdinalIgnoreCase))
                {
                    // The mismatched temp file is removed before throwing.
                    DeleteTempFile(tempPath);
                    throw new InvalidOperationException($"File hash does not match ({tempPath}). " +
                                                        $"Actual:\"{tempFileHash}\"; Expect:\"{hash}\"");
                }
            }

            // Move to target path
            if (File.Exists(filePath))
            {
                // File.Move throws if the destination exists, so the old target is deleted first.
                File.Delete(filePath);
            }
            File.Move(tempPath, filePath);
        }
    }
}
