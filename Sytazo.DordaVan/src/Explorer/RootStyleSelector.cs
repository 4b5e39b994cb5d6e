/*
 * Gives RootItems with a negative GroupId, such as -5 or -10, the SystemStyle; every other
 * RootItem and any non-RootItem item gets NormalStyle.
 */
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer
{
    internal class RootStyleSelector : StyleSelector
    {
        public Style SystemStyle { get; set; }

        public Style NormalStyle { get; set; }
    
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is RootItem rootItem)
            {
                if (rootItem.GroupId < 0) return SystemStyle;
            }
            return NormalStyle;
        }
    }
}
