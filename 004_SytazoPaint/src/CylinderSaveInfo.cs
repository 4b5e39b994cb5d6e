using Sytazo.Storage;

namespace Sytazo.Paint
{
    /// <summary>
    /// 圆柱体保存信息
    /// </summary>
    [SaveInfoContract("Cylinder", Description = "圆柱体")]
    public class CylinderSaveInfo : Geometry3DSaveInfo
    {
        //void
    }
}
