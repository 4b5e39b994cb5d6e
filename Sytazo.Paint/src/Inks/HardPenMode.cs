/*
 * Creates the hard-pen dynamic ink from the slide's InkBoardSettings, with curve fitting turned
 * off. When the stroke ends, it converts that ink into a static element, adds the element to the
 * current slide and records an add operation for it.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Enumerable = System.Linq.Enumerable;
using String = System.String;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 硬笔模式
/// </summary>
public class HardPenMode : PenMode
{
    /// <summary>
    /// 添加笔迹到幻灯片中
    /// </summary>
    /// <param name="dynamicInk">动态笔迹兑现</param>
    protected internal override void AddInkIntoSlide(DynamicInk dynamicInk)
    {
        var staticInk = dynamicInk.AsStatic();
        // The dynamic ink's id is copied only when it contains non-whitespace text. Otherwise the
        // element keeps whatever id AsStatic gave it.
        if (!String.IsNullOrWhiteSpace(dynamicInk.InkId))
            ((IIdDefinition)staticInk).SetId(dynamicInk.InkId);

        CurrentSlide.Add(staticInk);

        // The add operation is recorded after the element is already on the slide.
        InsertAddingOperation(staticInk);
    }

    /// <summary>
    /// 新建一个动态笔迹
    /// </summary>
    protected override DynamicInk CreateDynamicInk()
    {
        var inkBoardSettings = CurrentSlide.GetSettings<InkBoardSettings>();
        // FitToCurve is set to false on the created ink's DrawingAttributes, so WPF joins the
        // points with straight segments instead of fitting Bezier curves.
        return new HardPenDynamicInk(CurrentSlide, inkBoardSettings)
            {
                DrawingAttributes = { FitToCurve = false }
            };
    }
}
