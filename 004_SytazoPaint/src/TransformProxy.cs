/*
 * Internal wrapper around an ElementProxy built from an element-to-origin-bounds dictionary. It
 * passes Show, Hide and Offset straight through to that proxy, which draws the moving copies of
 * the elements.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// 操作控件。<b>仅限内部使用。</b>
    /// </summary>
    internal class TransformProxy
    {
        private readonly ElementProxy _proxy;
        internal TransformProxy(Slide slide, Dictionary<Element, Rect> elementOriginBoundsDictionary)
        {
            this._proxy = new ElementProxy(slide, elementOriginBoundsDictionary);
        }
        internal void Show()
        {
            _proxy.Show();
        }

        internal void Hide()
        {
            _proxy.Hide();
        }
        internal Vector Offset
        {
            get { return _proxy.Offset; }
            set { _proxy.Offset = value; }
        }
    }
}
