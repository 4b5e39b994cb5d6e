/*
 * Builds a name-to-converter registry from attributed types in an assembly; each converter is
 * created on first lookup and that one instance is returned afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sytazo.Storage
{
    public class SaveInfoConverterManager
    {
        public void Load(Assembly assembly)
        {
            var types = assembly.GetTypes();
            foreach (var type in types)
            {
                var attribute = Attribute.GetCustomAttribute(type, typeof(SaveInfoConverterAttribute)) as SaveInfoConverterAttribute;
                if (attribute != null)
                {
                    foreach (var name in attribute.Names)
                    {
                        // Dictionary.Add throws if a name is already registered, whether from two
                        // types or from loading the same assembly twice.
                        _converters.Add(name, new Lazy<ISaveInfoConverter>(() =>
                        {
                            // Needs a parameterless constructor; a type not implementing
                            // ISaveInfoConverter fails at first lookup, not during Load.
                            return (ISaveInfoConverter)Activator.CreateInstance(type);
                        }));
                    }
                }
            }
        }

        public bool TryGetConverter(string name, out ISaveInfoConverter converter)
        {
            if (_converters.TryGetValue(name, out var lazyConverter))
            {
                converter = lazyConverter.Value;
                return true;
            }

            converter = null;
            return false;
        }

        private readonly IDictionary<string, Lazy<ISaveInfoConverter>> _converters =
            new Dictionary<string, Lazy<ISaveInfoConverter>>();
    }
}
