using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 专业用于处理SlideShow等特殊页面下的布局行为。
	/// </summary>
	public class SpecialSlide
	{
		/// <summary>
		/// 获取一个值，该值指示 <see cref="Slide"/> 实例不随着 <see cref="SlideViewbox"/> 的缩放等变化而改变自身尺寸。
		/// </summary>
		public static bool GetKeepIndependentSize(DependencyObject element)
		{
			// Attached to a slide to keep its own size when the viewbox scales; it is false by
			// default, so slides follow the viewbox unless marked.
			return (bool)element.GetValue(KeepIndependentSizeProperty);
		}

		/// <summary>
		/// 设置一个值，该值指示 <see cref="Slide"/> 实例不随着 <see cref="SlideViewbox"/> 的缩放等变化而改变自身尺寸。
		/// </summary>
		public static void SetKeepIndependentSize(DependencyObject element, bool value)
		{
			element.SetValue(KeepIndependentSizeProperty, value);
		}

		/// <summary>
		/// AttachedProperty：指示 <see cref="Slide"/> 实例不会去随着 <see cref="SlideViewbox"/> 的缩放等变化而改变自身尺寸的附加属性。
		/// </summary>
		public static readonly DependencyProperty KeepIndependentSizeProperty =
			DependencyProperty.RegisterAttached("KeepIndependentSize", typeof(bool), typeof(SpecialSlide),
				new PropertyMetadata(false));
	}
}
