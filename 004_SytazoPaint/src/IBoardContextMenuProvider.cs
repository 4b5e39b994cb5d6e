/*
 * Builds a context menu for the board, either plain or for a given list of selected elements.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Sytazo.Paint
{
    public interface IBoardContextMenuProvider
    {
        ContextMenu GetContextMenu();
        ContextMenu GetContextMenu(IList<Element> selectedElements);
    }
}
