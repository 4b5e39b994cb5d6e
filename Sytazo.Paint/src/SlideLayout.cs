using System;
using System.Collections.Generic;

namespace Sytazo.Paint;

/// <summary>
/// 幻灯片布局的描述
/// </summary>
public class SlideLayout
{
    /// <summary>
    /// 布局类型
    /// </summary>
    public SlideLayoutType Type { get; init; }

    /// <summary>
    /// 布局名称，由外部本地化
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// 该布局内的占位符集合
    /// </summary>
    public List<Placeholder> Placeholders { get; init; }
}
