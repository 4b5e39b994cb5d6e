/*
 * Adds the eraser gesture filter and the smart pen selection-button and pressure filters to each
 * board; the parameterless initializer does nothing.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Hardware.SmartPen;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 墨迹的初始化器。
/// </summary>
public class Initializer : IPaintInitializer
{
    void IPaintInitializer.Initialize()
    {
    }

    void IPaintInitializer.Initialize(Board board)
    {
        board.AddFilter(new EraserGestureFilter());
        board.AddFilter(new SmartPenSelectionButtonFilter());
        board.AddFilter(new SmartPenPressureFilter());
    }
}
