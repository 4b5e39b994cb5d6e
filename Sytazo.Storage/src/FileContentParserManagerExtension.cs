/*
 * These extensions pick the content-open parser for a manager and route file reads and writes
 * through either the given parser or EmptyFileContentParser.Instance. ReadAndSetContentOpenParser
 * looks for a companion file named by the manager's FilePath plus an extension. It reads that file
 * with the current ContentOpenParser, parses it and installs the FileContentParserSaveInfo it
 * gets. A blank path, a missing file or a parse result of another type installs a fresh default
 * FileContentParserSaveInfo instead. The read and write helpers both check
 * FileContentParserManager.IsExceptFile on the relative path.
 */
using Sytazo.Storage.Encryption;

namespace Sytazo.Storage
{
    internal static class FileContentParserManagerExtension
    {
        public static void ReadAndSetContentOpenParser(this IFileContentParserManager manager, CompoundDocument document, ISaveInfoParser parser, string relativeFileExtension)
        {
            if (string.IsNullOrWhiteSpace(manager.FilePath))
            {
                manager.SetContentOpenParser(new FileContentParserSaveInfo());
                return;
            }

            bool isSuccess = document.TryGetFile(manager.FilePath + relativeFileExtension, out var fileItem);
            if (!isSuccess)
            {
                manager.SetContentOpenParser(new FileContentParserSaveInfo());
                return;
            }

            if (fileItem == null)
            {
                manager.SetContentOpenParser(new FileContentParserSaveInfo());
                return;
            }

            // The companion file is read with the parser already in effect before this call. A
            // null or differently typed parse result also fails the pattern match and falls back
            // to the default.
            if (!(parser.Parse(manager.ContentOpenParser.ReadContentFromFile(fileItem)) is FileContentParserSaveInfo result))
            {
                manager.SetContentOpenParser(new FileContentParserSaveInfo());
                return;
            }

            manager.SetContentOpenParser(result);
        }

        /// <summary>
        /// Excepted files are always read through the empty parser, whatever parser the extension
        /// is called on.
        /// </summary>
        public static string ReadContentFromFile(this IFileContentParser parser, FileItem file)
        {
            if (!FileContentParserManager.IsExceptFile(file.RelativePath))
            {
                return parser.ParseFromFile(file.AbsolutePath);
            }
            else
            {
                return EmptyFileContentParser.Instance.ParseFromFile(file.AbsolutePath);
            }
        }

        /// <summary>
        /// Builds a FileItem from the path that DeparseToFile returns plus the given relative path;
        /// excepted files are written with the empty parser.
        /// </summary>
        public static FileItem SaveContenToFile(this IFileContentParser parser, string content, string buildPath, string relativePath)
        {
            if (FileContentParserManager.IsExceptFile(relativePath))
            {
                return new FileItem(EmptyFileContentParser.Instance.DeparseToFile(buildPath, content), relativePath);
            }
            else
            {
                return new FileItem(parser.DeparseToFile(buildPath, content), relativePath);
            }
        }

    }
}
