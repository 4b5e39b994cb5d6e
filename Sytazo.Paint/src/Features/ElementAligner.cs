/*
 * Combines edge-based and center-based alignment over one set of static elements. Preparing builds
 * both inner aligners' line groups and caches them here. Each Align call then runs both searches
 * with the shared threshold and picks, per axis, which result wins.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features;

public class ElementAligner : PositionAligner
{
    private readonly ElementBoundsAligner elementBoundsAligner;
    private readonly ElementCenterAligner elementCenterAlignToLine;

    /// <summary>
    /// Both groups stay null until ComputeAlignmentsOverride has run, so Align must come after
    /// preparation.
    /// </summary>
    private AlignmentLineGroup elementAlignLinesArray;
    private AlignmentLineGroup centerAlignLinesArray;

    /// <summary>
    /// 初始化元素对齐工具。
    /// </summary>
    public ElementAligner()
    {
        elementBoundsAligner = new ElementBoundsAligner();
        elementCenterAlignToLine = new ElementCenterAligner();
    }

    protected override AlignmentLineGroup ComputeAlignmentsOverride(Slide slide,
        IEnumerable<Element> leftElements)
    {
        // Materialises the sequence once so both aligners see the same elements; an array also
        // satisfies the ICollection parameter of Prepair.
        var elements = leftElements as Element[] ?? leftElements.ToArray();
        // The elements go in as the static set, with an empty operating set.
        elementBoundsAligner.Prepair(slide, elements, new Element[0]);
        elementCenterAlignToLine.Prepair(slide, elements, new Element[0]);

        elementAlignLinesArray = elementBoundsAligner.AlignmentLineGroup;
        centerAlignLinesArray = elementCenterAlignToLine.AlignmentLineGroup;
        return elementAlignLinesArray;
    }

    /// <inheritdoc />
    public override AlignResult Align(Rect bounds)
    {
        var elementAlignResult = ElementBoundsAligner.Align(elementAlignLinesArray, AlignThreshold, bounds); //图形对齐结果 ( 与图形相关对齐 )
        var centerAlignResult = ElementCenterAligner.Align(centerAlignLinesArray, AlignThreshold, bounds); //中心对齐结果 ( 与中心相关对齐 )
            
        var horizontalAlignResult = elementAlignResult.Horizontal;
        var verticalAlignResult = elementAlignResult.Vertical;

        //水平对齐判断
        if ((elementAlignResult.Horizontal.IsAligned && centerAlignResult.Horizontal.IsAligned && elementAlignResult.Horizontal.AlignmentData.Count <= centerAlignResult.Horizontal.AlignmentData.Count)
            || !elementAlignResult.Horizontal.IsAligned && centerAlignResult.Horizontal.IsAligned)
        {
            horizontalAlignResult = centerAlignResult.Horizontal;
        }
        //垂直对齐判断
        if ((elementAlignResult.Vertical.IsAligned && centerAlignResult.Vertical.IsAligned && elementAlignResult.Vertical.AlignmentData.Count <= centerAlignResult.Vertical.AlignmentData.Count)
            || !elementAlignResult.Vertical.IsAligned && centerAlignResult.Vertical.IsAligned)
        {
            verticalAlignResult = centerAlignResult.Vertical;
        }

        return new AlignResult(horizontalAlignResult, verticalAlignResult);
    }
}
