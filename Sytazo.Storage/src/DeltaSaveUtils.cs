/*
 * Merges a user's current model into the stored document by diffing it against the origin model.
 * BuildUpdatedNode is the entry point. It first reads the stored compound document into a node
 * tree and restores consistent node names. It then builds node trees for the origin and current
 * models, diffs them, and applies that delta to the stored tree. The result is the stored tree
 * unchanged when there is no delta, or null when the document cannot be read or applying the delta
 * throws. Metadata from both models is merged and deduplicated by MetadataComparer.
 */
using Sytazo.Storage.Encryption;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage
{
    internal static class DeltaSaveUtils
    {
        private static bool TryBuildDelta<TModel>(TModel model, TModel originModel,
            ReferenceProvider referenceProvider, ParserProvider parserProvider,
            out StorableNodeDelta delta, out List<MetadataSaveInfo> metadata)
            where TModel : CompoundDocumentStorageModel
        {
            // Both trees are built with the same providers, so differences in the delta come from
            // the models rather than from parser or reference setup.
            var (baseNode, baseMetadata) = DocumentBuilder.BuildNode(originModel, parserProvider, referenceProvider, out _);
            var (targetNode, targetMetadata) = DocumentBuilder.BuildNode(model, parserProvider, referenceProvider, out _);

            delta = StorableNodeDeltaExtension.BuildNodeDelta(targetNode, baseNode);
            // Origin metadata comes first, and LINQ Distinct keeps the first occurrence, so when
            // two entries are equal under MetadataComparer the origin model's entry is kept.
            baseMetadata.AddRange(targetMetadata);
            metadata = baseMetadata.Distinct(new MetadataComparer()).ToList();

            // The metadata out value is already assigned before this check, so callers receive the
            // merged list even when the result is false.
            if (delta == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 根据 ConsistentName 将所有节点名称修正为之前存储的名称，规避因类型名称变更导致的与基准文档差异
        /// </summary>
        /// <param name="node"></param>
        private static void FixInconsistentNodeName(StorableNode node)
        {
            // A blank or whitespace-only ConsistentName leaves Name as it is; the recursion still
            // visits every child.
            if (!string.IsNullOrWhiteSpace(node.ConsistentName))
            {
                node.Name = node.ConsistentName;
            }

            foreach (var child in node.Children)
            {
                FixInconsistentNodeName(child);
            }
        }

        private static bool TryBuildDocumentNode<TModel>(FileProvider fileProvider, ReferenceProvider referenceProvider, ParserProvider parserProvider,
            CompoundDocument compoundDocument, out StorableNode documentNode, out CompoundDocumentLogger logger) where TModel : CompoundDocumentStorageModel
        {
            // The logger is produced even when the read fails, but callers use it only after
            // success.
            documentNode = DocumentReader.ReadNode<TModel>(compoundDocument, parserProvider, referenceProvider, fileProvider, out logger);

            if (documentNode == null)
            {
                return false;
            }

            // 对极少数情况下因 Json 序列化、反序列化是对键值大小写修改产生的 Diff
            FixInconsistentNodeName(documentNode);
            
            return true;
        }

        public static (StorableNode, List<MetadataSaveInfo>) BuildUpdatedNode<TModel>(
            TModel model, TModel originModel,
            CompoundDocument compoundDocument,
            ParserProvider parserProvider, ReferenceProvider referenceProvider,
            FileProvider fileProvider)
            where TModel : CompoundDocumentStorageModel
        {
            if (!TryBuildDocumentNode<TModel>(fileProvider, referenceProvider, parserProvider, compoundDocument, out StorableNode baseNode, out CompoundDocumentLogger logger))
            {
                // 参数无法转成 document，不做保存
                return (null, new List<MetadataSaveInfo>());
            }

            // Starts as the stored tree, so when TryBuildDelta finds no delta the stored content
            // is returned as it was read.
            StorableNode updatedNode = baseNode;

            // Assigned before TryBuildDelta, which is where the origin model's node is built.
            originModel.Document = logger.Document;

            if (TryBuildDelta(model, originModel,
                    referenceProvider, parserProvider,
                    out StorableNodeDelta delta,
                    out List<MetadataSaveInfo> currentMetadata))
            {
                // UpdateNodeWithDelta returns null if applying the delta throws; in that case the
                // caller gets a null node together with the metadata.
                updatedNode = UpdateNodeWithDelta(baseNode, delta);
            }

            // currentMetadata is returned even when the delta was null or failed to apply.
            return (updatedNode, currentMetadata);
        }

        private static StorableNode UpdateNodeWithDelta(StorableNode node, StorableNodeDelta delta)
        {
            try
            {
                // Any exception is swallowed here, so callers must treat a null node as the signal
                // to save in full.
                return StorableNodeDeltaUtils.UpdateNodeWithDelta(node, delta);
            }
            catch (Exception)
            {
                // 任何差异生成失败抛出的异常都忽略, 对应 Delta Save 中的 全量 Save
                return null;
            }
        }
    }
}
