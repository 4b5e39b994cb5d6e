/*
 * Provides four hooks that the save-info paths call on an element's filter extensions. The
 * Before/After get pair wraps reading save info out of an element, and the Before/After set pair
 * wraps writing save info into it. Only OnBeforeSetElementSaveInfo takes its extension list as a
 * parameter, so a caller can pass a list other than element.Extensions. The other three always
 * walk element.Extensions.
 */
using System;
using System.Collections.Generic;
using Sytazo.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Runs the element's IElementSaveInfoFilter extensions, in list order, around getting and
    /// setting save info. The first failing filter stops the loop, and its error is wrapped with
    /// the extension's type. AfterGet and BeforeSet return the save info as the filters left it.
    /// </summary>
    internal static class ElementSaveInfoFilterHandler
    {
        /// <summary>
        /// Runs before anything is read from the element, so there is no save info yet to hand to
        /// the filters.
        /// </summary>
        public static void OnBeforeGetElementSaveInfo(Element element)
        {
            element.Extensions.ForEach(extension =>
            {
                if (extension is IElementSaveInfoFilter filter)
                {
                    try
                    {
                        filter.BeforeGetElementSaveInfo(element);
                    }
                    catch (Exception ex)
                    {
                        // The element and extension appear in the message through their ToString,
                        // and the original error is kept as the inner exception.
                        throw new SaveInfoException(string.Format("调用元素 [{0}] 的扩展 [{1}] 的 BeforeGetElementSaveInfo 时出错", element, extension), ex, extension.GetType());
                    }
                }
            });
        }

        /// <summary>
        /// Runs after the element and its savable extensions have filled the save info, so filters
        /// see the complete object and may edit it or swap it.
        /// </summary>
        public static ElementSaveInfo OnAfterGetElementSaveInfo(Element element, ElementSaveInfo elementSaveInfo)
        {
            element.Extensions.ForEach(extension =>
            {
                if (extension is IElementSaveInfoFilter filter)
                {
                    try
                    {
                        // Passed by ref, so a replacement made by a filter reaches the next filter
                        // and is returned to the caller.
                        filter.AfterGetElementSaveInfo(element, ref elementSaveInfo);
                    }
                    catch (Exception ex)
                    {
                        throw new SaveInfoException(string.Format("调用元素 [{0}] 的扩展 [{1}] 的 AfterGetElementSaveInfo 时出错", element, extension), ex, extension.GetType());
                    }
                }
            });
            return elementSaveInfo;
        }

        /// <summary>
        /// Each filter gets the current instance by ref and may replace it. The caller must go on
        /// with the returned instance rather than the one it passed in, as ToElement and
        /// SetElementSaveInfo do.
        /// </summary>
        public static ElementSaveInfo OnBeforeSetElementSaveInfo(Element element, IList<IExtension<Element>> extensions, ElementSaveInfo elementSaveInfo)
        {
            extensions.ForEach(extension =>
            {
                if (extension is IElementSaveInfoFilter filter)
                {
                    try
                    {
                        filter.BeforeSetElementSaveInfo(element, ref elementSaveInfo);
                    }
                    catch (Exception ex)
                    {
                        throw new SaveInfoException(string.Format("调用元素 [{0}] 的扩展 [{1}] 的 BeforeSetElementSaveInfo 时出错", element, extension), ex, extension.GetType());
                    }
                }
            });
            return elementSaveInfo;
        }

        /// <summary>
        /// Runs once the element already holds the save info. Filters receive it by value, so a
        /// filter replacing the object here changes nothing for the caller.
        /// </summary>
        public static void OnAfterSetElementSaveInfo(Element element, ElementSaveInfo elementSaveInfo)
        {
            element.Extensions.ForEach(extension =>
            {
                if (extension is IElementSaveInfoFilter filter)
                {
                    try
                    {
                        filter.AfterSetElementSaveInfo(element, elementSaveInfo);
                    }
                    catch (Exception ex)
                    {
                        throw new SaveInfoException(string.Format("调用元素 [{0}] 的扩展 [{1}] 的 AfterSetElementSaveInfo 时出错", element, extension), ex, extension.GetType());
                    }
                }
            });
        }
    }
}
