/*
 * Resolves save-info parsers by document version. A null or empty version gets the manager's
 * current parser, any other version is looked up, and an unknown version throws
 * UnknowDocumentVersionException. GetSaveInfoNodeParser also requires the resolved parser to
 * implement ISaveInfoNodeParser. It throws the same exception when it does not, even for a known
 * version.
 */
namespace Sytazo.Storage
{
    internal class ParserProvider
    {
        internal ISaveInfoParserManager SaveInfoParserManager { get; }

        internal ParserProvider(ISaveInfoParserManager parserManager)
        {
            SaveInfoParserManager = parserManager;
        }

        internal ISaveInfoParser GetSaveInfoParser(string version)
        {
            ISaveInfoParser parser;
            if (string.IsNullOrEmpty(version))
            {
                parser = this.SaveInfoParserManager.CurrentParser;
            }
            else if (!SaveInfoParserManager.TryGetParser(version, out parser))
            {
                // The message tells callers to register the missing version with AddParser.
                throw new UnknowDocumentVersionException() { Version = version, Info = "找不到对应版本的解析器，请调用AddParser添加。" };
            }

            return parser;
        }

        internal ISaveInfoNodeParser GetSaveInfoNodeParser(string version)
        {
            if (GetSaveInfoParser(version) is ISaveInfoNodeParser nodeParser)
            {
                return nodeParser;
            }

            // Version may be null or empty here when the current parser is not a node parser.
            throw new UnknowDocumentVersionException() { Version = version, Info = "找不到对应版本的解析器，请调用AddParser添加。" };
        }
    }
}
