using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 立方体保存信息
    /// </summary>
    [SaveInfoContract("Cube", Description = "立方体")]
    public class CubeSaveInfo : Geometry3DSaveInfo
    {
        //void
    }
}
