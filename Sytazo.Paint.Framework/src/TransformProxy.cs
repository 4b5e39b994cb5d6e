/*
 * Wraps an ElementProxy, built from a slide and each element's original bounds, and forwards show,
 * hide and offset changes to it; every member is internal, so only this assembly drives it.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Framework {

    /// <summary>
    /// 变换时的元素模拟变换代理。
    /// </summary>
    public class TransformProxy {

        private readonly ElementProxy m_ElementProxy;

        internal TransformProxy(Slide slide, Dictionary<Element, Rect> elementOriginBoundsDictionary) {
            m_ElementProxy = new ElementProxy(slide, elementOriginBoundsDictionary);
        }

        internal void Show() {
            m_ElementProxy.Show();
        }

        internal void Hide() {
            m_ElementProxy.Hide();
        }

        internal Vector Offset {
            get => m_ElementProxy.Offset;
            set => m_ElementProxy.Offset = value;
        }
    }
}
