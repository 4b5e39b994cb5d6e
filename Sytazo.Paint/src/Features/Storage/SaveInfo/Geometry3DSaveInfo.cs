using System.Collections.Generic;

using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

using Size3D = Sytazo.Storage.Standard.Size3D;
using TimeSpan = Sytazo.Storage.Standard.TimeSpan;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 立体几何的存储实体类。
    /// </summary>
    [SaveInfoContract("Geometry3D", Description = "立体几何")]
    public class Geometry3DSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 获取或设置展开类型，0表示不展开。
        /// </summary>
        [SaveInfoMember("ExpandType", Description = "展开类型，0表示不展开")]
        public int ExpandType { get; set; }

        /// <summary>
        /// 获取或设置展开动画时间。
        /// </summary>
        [SaveInfoMember("ExpandDuration", Description = "展开动画时间")]
        public TimeSpan ExpandDuration { get; set; }

        /// <summary>
        /// 获取或设置展开状态下的视口。
        /// </summary>
        [SaveInfoMember("ExpandedViewport", Description = "展开状态下的视口")]
        public Rect ExpandedViewport { get; set; }

        /// <summary>
        /// 获取或设置折叠状态下的视口。
        /// </summary>
        [SaveInfoMember("FoldedViewport", Description = "折叠状态下的视口")]
        public Rect FoldedViewport { get; set; }

        /// <summary>
        /// 获取或设置三维模型的尺寸。
        /// </summary>
        [SaveInfoMember("Size", Description = "三维模型的尺寸")]
        public Size3D Size { get; set; }

        /// <summary>
        /// 获取或设置三维模型的的变换量（旋转、缩放等）。
        /// </summary>
        [SaveInfoMember("Transform3D", Description = "三维模型的的变换量（旋转、缩放等）")]
        public Matrix3D Transform3D { get; set; }

        /// <summary>
        /// 获取或设置棱线粗细。
        /// </summary>
        [SaveInfoMember("EdgeThickness", Description = "棱线粗细")]
        public double EdgeThickness { get; set; }

        /// <summary>
        /// 获取或设置缺省的棱线画刷。
        /// </summary>
        [SaveInfoMember("EdgeBrush", Description = "缺省的棱线画刷")]
        public Brush EdgeBrush { get; set; }

        /// <summary>
        /// 获取或设置面集合。
        /// </summary>
        [SaveInfoMember("Surfaces", Description = "面集合")]
        public List<SurfaceSaveInfo> Surfaces { get; set; }

        /// <summary>
        /// 获取或设置棱线集合（包括棱线、轮廓线）。
        /// </summary>
        [SaveInfoMember("Edges", Description = "棱线集合（包括棱线、轮廓线）")]
        public List<EdgeSaveInfo> Edges { get; set; }

        /// <summary>
        /// 获取或设置顶点可见性。
        /// </summary>
        [SaveInfoMember("Visibilies", Description = "顶点可见性", IsRuntime = true)]
        public IList<bool> Visibilies { get; set; }
    }
}
