/*
 * Builds extensions for an extensible type from a save record. One method returns them as a list;
 * the other also stores them into an existing extension collection.
 */
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface ICreateExtensionsSaveInfoProvider
    {
        IList<IExtension<T>> CreateExtensions<T>(SaveInfo saveInfo) where T : IExtensible<T>;

        void CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection<T>(
            SaveInfo saveInfo,
            ExtensionCollection<T> extensions
        )
            where T : IExtensible<T>;
    }
}
