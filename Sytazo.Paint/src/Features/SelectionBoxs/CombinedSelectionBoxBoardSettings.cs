/*
 * Supplies the border and background brushes for the combined selection box as board settings.
 * Each getter falls back to a shared default brush while its backing field is still null. Each
 * setter rejects null, so both properties always return a brush.
 */
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public class CombinedSelectionBoxBoardSettings : BoardSettings
    {
        /// <summary>
        /// Stays null until a brush is assigned; while null, BorderBrush returns
        /// DefaultCombinedSelectionBoxBorderBrush.
        /// </summary>
        [CanBeNull]
        private Brush _borderBrush;

        [CanBeNull]
        private Brush _background;

        /// <summary>
        /// Read through BrushCreator on every access rather than stored in a field.
        /// </summary>
        internal static Brush DefaultCombinedSelectionBoxBorderBrush => BrushCreator.GetOrCreate("#0085CD");

        internal static Brush DefaultCombinedSelectionBoxBackground => BrushCreator.GetOrCreate("#7F6DBA44");

        /// <summary>
        /// 联合套索外边框颜色
        /// </summary>
        /// <value>The border brush.</value>
        /// <exception cref="T:System.ArgumentNullException">以参数名称命名的 <paramref name="value" /> 参数为 null。</exception>
        [NotNull]
        public Brush BorderBrush
        {
            get => _borderBrush ?? DefaultCombinedSelectionBoxBorderBrush;
            // Null is rejected, so once a brush is set there is no way back to the default through
            // this setter.
            set => _borderBrush = value != null ? value : throw new System.ArgumentNullException("BorderBrush不能为空");
        }

        /// <summary>
        /// 联合套索背景颜色
        /// </summary>
        /// <value>The background.</value>
        /// <exception cref="T:System.ArgumentNullException">以参数名称命名的 <paramref name="value" /> 参数为 null。</exception>
        [NotNull]
        public Brush Background
        {
            // Same fallback as BorderBrush: the default is used until a brush is assigned.
            get => _background ?? DefaultCombinedSelectionBoxBackground;
            set => _background = value != null ? value : throw new System.ArgumentNullException("Background不能为空");
        }
    }
}
