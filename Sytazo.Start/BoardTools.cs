using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Sytazo.Windows;

namespace Sytazo.Start
{
    /// <summary>
    /// What the start's toolbar utilities share: the plain context menu of the kinds that one button serves, and
    /// putting an element on the board.
    /// </summary>
    internal static class BoardTools
    {
        /// <summary>
        /// Opens a context menu at the mouse with an item per kind, labelled with the key's text in the program's
        /// language; a click runs the kind's action.
        /// </summary>
        public static void ShowMenu(IEnumerable<(string Key, Action Action)> kinds)
        {
            var menu = new ContextMenu();
            foreach (var (key, action) in kinds)
            {
                var item = new MenuItem { Header = Lang.Get(key) };
                item.Click += (s, e) => action();
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// A menu of modes: a click switches the board to the mode, made on first use and kept, as Sytazo.Paint's
        /// DefaultDesktopBoardModesProvider keeps its pen and eraser.
        /// </summary>
        public static void ShowModes(IEnumerable<(string Key, Lazy<Mode> Mode)> modes)
        {
            ShowMenu(modes.Select(mode => (mode.Key, (Action)(() => ServiceManager.BoardService.CurrentMode = mode.Mode.Value))));
        }

        /// <summary>
        /// Puts the element on the current slide, undoably and selected, for the user to move and transform.
        /// </summary>
        public static void Insert(Element element)
        {
            // The selection mode first: a mode switch clears the selection that AddElementSmartly makes.
            ServiceManager.BoardService.CurrentMode = Modes.Selector;
            ServiceManager.BoardService.AddElementSmartly(element);
        }
    }
}
