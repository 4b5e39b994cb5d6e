using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 圆锥体保存信息
    /// </summary>
    [SaveInfoContract("Cone", Description = "圆锥体")]
    public class ConeSaveInfo : Geometry3DSaveInfo
    {
        //void
    }
}
