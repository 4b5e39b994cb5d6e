namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// Where a window is used: on a PC, on an interactive whiteboard (large, touch), or placed by its caller.
/// </summary>
public enum WindowScene
{
    Pc,
    Iwb,
    Custom,
}
