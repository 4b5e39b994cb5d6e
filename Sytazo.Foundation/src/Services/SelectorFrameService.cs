/*
 * Rebuilds a popup bar of buttons from the registered items whenever the board's selection or
 * current slide changes, or an item is registered. Each click hands its item the selection list
 * from the latest rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Sytazo.EasiNote.Foundation.Models;
using Sytazo.Paint.Framework;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// Other modules need only this operation: adding an item, after which the bar is rebuilt at
    /// once.
    /// </summary>
    public interface ISelectorFrameService
    {
        void RegisterSelectorFrameItem(SelectorFrameBarItem item);
    }

    /// <summary>
    /// Shows the registered items whose predicate holds for the selection as a bar of buttons under the selected
    /// element (or the board, when several are selected); no bar while nothing is selected.
    /// </summary>
    public class SelectorFrameService : ISelectorFrameService
    {
        private readonly IBoardService _boardService;
        private readonly List<SelectorFrameBarItem> _items = new List<SelectorFrameBarItem>();
        private readonly StackPanel _bar = new StackPanel { Orientation = Orientation.Horizontal, Background = Brushes.White };
        private readonly Popup _popup;

        public SelectorFrameService(IBoardService boardService)
        {
            _boardService = boardService;
            // StaysOpen keeps the popup from closing on clicks outside it, so only Update opens
            // and closes it.
            _popup = new Popup { Child = _bar, Placement = PlacementMode.Bottom, StaysOpen = true };
            boardService.SelectionChanged += (s, e) => Update();
            boardService.CurrentSlideChanged += (s, e) => Update();
        }

        public void RegisterSelectorFrameItem(SelectorFrameBarItem item)
        {
            _items.Add(item);
            Update();
        }

        private void Update()
        {
            var selected = _boardService.GetReadOnlySelectedElements().ToList();
            _bar.Children.Clear();
            if (selected.Count > 0)
            {
                // A null predicate shows the item for every non-empty selection.
                foreach (var item in _items.Where(item => item.Predicate == null || item.Predicate(selected)))
                {
                    _bar.Children.Add(CreateButton(item, selected));
                }
            }
            // With one element selected, the bar is placed below it. With several, it goes below
            // the board. With none, the empty bar keeps the popup closed.
            _popup.PlacementTarget = selected.Count == 1 ? selected[0] : (UIElement)_boardService.Board;
            _popup.IsOpen = _bar.Children.Count > 0;
        }

        private static ButtonBase CreateButton(SelectorFrameBarItem item, IList<Element> selected)
        {
            var content = item.Icon is ImageSource image ? new Image { Source = image, Width = 32, Height = 32 } : item.Icon;
            ButtonBase button = item.CanCheck ? new ToggleButton { Content = content } : new Button { Content = content };
            // The captured list is a copy made by ToList, so later selection changes do not alter
            // what a click passes.
            button.Click += (s, e) => item.Click?.Invoke(new SelectorFrameBarItemClickArgs(selected));
            return button;
        }
    }
}
