using Sytazo.Paint.Features.Elements.Texts;
using Sytazo.Storage;
using System.Collections.Generic;

namespace Sytazo.Paint;

/// <summary>
/// 页面布局
/// </summary>
[SaveInfoContract("SlideLayout", Description = "页面布局")]
public class SlideLayoutSaveInfo : SaveInfo
{
    /// <summary>
    /// 类型
    /// </summary>
    [SaveInfoMember("Type", IsRequired = true)]
    public SlideLayoutType Type { get; set; }

    /// <summary>
    /// 占位符
    /// </summary>
    [SaveInfoMember("Placeholders", IsRequired = true)]
    public List<TextPlaceholderSaveInfo> Placeholders { get; set; }
}
