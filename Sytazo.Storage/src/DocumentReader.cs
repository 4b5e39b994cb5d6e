/*
 * Builds a storage model from a compound document's XML content files, using a version-specific
 * parser that shares one logger and one reference manager across every parse. Read loads
 * references and metadata first. It then fills each content member of the model, either from one
 * named file or, for a generic member with a name regex, from every file under the member's path.
 * Appendant files are read last. ReadNode follows the same setup but turns each content file into
 * a StorableNode under one synthetic root, and fully parses only the Document property into the
 * model. Missing content files are reported as errors through the logger returned in the out
 * parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Storage;

internal static class DocumentReader
{
    /// <summary>
    /// The order of steps matters. The parser gets the logger and reference manager before anything
    /// is parsed. References are loaded into the reference manager before any content file is
    /// parsed. Metadata reaches the parser, when it implements IMetadataProvider, before members
    /// are read.
    /// </summary>
    internal static TModel Read<TModel>(CompoundDocument document, ParserProvider parserProvider,
        ReferenceProvider referenceProvider,
        FileProvider fileProvider, out IStorageLogger logger) where TModel : CompoundDocumentStorageModel
    {
        var version = document.Version;
        var parser = parserProvider.GetSaveInfoParser(version);

        var documentLogger = new CompoundDocumentLogger();

        parser.SetLogger(documentLogger);
        parser.SetReferenceManager(referenceProvider.ReferenceManager);

        // TModel needs a public parameterless constructor; otherwise
        // Activator.CreateInstance<TModel> throws.
        var model = Activator.CreateInstance<TModel>();

        fileProvider.ContentParserManager.ReadAndSetContentOpenParser(document, parser, ".xml");

        var referenceNodes = referenceProvider.ReadReferences(document, parser, fileProvider);
        referenceProvider.ReferenceManager.Load(referenceNodes);

        // ReadMetadata returns an empty list when the metadata file is absent or doesn't parse as
        // MetadataFileSaveInfo.
        var metadatas = ReadMetadata(document, parser, fileProvider);
        (parser as IMetadataProvider)?.LoadMetadata(metadatas);

        var members = model.GetContentMembers();
        foreach (var member in members)
        {
            var name = member.GetStorageInfoMemberName();
            var path = member.GetStorageInfoMemberPath();
            var regexPattern = member.GetStorageInfoMemberNameRegex();
            var required = member.GetStorageInfoMemberIsRequired();

            // A member without a name regex maps to exactly one file, path plus name plus ".xml".
            // For example, path "Pages" and name "Main" give "Pages/Main.xml", with the separator
            // chosen by Path.Combine.
            if (string.IsNullOrEmpty(regexPattern))
            {
                var relativePath = Path.Combine(path, member.GetStorageInfoMemberName() + ".xml");
                if (document.TryGetFile(relativePath, out var fileItem))
                {
                    // The document can list a file that no longer exists on disk. That only counts
                    // as an error for required members; the member keeps its default value either
                    // way.
                    if (!File.Exists(fileItem.AbsolutePath))
                    {
                        if (required)
                            documentLogger.Error(new ContentFileMissingException(relativePath));
                        continue;
                    }

                    // Log entries written during this parse are grouped under the file's relative
                    // path until the enclosing block ends.
                    using var _ = documentLogger.Section(fileItem.RelativePath);
                    var saveInfo = parser.Parse(fileProvider.ReadContentFromFile(fileItem));
                    // A null parse result leaves the member at its current value instead of
                    // overwriting it with null.
                    if (saveInfo != null) member.SetValue(model, saveInfo);
                }
                else
                {
                    // A file missing from the document's listing is likewise reported only for
                    // required members.
                    if (required) documentLogger.Error(new ContentFileMissingException(relativePath));
                }
            }
            else
            {
                // The first generic argument of the property type becomes the element type of a
                // new List<T>, so IList<PageSaveInfo> yields List<PageSaveInfo>. Non-generic regex
                // members are left untouched.
                if (member.PropertyType.IsGenericType)
                {
                    var listType = typeof(List<>);
                    var itemType = member.PropertyType.GetGenericArguments().FirstOrDefault();
                    if (itemType == null) continue;
                    var newCollections = Activator.CreateInstance(listType.MakeGenericType(itemType));

                    foreach (var file in document.GetFiles(path))
                    {
                        if (!File.Exists(file.AbsolutePath))
                        {
                            if (required) documentLogger.Error(new ContentFileMissingException(file.RelativePath));
                            continue;
                        }

                        using var _ = documentLogger.Section(file.RelativePath);
                        // The list is typed only as object, so items are added through IList.
                        // Unlike the single-file case, a null parse result is still added.
                        var saveInfo = parser.Parse(fileProvider.ReadContentFromFile(file));
                        (newCollections as IList)?.Add(saveInfo);
                    }

                    // The property is assigned even when no file was found, leaving it as an empty
                    // list.
                    member.SetValue(model, newCollections);
                }
            }
        }

        // Runs only after every content member has been set on the model.
        ReadAppendantFile(document, fileProvider, model, parser, documentLogger);
        // Attaches the finished model's Document to the logger handed back to the caller.
        documentLogger.Document = model.Document;
        logger = documentLogger;
        return model;
    }

    /// <summary>
    /// Returns null only when the provider throws a StorageException for this version, and that
    /// error is recorded in logger. Otherwise it returns the synthetic root holding one child per
    /// readable content file.
    /// </summary>
    [CanBeNull]
    internal static StorableNode ReadNode<TModel>(CompoundDocument document, ParserProvider parserProvider,
        ReferenceProvider referenceProvider, FileProvider fileProvider,
        out CompoundDocumentLogger logger)
        where TModel : CompoundDocumentStorageModel
    {
        var version = document.Version;
        var documentLogger = new CompoundDocumentLogger();
        // The logger is assigned before the early return, so the caller receives it even when null
        // is returned.
        logger = documentLogger;

        ISaveInfoParser parser;
        ISaveInfoNodeParser nodeParser;
        try
        {
            parser = parserProvider.GetSaveInfoParser(version);
            nodeParser = parserProvider.GetSaveInfoNodeParser(version);
        }
        catch (StorageException e)
        {
            logger.Error(e);
            return null;
        }

        parser.SetLogger(documentLogger);
        parser.SetReferenceManager(referenceProvider.ReferenceManager);

        // Both parsers share the same logger and reference manager, so node parsing and full
        // parsing report to one place.
        nodeParser.SetLogger(documentLogger);
        nodeParser.SetReferenceManager(referenceProvider.ReferenceManager);

        var model = Activator.CreateInstance<TModel>();

        fileProvider.ContentParserManager.ReadAndSetContentOpenParser(document, parser, ".xml");

        var rootNode = new StorableNode { InternalKey = "Internal_Root_Node" };

        var referenceNodes = referenceProvider.ReadReferences(document, parser, fileProvider);
        referenceProvider.ReferenceManager.Load(referenceNodes);

        var members = model.GetContentMembers();

        // Found by name on the model's runtime type. Only the member equal to this property is
        // also parsed into the model, which makes model.Document available for the logger at the
        // end.
        var modelPropertyInfo = GetDocumentPropertyInfo(model);

        foreach (var member in members)
        {
            var name = member.GetStorageInfoMemberName();
            var path = member.GetStorageInfoMemberPath();
            if (string.IsNullOrEmpty(member.GetStorageInfoMemberNameRegex()))
            {
                var relativePath = Path.Combine(path, member.GetStorageInfoMemberName() + ".xml");
                if (document.TryGetFile(relativePath, out var fileItem))
                {
                    // ReadNodeFromFileItem already logs a file that is missing on disk, so the
                    // check below just avoids parsing that file a second time.
                    ReadNodeFromFileItem(fileItem, documentLogger, nodeParser, rootNode,fileProvider);

                    if (modelPropertyInfo == member && File.Exists(fileItem.AbsolutePath))
                    {
                        var saveInfo = parser.Parse(fileProvider.ReadContentFromFile(fileItem));
                        if (saveInfo != null) member.SetValue(model, saveInfo);
                    }
                }
                else
                {
                    // Unlike Read, a file missing from the listing is an error for every member,
                    // not only required ones.
                    documentLogger.Error(new ContentFileMissingException(relativePath));
                }
            }
            else
            {
                if (member.PropertyType.IsGenericType)
                {
                    var itemType = member.PropertyType.GetGenericArguments().FirstOrDefault();
                    if (itemType == null) continue;

                    // Each file under the path becomes its own child of the root node.
                    foreach (var file in document.GetFiles(path))
                    {
                        ReadNodeFromFileItem(file, documentLogger, nodeParser, rootNode,fileProvider);
                    }
                }
            }
        }

        // The reference nodes read at the start are applied once the whole tree exists.
        referenceProvider.LoadReferenceNode(rootNode, nodeParser, referenceNodes);
        documentLogger.Document = model.Document;
        return rootNode;
    }

    private static PropertyInfo GetDocumentPropertyInfo<TModel>(TModel model)
        where TModel : CompoundDocumentStorageModel
    {
        return model.GetType().GetProperty(nameof(CompoundDocumentStorageModel.Document));
    }

    private static void ReadNodeFromFileItem(FileItem file,
        CompoundDocumentLogger documentLogger, ISaveInfoNodeParser nodeParser,
        StorableNode rootNode, FileProvider fileProvider)
    {
        // A missing file is logged and skipped, and no node is added for it.
        if (!File.Exists(file.AbsolutePath))
        {
            documentLogger.Error(new ContentFileMissingException(file.RelativePath));
            return;
        }

        using var _ = documentLogger.Section(file.RelativePath);
        // ParseValue produces the node and ParseNode then processes it. The node records its
        // source path before it joins the root.
        var node = nodeParser.ParseValue(fileProvider.ReadContentFromFile(file));
        nodeParser.ParseNode(node);
        node.RelativePath = file.RelativePath;
        rootNode.AddChild(node);
    }

    private static IList<MetadataSaveInfo> ReadMetadata(CompoundDocument document, ISaveInfoParser parser,
        FileProvider fileProvider)
    {
        // The name is MetadataContext.MetadataFileName plus ".xml".
        if (document.TryGetFile("SaveInfoMetadataFile.xml", out var file))
        {
            var metadataFileSaveInfo = parser.Parse(fileProvider.ReadContentFromFile(file)) as MetadataFileSaveInfo;
            if (metadataFileSaveInfo != null) return metadataFileSaveInfo.Metadata;
        }

        return new List<MetadataSaveInfo>(0);
    }

    private static void
        ReadAppendantFile<TModel>(CompoundDocument document, FileProvider fileProvider, TModel model,
            ISaveInfoParser parser, CompoundDocumentLogger logger) where TModel : CompoundDocumentStorageModel
    {
        // Models that don't implement ICompoundDocumentAppendant have nothing to read here.
        if (model is ICompoundDocumentAppendant appendant)
        {
            foreach (var appendantItem in appendant.GetAppendantItems())
            {
                try
                {
                    // Matching ignores case, so an item "Extra/Notes" matches a file listed as
                    // "extra/notes.XML".
                    var fileItem = document.Files.FirstOrDefault(f =>
                        string.Equals(f.RelativePath, appendantItem.RelativePath + ".xml",
                            StringComparison.OrdinalIgnoreCase));
                    if (fileItem == null) continue;
                    var saveInfo = parser.Parse(fileProvider.ReadContentFromFile(fileItem));
                    appendantItem.SetSaveInfo(saveInfo);
                }
                catch (Exception e)
                {
                    logger.Warning($"ReadAppendantFile Error. {appendantItem.RelativePath}; {e.Message}");
                }
            }
        }
    }
}
