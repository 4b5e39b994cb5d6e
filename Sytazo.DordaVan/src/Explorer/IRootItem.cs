/*
 * Describes one top-level location entry: its name, two icon geometries, normal and highlight
 * brushes, a group id, a RootType, and a command held in Execute.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.DordaVan.Explorer
{
    public interface IRootItem
    {
        string Name { get; set; }

        Geometry Icon { get; set; }

        Geometry DisplayIcon { get; set; }

        SolidColorBrush NormalBrush { get; set; }

        SolidColorBrush HighlightBrush { get; set; }

        int GroupId { get; set; }

        RootType Type { get; set; }

        ICommand Execute { get; set; }
    }
}
