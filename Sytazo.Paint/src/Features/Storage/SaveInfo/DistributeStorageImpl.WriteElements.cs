/*
 * Holds the storage records for 3D shape elements and for grouped elements. SurfaceSaveInfo
 * carries a surface's colour, text, image and texture fills, and converts implicitly to and from
 * SurfaceInfo so code can pass one type where the other is expected. EdgeSaveInfo stores an edge
 * stroke plus a group number. The cube, cylinder, cone, prism and pyramid records extend
 * Geometry3DSaveInfo, and prism and pyramid also store a base side count. GroupSaveInfo holds
 * child element records, enumerates them and clones them in place, and also holds a
 * GroupElementReorganizedElementSource through a property that has no SaveInfoMember attribute,
 * unlike the stored members.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Diagnostics;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;

#pragma warning disable CS1587 // XML comment is not placed on a valid language element
namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    using Standard = Sytazo.Storage.Standard;

    /// <summary>
    /// Geometry3DElement 表面 相关存储信息
    /// </summary>
    [SaveInfoContract("Surface", Description = "立体几何表面")]
    public class SurfaceSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 填充画刷
        /// </summary>
        [SaveInfoMember(
            "Fill",
            Description = "填充画刷")]
        public Standard.Brush ColorFill { get; set; }

        /// <summary>
        /// 填充文本
        /// </summary>
        [SaveInfoMember(
            "TextFill",
            Description = "填充文本")]
        public RichTextSaveInfo TextFill { get; set; }

        /// <summary>
        /// 填充图片
        /// </summary>
        [SaveInfoMember(
            "ImageFill",
            Description = "填充图片")]
        public Standard.Brush ImageFill { get; set; }

        /// <summary>
        /// 合成的纹理
        /// </summary>
        [SaveInfoMember(
            "Texture",
            Description = "合成的纹理")]
        public Standard.Brush Texture { get; set; }

        #region Cast

        /// <summary>
        /// Maps a runtime SurfaceInfo to its storage form. The three brushes go through explicit
        /// casts to Standard.Brush, while TextFill is assigned as is, so that member must be
        /// assignable or implicitly convertible to RichTextSaveInfo.
        /// </summary>
        public static implicit operator SurfaceSaveInfo(SurfaceInfo info)
        {
            // A null SurfaceInfo gives a null record instead of one with every fill empty, so an
            // absent surface stays absent.
            if (info == null)
            {
                return null;
            }

            var saveInfo = new SurfaceSaveInfo
            {
                ColorFill = (Standard.Brush)info.ColorFill,
                TextFill = info.TextFill,
                ImageFill = (Standard.Brush)info.ImageFill,
                Texture = (Standard.Brush)info.Texture,
            };

            return saveInfo;
        }

        /// <summary>
        /// Reverse mapping. ImageFill and Texture are converted to a WPF Brush and then downcast to
        /// ImageBrush. A null brush stays null, but a stored brush that converts to another Brush
        /// subtype raises InvalidCastException here.
        /// </summary>
        public static implicit operator SurfaceInfo(SurfaceSaveInfo saveInfo)
        {
            // Null in, null out, matching the forward conversion.
            if (saveInfo == null)
            {
                return null;
            }

            var si = new SurfaceInfo
            {
                ColorFill = (System.Windows.Media.Brush)saveInfo.ColorFill,
                TextFill = saveInfo.TextFill,
                ImageFill = (System.Windows.Media.ImageBrush)(System.Windows.Media.Brush)saveInfo.ImageFill,
                Texture = (System.Windows.Media.ImageBrush)(System.Windows.Media.Brush)saveInfo.Texture,
            };

            return si;
        }

        #endregion Cast
    }

    /// <summary>
    /// Geometry3DElement 棱线 相关存储信息
    /// </summary>
    [SaveInfoContract("Edge", Description = "立体图形棱线")]
    public class EdgeSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 组别，如：圆柱体底圆棱线由很多片段组成，所有的片段为同一组
        /// </summary>
        [SaveInfoMember(
            "GroupId",
            Description = "组别，如：圆柱体底圆棱线由很多片段组成，所有的片段为同一组")]
        public int GroupId { get; set; }

        /// <summary>
        /// 画刷
        /// </summary>
        [SaveInfoMember(
            "Stroke",
            Description = "画刷")]
        public Standard.Brush Stroke { get; set; }
    }


    /// <summary>
    /// Geometry3DElement 立方体 相关存储信息
    /// </summary>
    [SaveInfoContract("Cube", Description = "立方体")]
    public class CubeSaveInfo : Geometry3DSaveInfo
    {

    }

    /// <summary>
    /// Geometry3DElement 圆柱体 相关存储信息
    /// </summary>
    [SaveInfoContract("Cylinder", Description = "圆柱体")]
    public class CylinderSaveInfo : Geometry3DSaveInfo
    {

    }

    /// <summary>
    /// Geometry3DElement 圆锥体 相关存储信息
    /// </summary>
    [SaveInfoContract("Cone", Description = "圆锥体")]
    public class ConeSaveInfo : Geometry3DSaveInfo
    {

    }

    /// <summary>
    /// Geometry3DElement 棱柱体 相关存储信息
    /// </summary>
    [SaveInfoContract("Prism", Description = "棱柱体")]
    public class PrismSaveInfo : Geometry3DSaveInfo
    {
        /// <summary>
        /// 底面的边数
        /// </summary>
        [SaveInfoMember(
            "SideCount",
            Description = "底面的边数")]
        public int SideCount { get; set; }

    }

    /// <summary>
    /// Geometry3DElement 棱锥体 相关存储信息
    /// </summary>
    [SaveInfoContract("Pyramid", Description = "棱锥体")]
    public class PyramidSaveInfo : Geometry3DSaveInfo
    {
        /// <summary>
        /// 底面的边数
        /// </summary>
        [SaveInfoMember(
            "SideCount",
            Description = "底面的边数")]
        public int SideCount { get; set; }
    }

    /// <summary>
    /// 组合元素
    /// </summary>
    [SaveInfoContract("Group", Description = "组合元素")]
    public class GroupSaveInfo : ElementSaveInfo, IEnumerable<ElementSaveInfo>
    {
        /// <summary>
        /// 组合的元素
        /// </summary>
        [SaveInfoMember(
            nameof(Elements),
            Description = "组合的元素",
            IsRequired = true,
            IsDeltaSupported = false)]
        public IList<ElementSaveInfo> Elements { get; set; }

        /// <summary>
        /// 标记组合中的图元是否从原始的独立图元集合中重新创建的数据来源
        /// </summary>
        [CanBeNull]
        internal GroupElementReorganizedElementSource ReorganizedElementSource { get; set; }

        /// <summary>
        /// Replaces each child in Elements with the result of its own Clone(), writing into the
        /// same list object, and returns this instance rather than a new one. Anyone else holding
        /// that list sees the cloned children afterwards.
        /// </summary>
        protected override ElementSaveInfo CloneElement()
        {
            // A group with no list is returned unchanged.
            if (Elements != null)
            {
                for (int i = 0; i < Elements.Count; i++)
                {
                    Elements[i] = Elements[i].Clone();
                }
            }

            return this;
        }

        /// <summary>
        /// When Elements is null, this returns an enumerator over a new empty list, so a foreach
        /// over a group without children runs zero times instead of throwing.
        /// </summary>
        IEnumerator<ElementSaveInfo> IEnumerable<ElementSaveInfo>.GetEnumerator()
        {
            return Elements?.GetEnumerator() ?? new List<ElementSaveInfo>().GetEnumerator();
        }

        /// <summary>
        /// This is the path plain IEnumerable callers take. An empty array gives the same zero-item
        /// result for a null list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            var e = Elements?.GetEnumerator();
            return e ?? (new ElementSaveInfo[0]).GetEnumerator();
        }
    }

    /// <summary>
    /// 组合元素图元数据来源
    /// </summary>
    internal class GroupElementReorganizedElementSource
    {
        /// <summary>
        /// Group element that the reorganized list was built from.
        /// </summary>
        private readonly GroupElement _OriginGroupElement;

        /// <summary>
        /// Typed as IReadOnlyList, so this class offers no way to change the list.
        /// </summary>
        private readonly IReadOnlyList<Element> _ReorganizedElementList;

        /// <summary>
        /// Both references are stored as passed, with no copy and no null check, so later changes
        /// to the list object passed in show through ReorganizedElementList.
        /// </summary>
        public GroupElementReorganizedElementSource(GroupElement originGroupElement, IReadOnlyList<Element> reorganizedElementList)
        {
            _OriginGroupElement = originGroupElement;
            _ReorganizedElementList = reorganizedElementList;
        }

        public GroupElement OriginGroupElement => _OriginGroupElement;

        public IReadOnlyList<Element> ReorganizedElementList => _ReorganizedElementList;
    }
}
