using System.Windows;
using System.Windows.Controls.Primitives;
using Sytazo.DordaVan.Controls;

namespace Sytazo.DordaVan.Helper;

/// <summary>
/// Which side of its target a popup opens on, and how it lines up along that side: the first word is the
/// side, the second the edge (or centre) the popup lines up with.
/// </summary>
public enum AlignType
{
    LeftTop,
    LeftCenter,
    LeftBottom,
    RightTop,
    RightCenter,
    RightBottom,
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight,
}

/// <summary>
/// How <see cref="PopupHelper"/> places an arrow popup: its alignment, an extra offset along the side, and
/// whether it flips and shifts to stay on the screen.
/// </summary>
public class PopupOptimization
{
    public AlignType? AlignType { get; set; }

    public double RelativeOffset { get; set; }

    public bool IsSmartlyAdjust { get; set; }
}

/// <summary>
/// The placement a popup had when it was first set up, which later adjustments start from.
/// </summary>
public class ArrowPopupData
{
    public double HorizontalOffset { get; set; }

    public double VerticalOffset { get; set; }

    public double ArrowRelativeOffset { get; set; }

    public PlacementMode Placement { get; set; }

    public ArrowOriention Oriention { get; set; }

    /// <summary>
    /// Device size over layout size of the popup's child.
    /// </summary>
    public Vector ChildRatio { get; set; }
}
