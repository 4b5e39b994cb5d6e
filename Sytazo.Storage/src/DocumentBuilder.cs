/*
 * Turns a CompoundDocumentStorageModel into a CompoundDocument, either directly or through a
 * StorableNode tree. Each entry point creates a fresh CompoundDocumentLogger, attaches it and the
 * reference manager to the current save info parser, and resets the reference counters, so the
 * recorded references reflect only the current build. The document always takes the parser
 * manager's current version. Build hands its logger back for the caller to inspect. BuildNode
 * signals failure with a null node, and BuildDocumentFromStorableNode signals it with a null
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage
{
    internal static class DocumentBuilder
    {
        internal static CompoundDocument Build<TModel>(TModel model,
            ParserProvider parserProvider,
            ReferenceProvider referenceProvider,
            FileProvider fileProvider,
            string buildPath, out IStorageLogger logger) where TModel : CompoundDocumentStorageModel
        {
            // The logger is named document here, and it is the one returned through logger.
            var document = new CompoundDocumentLogger();

            var parser = parserProvider.SaveInfoParserManager.CurrentParser;
            parser.SetLogger(document);
            parser.SetReferenceManager(referenceProvider.ReferenceManager);
            (parser as IMetadataProvider)?.ResetMetadataManager();

            // Counters go to zero, so entries this model does not use again drop out of
            // CompoundDocumentReferenceManager.References.
            referenceProvider.ReferenceManager.Reset();

            var doc = new CompoundDocument
            {
                Name = model.Document.Name,
                Version = parserProvider.SaveInfoParserManager.CurrentVersion
            };

            var factory = new CompoundDocumentBuilders.DocumentBuilderFactory(
                doc, fileProvider, parser, buildPath, document);

            // Content is written first. The relationship, metadata, parser info, thumbnail and
            // appendant parts then follow from the same factory into the same doc.
            factory.ContentBuilder.AddContentFromStorageModel(model);
            factory.ReferenceBuilder.AddRelationship(referenceProvider);
            if (parser is IMetadataProvider metadataProvider)
            {
                // The metadata contract is added only for parsers implementing IMetadataProvider.
                factory.ExtensionBuilder.AddMetadataContract(metadataProvider.GetMetadata());
            }

            factory.ExtensionBuilder.AddFileContentParserInfo();
            factory.ExtensionBuilder.AddThumbnail(model);
            factory.ExtensionBuilder.AddCompoundDocumentAppendant(model);

            // The logger is returned even when errors were logged, and the caller decides whether
            // to save.
            logger = document;
            return doc;
        }

        internal static (StorableNode, List<MetadataSaveInfo>) BuildNode<TModel>(TModel model,
            ParserProvider parserProvider,
            ReferenceProvider referenceProvider, out IStorageLogger logger) where TModel : CompoundDocumentStorageModel
        {
            // Every content member becomes a child of this synthetic root.
            var rootNode = new StorableNode { InternalKey = "Internal_Root_Node" };

            var document = new CompoundDocumentLogger();
            logger = document;

            // A parser without node support yields a null node and an empty metadata list, with no
            // errors logged.
            if (parserProvider.SaveInfoParserManager.CurrentParser is not ISaveInfoNodeParser parser)
            {
                return (null, new List<MetadataSaveInfo>());
            }
            parser.SetLogger(document);
            parser.SetReferenceManager(referenceProvider.ReferenceManager);
            parser.ResetMetadataManager();

            referenceProvider.ReferenceManager.Reset();

            foreach (var member in model.GetContentMembers())
            {
                // Path and name come from the member's storage attributes. A single SaveInfo is
                // placed at path combined with name.
                var name = member.GetStorageInfoMemberName();
                var path = member.GetStorageInfoMemberPath();
                var value = member.GetValue(model, null);
                if (value is SaveInfo saveInfo)
                {
                    var relativePath = System.IO.Path.Combine(path, name);
                    var childNode = parser.DeparseNode(saveInfo);
                    childNode.RelativePath = relativePath;

                    rootNode.AddChild(childNode);
                }
                else if (value is System.Collections.IList saveInfoList)
                {
                    // For list members, the name is a format string. Example: name "Page{0}" with
                    // path "Content" and three items gives Content/Page0, Content/Page1 and
                    // Content/Page2, joined with the platform separator.
                    for (var i = 0; i < saveInfoList.Count; i++)
                    {
                        var relativeFileName = System.IO.Path.Combine(path, string.Format(name, i));
                        var saveInfoInner = saveInfoList[i] as SaveInfo;
                        var childNode = parser.DeparseNode(saveInfoInner);
                        childNode.RelativePath = relativeFileName;

                        rootNode.AddChild(childNode);
                    }
                }
            }

            // Reference nodes are attached after all content has been deparsed, using the
            // manager's References as counted during this deparse.
            referenceProvider.LoadReferenceNode(rootNode, parser, referenceProvider.ReferenceManager.References);

            var metadata = parser.GetMetadata();

            // When errors were logged, the node is withheld, but the metadata is still returned.
            if (document.Errors.Any())
            {
                return (null, metadata);
            }

            return (rootNode, metadata);
        }

        internal static CompoundDocument BuildDocumentFromStorableNode<TModel>(TModel model, StorableNode node,
            ParserProvider parserProvider, ReferenceProvider referenceProvider, FileProvider fileProvider,
            string buildPath,
            List<MetadataSaveInfo> metadata) where TModel : CompoundDocumentStorageModel
        {
            // This logger is never handed back, so its errors show only through the null result.
            var document = new CompoundDocumentLogger();

            var parser = parserProvider.SaveInfoParserManager.CurrentParser;
            parser.SetLogger(document);
            parser.SetReferenceManager(referenceProvider.ReferenceManager);

            // Parsers without node support cannot write a node, so null is returned.
            if (parserProvider.SaveInfoParserManager.CurrentParser is not ISaveInfoNodeParser nodeParser)
            {
                return null;
            }
            nodeParser.SetLogger(document);
            nodeParser.SetReferenceManager(referenceProvider.ReferenceManager);

            referenceProvider.ReferenceManager.Reset();

            var doc = new CompoundDocument
            {
                Name = model.Document.Name,
                Version = parserProvider.SaveInfoParserManager.CurrentVersion
            };

            var factory = new CompoundDocumentBuilders.DocumentBuilderFactory(
                doc, fileProvider, parser, buildPath, document);

            factory.ContentBuilder.AddContentFromStorableNode(node, nodeParser);
            // Uses the metadata collected when the node was built rather than asking the parser
            // again. No relationship part is added on this path.
            factory.ExtensionBuilder.AddMetadataContract(metadata);

            factory.ExtensionBuilder.AddFileContentParserInfo();
            factory.ExtensionBuilder.AddThumbnail(model);
            factory.ExtensionBuilder.AddCompoundDocumentAppendant(model);

            // Any logged error makes the whole build return null.
            if (document.Errors.Any())
            {
                return null;
            }
            return doc;
        }
    }
}
