namespace Sytazo.Paint.Features.Controls;

/// <summary>
/// Marks a control that handles touch manipulation itself.
/// </summary>
public interface ISupportManipulationControl
{
}
