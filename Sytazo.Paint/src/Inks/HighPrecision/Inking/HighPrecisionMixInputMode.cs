/*
 * Routes each board input to one of several child modes according to device and contact: a
 * standard double-pen writing mode, a magic-pen mode, a large-object eraser and, in smart mode, a
 * selection mode. A down event classifies the contact's first stylus point and records its device
 * id in one of four sets. Move and up events for that id go to the child tied to that set, and the
 * up removes the id. Mouse input bypasses the sets and re-chooses between the two pen modes on
 * every event from the thin-pen settings. OnSwitchOn has to run before any input, since it loads
 * the settings that classification and GetIsMagicMode read.
 */
using Sytazo.Paint.Framework ;
using Sytazo.Paint.Framework.Settings ;
using Sytazo.Paint.Inks.HighPrecision.Erasing ;
using Sytazo.Paint.Settings ;
using Sytazo.Windows.Input ;
using System.Linq ;

namespace Sytazo.Paint.Inks.HighPrecision.Inking ;

/// <summary>
/// 高精度模式下,混合输入的书写模式。
/// <para>
///     支持粗笔和细笔的不同笔迹颜色和粗细切换,支持笔和大对象擦除的互相切换。
/// </para>
/// </summary>
/// <seealso cref="HighPrecisionMixInputMode.IsSmartMode"/>
/// <seealso cref="LargeObjectOrFingerSensitiveEraserMode"/>
public class HighPrecisionMixInputMode : WritingPenMode , IEraserMode
{
    #region 笔工具

    /// <summary>
    /// Child mode for strokes whose chosen setting is a smooth pen; its ids go into
    /// hitDeviceIdRecorderOfWritingPenTypeForThin.
    /// </summary>
    private readonly HighPrecisionDoublePenMode doublePenMode ;
    /// <summary>
    /// Each proxy is used in OnSwitchOn to give one child this mode's current slide and hit-test
    /// controller.
    /// </summary>
    private readonly ModeControllerOperationProxy doublePenModeOperationProxy ;

    /// <summary>
    /// Child mode for strokes whose chosen setting is not a smooth pen; its ids go into
    /// hitDeviceIdRecorderOfWritingPenTypeForThick.
    /// </summary>
    private readonly HighPrecisionDoublePenMagicPenMode doublePenMagicPenMode ;
    private readonly ModeControllerOperationProxy doublePenMagicPenModeOperationProxy ;

    #region 橡皮擦工具

    private readonly LargeObjectOrFingerSensitiveEraserMode largeObjectOrFingerSensitiveEraserMode ;
    private readonly ModeControllerOperationProxy largeObjectOrFingerSensitiveEraserModeOperationProxy ;

    #endregion

    #region 选择工具

    /// <summary>
    /// Null in free-writing mode. Every use is guarded by a null check, or by the selection id set,
    /// which only fills when a selection mode exists.
    /// </summary>
    private readonly Mode                    selectionMode ;
    private readonly ModeControllerOperationProxy selectionModeOperationProxy ;

    #endregion

    /// <summary>
    /// Both are loaded in OnSwitchOn, and OnSwitchOff clears only doublePenInkBoardSettings.
    /// Classification and GetIsMagicMode therefore need the mode to be switched on.
    /// </summary>
    private InkBoardSettings                inkBoardSettings ;
    private HighPrecisionDoublePenBoardSettings doublePenInkBoardSettings ;

    /// <summary>
    /// 获取一个值表示是否为智能模式。
    /// <para><c>true</c> 智能模式，在此模式下可用手指选择元素。 </para>
    /// <para><c>false</c> 自由书写模式，在此模式下手指也可使用笔墨书写。  </para>
    /// </summary>
    public bool IsSmartMode { get ; }

    #endregion

    #region 不同笔擦交互类型状态
    
    /// <summary>
    /// 混合输入的交互状态集合，记录发起交互的书写触控笔类型是否是大对象擦除类型。
    /// </summary>
    private readonly System.Collections.Generic.HashSet<int> hitDeviceIdRecorderOfLargeEraserType = [ ] ;
    
    /// <summary>
    /// 混合输入的交互状态集合，记录发起交互的书写触控笔类型是 选择类型（书写手指）
    /// </summary>
    private readonly System.Collections.Generic.HashSet<int> hitDeviceIdRecorderOfSelectionType = [ ];
    
    /// <summary>
    /// 混合输入的交互状态集合，记录发起交互的书写触控笔由 普通墨迹笔 处理。
    /// </summary>
    private readonly System.Collections.Generic.HashSet<int> hitDeviceIdRecorderOfWritingPenTypeForThin = [ ];
    
    /// <summary>
    /// 混合输入的交互状态集合，记录发起交互的书写触控笔由 魔法笔 处理。
    /// </summary>
    private readonly System.Collections.Generic.HashSet<int> hitDeviceIdRecorderOfWritingPenTypeForThick = [ ];
    #endregion
    
    public HighPrecisionMixInputMode ( Mode selectionMode ) : base(
        new ModeSettings
        {
            IsElementInteractionEnabled = selectionMode != null ,
            IsTouchCursorVisible        = false ,
        }
    )
    {
        // With a selection mode (smart mode), fingers go to selection, so the pen modes are built
        // with handleFinger false and the eraser with true. Without one, the pen modes draw with
        // fingers and the eraser gets false. Element interaction is enabled only in the first
        // case.
        if ( selectionMode is not null ) {
            this.selectionMode = selectionMode ;
            selectionModeOperationProxy = new ModeControllerOperationProxy(selectionMode) ;

            doublePenMode         = new HighPrecisionDoublePenMode(handleFinger: false) ;
            doublePenModeOperationProxy = new ModeControllerOperationProxy(doublePenMode) ;

            doublePenMagicPenMode         = new HighPrecisionDoublePenMagicPenMode(handleFinger: false) ;
            doublePenMagicPenModeOperationProxy = new ModeControllerOperationProxy(doublePenMagicPenMode) ;

            largeObjectOrFingerSensitiveEraserMode = new LargeObjectOrFingerSensitiveEraserMode(true) ;
            largeObjectOrFingerSensitiveEraserModeOperationProxy =
                new ModeControllerOperationProxy(largeObjectOrFingerSensitiveEraserMode) ;

            IsSmartMode = true ;
        }
        else {
            doublePenMode         = new HighPrecisionDoublePenMode(true) ;
            doublePenModeOperationProxy = new ModeControllerOperationProxy(doublePenMode) ;

            doublePenMagicPenMode         = new HighPrecisionDoublePenMagicPenMode(handleFinger: true) ;
            doublePenMagicPenModeOperationProxy = new ModeControllerOperationProxy(doublePenMagicPenMode) ;

            largeObjectOrFingerSensitiveEraserMode = new LargeObjectOrFingerSensitiveEraserMode(false) ;
            largeObjectOrFingerSensitiveEraserModeOperationProxy =
                new ModeControllerOperationProxy(largeObjectOrFingerSensitiveEraserMode) ;
        }
    }

    /// <summary>
    /// 确定模式工具类型,true 是魔法笔,false 是墨迹笔。
    /// </summary>
    /// <param name="isThinPen">
    ///     <c>true</c> 表示当前为细笔, <c>false</c> 表示当前为粗笔。
    /// </param>
    public bool GetIsMagicMode ( bool isThinPen )
    {
        // Magic means any ink type other than SmoothPen. The thin-pen choice reads
        // InkBoardSettings and the thick-pen choice reads ThickPenSetting.
        if ( isThinPen ) {
            return inkBoardSettings.InkType is not InkType.SmoothPen ;
        }

        return doublePenInkBoardSettings.ThickPenSetting.InkType is not InkType.SmoothPen ;
    }

    #region 不同模式交互类型的处理转发逻辑
  
    protected override void OnDeviceDown ( ModeInputEventArgs e )
    {
        // Every new contact first clears the slide's selection, before any routing.
        CurrentSlide.Unselect() ;
        // Mouse presses record no id. Move and up evaluate GetIsMagicMode(true) again on each
        // event.
        if ( e.Type is DeviceType.Mouse ) {
            if ( GetIsMagicMode(true) ) {
                doublePenMagicPenMode.RaiseDeviceDown(e) ;
            }
            else {
                doublePenMode.RaiseDeviceDown(e) ;
            }
        }
        else {
            var stylusPoint = e.GetStylusPoints().First() ;
            var type        = doublePenInkBoardSettings.GetDoublePenInputTypeByStylusPointFunc(stylusPoint) ;
            // Case order decides routing. LargeObject always erases, and a finger goes to
            // selection whenever a selection mode exists; only otherwise does it fall through to
            // the pen cases. Input types with no matching case record nothing, so later moves and
            // the up for that id are ignored.
            switch ( type ) {
                case HighPrecisionDoublePenInputType.LargeObject :
                    // DoWithFinally records the id even if the child throws, so the matching move
                    // and up events still reach that child.
                    DoWithFinally(
                        () => { largeObjectOrFingerSensitiveEraserMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfLargeEraserType.Add(e.Id) ; }
                    ) ;
                    break ;
                case HighPrecisionDoublePenInputType.Finger
                    when selectionMode is not null :
                    DoWithFinally(      
                        () => { selectionMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfSelectionType.Add(e.Id) ; }
                    ) ;
                    break ;
                // Thin pen, simulated pressure and an unclaimed finger follow the thin-pen ink
                // type. The magic check comes first, so the unguarded case below only sees
                // smooth-pen settings; for example, a finger in free mode with non-smooth thin
                // settings goes to the magic pen.
                case HighPrecisionDoublePenInputType.ThinPen
                    when GetIsMagicMode(true) :
                case HighPrecisionDoublePenInputType.SimulatePressure
                    when GetIsMagicMode(true) :
                case HighPrecisionDoublePenInputType.Finger
                    when GetIsMagicMode(true) :
                    DoWithFinally(
                        () => { doublePenMagicPenMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfWritingPenTypeForThick.Add(e.Id) ; } ) ;
                    break ;
                case HighPrecisionDoublePenInputType.ThinPen or
                    HighPrecisionDoublePenInputType.SimulatePressure or
                    HighPrecisionDoublePenInputType.Finger :
                    DoWithFinally(
                        () => { doublePenMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfWritingPenTypeForThin.Add(e.Id) ; }
                    ) ;
                    break ;
                // Thick pen follows ThickPenSetting's ink type instead of the thin-pen one.
                case HighPrecisionDoublePenInputType.ThickPen
                    when GetIsMagicMode(false) :
                    DoWithFinally(
                        () => { doublePenMagicPenMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfWritingPenTypeForThick.Add(e.Id) ; } ) ;
                    break ;
                case HighPrecisionDoublePenInputType.ThickPen :
                    DoWithFinally(
                        () => { doublePenMode.RaiseDeviceDown(e) ; } ,
                        () => { hitDeviceIdRecorderOfWritingPenTypeForThin.Add(e.Id) ; }
                    ) ;
                    break ;
            }
        }

        // The base handler runs after routing for every down, whether or not a child took it.
        base.OnDeviceDown(e) ;
    }

    protected override void OnDeviceMove ( ModeInputEventArgs e )
    {
        if ( e.Type is DeviceType.Mouse ) {
            if ( GetIsMagicMode(true) ) {
                doublePenMagicPenMode.RaiseDeviceMove(e) ;
            }
            else {
                doublePenMode.RaiseDeviceMove(e) ;
            }
        }
        else {
            // The sets are checked in a fixed order, and the first set containing the id decides
            // the child.
            if ( hitDeviceIdRecorderOfSelectionType.Contains(e.Id) ) {
                selectionMode.RaiseDeviceMove(e) ;
            }
            else if ( hitDeviceIdRecorderOfLargeEraserType.Contains(e.Id) ) {
                largeObjectOrFingerSensitiveEraserMode.RaiseDeviceMove(e) ;
            }
            else if ( hitDeviceIdRecorderOfWritingPenTypeForThin.Contains(e.Id) ) {
                doublePenMode.RaiseDeviceMove(e) ;
            }
            else if ( hitDeviceIdRecorderOfWritingPenTypeForThick.Contains(e.Id) ) {
                doublePenMagicPenMode.RaiseDeviceMove(e) ;
            }
        }

        base.OnDeviceMove(e) ;
    }

    protected override void OnDeviceUp ( ModeInputEventArgs e )
    {
        if ( e.Type is DeviceType.Mouse ) {
            if ( GetIsMagicMode(true) ) {
                doublePenMagicPenMode.RaiseDeviceUp(e) ;
            }
            else {
                doublePenMode.RaiseDeviceUp(e) ;
            }
        }
        else if ( hitDeviceIdRecorderOfSelectionType.Contains(e.Id) ) {
            // The id is removed in a finally block, so a child that throws cannot leave the id
            // routed to it.
            DoWithFinally(
                () => { selectionMode.RaiseDeviceUp(e) ; } , 
                () => { hitDeviceIdRecorderOfSelectionType.Remove(e.Id) ; }
            ) ;
        }
        else if ( hitDeviceIdRecorderOfLargeEraserType.Contains(e.Id) ) {
            DoWithFinally(
                () => { largeObjectOrFingerSensitiveEraserMode.RaiseDeviceUp(e) ; } ,
                () => { hitDeviceIdRecorderOfLargeEraserType.Remove(e.Id) ; }
            ) ;
        }
        else if ( hitDeviceIdRecorderOfWritingPenTypeForThin.Contains(e.Id) ) {
            DoWithFinally(
                () => { doublePenMode.RaiseDeviceUp(e) ; } ,
                () => { hitDeviceIdRecorderOfWritingPenTypeForThin.Remove(e.Id) ; }
            ) ;
        }
        else if ( hitDeviceIdRecorderOfWritingPenTypeForThick.Contains(e.Id) ) {
            DoWithFinally(
                () => { doublePenMagicPenMode.RaiseDeviceUp(e) ; } , 
                () => { hitDeviceIdRecorderOfWritingPenTypeForThick.Remove(e.Id) ; }
            ) ;
        }
        
        base.OnDeviceUp(e) ;
    }

    protected override void OnSwitchOn ()
    {
        // The base runs first and the settings are loaded next. Each child then gets the current
        // slide and hit-test controller through its proxy before its own SwitchOn.
        base.OnSwitchOn() ;
        doublePenInkBoardSettings = GetBoard().GetSettings<HighPrecisionDoublePenBoardSettings>() ;
        inkBoardSettings          = GetBoard().GetSettings<InkBoardSettings>() ;

        doublePenModeOperationProxy.SetCurrentSlide(CurrentSlide) ;
        doublePenModeOperationProxy.SetHitTestController(HitTestController) ;
        doublePenMode.SwitchOn() ;

        largeObjectOrFingerSensitiveEraserModeOperationProxy.SetCurrentSlide(CurrentSlide) ;
        largeObjectOrFingerSensitiveEraserModeOperationProxy.SetHitTestController(HitTestController) ;
        largeObjectOrFingerSensitiveEraserMode.SwitchOn() ;

        doublePenMagicPenModeOperationProxy.SetCurrentSlide(CurrentSlide) ;
        doublePenMagicPenModeOperationProxy.SetHitTestController(HitTestController) ;
        doublePenMagicPenMode.SwitchOn() ;

        //智能模式下，手指交互触发选择交互
        if ( selectionMode is not null ) {
            selectionModeOperationProxy.SetCurrentSlide(CurrentSlide) ;
            selectionModeOperationProxy.SetHitTestController(HitTestController) ;
            selectionMode.SwitchOn() ;
        }
    }

    protected override void OnSwitchOff ()
    {
        base.OnSwitchOff() ;
        doublePenInkBoardSettings = null ;

        // Clearing the sets drops contacts still down at switch-off, so their later moves and ups
        // are not routed to any child.
        hitDeviceIdRecorderOfLargeEraserType.Clear() ;
        hitDeviceIdRecorderOfSelectionType.Clear() ;
        hitDeviceIdRecorderOfWritingPenTypeForThin.Clear() ;
        hitDeviceIdRecorderOfWritingPenTypeForThick.Clear() ;

        doublePenMode.SwitchOff() ;
        largeObjectOrFingerSensitiveEraserMode.SwitchOff() ;
        doublePenMagicPenMode.SwitchOff() ;
        // Null-conditional because free-writing mode has no selection mode.
        selectionMode?.SwitchOff() ;
    }
    
    #endregion
    
    /// <summary>
    /// 执行指定动作 <paramref name="action"/>，并在之后执行最终操作 <paramref name="finallyAction"/>，即使在
    /// <paramref name="action"/>中引发了异常，最终操作依然会执行。
    /// </summary>
    /// <param name="action">指定方法动作</param>
    /// <param name="finallyAction">最终操作</param>
    private void DoWithFinally ( System.Action action , System.Action finallyAction )
    {
        try {
            action() ;
        } finally {
            finallyAction() ;
        }
    }
}
