using Sytazo.Storage.AdvancedSaveInfos;

namespace Sytazo.Storage.NodeParsers;

/// <summary>
/// Offers the node parsers in a fixed order; callers take the first one that accepts a type or a
/// value, and fall back to base types when none does.
/// </summary>
internal class StorableNodeParserFactory
{
    private readonly IStorableNodeConverter _converter;
    private readonly IReadOnlyList<IStorableNodeParser> _parsers;

    public StorableNodeParserFactory(ISaveInfoManager saveInfoManager, Func<IReferenceManager> getReferenceManager,
        IStorableNodeConverter converter, IStorageLogger logger)
    {
        _converter = converter;
        var uriNodeParser = new UriNodeParser(getReferenceManager);
        _parsers = new IStorableNodeParser[]
        {
            new SaveInfoNodeParser(converter.ParseNode, converter.DeparseNode),
            new ListNodeParser(saveInfoManager, logger, getReferenceManager, converter.ParseNode,
                converter.ParseNode, converter.DeparseNode, uriNodeParser),
            new ArrayNodeParser(),
            new EnumNodeParser(),
            new EncodedNodeParser(),
            new CompoundNodeParser(getReferenceManager),
            new ComplexNodeParser(getReferenceManager),
            uriNodeParser,
            new ActionNodeParser(),
        };
    }

    public IEnumerable<IStorableNodeParser> SelectCanParse(Type type) => _parsers.Where(p => p.CanParse(type));

    public IEnumerable<IStorableNodeParser> SelectCanDeparse(object value) => _parsers.Where(p => p.CanDeparse(value));

    public StorableNode ParseValue(string value) => _converter.ParseValue(value);
}
