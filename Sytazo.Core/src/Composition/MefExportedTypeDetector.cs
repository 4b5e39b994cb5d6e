/*
 * Implements ITypeDetector only to reject it: every member throws PlatformNotSupportedException.
 * The class is marked Obsolete with error: true, so naming it in code does not compile. Its
 * members are explicit interface implementations, so they can be reached only through an
 * ITypeDetector reference.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Sytazo.Composition
{
    /// <summary>
    /// 检视器，用于检视类型。
    /// </summary>
    [Obsolete("基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。", error: true)]
    public class MefExportedTypeDetector : ITypeDetector
    {
        event EventHandler<NewTypesDetectedEventArgs> ITypeDetector.NewTypesDetected
        {
            // Both subscribing and unsubscribing throw, so no handler is ever stored.
            add =>
                throw new PlatformNotSupportedException(
                    "基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。");
            remove =>
                throw new PlatformNotSupportedException(
                    "基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。");
        }

        void ITypeDetector.Detect(Assembly assembly)
        {
            throw new PlatformNotSupportedException("基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。");
        }

        ReadOnlyCollection<T> ITypeDetector.GetDetectedObjects<T>()
        {
            throw new PlatformNotSupportedException("基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。");
        }
    }
}
