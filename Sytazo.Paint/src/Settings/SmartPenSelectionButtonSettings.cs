using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 智能笔选择键的设置
/// </summary>
public class SmartPenSelectionButtonSettings : BoardFilterSettings
{
    /// <summary>
    /// 当前模式下能否用选择键选择，为空时总是可以
    /// </summary>
    public Predicate<Mode>? OnCanSelect { get; set; }
}
