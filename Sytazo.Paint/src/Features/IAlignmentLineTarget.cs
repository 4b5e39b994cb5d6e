/*
 * Lets an alignment check target return its own alignment lines to the aligner that asks for them.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Features.SelectionBoxs;
namespace Sytazo.Paint.Features;

public interface IAlignmentLineTarget
{
    /// <summary>
    /// 获取对齐线检测目标的对齐线集合
    /// </summary>
    /// <param name="aligner"></param>
    /// <returns></returns>
    IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
}
