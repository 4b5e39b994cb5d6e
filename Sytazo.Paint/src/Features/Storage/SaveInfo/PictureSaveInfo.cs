using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    using Standard = Sytazo.Storage.Standard;

    /// <summary>
    /// 图片对象专用的存储信息
    /// </summary>
    [SaveInfoContract("Picture", Description = "图片")]
    public class PictureSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 图片链接
        /// </summary>
        [SaveInfoMember("Source", IsRequired = true, Description = "路径")]
        public Standard.Uri Source { get; set; }

        /// <summary>
        /// 图片名称
        /// </summary>
        [SaveInfoMember("PictureName", Description = "名称", DefaultValue = "")]
        public string PictureName { get; set; }

        /// <summary>
        /// 不透明度
        /// </summary>
        [SaveInfoMember("Alpha", Description = "不透明度", DefaultValue = 1)]
        public double Alpha { get; set; }

        /// <summary>
        /// 亮度
        /// </summary>
        [SaveInfoMember("Bright", IsRuntime = true, Description = "亮度", DefaultValue = 0.5)]
        public double Bright { get; set; }

        /// <summary>
        /// 对比度
        /// </summary>
        [SaveInfoMember("Contrast", IsRuntime = true, Description = "对比度", DefaultValue = 0.5)]
        public double Contrast { get; set; }

        /// <summary>
        /// 饱和度
        /// </summary>
        [SaveInfoMember("Saturation", IsRuntime = true, Description = "亮度", DefaultValue = 0.5)]
        public double Saturation { get; set; }

        /// <summary>
        /// 显示区域
        /// </summary>
        [SaveInfoMember("DisplayRegion", Description = "显示区域")]
        public Standard.Region ViewBoxRect { get; set; }

        /// <summary>
        /// 图片样式
        /// </summary>
        [SaveInfoMember("Style", Description = "样式")]
        public PictureStyleSaveInfo Style { get; set; }

        /// <summary>
        /// 图片的元数据
        /// </summary>
        [SaveInfoMember("MetaData", Description = "图片元数据")]
        public PictureMetaData MetaData { get; set; }
    }

    /// <summary>
    /// 图片样式存储信息
    /// </summary>
    [SaveInfoContract("PictureStyle", Description = "图片样式")]
    public class PictureStyleSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 以前的相框预设类型；兼容处理，需保留
        /// </summary>
        [SaveInfoMember("StyleType", Description = "以前的相框预设类型；兼容处理，需保留")]
        public PictureStyleType OldPicturePresetStyle { get; set; }

        /// <summary>
        /// 相框预设类型
        /// </summary>
        [SaveInfoMember("PicturePresetStyle", Description = "相框预设类型")]
        public string PicturePresetStyle { get; set; }

        /// <summary>
        /// 图片边框样式数据
        /// </summary>
        [SaveInfoMember("PictureRahmenStyle", Description = "图片边框样式数据")]
        public PictureRahmenStyleSaveInfo PictureRahmenStyle { get; set; }

        /// <summary>
        /// 特效
        /// </summary>
        [ComplexSaveInfo]
        [SaveInfoMember(nameof(Effects), Description = "特效")]
        public IList<EffectSaveInfo> Effects { get; set; }
    }

    /// <summary>
    /// 图片边框样式存储信息
    /// </summary>
    [SaveInfoContract("PictureRahmenStyle", Description = "图片的边框属性")]
    public class PictureRahmenStyleSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 边框类型
        /// </summary>
        [SaveInfoMember("RahmenStyle", Description = "边框类型")]
        public string RahmenStyle { get; set; }

        /// <summary>
        /// 线性边框的宽度
        /// </summary>
        [DoubleRangeChecker(Minimum = 0, Maximun = double.MaxValue)]
        [SaveInfoMember("LineRahmenThickness", Description = "线性边框的宽度")]
        public double? LineRahmenThickness { get; set; }

        /// <summary>
        /// 线性边框的画刷
        /// </summary>
        [SaveInfoMember("LineRahmenBrush", Description = "线性边框的画刷")]
        public Standard.Brush LineRahmenBrush { get; set; }

        /// <summary>
        /// 图片边框的宽度索引值
        /// </summary>
        [SaveInfoMember("ImageRahmenWidthIndex", Description = "图片边框的宽度索引值")]
        public int? ImageRahmenWidthIndex { get; set; }
    }

    /// <summary>
    /// 图片元数据存储信息
    /// </summary>
    [SaveInfoContract("PictureMetaData", Description = "图片的元数据")]
    public class PictureMetaData : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 图片的原始尺寸
        /// </summary>
        [SaveInfoMember("PictureSize", Description = "图片的原始宽高")]
        public Standard.Size PictureSize { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        [SaveInfoMember("FileSize", Description = "文件大小（字节）")]
        public long FileSize { get; set; }
    }

    /// <summary>
    /// 使用形状裁剪图片
    /// </summary>
    [SaveInfoContract("PictureCroppingWithShape",
        Description = "通过形状裁剪图片对应的存储信息")]
    [SaveInfoExtension("PictureCroppingWithShape", typeof(PictureStyleSaveInfo),
        Description = "通过形状裁剪图片对应的存储信息")]
    public class PictureCroppingWithShapeSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 形状Geometry
        /// </summary>
        [SaveInfoMember(nameof(Geometry), IsRuntime = false, Description = "形状Geometry")]
        public Standard.Geometry Geometry { get; set; }

        /// <summary>
        /// 形状的每一个绘制单元
        /// </summary>
        [SaveInfoMember(nameof(ShapePaths), IsRuntime = false, Description = "形状的多绘制路径")]
        public IList<ShapePathSaveInfo> ShapePaths { get; set; }

        /// <summary>
        /// 轮廓的颜色
        /// </summary>
        [SaveInfoMember(nameof(Foreground), IsRuntime = false, Description = "轮廓颜色")]
        public Standard.Brush Foreground { get; set; }

        /// <summary>
        /// 轮廓的线宽
        /// </summary>
        [SaveInfoMember(nameof(Thickness), IsRuntime = false, DefaultValue = 2, Description = "轮廓粗细")]
        public double Thickness { get; set; }

        /// <summary>
        /// 轮廓的线条类型
        /// </summary>
        [SaveInfoMember(nameof(LineType), IsRuntime = false, Description = "线条类型")]
        public LineType LineType { get; set; }
    }
}
