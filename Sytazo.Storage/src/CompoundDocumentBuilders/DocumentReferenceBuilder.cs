/*
 * Adds the referenced resources to the compound document, plus one reference file that maps each
 * id to its path in the package and to its hash.
 */
namespace Sytazo.Storage.CompoundDocumentBuilders
{
    internal class DocumentReferenceBuilder : DocumentBuilderBase
    {
        public DocumentReferenceBuilder(CompoundDocument document, FileProvider fileProvider,
            ISaveInfoParser parser, string buildPath, CompoundDocumentLogger documentLogger)
            : base(document, fileProvider, parser, buildPath, documentLogger)
        {
        }

        public void AddRelationship(ReferenceProvider referenceProvider)
        {
            // 添加关系
            var references = referenceProvider.ReferenceManager.References;
            // The capacity is the full reference count, even though only references with a
            // positive counter are kept.
            var referencePaths = new List<RelationshipSaveInfo>(references.Count);
            // References with a counter of zero or less are left out, both as files and as
            // relationships.
            foreach (var reference in references.Where(x => x.Counter > 0))
            {
                var targetPath = referenceProvider.ReferenceManager.GetRelativePath(reference.ReferenceId);
                // Each resource is added from its absolute path, under the relative path the
                // manager derives from its id.
                Document.AddFile(new FileItem(reference.AbsolutePath, targetPath, reference.Hash));
                // id 的存储路径不一定与构建包中的路径相一致,所以这里需要另外记录一份，
                // 反序列化时以这里为准
                referencePaths.Add(new RelationshipSaveInfo
                {
                    Id = reference.ReferenceId,
                    Target = targetPath,
                    HashCode = reference.Hash
                });
            }

            // No reference file is written when no reference has a positive counter.
            if (referencePaths.Any())
            {
                var absolutePath = referenceProvider.ReferenceManager.FilePath;
                Document.AddFile(FileProvider.BuildFile(new ReferenceSaveInfo
                {
                    Relationships = referencePaths
                }, Parser, BuildPath, absolutePath, DocumentLogger));
            }
        }
    }
}
