/*
 * Looks up localized text by key across registered sources, walking from the current culture
 * through its parents to the invariant culture. Each source lists languages, and each language
 * reads its key-to-text table from a reader on first lookup and caches it.
 * DictionaryLanguageSource acts as both source and reader and stores tables by culture name. A
 * second static Lang in the Sytazo.Windows namespace forwards every member to this one, so both
 * share the same sources and current culture.
 */
using System.Collections.ObjectModel;
using System.Globalization;

namespace Sytazo.Windows.Localization
{
    /// <summary>
    /// 提供一种或多种语言的文字。
    /// </summary>
    public interface ILanguageSource
    {
        /// <summary>
        /// 获取该来源提供的语言。
        /// </summary>
        IEnumerable<Language> GetLanguages();
    }

    /// <summary>
    /// 读取一种语言的全部文字。
    /// </summary>
    public interface ILanguageReader
    {
        /// <summary>
        /// 读取指定语言的“键—文字”表；没有该语言时返回 null。
        /// </summary>
        Dictionary<string, string> Read(CultureInfo culture);
    }

    /// <summary>
    /// 表示一种语言，其文字在第一次使用时通过读取器读取。
    /// </summary>
    public class Language
    {
        private readonly ILanguageReader _reader;
        /// <summary>
        /// Null until the first TryGet; a reader that returns null is cached as an empty table, so
        /// it is not read again by this object.
        /// </summary>
        private Dictionary<string, string>? _texts;

        public Language(CultureInfo culture, ILanguageReader reader)
        {
            Culture = culture;
            _reader = reader;
        }

        public CultureInfo Culture { get; }

        /// <summary>
        /// 查找键对应的文字。
        /// </summary>
        public bool TryGet(string key, out string? value)
        {
            _texts ??= _reader.Read(Culture) ?? new Dictionary<string, string>();
            return _texts.TryGetValue(key, out value);
        }
    }

    /// <summary>
    /// 以字典给出各语言文字的来源：<c>source[culture] = new Dictionary&lt;string, string&gt; { ... }</c>。
    /// </summary>
    public class DictionaryLanguageSource : ILanguageSource, ILanguageReader
    {
        /// <summary>
        /// Keyed by culture name, so two CultureInfo objects with the same name share one table;
        /// assigning null stores an empty table.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _languages = new();

        /// <summary>
        /// 获取或设置指定语言的“键—文字”表。
        /// </summary>
        public Dictionary<string, string>? this[CultureInfo culture]
        {
            get => Read(culture);
            set => _languages[culture.Name] = value ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// A new Language is created on every call, so its cache lasts only as long as that object;
        /// each one reads through this source's current table.
        /// </summary>
        public IEnumerable<Language> GetLanguages()
            => _languages.Keys.Select(name => new Language(CultureInfo.GetCultureInfo(name), this));

        public Dictionary<string, string>? Read(CultureInfo culture)
            => _languages.TryGetValue(culture.Name, out var texts) ? texts : null;
    }

    /// <summary>
    /// 本地化文字的入口：在 <see cref="Sources" /> 中按 <see cref="Current" /> 语言查找键；找不到时依次回退到父语言。
    /// 后加入的来源优先。
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// 获取已注册的文字来源。
        /// </summary>
        public static Collection<ILanguageSource> Sources { get; } = new();

        /// <summary>
        /// 获取或设置当前语言，默认是当前界面语言。
        /// </summary>
        public static CultureInfo Current { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>
        /// 查找键对应的文字。
        /// </summary>
        public static bool TryGet(string key, out string? value)
        {
            // The loop has no exit condition of its own and ends only at the invariant culture
            // check below; for Current en-US the names tried are en-US, then en, then the
            // invariant culture.
            for (var culture = Current; ; culture = culture.Parent)
            {
                // Sources are scanned newest first, so a later source overrides an earlier one for
                // the same culture; a parent culture is tried only after every source misses the
                // child.
                foreach (var source in Sources.Reverse())
                {
                    foreach (var language in source.GetLanguages())
                    {
                        if (language.Culture.Name == culture.Name && language.TryGet(key, out value))
                        {
                            return true;
                        }
                    }
                }

                if (Equals(culture, CultureInfo.InvariantCulture))
                {
                    value = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取键对应的文字；找不到时返回键本身。
        /// </summary>
        public static string Get(string key) => TryGet(key, out var value) && value is not null ? value : key;
    }
}

namespace Sytazo.Windows
{
    /// <summary>
    /// <see cref="Localization.Lang" /> 在 Sytazo.Windows 命名空间下的入口（Sytazo.Windows.* 命名空间里的代码直接看到的是它）。
    /// </summary>
    public static class Lang
    {
        /// <inheritdoc cref="Localization.Lang.Sources" />
        public static System.Collections.ObjectModel.Collection<Localization.ILanguageSource> Sources => Localization.Lang.Sources;

        /// <inheritdoc cref="Localization.Lang.Current" />
        public static System.Globalization.CultureInfo Current
        {
            get => Localization.Lang.Current;
            set => Localization.Lang.Current = value;
        }

        /// <inheritdoc cref="Localization.Lang.TryGet" />
        public static bool TryGet(string key, out string? value) => Localization.Lang.TryGet(key, out value);

        /// <inheritdoc cref="Localization.Lang.Get" />
        public static string Get(string key) => Localization.Lang.Get(key);
    }
}
