/*
 * Holds the editor's shared constants: supported image extensions, a size limit, the default font
 * size and colors, spacing and step ratios, hyperlink brushes, a default text character, the
 * property types that affect arrangement, and the built-in text decorations with their names.
 * Every value is set once at type initialization, except the two hyperlink brushes, which call
 * BrushCreator.GetOrCreate on each read.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Sytazo.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Extensions;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
	/// <summary>
	/// 编辑器内部包含的各种字符串和常数
	/// </summary>
	internal static class InnerTextContext
	{
		/// <summary>
		/// 支持的图片类型
		/// 这些类型可作为判断条件来使用，如果是这些类型的图片或者说图片为空不能进行旋转(变换)的操作
		/// </summary>
		/// <remarks>
		/// 规定图片类型的原因不是自己解析这些图片，而是图片后缀名的类型通常以小写（一般手动输入都该是小写）存储；
		/// 其次格式不唯一，包括带点和不带点的；
		/// 如果每种都与系统提供的内置图片类型对比则范围过大，自己根据需求通常淘汰了很多内置的图片类型。
		/// </remarks>
		internal static readonly string[] ImageSupportedType = { ".png", ".bmp", ".jpg", ".jpeg", ".gif" };

		/// <summary>
		/// 最大宽/高度
		/// </summary>
		internal const double MaxWidth = 32000;

		/// <summary>
		/// 字体默认大小
		/// </summary>
		internal const double DefaultFontSize = 40;

		#region 临时

		/// <summary>
		/// NotChar
		/// </summary>
		public const char NotChar = '\uFFFE';

		#endregion 临时

		/// <summary>
		/// 默认颜色
		/// </summary>
		internal static readonly Brush DefaultForeground = Brushes.Black;

		/// <summary>
		/// 无效空行包括占位的区域
		/// </summary>
		internal const double EmptyLineSelectionSize = 10;

		/// <summary>
		/// 行间距比例
		/// </summary>
		internal const double LineSpaceRatio = 0.8;

		/// <summary>
		/// 每次增加矩阵的变换比例
		/// </summary>
		internal const double FontSizeChangeStep = 1;

		/// <summary>
		/// 缩进变化步长
		/// </summary>
		internal const double IndentChangeStep = 24;

		/// <summary>
		/// 下划线占的高度比例
		/// </summary>
		internal const double UnderlineHeightRatio = 0.06;

		/// <summary>
		/// 拖拽时候的颜色
		/// </summary>
		internal static readonly Brush CaretDragOverBrush = Brushes.DarkGray;

		/// <summary>
		/// 超链接画刷的默认颜色
		/// </summary>
		internal static Brush HyperlinkBrush => BrushCreator.GetOrCreate("#4183d9");

		/// <summary>
		/// 超链接点击态画刷的默认颜色
		/// </summary>
		internal static Brush HyperlinkHitBrush => BrushCreator.GetOrCreate("#a047cc");

		/// <summary>
		/// 添加下划线时使用的后背区域
		/// </summary>
		internal const int UnderlineLocationOffsetRatio = 8;

		/// <summary>
		/// 默认TextChar
		/// </summary>
		internal static readonly TextChar DefaultTextChar = new TextChar("1");

		/// <summary>
		/// 默认文本内容
		/// </summary>
		internal const string DefaultText = "1";

		/// <summary>
		/// 影响排版的属性类型
		/// </summary>
		internal static readonly List<PropertyType> AffectArrangePropertyTypes = new List<PropertyType>()
			{
				PropertyType.FontName, PropertyType.FontSize, PropertyType.FontStyle,
				PropertyType.FontVariants, PropertyType.FontWeight, PropertyType.RunProperty, PropertyType.All
			};

		/// <summary>
		/// Each field holds the first TextDecoration of the matching built-in TextDecorations
		/// collection, not the collection itself.
		/// </summary>
		public static readonly System.Windows.TextDecoration Strikethrough = System.Windows.TextDecorations.Strikethrough[0];
		public static readonly System.Windows.TextDecoration Underline = System.Windows.TextDecorations.Underline[0];
		public static readonly System.Windows.TextDecoration Baseline = System.Windows.TextDecorations.Baseline[0];
		public static readonly System.Windows.TextDecoration OverLine = System.Windows.TextDecorations.OverLine[0];

		/// <summary>
		/// These are text names for the four decorations above; each string equals the name of the
		/// TextDecorations property it pairs with.
		/// </summary>
		public const string BaselineText = "Baseline";
		public const string OverLineText = "OverLine";
		public const string UnderlineText = "Underline";
		public const string StrikethroughText = "Strikethrough";

		/// <summary>
		/// 相差非常小的epsilon，一般为零，用于判断数量级很小的两个数的大小
		/// </summary>
		internal const double RenderEpsilon = 0.001;
	}
}
