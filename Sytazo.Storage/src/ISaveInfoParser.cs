/*
 * Converts a SaveInfo to text and back, using a reference manager and logger that are set on it;
 * Parse may return null.
 */
using Sytazo.Storage.Standard;

namespace Sytazo.Storage
{
    public interface ISaveInfoParser
    {
        void SetReferenceManager(IReferenceManager referenceManager);
        void SetLogger(IStorageLogger logger);
        string Deparse<T>(T saveInfo) where T : SaveInfo;
        SaveInfo? Parse(string text);
    }
}
