/*
 * Builds a TableSkin, the set of brushes, stroke thickness and font sizes that sets how a table
 * looks, for a given TableSkinType. The public lookup method compares the type against six known
 * values in turn and calls the matching private builder. Any other value falls through to the
 * plain white "none" skin. Each call creates a new TableSkin object, so callers never share one
 * skin instance.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Table {
  public static class TableSkinFactory {
    static TableSkin CreateGraySkin() {
      TableSkin gray = new TableSkin() {
        Fill1 = Brushes.White,
        Fill2 = Brushes.White,
        HeaderFill = new SolidColorBrush(Color.FromRgb(208, 210, 217)),
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(54, 60, 78)),
        HeaderForeground = new SolidColorBrush(Color.FromRgb(70, 70, 70)),
        HeaderFontSize = 28
      };
      return gray;
    }

    static TableSkin CreateBlueSkin() {
      TableSkin blue = new TableSkin() {
        Fill1 = Brushes.White,
        Fill2 = Brushes.White,
        HeaderFill = new SolidColorBrush(Color.FromRgb(54, 133, 239)),
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(0, 83, 188)),
        HeaderForeground = Brushes.White,
        HeaderFontSize = 28
      };
      return blue;
    }

    static TableSkin CreateRedSkin() {
      TableSkin red = new TableSkin() {
        Fill1 = Brushes.White,
        Fill2 = Brushes.White,
        HeaderFill = new SolidColorBrush(Color.FromRgb(249, 151, 213)),
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(190, 0, 117)),
        HeaderForeground = new SolidColorBrush(Color.FromRgb(179, 54, 95)),
        HeaderFontSize = 28
      };
      return red;
    }

    static TableSkin CreateDarkBlueSkin() {
      // Only this skin gives Fill1 a different color from Fill2, a light gray against white. The
      // dark skin sets both fills to the same gray, and every other skin leaves both white.
      TableSkin darkBlue = new TableSkin() {
        Fill1 = new SolidColorBrush(Color.FromRgb(230, 231, 235)),
        Fill2 = Brushes.White,
        HeaderFill = new SolidColorBrush(Color.FromRgb(86, 100, 175)),
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(62, 66, 89)),
        HeaderForeground = Brushes.White,
        HeaderFontSize = 28
      };
      return darkBlue;
    }

    static TableSkin CreateDarkSkin() {
      TableSkin dark = new TableSkin() {
        Fill1 = new SolidColorBrush(Color.FromRgb(195, 195, 199)),
        Fill2 = new SolidColorBrush(Color.FromRgb(195, 195, 199)),
        HeaderFill = new SolidColorBrush(Color.FromRgb(63, 63, 66)),
        StrokeThickness = 1,
        Stroke = Brushes.White,
        HeaderForeground = Brushes.White,
        HeaderFontSize = 28
      };
      return dark;
    }

    static TableSkin CreateNoneSkin() {
      // The header fill is white, the same as both cell fills. Only the gray stroke and the dark
      // header text set the header apart.
      TableSkin none = new TableSkin() {
        Fill1 = Brushes.White,
        Fill2 = Brushes.White,
        HeaderFill = Brushes.White,
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(111, 111, 115)),
        HeaderForeground = new SolidColorBrush(Color.FromRgb(70, 70, 70)),
        HeaderFontSize = 28
      };
      return none;
    }

    static TableSkin CreateDataLoaderSkin() {
      // This is the only skin that sets DoubleHeader, ColumnHeaderFontSize and CellFontSize. The
      // other skins leave those at whatever TableSkin initializes them to. Its header font is 12
      // rather than the 28 used everywhere else.
      TableSkin dataLoader = new TableSkin() {
        Fill1 = Brushes.White,
        Fill2 = Brushes.White,
        HeaderFill = Brushes.White,
        StrokeThickness = 1,
        Stroke = new SolidColorBrush(Color.FromRgb(238, 238, 238)),
        HeaderForeground = new SolidColorBrush(Color.FromRgb(70, 70, 70)),
        HeaderFontSize = 12,
        DoubleHeader = true,
        ColumnHeaderFontSize = 12,
        CellFontSize = 12
      };
      return dataLoader;
    }

    /// <summary>
    /// The lookup yields the none skin for any value that is not among the six tested. That
    /// includes an integer cast to TableSkinType that names no member.
    /// </summary>
    public static TableSkin GeTableSkinFromType(TableSkinType type) {
      if (type == TableSkinType.Gray)
        return CreateGraySkin();
      if (type == TableSkinType.Blue)
        return CreateBlueSkin();
      if (type == TableSkinType.Red)
        return CreateRedSkin();
      if (type == TableSkinType.DarkBlue)
        return CreateDarkBlueSkin();
      if (type == TableSkinType.Dark)
        return CreateDarkSkin();
      if (type == TableSkinType.DataLoader)
        return CreateDataLoaderSkin();
      return CreateNoneSkin();
    }
  }
}
