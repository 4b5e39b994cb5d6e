/*
 * Pairs one horizontal and one vertical alignment value into a struct that Geometry2D.AlignTo
 * consumes: it applies the horizontal part and then the vertical part against a reference
 * rectangle. The nine static presets cover every pairing of Left, Center, Right with Top, Center,
 * Bottom. The presets are static readonly fields of a struct, so assigning through them, as in
 * AlignmentSettings.Center.HorizontalAlignment = value, does not compile. A copy taken from a
 * preset can be changed without affecting the preset.
 */
namespace Sytazo.Mathematics
{
    /// <summary>
    /// 矩形在横轴和纵轴方向的对齐设置。
    /// </summary>
    [System.Obsolete("相关类型无法实现跨平台，因此请使用 Sytazo.Windows 中的同名类型。")]
    public struct AlignmentSettings
    {
        /// <summary>
        /// 在横轴方向的对齐方式。
        /// </summary>
        public RectHorizontalAlignment HorizontalAlignment;

        /// <summary>
        /// 在纵轴方向的对齐方式。
        /// </summary>
        public RectVerticalAlignment VerticalAlignment;

        /// <summary>
        /// 初始化 <see cref="AlignmentSettings"/> 结构的新实例。
        /// </summary>
        /// <param name="horizontalAlignment"> 在横轴方向的对齐方式。 </param>
        /// <param name="verticalAlignment"> 在纵轴方向的对齐方式。 </param>
        public AlignmentSettings(RectHorizontalAlignment horizontalAlignment, RectVerticalAlignment verticalAlignment)
        {
            // Both public fields are assigned here, as a struct constructor requires. The two axes
            // are independent, so any horizontal value can be combined with any vertical value;
            // the presets below are built through this constructor.
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
        }

        /// <summary>
        /// 水平居中，垂直居中。
        /// </summary>
        public static readonly AlignmentSettings Center = new AlignmentSettings(RectHorizontalAlignment.Center, RectVerticalAlignment.Center);

        /// <summary>
        /// 水平居中，顶端对齐。
        /// </summary>
        public static readonly AlignmentSettings TopCenter = new AlignmentSettings(RectHorizontalAlignment.Center, RectVerticalAlignment.Top);

        /// <summary>
        /// 水平居中，底端对齐。
        /// </summary>
        public static readonly AlignmentSettings BottomCenter = new AlignmentSettings(RectHorizontalAlignment.Center, RectVerticalAlignment.Bottom);

        /// <summary>
        /// 左对齐，垂直居中。
        /// </summary>
        public static readonly AlignmentSettings CenterLeft = new AlignmentSettings(RectHorizontalAlignment.Left, RectVerticalAlignment.Center);

        /// <summary>
        /// 右对齐，垂直居中。
        /// </summary>
        public static readonly AlignmentSettings CenterRight = new AlignmentSettings(RectHorizontalAlignment.Right, RectVerticalAlignment.Center);

        /// <summary>
        /// 左对齐，顶端对齐。
        /// </summary>
        public static readonly AlignmentSettings TopLeft = new AlignmentSettings(RectHorizontalAlignment.Left, RectVerticalAlignment.Top);

        /// <summary>
        /// 右对齐，顶端对齐。
        /// </summary>
        public static readonly AlignmentSettings TopRight = new AlignmentSettings(RectHorizontalAlignment.Right, RectVerticalAlignment.Top);

        /// <summary>
        /// 左对齐，底端对齐。
        /// </summary>
        public static readonly AlignmentSettings BottomLeft = new AlignmentSettings(RectHorizontalAlignment.Left, RectVerticalAlignment.Bottom);

        /// <summary>
        /// 右对齐，底端对齐。
        /// </summary>
        public static readonly AlignmentSettings BottomRight = new AlignmentSettings(RectHorizontalAlignment.Right, RectVerticalAlignment.Bottom);
    }
}
