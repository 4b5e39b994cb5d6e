/*
 * Layout types for slides. SlideLayout is a runtime list of Placeholder descriptions, and
 * SlideLayoutSaveInfo is its save form holding text placeholders. LayoutSaveInfo is registered as
 * a Layout extension of SlideSaveInfo and records the layout type, a target path and
 * PlaceholderMap entries pairing element ids with placeholder types.
 */
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    public class SlideLayout
    {
        public SlideLayoutType Type
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public List<Placeholder> Placeholders
        {
            get; set;
        }
    }

    /// <summary>
    /// 页面布局保存信息
    /// </summary>
    [SaveInfoContract("SlideLayout", Description = "页面布局")]
    public class SlideLayoutSaveInfo : SaveInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        [SaveInfoMember("Type", IsRequired = true)]
        public SlideLayoutType Type
        {
            get;
            set;
        }

        /// <summary>
        /// 占位符
        /// </summary>
        [SaveInfoMember("Placeholders", IsRequired = true)]
        public List<TextPlaceholderSaveInfo> Placeholders
        {
            get;
            set;
        }
    }

    [SaveInfoExtension("Layout", typeof(SlideSaveInfo), Description = "布局")]
    [SaveInfoContract("Layout", Description = "布局")]
    public class LayoutSaveInfo : SaveInfo
    {
        [SaveInfoMember("Type", IsRequired = true)]
        public SlideLayoutType Type
        {
            get;
            set;
        }

        [SaveInfoMember("TargetPath", IsRequired = true)]
        public Uri TargetPath
        {
            get;
            set;
        }

        /// <summary>
        /// Saved under the member name Placeholders although the property is PlaceholderMaps.
        /// </summary>
        [SaveInfoMember("Placeholders", IsRequired = true)]
        public List<PlaceholderMap> PlaceholderMaps { get; set; }

        public LayoutSaveInfo Clone()
        {
#pragma warning disable CS0618 // 类型或成员已过时
            // The list is copied, so adding or removing maps on the clone leaves the original
            // untouched, but the PlaceholderMap objects themselves are shared. A null list becomes
            // an empty one.
            return new LayoutSaveInfo
            {
                Type = Type,
                TargetPath = TargetPath,
                PlaceholderMaps = PlaceholderMaps == null ? new List<PlaceholderMap>()
                                        : new List<PlaceholderMap>(PlaceholderMaps)
            };
#pragma warning restore CS0618 // 类型或成员已过时
        }
    }

    /// <summary>
    /// Links one element, by its Id, to the placeholder type it fills.
    /// </summary>
    [SaveInfoContract("PlaceholderMap")]
    public class PlaceholderMap : SaveInfo
    {
        /// <summary>
        /// 元素Id
        /// </summary>
        [SaveInfoMember("Id", IsRequired = true)]
        public string Id { get; set; }

        /// <summary>
        /// 元素占位符类型
        /// </summary>
        [SaveInfoMember("Type", IsRequired = true)]
        public PlaceholderType Type { get; set; }
    }
}
