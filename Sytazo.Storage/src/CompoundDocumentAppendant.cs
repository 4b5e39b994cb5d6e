/*
 * Lets a storage model add extra files, each one a SaveInfo kept at its own relative path.
 */
namespace Sytazo.Storage;

public interface ICompoundDocumentAppendant
{
    IList<ICompoundDocumentAppendantItem> GetAppendantItems();
}

public interface ICompoundDocumentAppendantItem
{
    void SetSaveInfo(SaveInfo saveInfo);
    SaveInfo? GetSaveInfo(CompoundDocument compoundDocument);
    string RelativePath { get; }
}
