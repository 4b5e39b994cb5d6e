/*
 * Describes a drawn Element to UI Automation clients as a group, giving it a name, a localized
 * type name and an on-screen rectangle. The name comes from Element.Name and otherwise from the
 * text of the element's first text editor. The localized type comes from a resolver kept in a
 * static field that is read on each query, so registering one affects every peer, existing or new.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Sytazo.Paint.Framework.Controls.Texts;

namespace Sytazo.Paint.Framework.Automation.Peers
{
    public class ElementAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Replaces any earlier resolver; passing null makes the localized control type fall back
        /// to the plain type name again.
        /// </summary>
        public static void RegisterLocalizedControlTypeNameResolver(Func<string, string> resolver)
        {
            _resolver = resolver;
        }

        private static Func<string, string> _resolver;

        public ElementAutomationPeer(Element owner) : base(owner)
        {

        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            var element = (Element)Owner;
            var name = element.Name;
            if (!string.IsNullOrEmpty(name))
                return name;
            // Reached only when Name is null or empty; a null from the text lookup becomes an
            // empty string, so clients never receive null.
            return TryGetInnerText(element) ?? string.Empty;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Group;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            var type = Owner.GetType().Name;
            // With no resolver, or a resolver that returns null, the CLR type name is reported
            // unchanged.
            return _resolver?.Invoke(type) ?? type;
        }

        protected override Rect GetBoundingRectangleCore()
        {
            var element = (Element) Owner;
            if (element.Parent is FrameworkElement container)
            {
                // Each corner is mapped to the screen separately and the points are unioned, so a
                // transformed container still gives an axis-aligned box covering all four;
                // starting from Rect.Empty makes the first union take that point as the box.
                var rect = element.Outline.GetExternalBounds(true);
                var bounds = Rect.Empty;
                bounds.Union(container.PointToScreen(rect.TopLeft));
                bounds.Union(container.PointToScreen(rect.TopRight));
                bounds.Union(container.PointToScreen(rect.BottomRight));
                bounds.Union(container.PointToScreen(rect.BottomLeft));
                return bounds;
            }

            // Without a FrameworkElement parent there is no container to map through, so the
            // framework's own bounds are used.
            return base.GetBoundingRectangleCore();
        }

        private static string TryGetInnerText(Element element)
        {
            if (element is ICustomPaintTextEditor custom)
            {
                var editor = custom.GetContainsTextEditors().FirstOrDefault();
                if (editor != null)
                {
                    // Reading the editor's text may throw; the exception becomes an empty name
                    // instead of reaching the automation client.
                    try
                    {
                        return editor.Text;
                    }
                    catch (Exception)
                    {
                        return string.Empty;
                    }
                }
            }

            // Null means no text editor was found, which the caller tells apart from an editor
            // with empty text.
            return null;
        }
    }
}
