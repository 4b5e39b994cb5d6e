using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 表示橡皮擦执行完成的消息数据
/// </summary>
[PublicAPI]
public class EraseCompleteEventArgs: EraseEventArgs
{
    /// <summary>
    /// 表示当前橡皮执行的页面的ID
    /// </summary>
    public string CurrentSlideId { get; set; }

    /// <summary>
    /// 删除墨迹
    /// </summary>
    public List<Element> DeleteInks { get; set; }
    
    /// <summary>
    /// 表示新产生的墨迹
    /// </summary>
    /// <remarks>因删除墨迹导致部分被擦拭的墨迹产生变化为新的墨迹</remarks>
    public List<Element> NewInks { get; set; }
}
