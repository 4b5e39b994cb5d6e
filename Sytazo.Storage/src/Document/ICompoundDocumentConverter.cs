/*
 * Converts one compound document into another and reports a document's file content parser type.
 */
using Sytazo.Storage.CompoundDocumentBuilders;

namespace Sytazo.Storage.Document;

public interface ICompoundDocumentConverter
{
    CompoundDocument Convert(CompoundDocument inDocument);

    string GetFileContentParserType(CompoundDocument document);
}
