/*
 * Scans assemblies with reflection and keeps one lazily created instance per type across every
 * assembly it has seen. Detect records each assembly once and maps each type it has not seen
 * before to a Lazy that creates the instance on demand. It then raises NewTypesDetected with a
 * view over just those new types. GetDetectedObjects and the event's view both go through
 * GetInstances. That method keeps only assignable, concrete, non-generic types that have a public
 * parameterless constructor, and it drops instances that could not be created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Sytazo.Composition
{
    /// <summary>
    /// 检视器，用于检视类型。
    /// </summary>
    [Obsolete("TypeDetector 使用传统的反射实现，性能较低。建议使用 dotnetCampus.Telescope 替代。")]
    public class TypeDetector : ITypeDetector
    {
        public void Detect(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            // A second Detect on the same assembly returns without raising NewTypesDetected again.
            if (_processedAssemblies.Contains(assembly))
            {
                return;
            }

            _processedAssemblies.Add(assembly);

            var localMapping = new Dictionary<Type, Lazy<object>>();

            // GetTypes throws ReflectionTypeLoadException when any type fails to load; the
            // types that did load are still used.
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            foreach (var type in types)
            {
                // A type already mapped keeps its first Lazy and is not reported again, so any
                // later query returns the same instance.
                if (_mapping.ContainsKey(type))
                {
                    continue;
                }

                var thisType = type;
                // Nothing is created here. Construction waits until a query reads Value.
                var lazyValue = new Lazy<object>(() => Create(thisType));
                _mapping.Add(thisType, lazyValue);
                localMapping.Add(thisType, lazyValue);
            }

            // The event carries only the types added by this call. It can be empty, and it is
            // still raised.
            OnNewTypesDetected(new NewTypesDetectedEventArgs(new MappingTypeCollection(localMapping), assembly));
        }

        public ReadOnlyCollection<T> GetDetectedObjects<T>()
        {
            return GetInstances<T>(_mapping);
        }

        public event EventHandler<NewTypesDetectedEventArgs> NewTypesDetected;

        private static ReadOnlyCollection<T> GetInstances<T>(IDictionary<Type, Lazy<object>> mapping)
        {
            // Reading Value constructs the instance. Example: a type with no public parameterless
            // constructor fails CanUse, so its Lazy is never read. A type whose constructor throws
            // gets null from Create, and OfType drops the null.
            return new ReadOnlyCollection<T>((from x in mapping where typeof(T).IsAssignableFrom(x.Key) where CanUse(x.Key) select x.Value.Value).OfType<T>().Where(x => x != null)
                .ToArray());

            static bool CanUse(Type t) => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !t.ContainsGenericParameters;
        }

        protected virtual object Create(Type type)
        {
            try
            {
                // Any exception from the constructor becomes null. The Lazy caches that null, so
                // the type is not tried again.
                return Activator.CreateInstance(type);
            }
            catch
            {
                return null;
            }
        }

        protected virtual void OnNewTypesDetected(NewTypesDetectedEventArgs e)
        {
            NewTypesDetected?.Invoke(this, e);
        }

        private class MappingTypeCollection : ITypeCollection
        {
            private readonly IDictionary<Type, Lazy<object>> _mapping;

            public MappingTypeCollection(IDictionary<Type, Lazy<object>> mapping)
            {
                _mapping = mapping;
            }

            /// <summary>
            /// The caller's filter narrows the types first, then the same rules as
            /// GetDetectedObjects apply.
            /// </summary>
            public IEnumerable<T> OfType<T>(Predicate<Type> typeFilter)
            {
                var localMapping = _mapping
                    .Where(x => typeFilter(x.Key))
                    .ToDictionary(x => x.Key, x => x.Value);

                return GetInstances<T>(localMapping);
            }
        }

        private readonly HashSet<Assembly> _processedAssemblies = new HashSet<Assembly>();
        private readonly IDictionary<Type, Lazy<object>> _mapping = new Dictionary<Type, Lazy<object>>();
    }
}
