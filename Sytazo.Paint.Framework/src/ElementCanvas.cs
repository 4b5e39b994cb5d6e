/*
 * A transparent canvas that cannot take focus and hosts elements. Its ElementCollection wraps the
 * canvas Children, so changes made through the collection reach the visual tree.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Paint 框架内所有的元素应该挂载到此 Canvas 上，并限制大小。
    /// 该 Canvas 不能保证各子元素的堆叠顺序。
    /// 应该通过 Slide.Elements.ElementCollection 来管理元素集合。
    /// </summary>
    internal class ElementCanvas : Canvas
    {
        private ElementCollection elementCollection;

        internal ElementCollection ElementCollection
        {
            get { return this.elementCollection; }
            private set { this.elementCollection = value; }
        }

        public ElementCanvas()
        {
            // Created here while Children is still empty, so the two collections start aligned by
            // index.
            this.ElementCollection = new ElementCollection(this.Children);

            this.Background = Brushes.Transparent;
            // Children that extend past the canvas area are drawn rather than clipped.
            this.ClipToBounds = false;

            // 此控件不该有焦点
            this.Focusable = false;
        }
    }
}
