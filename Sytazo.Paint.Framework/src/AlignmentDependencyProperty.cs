/*
 * Declares an attached, inherited property that carries an alignment engine down the element tree,
 * with static accessors to set and read it.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    [System.Obsolete("此段代码本不应该出现在这，后面需要把Alignment的耦合全部解除后删除")]
    public class AlignmentDependencyProperty
    {
        public static readonly DependencyProperty AlignmentEngineProperty =
            DependencyProperty.RegisterAttached("AlignmentEngine", typeof(IAlignmentEngine), typeof(IAlignmentEngine),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetAlignmentEngine(DependencyObject element, IAlignmentEngine value)
        {
            element.SetValue(AlignmentEngineProperty, value);
        }

        public static IAlignmentEngine GetAlignmentEngine(DependencyObject element)
        {
            // Yields null when neither the element nor any ancestor has a value, since the
            // registered default is null.
            return (IAlignmentEngine)element.GetValue(AlignmentEngineProperty);
        }
    }
}
