/*
 * Adds the content files of a compound document, either from a storage model's content members or
 * from a StorableNode's children. Both entry points first initialize the file-content save parser.
 * They then have the file provider build a file from each SaveInfo or node and add it to the
 * shared document.
 */
using System.Collections;

namespace Sytazo.Storage.CompoundDocumentBuilders;

internal class DocumentContentBuilder : DocumentBuilderBase
{
    public DocumentContentBuilder(CompoundDocument document, FileProvider fileProvider,
        ISaveInfoParser parser, string buildPath, CompoundDocumentLogger documentLogger)
        : base(document, fileProvider, parser, buildPath, documentLogger)
    {
    }

    public void AddContentFromStorageModel(CompoundDocumentStorageModel model)
    {
        InitContentBuilder();
        // 内容的构建与储存不一样，内容的构建是针对文件夹而言的
        // 主要包括两种构建
        // 1.构建内容，根据 SaveInfoMemberContent 特性构建被标注了的属性
        // 2.构建SaveInfoMemberContainer的成员内容，因为可能不是 SaveInfo 类型所以没法写单独的 SaveInfo

        // 构建内容
        foreach (var prop in model.GetContentMembers())
        {
            var storageInfoMemberName = prop.GetStorageInfoMemberName();
            var storageInfoMemberPath = prop.GetStorageInfoMemberPath();

            var value = prop.GetValue(model);

            // 要构建内容的 SaveInfo
            if (value is SaveInfo saveInfo)
            {
                // 直接添加类型为saveInfo的文件 注意要使用路径拼接
                var absolutePath = Path.Combine(storageInfoMemberPath, storageInfoMemberName!);
                // The member path and name are joined with Path.Combine, so path "pages" and name
                // "main" give "main" inside "pages".
                Document.AddFile(FileProvider.BuildFile(saveInfo, Parser, BuildPath, absolutePath,
                    DocumentLogger));
            }
            else if (value is IList list)
            {
                // For a list, the member name is a format string filled with the index: name
                // "page{0}" with three items gives page0, page1 and page2 under the member path.
                for (var i = 0; i < list.Count; i++)
                {
                    var absolutePath =
                        Path.Combine(storageInfoMemberPath, string.Format(storageInfoMemberName!, i));
                    // The as cast yields null for an item that is not a SaveInfo.
                    Document.AddFile(FileProvider.BuildFile(list[i] as SaveInfo, Parser, BuildPath, absolutePath,
                        DocumentLogger));
                }
            }
        }
    }

    /// <summary>
    /// 根据 StorableNode 添加ID的内容
    /// </summary>
    /// <param name="node"></param>
    /// <param name="nodeParser"></param>
    public void AddContentFromStorableNode(StorableNode node, ISaveInfoNodeParser nodeParser)
    {
        InitContentBuilder();
        // Only children with a non-blank relative path become files; all other children are
        // skipped.
        var nodeAbsolutePathAndClasses = node.Children.Where(storableNode => !string.IsNullOrWhiteSpace(storableNode.RelativePath));
        foreach (var nodeAbsolutePathAndClass in nodeAbsolutePathAndClasses)
        {
            // Without an absolute path the node is serialized and the extension is dropped:
            // "content/page1.xml" gives directory "content" and name "page1", which are then
            // combined.
            if (string.IsNullOrWhiteSpace(nodeAbsolutePathAndClass.AbsolutePath))
            {
                var directoryPath = Path.GetDirectoryName(nodeAbsolutePathAndClass.RelativePath) ?? string.Empty;
                var nodeName = Path.GetFileNameWithoutExtension(nodeAbsolutePathAndClass.RelativePath) ?? string.Empty;
                var absolutePath = Path.Combine(directoryPath, nodeName);
                Document.AddFile(FileProvider.BuildFile(nodeAbsolutePathAndClass, nodeParser, BuildPath,
                    absolutePath, DocumentLogger));
            }
            else
            {
                // When an absolute path is set, that file is added under its relative path and the
                // node is not serialized.
                Document.AddFile(new FileItem(nodeAbsolutePathAndClass.AbsolutePath, nodeAbsolutePathAndClass.RelativePath,
                    nodeAbsolutePathAndClass.Value.ToString()));
            }
        }
    }

    /// <summary>
    /// Runs at the start of both Add methods, so the save parser is initialized before any file is
    /// built.
    /// </summary>
    private void InitContentBuilder()
    {
        FileProvider.FileContentSaveParser.Initialize();
    }
}
