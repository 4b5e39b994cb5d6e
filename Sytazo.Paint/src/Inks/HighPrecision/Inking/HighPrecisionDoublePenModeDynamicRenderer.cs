/*
 * Live-renders soft-pen strokes through the stylus plug-in callbacks, filtering contacts by the
 * double-pen input type of their first point. A down event chooses settings, and only smooth-pen
 * settings start a stroke; the device id is then recorded. Move and up events are forwarded only
 * for recorded ids, and an up removes the id.
 */
using Sytazo.Paint.Framework ;
using Sytazo.Paint.Framework.Settings ;
using Sytazo.Paint.Settings ;
using System.Linq ;
using System.Windows.Input.StylusPlugIns ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

internal class HighPrecisionDoublePenModeDynamicRenderer : SoftPenInputFromBoardDynamicRenderer
{
    private readonly InkBoardSettings                           inkBoardSettings ;
    private readonly HighPrecisionDoublePenBoardSettings        doublePenInkBoardSettings ;
    private readonly bool                                       handleFinger ;
    /// <summary>
    /// Holds the ids whose down event was accepted. An id never added here gets no move or up
    /// forwarding.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<int> relevantStylusDeviceIds = [ ] ;

    public HighPrecisionDoublePenModeDynamicRenderer ( InkCanvas inkCanvas , Board board ,
        bool                                                handleFinger ) : base(inkCanvas)
    {
        // Both settings objects are read once here, so the renderer keeps using the instances the
        // board held at construction.
        inkBoardSettings          = board.GetSettings<InkBoardSettings>() ;
        doublePenInkBoardSettings = board.GetSettings<HighPrecisionDoublePenBoardSettings>() ;
        this.handleFinger         = handleFinger ;
    }

    protected override void OnStylusDown ( RawStylusInput rawStylusInput )
    {
        var stylusPoint = rawStylusInput.GetStylusPoints().First() ;
        var inputType   = doublePenInkBoardSettings.GetDoublePenInputTypeByStylusPointFunc(stylusPoint) ;
        // LargeObject, and Finger when handleFinger is false, map to null, and the contact is
        // ignored.
        var settings    = inputType switch
        {
            HighPrecisionDoublePenInputType.ThinPen          => inkBoardSettings ,
            HighPrecisionDoublePenInputType.SimulatePressure => inkBoardSettings ,
            HighPrecisionDoublePenInputType.Finger when handleFinger => inkBoardSettings ,
            HighPrecisionDoublePenInputType.ThickPen => doublePenInkBoardSettings.ThickPenSetting ,
            _                                        => null ,
        } ;
        // Settings whose ink type is not SmoothPen are ignored as well. The renderer's settings
        // are replaced only when colour or thickness differs, for example when a thick-pen contact
        // follows a thin-pen one.
        if ( settings is { InkType : InkType.SmoothPen } ) {
            if ( InkBoardSettings.InkColor != settings.InkColor || InkBoardSettings.InkThickness != settings.InkThickness ) {
                UpdateInkBoardSettings(settings) ;
            }

            relevantStylusDeviceIds.Add(rawStylusInput.StylusDeviceId) ;
            base.OnStylusDown(rawStylusInput) ;
        }
    }

    protected override void OnStylusMove ( RawStylusInput rawStylusInput )
    {
        if ( relevantStylusDeviceIds.Contains(rawStylusInput.StylusDeviceId) ) {
            var stylusPoint = rawStylusInput.GetStylusPoints().First() ;
            // Each move is classified again. A packet whose first point now reads as LargeObject,
            // or as an unhandled finger, is dropped, but the id stays recorded.
            var inputType   = doublePenInkBoardSettings.GetDoublePenInputTypeByStylusPointFunc(stylusPoint) ;
            switch ( inputType ) {
                case HighPrecisionDoublePenInputType.ThinPen :
                case HighPrecisionDoublePenInputType.SimulatePressure :
                case HighPrecisionDoublePenInputType.Finger when handleFinger :
                case HighPrecisionDoublePenInputType.ThickPen :
                    base.OnStylusMove(rawStylusInput) ;
                    break ;
            }
        }
    }

    protected override void OnStylusUp ( RawStylusInput rawStylusInput )
    {
        if ( relevantStylusDeviceIds.Contains(rawStylusInput.StylusDeviceId) ) {
            relevantStylusDeviceIds.Remove(rawStylusInput.StylusDeviceId) ;
            base.OnStylusUp(rawStylusInput) ;
        }
    }
}
