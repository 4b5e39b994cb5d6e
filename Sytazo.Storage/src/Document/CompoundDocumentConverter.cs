/*
 * Rebuilds a compound document so its files move from the content format they were read in to the
 * format used for saving. Convert first has the parser manager pick the open parser from the input
 * document. Files with the descriptor extension or the open parser's extension are then decoded by
 * the open parser and re-encoded by the save parser. All other files are copied under a fresh name
 * into the build directory. At the end a new descriptor file for the save parser is written,
 * unless that parser is the empty one.
 */
using Sytazo.Storage.Encryption;
using System;
using System.IO;

namespace Sytazo.Storage.Document
{
    public class CompoundDocumentConverter : ICompoundDocumentConverter
    {
        private readonly ISaveInfoParser _saveInfoParser;
        private readonly IFileContentParserManager _contentParserManager;
        /// <summary>
        /// Directory that receives every converted or copied file; it is created on demand.
        /// </summary>
        private readonly string _buildPath;

        /// <summary>
        /// 用于存储文件加密信息的文件扩展名。
        /// </summary>
        private const string RelativeFileExtension = ".xml";
        /// <summary>
        /// Both parsers are read from the manager on each access, so they reflect what the manager
        /// holds at that moment, such as the open parser set at the start of Convert.
        /// </summary>
        private IFileContentParser FileContentSaveParser => _contentParserManager.ContentSaveParser;
        private IFileContentParser FileContentOpenParser => _contentParserManager.ContentOpenParser;

        public CompoundDocumentConverter(ISaveInfoParser saveInfoParser, string buildPath)
        {
            _saveInfoParser = saveInfoParser ?? throw new ArgumentNullException(nameof(saveInfoParser));

            _buildPath = buildPath;
            // Without an explicit save parser, the manager's own default save parser is used.
            _contentParserManager = new FileContentParserManager();
        }

        public CompoundDocumentConverter(ISaveInfoParser saveInfoParser, string buildPath, IFileContentParser outFileContentParser)
        {
            _saveInfoParser = saveInfoParser ?? throw new ArgumentNullException(nameof(saveInfoParser));
            if (outFileContentParser == null)
            {
                throw new ArgumentNullException(nameof(outFileContentParser));
            }

            _buildPath = buildPath;
            _contentParserManager = new FileContentParserManager();
            _contentParserManager.SetContentSaveParser(outFileContentParser);
        }

        public CompoundDocument Convert(CompoundDocument inDocument)
        {
            // Must run before the loop, because IsMayEntryptedFile and the decoding below use the
            // open parser chosen here.
            _contentParserManager.ReadAndSetContentOpenParser(inDocument, _saveInfoParser, RelativeFileExtension);

            var result = new CompoundDocument(inDocument.Name, inDocument.Version, null);
            FileContentSaveParser.Initialize();

            foreach (var file in inDocument.Files)
            {
                // The input's own descriptor file is skipped, because a new one for the save
                // parser is added after the loop. With a FilePath of p, the skipped relative path
                // is p + ".xml".
                if (file.RelativePath == _contentParserManager.FilePath + RelativeFileExtension)
                {
                    continue;
                }

                if (IsMayEntryptedFile(file))
                {
                    var str = FileContentOpenParser.ReadContentFromFile(file);
                    var fileItem = BuildFile(str, _buildPath, file.RelativePath);
                    result.AddFile(fileItem);
                    continue;
                }

                // Other files are copied byte for byte under a new GUID name that keeps only the
                // extension, so same-named files from different folders cannot clash. The relative
                // path is kept on the FileItem.
                var fileAbsolutePath = Path.Combine(_buildPath, Guid.NewGuid() + Path.GetExtension(file.AbsolutePath));
                if (!Directory.Exists(_buildPath))
                {
                    Directory.CreateDirectory(_buildPath);
                }

                File.Copy(file.AbsolutePath, fileAbsolutePath, overwrite: true);

                var copyFile = new FileItem(fileAbsolutePath, file.RelativePath);
                result.AddFile(copyFile);
            }

            // 输出时不为空
            if (FileContentSaveParser is not EmptyFileContentParser)
            {
                // The save parser's settings are turned into text by the save-info parser and
                // stored at the descriptor path, so a later read can find which parser encoded the
                // files.
                var contentParserSaveInfo = _saveInfoParser.Deparse(FileContentSaveParser.BuildParserSaveInfo());

                result.AddFile(BuildFile(contentParserSaveInfo, _buildPath, _contentParserManager.FilePath + RelativeFileExtension));
            }

            return result;
        }

        /// <summary>
        /// Returns the parser name stored in the document's descriptor file. It returns an empty
        /// string when no descriptor path is known, when the file is absent, or when its content
        /// does not parse to a FileContentParserSaveInfo. The file is decoded with the current open
        /// parser.
        /// </summary>
        public string GetFileContentParserType(CompoundDocument document)
        {
            if (string.IsNullOrWhiteSpace(_contentParserManager.FilePath))
            {
                return string.Empty;
            }

            if (!document.TryGetFile(_contentParserManager.FilePath + RelativeFileExtension, out var fileItem))
            {
                return string.Empty;
            }

            if (fileItem == null)
            {
                return string.Empty;
            }

            if (_saveInfoParser.Parse(_contentParserManager.ContentOpenParser.ReadContentFromFile(fileItem)) is FileContentParserSaveInfo fileContentSaveInfo)
            {
                return fileContentSaveInfo.ParserName;
            }

            return string.Empty;
        }

        /// <summary>
        /// A file counts as possibly encoded when its extension is ".xml" or the open parser's
        /// extension. The comparison is case-sensitive, so a ".XML" file is copied unchanged.
        /// </summary>
        private bool IsMayEntryptedFile(FileItem fileItem)
        {
            var extension = Path.GetExtension(fileItem.AbsolutePath);
            return extension == RelativeFileExtension || extension == FileContentOpenParser.FileExtensionName;
        }

        private FileItem BuildFile(string content, string buildPath, string relativePath)
        {
            if (!Directory.Exists(buildPath))
            {
                Directory.CreateDirectory(buildPath);
            }

            // The save parser decides how the content is encoded and written; the directory must
            // exist before it writes.
            return FileContentSaveParser.SaveContenToFile(content, buildPath, relativePath);
        }
    }
}
