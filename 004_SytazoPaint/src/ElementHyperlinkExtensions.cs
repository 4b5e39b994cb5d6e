/*
 * Helpers that read, set and clear an element's hyperlink. All of them go through
 * GetHyperlinkExtension, which finds the element's ElementHyperlinkExtension or adds a new empty
 * one.
 */
using System;
using System.Linq;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    public static class ElementHyperlinkExtensions
    {
        /// <summary>
        ///     元素是否添加了超链接
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static bool CheckHasHyperlink(this Element element)
        {
            // Even this check adds an empty extension to an element that has none, through
            // GetHyperlinkExtension.
            return element.GetHyperlinkExtension().Hyperlink != null;
        }

        /// <summary>
        /// 添加超链接
        /// </summary>
        /// <param name="element"></param>
        /// <param name="heperlink"></param>
        public static void SetHyperlink(this Element element, Hyperlink heperlink)
        {
            ElementHyperlinkExtension elementExtension = element.GetHyperlinkExtension();
            elementExtension.Hyperlink = heperlink;
        }

        /// <summary>
        /// 清除超链接
        /// </summary>
        /// <param name="element"></param>
        public static void ClearHyperlink(this Element element)
        {
            ElementHyperlinkExtension linkExtension = element.GetHyperlinkExtension();
            // Removes the extension object itself rather than nulling its Hyperlink. An element
            // without one gets an extension added and then removed again.
            element.Extensions.Remove(linkExtension);
        }

        /// <summary>
        /// 获取超链接扩展
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementHyperlinkExtension GetHyperlinkExtension(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // If several matching extensions are present, only the first is used.
            ElementHyperlinkExtension elementExtension = element.Extensions.OfType<ElementHyperlinkExtension>().FirstOrDefault();
            
            if (elementExtension != null)
                return elementExtension;

            elementExtension = new ElementHyperlinkExtension();
            element.Extensions.Add(elementExtension);

            return elementExtension;
        }
    }
}
