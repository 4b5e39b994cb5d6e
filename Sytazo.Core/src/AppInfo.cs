using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Sytazo.Cache;

namespace Sytazo
{
    public class AppInfo : IAppInfo
    {
        private readonly Assembly _assembly;
        private readonly CachePool<System.Type, string> _assemblyAttributeCache;
        private readonly Lazy<List<AssemblyInfoAttribute>> _assemblyInfoCache;

        public AppInfo(Assembly assembly)
        {
            _assembly = assembly;
            // Lazy defers the reflection until the first indexer lookup, and its default mode runs
            // the factory once even when the first lookups happen concurrently; inherit false
            // limits the search to attributes applied directly to this assembly.
            _assemblyInfoCache = new Lazy<List<AssemblyInfoAttribute>>(() => _assembly
                .GetCustomAttributes(typeof(AssemblyInfoAttribute), false)
                .OfType<AssemblyInfoAttribute>().ToList());

            // The constructor delegate ignores its type argument and returns null; each
            // initializer entry pairs one standard attribute type with a reader for that
            // attribute's single string property.
            _assemblyAttributeCache = new CachePoolValueMap<System.Type, string>(type => default(string))
            {
                [typeof(AssemblyCopyrightAttribute)] = type =>
                    GetEmbetedAttributeValue<AssemblyCopyrightAttribute>(x => x.Copyright),
                [typeof(AssemblyFileVersionAttribute)] = type =>
                    GetEmbetedAttributeValue<AssemblyFileVersionAttribute>(x => x.Version),
                [typeof(AssemblyProductAttribute)] =
                    type => GetEmbetedAttributeValue<AssemblyProductAttribute>(x => x.Product),
                [typeof(AssemblyCompanyAttribute)] =
                    type => GetEmbetedAttributeValue<AssemblyCompanyAttribute>(x => x.Company)
            };
        }

        public string CopyRight => _assemblyAttributeCache[typeof(AssemblyCopyrightAttribute)];

        public string Version => _assemblyAttributeCache[typeof(AssemblyFileVersionAttribute)];

        public string ProductName => _assemblyAttributeCache[typeof(AssemblyProductAttribute)];

        public string Company => _assemblyAttributeCache[typeof(AssemblyCompanyAttribute)];

        /// <summary>
        /// Returns the Value of the first AssemblyInfoAttribute, in the order GetCustomAttributes
        /// returns them, whose Key is ordinally equal to key, so with duplicate keys the earlier
        /// one wins; a missing key and a match whose Value is null both throw KeyNotFoundException.
        /// </summary>
        public string this[string key]
        {
            get
            {
                var item = _assemblyInfoCache.Value.FirstOrDefault(x => x.Key == key);
                var value = item?.Value;
                if (value == null) throw new KeyNotFoundException("Cannot find assembly info which contains the key " + key + ".");
                return value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string GetEmbetedAttributeValue<T>(System.Func<T, string> getValue) where T : System.Attribute
        {
            // Only the first attribute of type T is read; FirstOrDefault plus the as cast turn a
            // missing attribute into null, and getValue is then not called.
            var attribute = _assembly.GetCustomAttributes(typeof(T), false).FirstOrDefault() as T;
            if (attribute == null) return default(string);
            return getValue(attribute);
        }
    }
}
