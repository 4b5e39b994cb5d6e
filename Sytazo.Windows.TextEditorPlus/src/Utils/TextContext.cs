/*
 * Central static store for text editor defaults. It provides unit and size constants, marker
 * glyphs, newline forms, default brushes, a temp folder, and undo/redo and storage parsers that
 * are used unless the host overrides them. It also answers font installation queries by merging
 * GDI+ families, WPF system families and any registered embedded font URIs. Most services are
 * built on first access and then cached. The save-info manager and the default parser are guarded
 * by a lock on a shared object. Embedded fonts must be registered before the first installed-font
 * query, because that query consumes and clears the registration list.
 */
using Sytazo.ComponentModel;
using Sytazo.Documents;
using Sytazo.IO;
using Sytazo.Storage;
using Sytazo.Windows.Localization;
using Sytazo.Windows.TextEditorPlus.Core;
using Sytazo.Windows.TextEditorPlus.Culture;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Storage;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    public static class TextContext
    {
        /// <summary>
        /// Point-to-pixel factors at 96 DIPs per 72 points, so 12 pt × 1.333333333 ≈ 16 px and 16
        /// px × 0.75 = 12 pt.
        /// </summary>
        public const double PoundToPx = 1.333333333;
        public const double PxToPound = 0.75;
        public const double MaxFontSize = 500;
        public const double MinFontSize = 1;

        public const double Epsilon = 0.00001;

        /// <summary>
        /// U+FFFD, the Unicode replacement character; ConvertToNormalText strips it.
        /// </summary>
        public const char UnkonwnChar = '\uFFFD';

        [Obsolete("为了有更好的字体回退策略，请使用 FontNameManager 替代。", true)]
        public static readonly FontFamily DefaultFontFamily = new FontFamily("微软雅黑");

        public static readonly FontNameManager FontNameManager = new FontNameManager();

        /// <summary>
        /// Sample glyph or text shown for each list marker style; styles not listed here have no
        /// entry.
        /// </summary>
        public static readonly Dictionary<MarkerStyle, string> MarkerStringDic =
            new Dictionary<MarkerStyle, string>
            {
                { MarkerStyle.Rect, "■" },
                { MarkerStyle.Box, "▶" },
                { MarkerStyle.Circle, "●" },
                { MarkerStyle.Decimal, "1" },
                { MarkerStyle.Decimal1, "(1)" },
                { MarkerStyle.Decimal2, "①" },
                { MarkerStyle.Tick, "√" },
                { MarkerStyle.UpperLatin, "A" },
                { MarkerStyle.Square, "★" },
                { MarkerStyle.LowerLatin, "a" }
            };

        public const string NewLine = "\r\n";

        public static readonly string[] NewLines = { NewLine, "\r", "\n" };

        /// <summary>
        /// Assigned once in the static constructor and returned by UndoRedo whenever no provider
        /// has been set.
        /// </summary>
        private static readonly IUndoRedoProvider DefaultUndoRedoProvider;

        /// <summary>
        /// Applied by IllegalWordFilter before its regex pass. The VT entry must be mapped to
        /// NewLine here, because the regex would otherwise delete it. The instance also serves as
        /// the lock object.
        /// </summary>
        private static readonly Dictionary<string, string> ReplaceDictionary = new Dictionary<string, string>
        {
            { "\x0B", NewLine },
            { "\x07", "" },
            { "\x08", "" },
            { "\x0C", "" },
            { "\x00", "" }
        };

        [Obsolete("为了有更好的字体回退策略，请使用 FontNameManager 替代。", true)]
        internal static readonly FontFamily DefaultRenderFontFamily = new FontFamily("Arial");

        /// <summary>
        /// Pending embedded font URIs added by RegisterFontResource; GetInstalledFamiliesEx
        /// consumes the list and resets it to null.
        /// </summary>
        private static List<string> _mApplicationFontResourceList;

        private static bool _mShouldUseMongolianV2LayoutAlgorithm;

        /// <summary>
        /// Half-transparent system highlight colour, frozen so the single shared instance is
        /// read-only.
        /// </summary>
        private static readonly Lazy<Brush> LazyDefaultSelectionBrush = new Lazy<Brush>(() =>
        {
            var brush = new SolidColorBrush(SystemColors.HighlightColor);
            brush.Opacity = 0.5;
            brush.Freeze();
            return brush;
        });

        private static List<string> _mInstalledFontFamilies;
        private static List<string> _mInstalledFontFamiliesEx;
        private static IUndoRedoProvider _mUndoRedo;

        private static ISaveInfoParser _mStorageParser;

        private static ISaveInfoParser _mDefaultParser;

        private static SaveInfoManager _mSaveInfoManager;

        private static string _mTempPath;

        /// <summary>
        /// Weakly held so the hash set can be collected and rebuilt from the strongly cached
        /// InstalledFontFamiliesEx list.
        /// </summary>
        private static WeakReference<HashSet<string>> _mInstalledFontFamiliesHashSet;

        private static ITextCharacterSizeBuilderProvider _mTextCharacterSizeBuilderProvider;

        /// <summary>
        /// The default undo/redo provider is created before language registration is queued.
        /// </summary>
        static TextContext()
        {
            DefaultUndoRedoProvider = new UndoRedoProvider();
            AddLanguage();
        }

        private static void AddLanguage()
        {
            try
            {
                // there is no need to await
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Lang.Sources.Add(new LanguageSource());
                });
            }
            catch (Exception ex)
            {
                TextTracer.Error(ex, "加载多语言");
            }
        }

        /// <summary>
        /// Double-checked lazy creation. The inner SaveInfoManager access takes the same lock
        /// again, which works because Monitor locks are reentrant on the same thread.
        /// </summary>
        private static ISaveInfoParser DefaultParser
        {
            get
            {
                if (_mDefaultParser == null)
                {
                    lock (LockerObject)
                    {
                        if (_mDefaultParser == null)
                        {
                            var parser = new XmlCompoundDocumentSaveInfoParser(SaveInfoManager, new CompoundDocumentReferenceManager());
                            _mDefaultParser = parser;
                        }
                    }
                }
                return _mDefaultParser;
            }
            set => _mDefaultParser = value;
        }

        /// <summary>
        /// Every lazy initializer in the class locks on this one shared object.
        /// </summary>
        private static object LockerObject => ReplaceDictionary;

        /// <summary>
        /// Returns the path even when creation fails with an IOException; other exceptions, such as
        /// UnauthorizedAccessException, propagate.
        /// </summary>
        private static string EnsureDirectoryExisting(string directory)
        {
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (IOException)
                {
                    // ignore
                }
            }

            return directory;
        }

        private static List<string> FontFamiliesSortByZh(List<string> familyNames)
        {
            if (System.Globalization.CultureInfo.CurrentCulture.Name.StartsWith("zh"))
            {
                // Index is one past the last name that starts with an upper- or lower-case letter.
                // For the list ["Arial", "Consolas", "宋体"] the index is 2, so the result is ["宋体",
                // "Arial", "Consolas"]. With no letter-initial names the index is 0 and the order
                // stays the same; with only such names the index equals Count and nothing moves.
                var index = familyNames.FindLastIndex(x => char.IsLower(x[0]) || char.IsUpper(x[0])) + 1;
                if (index < familyNames.Count)
                {
                    var list = familyNames.Skip(index).ToList();
                    list.AddRange(familyNames.Take(index));
                    familyNames = list;
                }
            }

            return familyNames;
        }

        private static List<string> GetSystemFontFamilies()
        {
            try
            {
                var currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                var defaultCulture = new System.Globalization.CultureInfo("en-US");

                // Keeps only families that have a name in the current UI culture and takes that
                // name; families without one are dropped here.
                var list = Fonts.SystemFontFamilies.Select(x => x.FamilyNames)
                    .Select(x => x.FirstOrDefault(k => Equals(k.Key.GetSpecificCulture(), currentCulture)))
                    .Where(x => x.Key != null)
                    .Select(x => x.Value)
                    .ToList();

                list.Sort();

                // For a non-en-US culture, appends the sorted en-US names of the families that
                // were dropped above, so those families still appear, after the localized names.
                if (!Equals(currentCulture, defaultCulture))
                {
                    var defaultList = Fonts.SystemFontFamilies
                        .Select(x => x.FamilyNames)
                        .Where(x => x.Any(k => Equals(k.Key.GetSpecificCulture(), defaultCulture))
                                    && x.All(k => !Equals(k.Key.GetSpecificCulture(), currentCulture)))
                        .Select(x => x.FirstOrDefault(k => Equals(k.Key.GetSpecificCulture(), defaultCulture)))
                        .Where(x => x.Key != null)
                        .Select(x => x.Value)
                        .ToList();
                    defaultList.Sort();

                    list.AddRange(defaultList);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                TextTracer.Error(ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Distinct, sorted family names from GDI+ and WPF. Registered embedded fonts are not
        /// included; only the Ex list adds them.
        /// </summary>
        internal static List<string> GetInstalledFamilies()
        {
            var familyNames = GetInstalledFontFamilies()
                .Where(x => !string.IsNullOrEmpty(x.Name))
                .Select(x => x.Name).ToList();

            familyNames.AddRange(GetSystemFontFamilies());

            var names = familyNames.Distinct().ToList();
            names.Sort();

            return FontFamiliesSortByZh(names);
        }

        private static List<System.Drawing.FontFamily> GetInstalledFontFamilies()
        {
            try
            {
                using (var installedFontCollection = new InstalledFontCollection())
                {
                    return installedFontCollection.Families.ToList();
                }
            }
            catch (Exception ex)
            {
                TextTracer.Error(ex);
                return new List<System.Drawing.FontFamily>();
            }
        }

        public static void RegisterFontResource(IReadOnlyList<string> fontResourceUriList)
        {
            // Once the Ex list has been built, the pending registrations have already been
            // consumed, so later calls are rejected.
            if (_mInstalledFontFamiliesEx != null)
            {
                throw new InvalidOperationException(
                    $"必须在文本初始化之前注册，请在 {nameof(InstalledFontFamiliesEx)} 属性和 {nameof(CheckFontFamilyInstalled)} 调用之前注册");
            }

            if (DebuggingProperties.IsDebug)
            {
                foreach (var fontResourceUri in fontResourceUriList)
                {
                    if (!fontResourceUri.StartsWith("pack://", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException($"传入的字体应该是嵌入资源，如 pack://application:,,,/TextEditor;component/#Font 实际传入的是{fontResourceUri}", nameof(fontResourceUriList));
                    }
                }
            }


            if (ApplicationFontResourceList == null)
            {
                ApplicationFontResourceList = new List<string>();
            }

            ApplicationFontResourceList.AddRange(fontResourceUriList);
        }

        private static List<string> ApplicationFontResourceList
        {
            get => _mApplicationFontResourceList;
            set => _mApplicationFontResourceList = value;
        }

        /// <summary>
        /// The result includes GDI+ names, their LCID 1033 (en-US) names, registered URIs, every
        /// localized name WPF reports for each of those, and the system families, with duplicates
        /// removed.
        /// </summary>
        private static List<string> GetInstalledFamiliesEx()
        {
            var fontFamilyList = GetInstalledFontFamilies();
            var familyNames = fontFamilyList.Select(x => x.Name).Where(x => !string.IsNullOrEmpty(x)).ToList();
            foreach (var localizedFamilyName in fontFamilyList.Select(x => x.GetName(1033)).Where(x => !string.IsNullOrEmpty(x)))
            {
                if (!familyNames.Contains(localizedFamilyName))
                {
                    familyNames.Add(localizedFamilyName);
                }
            }

            // The registration list is handed over once and then cleared. After this point
            // RegisterFontResource throws.
            if (ApplicationFontResourceList != null)
            {
                familyNames.AddRange(ApplicationFontResourceList);
                ApplicationFontResourceList.Clear();
                ApplicationFontResourceList = null;
            }

            var list = new List<string>();
            list.AddRange(familyNames.ToList());

            // Each collected name, including pack URIs, is resolved as a WPF FontFamily so all of
            // its localized names can be matched. Names that fail only log a warning.
            foreach (var name in familyNames)
            {
                try
                {
                    var fontFamily = new FontFamily(name);
                    list.AddRange(fontFamily.FamilyNames.Values.ToList());
                }
                catch (Exception ex)
                {
                    TextTracer.Warning(ex, "获取当前机器上的字体名称");
                }
            }

            list.AddRange(GetSystemFontFamilies());

            return list.Distinct().ToList();
        }

        public static bool ShouldUseMongolianV2LayoutAlgorithm
        {
            get => _mShouldUseMongolianV2LayoutAlgorithm;
            set => _mShouldUseMongolianV2LayoutAlgorithm = value;
        }

        public static Brush DefaultSelectionBrush => LazyDefaultSelectionBrush.Value;
        public static Brush DefaultForeground => Brushes.Black;

        public static Brush DefaultBackground => Brushes.Transparent;

        [Obsolete("请使用 TextContext.NewLines 代替")]
        public static List<string> Newlines => NewLines.ToList();

        /// <summary>
        /// Lazily created under the shared lock. The default instance is assigned through the
        /// setter, so it gets the same assembly loading as one supplied by the host.
        /// </summary>
        public static SaveInfoManager SaveInfoManager {
            get
            {
                if (_mSaveInfoManager == null)
                {
                    lock (LockerObject)
                    {
                        if (_mSaveInfoManager == null)
                        {
                            SaveInfoManager = new SaveInfoManager();
                        }
                    }
                }
                return _mSaveInfoManager;
            }
            set => _mSaveInfoManager = AssemblyStorageGeneratedSaveInfoProvider.LoadTextEditorAssembly(value);
        }

        /// <summary>
        /// 设置内部提供给文本编辑器使用的临时目录
        /// </summary>
        public static string TempFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_mTempPath))
                {
                    // Falls back to the system temp path whenever no path, or an empty one, is
                    // stored.
                    _mTempPath = DefaultTempFolder;
                }

                return _mTempPath;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(value));
                }

                _mTempPath = value;
            }
        }

        private static string DefaultTempFolder => Path.GetTempPath();

        public static ISaveInfoParser StorageParser {
            // The caller's parser wins. Otherwise the lazily built XML compound document parser is
            // used, which itself depends on SaveInfoManager.
            get => _mStorageParser ?? DefaultParser;
            set => _mStorageParser = value;
        }

        public static IUndoRedoProvider UndoRedo {
            get => _mUndoRedo ?? DefaultUndoRedoProvider;
            set => _mUndoRedo = value;
        }

        /// <summary>
        /// Computed on first access and cached for the life of the process.
        /// </summary>
        public static List<string> InstalledFontFamilies => _mInstalledFontFamilies ?? (_mInstalledFontFamilies = GetInstalledFamilies());

        [Obsolete("判断字体安装使用 CheckFontFamilyInstalled 方法，此方法内容和这个属性相同，只是使用 HASH 性能比较好")]
        public static List<string> InstalledFontFamiliesEx =>
            _mInstalledFontFamiliesEx ?? (_mInstalledFontFamiliesEx = GetInstalledFamiliesEx());

        /// <summary>
        /// Exact, case-sensitive string lookup against every collected name, including the
        /// registered pack URIs.
        /// </summary>
        public static bool CheckFontFamilyInstalled(string fontFamilySource) => InstalledFontFamiliesHashSet.Contains(fontFamilySource);

        private static HashSet<string> InstalledFontFamiliesHashSet
        {
            get
            {
                HashSet<string> set = null;
                // A null reference or a collected target leaves set null, which triggers a rebuild
                // from the cached list.
                _mInstalledFontFamiliesHashSet?.TryGetTarget(out set);

                if (set == null)
                {
                    set = new HashSet<string>(InstalledFontFamiliesEx);
                    _mInstalledFontFamiliesHashSet = new WeakReference<HashSet<string>>(set);
                }

                return set;
            }
        }

        /// <summary>
        /// 字符串中包含影响图文显示或存储文档字符的过滤
        /// VT (11) 替换为 \r\n
        /// BEL 该字符不 输出、不 存储
        /// BS 该字符不 输出、不 存储
        /// FF 该字符不 输出、不 存储
        /// NUL 该字符不 输出、不 存储
        /// </summary>
        public static string IllegalWordFilter(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }

            // Replacements run per key, so "a\x0Bb\x07" becomes "a\r\nb".
            foreach (var specifalChar in ReplaceDictionary.Keys)
            {
                if (text.Contains(specifalChar))
                {
                    text = text.Replace(specifalChar, ReplaceDictionary[specifalChar]);
                }
            }

            // Removes all remaining C0 control characters except TAB, LF and CR, which fall
            // outside the three ranges.
            text = Regex.Replace(text, @"[\x00-\x08]|[\x0B-\x0C]|[\x0E-\x1F]", "");
            return text;
        }

        /// <summary>
        /// 替换中文组合文字中的 '�'
        /// </summary>
        public static string ConvertToNormalText(string text)
        {
            // U+FFFD is not a regex metacharacter, so the pattern matches it literally and removes
            // every occurrence.
            return Regex.Replace(text, UnkonwnChar.ToString(), string.Empty);
        }

        /// <summary>
        /// Has no default; stays null until the host assigns a provider.
        /// </summary>
        public static ITextCharacterSizeBuilderProvider TextCharacterSizeBuilderProvider {
            get => _mTextCharacterSizeBuilderProvider;
            set => _mTextCharacterSizeBuilderProvider = value;
        }
    }
}
