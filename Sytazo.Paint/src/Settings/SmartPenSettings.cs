using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings;

/// <summary>
/// 智能笔压感书写的设置
/// </summary>
public class SmartPenSettings : BoardFilterSettings
{
    /// <summary>
    /// 当前模式下能否用智能笔书写，为空时总是可以
    /// </summary>
    public Predicate<Mode>? OnCanWrite { get; set; }
}
