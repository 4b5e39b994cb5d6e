using System.Windows.Controls;

namespace Sytazo.DordaVan.Explorer;

/// <summary>
/// The explorer's icon view: the list keeps the list box look, its items wrap, and the item container
/// style draws each file as an icon above its name.
/// </summary>
public class IconView : ViewBase
{
}
