/*
 * Looks up a SaveInfo by type name; the result is non-null whenever the method returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Storage;

public interface ISaveInfoManager
{
    bool TryGet(string typeName, [NotNullWhen(true)] out SaveInfo? saveInfo);
}
