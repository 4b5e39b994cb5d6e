/*
 * Creates the content, reference and extension builders side by side. Each receives the same
 * document, file provider, parser, build path and logger, so each part of a compound document can
 * be built separately.
 */
using Sytazo.Storage.Encryption;

namespace Sytazo.Storage.CompoundDocumentBuilders;

internal class DocumentBuilderFactory
{
    // DocumentBuilderFactory将类似内容和引用和扩展分离开，不用每次构建时全部修改，要注意的是这种方式一定要让子类的构建是独立的

    public DocumentContentBuilder ContentBuilder { get; }
    public DocumentReferenceBuilder ReferenceBuilder { get; }
    public DocumentExtensionBuilder ExtensionBuilder { get; }
    public DocumentBuilderFactory(CompoundDocument document, FileProvider fileProvider,
        ISaveInfoParser parser, string buildPath, CompoundDocumentLogger documentLogger)
    {
        ContentBuilder = new(document, fileProvider, parser, buildPath, documentLogger);
        ReferenceBuilder = new(document, fileProvider, parser, buildPath, documentLogger);
        ExtensionBuilder = new(document, fileProvider, parser, buildPath, documentLogger);
    }
}
