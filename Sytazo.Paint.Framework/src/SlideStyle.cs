/*
 * Defines BaseBackground, an attached Brush property with static get and set accessors. It is
 * registered with Inherits, so a value set on a container flows down to descendant elements in the
 * WPF tree unless they set their own.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 页面的样式。
    /// </summary>
    public static class SlideStyle
    {
        #region 样式依赖属性
        /// <summary>
        /// 标识“BaseBackground”依赖属性。
        /// </summary>
        public static readonly DependencyProperty BaseBackgroundProperty =
            DependencyProperty.RegisterAttached("BaseBackground", typeof(Brush), typeof(SlideStyle), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 获取页面背景。
        /// </summary>
        public static Brush GetBaseBackground(DependencyObject element)
        {
            // Yields null, the registered default, when neither the element nor any ancestor has a
            // value.
            return (Brush)element.GetValue(BaseBackgroundProperty);
        }

        /// <summary>
        /// 设置页面背景。
        /// </summary>
        public static void SetBaseBackground(DependencyObject element, Brush value)
        {
            element.SetValue(BaseBackgroundProperty, value);
        }
        #endregion
    }
}
