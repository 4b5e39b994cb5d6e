/*
 * Builds context-menu entries for the text editor: one helper deep-copies a menu item tree, one
 * returns the hyperlink entries that fit a text area, and one appends clipboard entries to a
 * context menu. Each entry appears only when its check passes, either a HyperlinkHelper test on
 * the text area or a flag in the current feature set. Each new entry gets the caller's style and a
 * localized header. The helpers share no state, so they can be called in any order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Windows.Input;
using Sytazo.Windows.Localization;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
    internal static class MenuItemExtension
    {
        /// <summary>
        /// Builds a new tree rather than reusing the source item, carrying over only Command,
        /// Header, Style and InputGestureText at every level; any other property is left at its
        /// default on the copy.
        /// </summary>
        internal static MenuItem Clone(this MenuItem menuItem)
        {
            MenuItem menuItem2 = new MenuItem
            {
                Command = menuItem.Command,
                Header = menuItem.Header,
                Style = menuItem.Style,
                InputGestureText = menuItem.InputGestureText
            };
            // Each child must be a MenuItem, because the foreach casts every entry in Items to
            // MenuItem.
            foreach (MenuItem menuItem3 in menuItem.Items)
            {
                menuItem2.Items.Add(menuItem3.Clone());
            }
            return menuItem2;
        }
        /// <summary>
        /// Returns a new list holding zero to four entries in the order add, edit, remove, open; it
        /// is empty when none of the checks pass.
        /// </summary>
        internal static List<MenuItem> GetHyperlinkMenuItem(this TextArea textArea, Style menuItemStyle)
        {
            List<MenuItem> allMenu = new List<MenuItem>();
            if (HyperlinkHelper.CanAddHyperlink(textArea))
            {
                allMenu.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.AddHyperlink"),
                    Style = menuItemStyle,
                    Command = new DelegateCommand(textArea.OnHyperlinkAdded),
                    InputGestureText = "Ctrl+K",
                });
            }
            if (HyperlinkHelper.CanEditHyperlink(textArea))
            {
                allMenu.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.EditHyperlink"),
                    Style = menuItemStyle,
                    Command = new DelegateCommand(textArea.OnHyperlinkEdited),
                    InputGestureText = "Ctrl+K"
                });
            }
            if (HyperlinkHelper.CanRemoveHyperlink(textArea))
            {
                allMenu.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.RemoveHyperlink"),
                    Command = SetFormatCommands.RemoveHyperlinkCommand,
                    Style = menuItemStyle
                });
            }
            // Open needs two conditions: the helper check and the context-menu open-hyperlink flag
            // in the current feature set.
            if (HyperlinkHelper.CanRaiseHyperlink(textArea) && textArea.DocumentManager.CurrentFeature.HasFeature(Features.ContextMenuOpenHyperlinkReadOnlyFeature))
            {
                allMenu.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.OpenHyperlink"),
                    Command = SetFormatCommands.RaiseHyperlinkCommand,
                    Style = menuItemStyle
                });
            }
            return allMenu;
        }

        /// <summary>
        /// Appends Copy, Paste, then Cut after whatever items the menu already holds, and clears
        /// nothing.
        /// </summary>
        internal static void AddNormalMenuItem(this ContextMenu textContextMenu, Document.Feature currentFeature, Style menuItemStyle)
        {
            if (currentFeature.HasFeature(Features.CopyReadOnlyFeature))
            {
                textContextMenu.Items.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.Copy"),
                    Command = ApplicationCommands.Copy,
                    Style = menuItemStyle,
                    InputGestureText = "Ctrl+C"
                });
            }
            if (currentFeature.HasFeature(Features.PasteReadOnlyFeature))
            {
                textContextMenu.Items.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.Paste"),
                    Command = ApplicationCommands.Paste,
                    Style = menuItemStyle,
                    InputGestureText = "Ctrl+V"
                });
            }
            if (currentFeature.HasFeature(Features.CutReadOnlyFeature))
            {
                textContextMenu.Items.Add(new MenuItem
                {
                    Header = Lang.Get("Lang.TextEditor.Cut"),
                    Command = ApplicationCommands.Cut,
                    Style = menuItemStyle,
                    InputGestureText = "Ctrl+X"
                });
            }
        }
    }
}
