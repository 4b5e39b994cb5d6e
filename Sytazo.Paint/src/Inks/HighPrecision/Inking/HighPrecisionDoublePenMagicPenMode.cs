/*
 * Picks the ink settings for a magic-pen stroke from the kind of contact that starts it, then
 * builds the stroke's dynamic ink from them. OnDeviceDown stores the choice in currentInkSetting
 * and CreateDynamicInk reads it, so the down event has to come first.
 */
using Sytazo.Paint.Framework ;
using Sytazo.Paint.Framework.Settings ;
using Sytazo.Paint.Inks.HighPrecision;
using Sytazo.Paint.Inks.HighPrecision.Inking;
using Sytazo.Paint.Settings ;
using Sytazo.Windows.Input ;
using System.Linq ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 高精度双笔书写的神奇笔模式类。
/// </summary>
public class HighPrecisionDoublePenMagicPenMode : MagicPenMode
{
    private readonly bool handleFinger ;
    private InkBoardSettings currentInkSetting ;

    public HighPrecisionDoublePenMagicPenMode ( bool handleFinger = false ) : base(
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
        var board = GetBoard() ;
        // An id of -1 skips classification and uses the board's InkBoardSettings directly.
        if ( e.Id == -1 ) {
            currentInkSetting = board.GetSettings<InkBoardSettings>() ;
            return ;
        }

        var stylusPoint  = e.GetStylusPoints().First() ;
        var doublePenInkBoardSettings = board.GetSettings<HighPrecisionDoublePenBoardSettings>() ;
        var inputType    = doublePenInkBoardSettings.GetDoublePenInputTypeByStylusPointFunc(stylusPoint) ;
        // Only ThickPen selects the separate thick-pen settings. Every other type, whether matched
        // or not, resolves to the board's InkBoardSettings.
        currentInkSetting = inputType switch
        {
            HighPrecisionDoublePenInputType.ThinPen          => board.GetSettings<InkBoardSettings>() ,
            HighPrecisionDoublePenInputType.SimulatePressure => board.GetSettings<InkBoardSettings>() ,
            HighPrecisionDoublePenInputType.Finger when handleFinger => board.GetSettings<InkBoardSettings>() ,
            HighPrecisionDoublePenInputType.ThickPen => doublePenInkBoardSettings.ThickPenSetting ,
            _                                        => board.GetSettings<InkBoardSettings>() ,
        } ;
    }

    protected override DynamicInk CreateDynamicInk() => CreateDynamicInkBySetting(currentInkSetting) ;
}
