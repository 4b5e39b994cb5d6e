using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    /// <summary>
    /// 立体几何保存信息基类
    /// </summary>
    [SaveInfoContract("Geometry3D", Description = "立体几何")]
    public class Geometry3DSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 大小
        /// </summary>
        [SaveInfoMember("Size")]
        public Size3D Size { get; set; }

        /// <summary>
        /// 变换
        /// </summary>
        [SaveInfoMember("Transform3D")]
        public Matrix3D Transform3D { get; set; }

        /// <summary>
        /// 边缘厚度
        /// </summary>
        [SaveInfoMember("EdgeThickness")]
        public double EdgeThickness { get; set; }

        /// <summary>
        /// 边缘画刷
        /// </summary>
        [SaveInfoMember("EdgeBrush")]
        public Brush EdgeBrush { get; set; }

        /// <summary>
        /// 表面集合
        /// </summary>
        [SaveInfoMember("Surfaces")]
        public List<SurfaceSaveInfo> Surfaces { get; set; }

        /// <summary>
        /// 表面是否可见
        /// </summary>
        [SaveInfoMember("Visibilies", IsRuntime = true)]
        public IList<bool> Visibilies { get; set; }
    }

    /// <summary>
    /// 表面保存信息
    /// </summary>
    [SaveInfoContract("Surface")]
    public class SurfaceSaveInfo : SaveInfo
    {
        /// <summary>
        /// 渐变画刷
        /// </summary>
        [SaveInfoMember("Fill")]
        public Brush Fill { get; set; }
    }
}
