using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Sytazo.DordaVan.Services.Windows;

/// <summary>
/// Placements for popups whose <see cref="Popup.Placement"/> is <see cref="PlacementMode.Custom"/>.
/// </summary>
public static class PopupPlacement
{
    /// <summary>
    /// Under the placement target, its left edge at the target's left edge, moved by the offsets (in
    /// device-independent units; the callback works in device pixels, so they are scaled by the popup's DPI).
    /// </summary>
    public static CustomPopupPlacementCallback BottomLeft(Popup popup, double horizontalOffset, double verticalOffset)
    {
        return (popupSize, targetSize, offset) =>
        {
            var dpi = VisualTreeHelper.GetDpi(popup);
            var point = new Point(horizontalOffset * dpi.DpiScaleX, targetSize.Height + verticalOffset * dpi.DpiScaleY);
            return new[] { new CustomPopupPlacement(point, PopupPrimaryAxis.Horizontal) };
        };
    }
}
