/*
 * Adds the supplementary files of a compound document: metadata, the file-content parser
 * description, a thumbnail and the model's appendant items. Each method works on its own and adds
 * nothing when its input is absent.
 */
using Sytazo.Storage.AdvancedSaveInfos;
using Sytazo.Storage.Encryption;

namespace Sytazo.Storage.CompoundDocumentBuilders;

internal class DocumentExtensionBuilder : DocumentBuilderBase
{
    public DocumentExtensionBuilder(CompoundDocument document, FileProvider fileProvider,
        ISaveInfoParser parser, string buildPath, CompoundDocumentLogger documentLogger)
        : base(document, fileProvider, parser, buildPath, documentLogger)
    {
    }

    public void AddMetadataContract(List<MetadataSaveInfo> metadata)
    {
        // 拓展内容的构建
        // 添加元数据
        if (metadata.Any())
        {
            // All metadata entries go into a single file named "SaveInfoMetadataFile"; an empty
            // list writes no file.
            Document.AddFile(FileProvider.BuildFile(new MetadataFileSaveInfo { Metadata = metadata },
                Parser, BuildPath, "SaveInfoMetadataFile", DocumentLogger));
        }
    }

    public void AddFileContentParserInfo()
    {
        // 添加文件内容解析器信息
        if (!(FileProvider.FileContentSaveParser is EmptyFileContentParser))
        {
            // The parser describes itself, and that description is saved at the path given by the
            // content parser manager.
            var fileContentFormat = FileProvider.FileContentSaveParser.BuildParserSaveInfo();
            Document.AddFile(FileProvider.BuildFile(fileContentFormat, Parser, BuildPath,
                FileProvider.ContentParserManager.FilePath, DocumentLogger));
        }
    }

    public void AddThumbnail(CompoundDocumentStorageModel model)
    {
        // 添加缩略图
        if (model.Thumbnail != null && File.Exists(model.Thumbnail))
        {
            // A thumbnail that is null or names no existing file is skipped.
            var thumbnailRelationPath = model.GetThumbnailName();
            Document.AddFile(model.Thumbnail, thumbnailRelationPath);
        }
    }

    public void AddCompoundDocumentAppendant(CompoundDocumentStorageModel model)
    {
        if (model is ICompoundDocumentAppendant appendant)
        {
            // The callback serializes each appendant SaveInfo at its relative path, using this
            // builder's parser and build path.
            DocumentAppendantBuilder.AppendFileItem(appendant, Document, DocumentLogger,
                ((saveInfo, relativePath) => FileProvider.BuildFile(saveInfo, Parser, BuildPath, relativePath,
                    DocumentLogger)));
        }
    }
}
