/*
 * Checks, reads the version of, loads and saves a compound document for a target; one Save
 * overload also takes an original and a new document.
 */
namespace Sytazo.Storage;

public interface ICompoundDocumentAdapter<in TTarget>
{
    bool IsLegal(TTarget target);
    bool TryGetVersion(TTarget target, out string version);
    bool TryLoad(TTarget target, out CompoundDocument document);
    void Save(CompoundDocument document, TTarget target);

    void Save(CompoundDocument originDocument, TTarget target, CompoundDocument newDocument);
}
