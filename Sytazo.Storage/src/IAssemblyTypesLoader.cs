/*
 * Supplies the types to be taken from an assembly.
 */
using System.Reflection;

namespace Sytazo.Storage;

public interface IAssemblyTypesLoader
{
    IEnumerable<Type> GetTypes(Assembly assembly);
}
