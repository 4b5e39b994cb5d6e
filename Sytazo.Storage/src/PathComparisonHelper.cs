/*
 * Compares relative paths after trimming spaces and turning forward slashes into backslashes,
 * ignoring case.
 */
using System;

namespace Sytazo.Storage
{
    internal static class PathComparisonHelper
    {
        #region Public Methods

        public static bool IsSameRelativePath(string sourcePath, string targetPath)
        {
            // Two blank paths count as the same, while a single blank path never matches a
            // non-blank one.
            if (string.IsNullOrWhiteSpace(sourcePath) && string.IsNullOrWhiteSpace(targetPath))
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(sourcePath) || string.IsNullOrWhiteSpace(targetPath))
            {
                return false;
            }

            sourcePath = sourcePath.Trim().Replace(@"/", @"\");
            targetPath = targetPath.Trim().Replace(@"/", @"\");
            // Example: " A/b " and "a\B" both normalize to the same text ignoring case, so they
            // match.
            return sourcePath.Equals(targetPath, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsStartWithRelativePath(string sourcePath, string relativeDir)
        {
            if (string.IsNullOrWhiteSpace(sourcePath))
            {
                throw new ArgumentNullException(nameof(sourcePath));
            }

            if (string.IsNullOrWhiteSpace(relativeDir))
            {
                throw new ArgumentNullException(nameof(relativeDir));
            }

            sourcePath = sourcePath.Trim().Replace(@"/", @"\");
            relativeDir = relativeDir.Trim().Replace(@"/", @"\");
            // This is a plain prefix test, not a folder-boundary test: "a\bc" starts with "a\b".
            return sourcePath.StartsWith(relativeDir, StringComparison.OrdinalIgnoreCase);
        }

        #endregion Public Methods
    }
}
