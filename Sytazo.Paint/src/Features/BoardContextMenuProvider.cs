/*
 * Default context-menu provider, plus the attached property that every provider lookup reads and
 * writes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 板书右键菜单内容提供器
    /// </summary>
    public class BoardContextMenuProvider : IBoardContextMenuProvider
    {
        /// <summary>
        /// The default value is null, which the extension getters treat as "not set". The Inherits
        /// flag lets a value set on a board be seen by elements beneath it that have no value of
        /// their own.
        /// </summary>
        internal static readonly DependencyProperty ContextMenuProviderProperty =
            DependencyProperty.RegisterAttached("ContextMenuProvider", typeof(IBoardContextMenuProvider),
                typeof(BoardContextMenuProvider), new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Unlike the public extensions, these accessors do no null checks and create no default.
        /// </summary>
        internal static void SetContextMenuProvider(DependencyObject element, IBoardContextMenuProvider value)
        {
            element.SetValue(ContextMenuProviderProperty, value);
        }

        internal static IBoardContextMenuProvider GetContextMenuProvider(DependencyObject element)
        {
            return (IBoardContextMenuProvider) element.GetValue(ContextMenuProviderProperty);
        }

        ContextMenu IBoardContextMenuProvider.GetContextMenu()
        {
            return default;
        }

        ContextMenu IBoardContextMenuProvider.GetContextMenu(IList<Element> selectedElements)
        {
            return default;
        }
    }
}
