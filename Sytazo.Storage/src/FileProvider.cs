/*
 * Writes StorableNode trees or SaveInfo objects out as files, and reads file content back. The
 * actual encoding is left to the save and open parsers of an IFileContentParserManager. Both
 * BuildFile overloads open a logger section named after the relative path, create the target
 * directory if it is missing, serialize the input, and save it as relativePath plus ".xml".
 */
using Sytazo.Storage.Encryption;
using System.IO;

namespace Sytazo.Storage
{
    internal class FileProvider
    {
        /// <summary>
        /// Both parser properties are read from the manager on every access rather than cached.
        /// </summary>
        internal IFileContentParser FileContentSaveParser => ContentParserManager.ContentSaveParser;
        internal IFileContentParser FileContentOpenParser => ContentParserManager.ContentOpenParser;
        internal IFileContentParserManager ContentParserManager { get; }

        internal FileProvider(IFileContentParserManager contentParserManager)
        {
            ContentParserManager = contentParserManager;
        }

        internal FileItem BuildFile(StorableNode node, ISaveInfoNodeParser parser, string buildPath, string relativePath,
            CompoundDocumentLogger logger)
        {
            // The section is disposed when the method returns, so it covers directory creation,
            // serialization and the save.
            using var section = logger.Section(relativePath);
            
            // Creating the directory on demand means callers need not prepare buildPath.
            if (!Directory.Exists(buildPath))
            {
                Directory.CreateDirectory(buildPath);
            }

            var content = parser.DeparseValue(node);
            // The ".xml" extension is fixed no matter which node parser produced the content.
            return this.FileContentSaveParser.SaveContenToFile(content, buildPath, relativePath + ".xml");
        }

        internal FileItem BuildFile(SaveInfo saveInfo, ISaveInfoParser parser, string buildPath, string relativePath,
            CompoundDocumentLogger logger)
        {
            using var section = logger.Section(relativePath);

            if (!Directory.Exists(buildPath))
            {
                Directory.CreateDirectory(buildPath);
            }

            string content = parser.Deparse<SaveInfo>(saveInfo);
            // Same flow as the node overload, except the SaveInfo is serialized directly with
            // Deparse instead of through a node.
            return this.FileContentSaveParser.SaveContenToFile(content, buildPath, relativePath + ".xml");
        }

        internal string ReadContentFromFile(FileItem file)
        {
            return this.FileContentOpenParser.ReadContentFromFile(file);
        }
    }
}
