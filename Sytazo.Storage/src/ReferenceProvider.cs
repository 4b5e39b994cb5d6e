/*
 * Connects the reference manager to the compound document. On save, LoadReferenceNode adds one
 * node per reference with a positive counter, carrying its hash and paths, and then a map node
 * built from ReferenceSaveInfo and stored under the manager's FilePath. On read, ReadReferences
 * parses that map file back and keeps only the entries whose target file exists in the document;
 * without a map file, it lists the files under TargetPath instead. Every ReferenceInfo returned by
 * a read has Counter 0.
 */
using Sytazo.Storage.Optimizations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sytazo.Storage
{
    internal class ReferenceProvider
    {
        internal IReferenceManager ReferenceManager { get; }

        internal ReferenceProvider(IReferenceManager referenceManager)
        {
            ReferenceManager = referenceManager;
        }

        internal void LoadReferenceNode(StorableNode rootNode, ISaveInfoNodeParser nodeParser, IList<ReferenceInfo> referenceInfos)
        {
            // The capacity counts all references, including those the Counter filter below skips.
            var count = referenceInfos.Count;
            var storeMaps = new List<RelationshipSaveInfo>(count);
            foreach (var referenceInfo in referenceInfos.Where(x => x.Counter > 0))
            {
                string reference = ReferenceManager.GetRelativePath(referenceInfo.ReferenceId);
                // The reference node's value is the hash, and both InternalKey and RelativePath
                // use the manager's relative path for the id.
                var item = new StorableNode()
                {
                    Value = referenceInfo.Hash,
                    RelativePath = reference,
                    InternalKey = reference,
                    AbsolutePath = referenceInfo.AbsolutePath
                };
                rootNode.AddChild(item);
                storeMaps.Add(new RelationshipSaveInfo()
                {
                    Id = referenceInfo.ReferenceId,
                    Target = reference,
                    HashCode = referenceInfo.Hash
                });
            }

            // The map node is added only when at least one reference has a positive counter, so a
            // document without any gets no map file.
            if (storeMaps.Any())
            {
                var referenceNodeName = ReferenceManager.FilePath;
                var node = nodeParser.DeparseNode(new ReferenceSaveInfo() { Relationships = storeMaps });
                node.InternalKey = referenceNodeName;
                node.RelativePath = referenceNodeName;
                rootNode.AddChild(node);
            }
        }

        internal IList<ReferenceInfo> ReadReferences(CompoundDocument document, ISaveInfoParser parser, FileProvider fileProvider)
        {
            var referenceNodeName = ReferenceManager.FilePath;

            // Without a configured FilePath the document is not inspected at all.
            if (string.IsNullOrEmpty(referenceNodeName))
            {
                return new List<ReferenceInfo>();
            }

            // The ".xml" suffix matches the naming that FileProvider.BuildFile uses when it writes
            // files.
            if (!document.TryGetFile(referenceNodeName + ".xml", out FileItem referenceFile))
            {
                // 如果找不到对应的参考文件，则只作读取
                return document.GetFiles(ReferenceManager.TargetPath).Select(r =>
                    new ReferenceInfo()
                    {
                        ReferenceId = Path.GetFileName(r.RelativePath),
                        AbsolutePath = r.AbsolutePath,
                        Hash = r.Hash,
                        Counter = 0
                    }).ToList();
            }

            // The XML parser receives the document's string pool before parsing, so map values of
            // 64 characters or more are interned through it.
            if (parser is XmlCompoundDocumentSaveInfoParser xmlParser)
            {
                var stringValuePool = document.GetStringValuePool();
                xmlParser.CurrentStringPool = stringValuePool;
            }

            var content = fileProvider.ReadContentFromFile(referenceFile);
            // The "as" cast turns content that parses to anything other than ReferenceSaveInfo
            // into an empty result.
            var referenceSaveInfo = parser.Parse(content) as ReferenceSaveInfo;
            if (referenceSaveInfo == null)
            {
                return new List<ReferenceInfo>();
            }

            var result = new List<ReferenceInfo>();
            // A null list is replaced on the parsed object, and the result is empty.
            if (referenceSaveInfo.Relationships == null)
            {
                referenceSaveInfo.Relationships = new List<RelationshipSaveInfo>();
                return result;
            }

            foreach (var relationshipSaveInfo in referenceSaveInfo.Relationships)
            {
                // Relationships whose Target file is missing are dropped without notice. Hash is
                // taken from the file item, not from the map's HashCode.
                if (document.TryGetFile(relationshipSaveInfo.Target, out FileItem item))
                {
                    result.Add(new ReferenceInfo
                    {
                        ReferenceId = relationshipSaveInfo.Id,
                        AbsolutePath = item.AbsolutePath,
                        Hash = item.Hash,
                        // 这里不需要记录引用计数，并且与 CounterManager 无法对上号。
                        Counter = 0
                    });
                }
            }

            return result;
        }
    }
}
