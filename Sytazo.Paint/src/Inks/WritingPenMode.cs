using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 书写模式。
/// </summary>
public abstract class WritingPenMode : Mode, IPenMode
{
    /// <summary>
    /// 实例化 <see cref="WritingPenMode"/>。
    /// </summary>
    protected WritingPenMode() : base(new ModeSettings()
    {
        // 书写模式下不能让画板内容响应鼠标
        IsElementInteractionEnabled = false,
        // 书写模式下隐藏触点光标
        IsTouchCursorVisible = false
    })
    {
    }

    /// <summary>
    /// 用指定的模式设置实例化 <see cref="WritingPenMode"/>。
    /// </summary>
    /// <param name="modeSettings"></param>
    protected WritingPenMode(ModeSettings modeSettings) : base(modeSettings)
    {
    }
}
