/*
 * A soft-pen board writing mode whose live rendering is done by
 * HighPrecisionDoublePenModeDynamicRenderer. That renderer picks settings per contact type and is
 * told whether fingers draw.
 */
using Sytazo.Paint.Framework ;
using Sytazo.Paint.Framework.Settings ;
using Sytazo.Paint.Settings ;
using Sytazo.Windows.Input ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 高精度双笔书写的模式类。
/// </summary>
public class HighPrecisionDoublePenMode : SoftPenInputFromBoardWritingMode
{
    private readonly bool handleFinger ;

    public HighPrecisionDoublePenMode ( bool handleFinger = false ) : base(
        new ModeSettings
        {
            IsElementInteractionEnabled = true ,
            IsTouchCursorVisible        = false ,
        }
    )
    {
        this.handleFinger = handleFinger ;
    }

    protected override void OnDeviceDown ( ModeInputEventArgs e )
    {
        // For an id of -1, the renderer is reset to the board's current InkBoardSettings before
        // the base handles the down event.
        if ( e.Id == -1 ) {
            var settings = GetBoard().GetSettings<InkBoardSettings>() ;
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(settings) ;
        }

        base.OnDeviceDown(e) ;
    }

    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer ( InkCanvas inkCanvas )
        => new HighPrecisionDoublePenModeDynamicRenderer(inkCanvas , GetBoard() , handleFinger) ;
}
