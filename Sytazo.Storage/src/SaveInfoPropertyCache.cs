/*
 * Holds a per-property record built from a PropertyInfo. It precomputes the save name, aliases,
 * default value, runtime flag, an optional range checker and a compiled setter, so callers can
 * assign values without repeated attribute reads. Converters are created from
 * SaveInfoMemberConverterAttribute on the first GetConverters call and cached. Implicit
 * conversions to and from PropertyInfo let a cache pool's identity factory produce entries
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Storage
{
    internal class SaveInfoPropertyCache
    {
        [NotNull] private readonly PropertyInfo _propertyInfo;
        [NotNull] private readonly Action<object, object> _setValue;
        [CanBeNull] private readonly Func<object, object> _ensureInRange;

        [CanBeNull] private IReadOnlyList<ISaveInfoMemberConverter> _converters;

        public SaveInfoPropertyCache([NotNull] PropertyInfo source)
        {
            _propertyInfo = source ?? throw new ArgumentNullException(nameof(source));

            PropertyType = source.PropertyType;

            var info = source.GetCustomAttribute<SaveInfoMemberAttribute>(false);
            // Without an explicit name, every "SaveInfo" substring is removed from the property
            // name, so ShapeSaveInfo becomes Shape.
            Name = info?.Name ?? source.Name.Replace("SaveInfo", string.Empty);

            Aliases = info?.Aliases ?? new string[] { };
            DefaultValue = info?.DefaultValue;
            IsRuntime = info?.IsRuntime == true;

            // This lookup uses the default inherit argument of true, unlike the member attribute
            // read above, which passes false.
            var checker = source.GetCustomAttribute<SaveInfoMemberCheckerAttribute>();
            // The checker's Check method is bound as a delegate. When no checker is present,
            // EnsureInRange returns values unchanged.
            _ensureInRange = checker == null ? null : new Func<object, object>(checker.Check);

            _setValue = CompiledMethod.CreatePropertySetter(source);
        }

        [NotNull]
        public string Name { get; }

        [NotNull]
        public IReadOnlyList<string> Aliases { get; }

        [CanBeNull]
        public object DefaultValue { get; }

        [NotNull]
        public Type PropertyType { get; }

        public bool IsRuntime { get; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetValue([NotNull] object saveInfo, object value)
        {
            if (saveInfo == null)
            {
                throw new ArgumentNullException(nameof(saveInfo));
            }

            _setValue(saveInfo, value);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public object EnsureInRange(object value)
        {
            return _ensureInRange != null ? _ensureInRange(value) : value;
        }

        public IReadOnlyList<ISaveInfoMemberConverter> GetConverters()
        {
            if (_converters != null)
            {
                return _converters;
            }

            var exceptions = new List<Exception>();
            // A converter type that fails to instantiate is recorded and dropped, and so is an
            // instance that is not an ISaveInfoMemberConverter. The list is cached before any
            // exception is thrown, so a later call returns the partial list without throwing
            // again.
            _converters = _propertyInfo
                .GetCustomAttributes<SaveInfoMemberConverterAttribute>(false)
                .Select(x =>
                {
                    try
                    {
                        return Activator.CreateInstance(x.ConverterType) as ISaveInfoMemberConverter;
                    }
                    catch (Exception e)
                    {
                        exceptions.Add(e);
                    }

                    return null;
                })
                .Where(converter => converter != null)
                .ToList();

            if (exceptions.Count == 1)
            {
                // A single failure is rethrown with its original stack trace; several failures are
                // wrapped together in one AggregateException.
                ExceptionDispatchInfo.Capture(exceptions[0]).Throw();
            }
            else if (exceptions.Count > 1)
            {
                throw new AggregateException(exceptions);
            }

            return _converters;
        }

        #region Overrides

        /// <summary>
        /// Lets a cache pool's x =&gt; x factory create a fresh entry from a PropertyInfo key.
        /// </summary>
        public static implicit operator SaveInfoPropertyCache([NotNull] PropertyInfo source)
        {
            return new SaveInfoPropertyCache(source);
        }

        public static implicit operator PropertyInfo([NotNull] SaveInfoPropertyCache @this)
        {
            return @this._propertyInfo;
        }

        #endregion
    }
}
