/*
 * Base saved form for anything placed on a slide: identity, position, size, rotation, lock and
 * clone flags, animations, hyperlink and playback behavior. Subclasses such as pictures, text and
 * ink add their own members. Clone produces a separate object only when a subclass overrides
 * CloneElement.
 */
using System;
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Element", Description = "元素")]
    public class ElementSaveInfo : SaveInfo, ICloneable<ElementSaveInfo>
    {
        [SaveInfoMember("Id", Description = "唯一标识", IsRequired = true)]
        public string Id { get; set; }

        [SaveInfoMember("X", Description = "X坐标", IsRequired = true, DefaultValue = 0.0d)]
        public double X { get; set; }

        [SaveInfoMember("Y", Description = "Y坐标", IsRequired = true, DefaultValue = 0.0d)]
        public double Y { get; set; }

        /// <summary>
        /// Width and Height both declare a minimum of 0.125 through DoubleRangeChecker.
        /// </summary>
        [SaveInfoMember("Width", Description = "宽度", IsRequired = true)]
        [DoubleRangeChecker(Minimum = 0.125)]
        public double Width { get; set; }

        [SaveInfoMember("Height", Description = "高度", IsRequired = true)]
        [DoubleRangeChecker(Minimum = 0.125)]
        public double Height { get; set; }

        [SaveInfoMember("Rotation", Description = "旋转角度", DefaultValue = 0.0d)]
        public double Rotation { get; set; }

        [SaveInfoMember("Transform", IsRuntime = true, Description = "元素变换")]
        public Matrix Transform { get; set; }

        [SaveInfoMember("Level", IsRuntime = true, Description = "层级")]
        public double Level { get; set; }

        [SaveInfoMember("IsLocked", Description = "标记元素是否处于锁定状态", DefaultValue = false)]
        public bool IsLocked { get; set; }

        [SaveInfoMember("CanClone", Description = "标记元素是否处于可被复制的状态", DefaultValue = false)]
        public bool CanClone { get; set; }

        [SaveInfoMember("Animations", Description = "动画集合")]
        public IList<AnimationSaveInfo> Animations { get; set; }

        [SaveInfoMember("Hyperlink", Description = "超链接")]
        public Hyperlink ElementHyperlink { get; set; }

        [SaveInfoMember("Placeholder", IsRuntime = true, Description = "占位符")]
        public ElementPlaceholderSaveInfo Placeholder { get; set; }

        /// <summary>
        /// Also matched under the alternate stored name IsTexture.
        /// </summary>
        [SaveInfoMember("HasMask", Description = "是否具有纹理笔特性", DefaultValue = false, Aliases = new[] { "IsTexture" })]
        public bool HasMask { get; set; }

        [SaveInfoMember("IsErasable", IsRuntime = true, Description = "是否可被擦除", DefaultValue = false)]
        public bool IsErasable { get; set; }

        [SaveInfoMember("IsErased", IsRuntime = true, Description = "是否已被擦除", DefaultValue = false)]
        public bool IsErased { get; set; }

        [SaveInfoMember("ClipGeometry", IsRuntime = true, Description = "显示范围")]
        public string ClipGeometry { get; set; }

        [SaveInfoMember("ClipMatrix", IsRuntime = true, Description = "显示范围的Matrix")]
        public Matrix ClipMatrix { get; set; }

        [SaveInfoMember("ElementBehavior", Description = "音视频播放行为")]
        public ElementBehaviorSaveInfo ElementBehavior { get; set; }

        [SaveInfoMember("RotateOrigin", Description = "旋转中心")]
        public Point RotateOrigin { get; set; }
        
        /// <summary>
        /// When CloneElement returns null, as the base version does, the result is this same
        /// instance with a new Id. The Id and the flag, animation and Level resets below are all
        /// applied to the returned object; with the base CloneElement that is this instance.
        /// </summary>
        public ElementSaveInfo Clone()
        {
            var clonedSaveInfo = CloneElement();
            if (clonedSaveInfo == null)
            {
                clonedSaveInfo = this;
            }
            clonedSaveInfo.Id = Guid.NewGuid().ToString();

            clonedSaveInfo.IsLocked = false;
            clonedSaveInfo.CanClone = false;

            if (clonedSaveInfo.Animations != null)
            {
                for (int i = 0; i < clonedSaveInfo.Animations.Count; i++)
                {
                    // Each animation gets a new Id in place, since AnimationSaveInfo.Clone returns
                    // the same instance.
                    clonedSaveInfo.Animations[i] = clonedSaveInfo.Animations[i].Clone();
                }
            }

            clonedSaveInfo.Level = 0;
            return clonedSaveInfo;
        }

        /// <summary>
        /// Returning null tells Clone to reuse this instance; a subclass returns a new object to
        /// get a real copy.
        /// </summary>
        protected virtual ElementSaveInfo CloneElement()
        {
            return null;
        }
    }
}
