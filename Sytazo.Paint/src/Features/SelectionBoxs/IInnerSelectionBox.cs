using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs;

/// <summary>
/// A selection box drawn for an element selected inside a group.
/// </summary>
public interface IInnerSelectionBox : ISelectionBox
{
}
