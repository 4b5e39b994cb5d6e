namespace Sytazo.GurnetUI.Controls;

/// <summary>
/// The library's check box. It takes the look of the standard check box unless a style says otherwise.
/// </summary>
public class CheckBox : System.Windows.Controls.CheckBox
{
}
