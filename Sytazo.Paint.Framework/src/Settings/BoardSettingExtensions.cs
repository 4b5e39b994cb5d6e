/*
 * Finds and stores the settings provider that a Board shares with its slides and elements through
 * an inherited, read-only attached property. Lookup reads the attached value first. When no value
 * is present, a Board gets a new provider stored on itself, a Slide gets one created on its parent
 * Board, and any other object throws. Typed settings are then fetched from that provider, and
 * ConfigFrom copies a given settings object into the provider's stored instance of the same type.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework.Settings
{
    public static class BoardSettingExtensions
    {
        /// <summary>
        /// Inherits lets descendants of the Board read the Board's provider without a value of
        /// their own; only code holding this key can set it.
        /// </summary>
        internal static readonly DependencyPropertyKey SettingsPropertyKey
            = DependencyProperty.RegisterAttachedReadOnly("Settings",
                typeof(BoardSettingsProvider), typeof(BoardSettingExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private static BoardSettingsProvider GetSettings(this DependencyObject d)
        {
            // 如果已经被初始化，那么直接返回即可
            if (d?.GetValue(SettingsPropertyKey.DependencyProperty) is BoardSettingsProvider ret)
                return ret;

            // 否则的话，已尝试Board、Slide的初始化
            if (!(d is Board board))
            {
                // 如果传入的是一个 slide，那么尝试使用 Board 参数
                if (d is Slide slide)
                {
                    // The provider is stored on the parent Board, not on the slide, so the slide
                    // and its siblings then receive it through inheritance.
                    if (slide.Parent is Board b)
                        return CreateBoardSettingsProvider(b);
                    else
                        throw new ArgumentException("找不到 Board 设置，当前拿到 Slide 且页面的 slide.Parent 不是 Board 类，请检查 Board 的初始化设置是否正确，以及页面是否在画布上。Parent="
                                                    + (slide.Parent?.GetType().FullName ?? "<NULL>"));
                }

                // Also reached when d is null, because every pattern check above fails for null.
                throw new ArgumentException("找不到Board设置而且传入的DependencyObject不是Board，当前拿到"
                                            + (d?.GetType().Name ?? "空") + "，请检查Board的初始化设置是否正确");
            }

            return CreateBoardSettingsProvider(board);
        }

        private static BoardSettingsProvider CreateBoardSettingsProvider(Board board)
        {
            var provider = new BoardSettingsProvider() { Board = board };
            // 初始化一下，保证拿到的值总是有的
            SetSettings(board, provider);
            return provider;
        }

        private static void SetSettings(this DependencyObject d, BoardSettingsProvider settings)
        {
            d.SetValue(SettingsPropertyKey, settings);
        }

        internal static void SetSettings(this Board board, BoardSettingsProvider settings)
        {
            // The cast selects the private DependencyObject overload; without it this call would
            // resolve to this same method and recurse forever.
            BoardSettingExtensions.SetSettings((DependencyObject) board, settings);
        }

        [Obsolete("请用 Board.BoardSettings 代替")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static BoardSettingsProvider Settings(this Board board)
        {
            return board.GetSettings();
        }

        public static BoardSettingsProvider Settings(this Slide slide)
        {
            return slide.GetSettings();
        }

        internal static BoardSettingsProvider Settings(this Element element)
        {
            return element.GetSettings();
        }

        private static T GetSettings<T>(this DependencyObject d) where T : BoardSettings, new()
        {
            // 和一层级相比，此处只能从附加属性里拿设置
            if (d.GetValue(SettingsPropertyKey.DependencyProperty) is not BoardSettingsProvider setting)
                setting = d.GetSettings();
            // The provider creates and caches one instance per settings type on first request, so
            // repeated calls for the same T return the same object.
            return setting.GetSettings<T>();
        }

        public static T GetSettings<T>(this Board board) where T : BoardSettings, new()
        {
            return ((DependencyObject) board).GetSettings<T>();
        }

        public static T GetSettings<T>(this Slide slide) where T : BoardSettings, new()
        {
            return ((DependencyObject) slide).GetSettings<T>();
        }

        public static T GetSettings<T>(this Element element) where T : BoardSettings, new()
        {
            return ((DependencyObject) element).GetSettings<T>();
        }

        private static void ConfigFrom<T>(this DependencyObject d, T setting) where T : BoardSettings, new()
        {
            // Unlike GetSettings, this creates no provider: the attached property must already be
            // set on d or inherited, otherwise the cast yields null and the next call fails.
            var boardSettings = (BoardSettingsProvider) d.GetValue(SettingsPropertyKey.DependencyProperty);
            boardSettings.ConfigFrom(setting);
        }

        public static void ConfigFrom<T>(this Board d, T setting) where T : BoardSettings, new()
        {
            ((DependencyObject) d).ConfigFrom<T>(setting);
        }

        public static void ConfigFrom<T>(this Slide d, T setting) where T : BoardSettings, new()
        {
            ((DependencyObject) d).ConfigFrom<T>(setting);
        }

        public static void ConfigFrom<T>(this Element d, T setting) where T : BoardSettings, new()
        {
            ((DependencyObject) d).ConfigFrom<T>(setting);
        }

        [Obsolete("现在选择框无法获得")]
        internal static BoardSettingsProvider Settings(this ISelectionBox box)
        {
            // Works only when the box is a DependencyObject that can reach a provider by the same
            // rules as GetSettings.
            return ((DependencyObject) box).GetSettings();
        }
    }
}
