/*
 * Gives access to the provider that reads and writes an element's save record.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfo
    {
        IElementSaveInfoProvider ElementSaveInfoProvider { get; }
    }
}
