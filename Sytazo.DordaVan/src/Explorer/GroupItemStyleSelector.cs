/*
 * Returns NormalStyle on the first SelectStyle call and LastStyle on every later call; the flag is
 * never reset and the item itself is ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer
{
    internal class GroupItemStyleSelector : StyleSelector
    {
        private bool _isFirst;

        public Style NormalStyle { get; set; }

        public Style LastStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (_isFirst)
            {
                return LastStyle;
            }
            _isFirst = true;
            return NormalStyle;
        }
    }
}
