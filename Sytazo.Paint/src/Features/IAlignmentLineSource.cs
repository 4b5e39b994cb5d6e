using System.Collections.Generic;

namespace Sytazo.Paint.Features;

/// <summary>
/// 吸附源接口，即是指被吸附的线的来源
/// </summary>
public interface IAlignmentLineSource
{
    /// <summary>
    /// 获取吸附源对齐线的集合
    /// </summary>
    /// <param name="aligner">对齐线的调用者</param>
    /// <returns></returns>
    IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
}
