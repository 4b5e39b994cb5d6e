/*
 * Holds the dependencies shared by document builders: the target document, file provider, SaveInfo
 * parser, build path and logger. All are set once in the constructor and are read-only for derived
 * builders.
 */
namespace Sytazo.Storage.CompoundDocumentBuilders
{
    /// <summary>
    /// 文档构建器基类
    /// </summary>
    internal abstract class DocumentBuilderBase
    {
        protected CompoundDocument Document { get; }

        protected FileProvider FileProvider { get; }

        protected ISaveInfoParser Parser { get; }

        protected string BuildPath { get; }

        protected CompoundDocumentLogger DocumentLogger { get; }

        protected DocumentBuilderBase(CompoundDocument document, FileProvider fileProvider, ISaveInfoParser parser, string buildPath, CompoundDocumentLogger documentLogger)
        {
            this.Document = document;
            this.FileProvider = fileProvider;
            this.Parser = parser;
            this.BuildPath = buildPath;
            this.DocumentLogger = documentLogger;
        }
    }
}
