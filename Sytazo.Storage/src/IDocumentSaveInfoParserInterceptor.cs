/*
 * Hooks that are called after the root is parsed and after each node is parsed.
 */
namespace Sytazo.Storage;

public interface IDocumentSaveInfoParserInterceptor
{
    void OnRootParsed(ParserInterceptorParsingRootContext context);
    void OnParsed(ParserInterceptorParsingContext context);
}
