/*
 * Lets a custom context-menu builder be attached to any element through an inherited attached
 * property. Subclasses implement BuildContextMenu to create the menu for a given TextArea.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Editing;

namespace Sytazo.Windows.TextEditorPlus.Core.TextMenu
{
    /// <summary>
    /// Text 的右键菜单
    /// </summary>
    public abstract class TextContextMenuProvider
    {
        /// <summary>
        /// The Inherits option means a provider set on a container is seen by every descendant that
        /// has no value of its own. The default is null.
        /// </summary>
        public static readonly DependencyProperty CustomTextContextMenuProviderProperty =
            DependencyProperty.RegisterAttached(
                "CustomTextContextMenuProvider",
                typeof(TextContextMenuProvider),
                typeof(TextContextMenuProvider),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.Inherits
                )
            );

        public static void SetCustomTextContextMenu(DependencyObject element, TextContextMenuProvider value)
        {
            element.SetValue(CustomTextContextMenuProviderProperty, value);
        }

        public static TextContextMenuProvider GetCustomTextContextMenu(DependencyObject element)
        {
            // Returns null when no provider is set on the element or inherited from its ancestors.
            return (TextContextMenuProvider)element.GetValue(CustomTextContextMenuProviderProperty);
        }

        /// <summary>
        /// 构造生成 ContextMenu
        /// </summary>
        /// <param name="textArea">被构造 ContextMenu 的 <see cref="TextArea"/></param>
        public abstract System.Windows.Controls.ContextMenu BuildContextMenu(TextArea textArea);
    }
}
