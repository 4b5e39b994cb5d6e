/*
 * Context objects for the parser interceptor: the root context collects node names to intercept
 * and copies them into a set; the record pairs a resolved node with its SaveInfo.
 */
using System.Collections.Generic;

namespace Sytazo.Storage;

public class ParserInterceptorParsingRootContext
{
    private readonly List<string> _nodeNames = new();

    public ParserInterceptorParsingRootContext(StorableNode rootNode)
    {
        RootNode = rootNode;
    }

    public StorableNode RootNode { get; }

    public void RegisterInterceptingNodeNames(params string[] nodeNames)
    {
        _nodeNames.AddRange(nodeNames);
    }

    internal HashSet<string> GetNodeNames()
    {
        return new HashSet<string>(_nodeNames);
    }
}

public record ParserInterceptorParsingContext(StorableNode Node, SaveInfo SaveInfo)
{
}
