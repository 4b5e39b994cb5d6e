/*
 * Lets an item exchange its SaveInfo through the untyped ICompoundDocumentAppendantItem interface
 * while subclasses only handle the concrete type T. The explicit interface methods check the type
 * or forward the call, then hand off to the two abstract hooks.
 */
namespace Sytazo.Storage
{
    public abstract class CompoundDocumentAppendantItem<T> : ICompoundDocumentAppendantItem
        where T : SaveInfo
    {
        void ICompoundDocumentAppendantItem.SetSaveInfo(SaveInfo saveInfo)
        {
            if (saveInfo is T t)
            {
                SetAppendantSaveInfo(t);
            }
            else
            {
                // Anything not assignable to T is rejected, and the message names this item's path
                // and the actual runtime type.
                throw new System.InvalidCastException($"Cannot Parse SaveInfo Of {RelativePath}; Real Type Is:{saveInfo.GetType().FullName}");
            }
        }

        SaveInfo ICompoundDocumentAppendantItem.GetSaveInfo(CompoundDocument compoundDocument)
        {
            return GetAppendantSaveInfo(compoundDocument);
        }

        protected abstract void SetAppendantSaveInfo(T saveInfo);

        protected abstract T GetAppendantSaveInfo(CompoundDocument compoundDocument);

        protected CompoundDocumentAppendantItem(string relativePath)
        {
            RelativePath = relativePath;
        }

        public string RelativePath { get; }
    }
}
