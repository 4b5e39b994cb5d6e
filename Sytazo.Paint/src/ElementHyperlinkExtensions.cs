/*
 * Extension methods that get, set, test and clear an element's hyperlink through the first
 * ElementHyperlinkExtension in its Extensions collection. Setting creates and adds that extension
 * when it is missing. Testing and clearing only look it up, so querying an element never adds an
 * extension. Clearing removes the extension itself instead of storing an empty link.
 */
using System;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint {
    public static class ElementHyperlinkExtensions {
        /// <summary>
        /// 获取一个值，表示指定形状是否配置了超链接。
        /// </summary>
        public static bool CheckHasHyperlink(this Element element) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            // The null-conditional makes this a Hyperlink? that is null when the element has no
            // extension. An attached extension holding an empty link also counts as having no
            // hyperlink.
            var hasHyperlink = element.GetHyperlinkExtensionOrDefault()?.Hyperlink;
            return hasHyperlink != null && !hasHyperlink.Value.IsEmpty;
        }

        /// <summary>
        /// 配置指定形状的超链接。
        /// </summary>
        public static void SetHyperlink(this Element element, in Hyperlink hyperlink) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            element.GetHyperlinkExtension().Hyperlink = hyperlink;
        }

        public static void ClearHyperlink(this Element element) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            var hyperlinkExtension = element.GetHyperlinkExtensionOrDefault();
            if (hyperlinkExtension != null) {
                _ = element.Extensions.Remove(hyperlinkExtension);
            }
        }

        private static ElementHyperlinkExtension? GetHyperlinkExtensionOrDefault(this Element element) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            return element.Extensions.OfType<ElementHyperlinkExtension>().FirstOrDefault();
        }

        public static ElementHyperlinkExtension GetHyperlinkExtension(this Element element) {
            if (element == null) {
                throw new ArgumentNullException(nameof(element));
            }

            var ext = element.Extensions.OfType<ElementHyperlinkExtension>().FirstOrDefault();
            if (ext != null) {
                return ext;
            }

            // No extension was found, so one is created and added before it is returned, and later
            // lookups find this same instance.
            ext = new ElementHyperlinkExtension();
            element.Extensions.Add(ext);
            return ext;
        }
    }
}
