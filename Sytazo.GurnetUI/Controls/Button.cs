namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// The library's button. It takes the look of the standard button unless a style says otherwise.
/// </summary>
public class Button : System.Windows.Controls.Button
{
}
