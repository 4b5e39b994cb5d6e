/*
 * Holds the common stored state of one element: identity, position and size, rotation, transform,
 * lock and clone flags, animations, hyperlink, mask and erase flags, clip shape with its matrix,
 * behaviour, rotation origin and thumbnail. Each property is a plain pass-through to its backing
 * field, while the SaveInfoMember attributes supply storage names, defaults, required flags and
 * the IsTexture alias. CommonElementSaveInfoProvider writes these values from an Element and
 * applies them back on load. Clone builds a copy through the virtual CloneElement hook, then gives
 * it a new Id, clears the lock and clone flags and clones each animation.
 */
using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Animations;
using Sytazo.Storage;
using Sytazo.Storage.AdvancedSaveInfos;
using Sytazo.Storage.Standard;
using Uri = Sytazo.Storage.Standard.Uri;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示 Element 类型的存储对象。
    /// </summary>
    [SaveInfoContract("Element", Description = "元素", UniqueIdentifyMemberName = "Id",IsSubPropertyDeltaSaveEnabled = false,
                        SaveInfoType = SaveInfoType.DifferencesElement| SaveInfoType.Common|SaveInfoType.AutoDiff,
                        FallbackSaveInfoType = typeof(FallbackElementSaveInfo))]
    public class ElementSaveInfo : AdvancedSaveInfo, ICloneable<ElementSaveInfo>
    {
        /// <summary>
        /// Serves as the record's unique key, as named by UniqueIdentifyMemberName on the contract;
        /// on load a blank value throws in debug builds and is replaced with a new Guid in release
        /// builds.
        /// </summary>
        private string id;
        private double x;
        /// <summary>
        /// Width and height are written from the element's bounds, and on load they feed both the
        /// bounds and the saved size; the DoubleRangeChecker on each property declares a minimum of
        /// 0.125.
        /// </summary>
        private double y;
        private double width;
        private double height;
        private double rotation;
        /// <summary>
        /// Null stands for the identity matrix: the save side writes null for identity, and the
        /// load side skips null, leaving the element's transform as it was.
        /// </summary>
        private Matrix transform;
        private string level;
        private bool isLocked;
        private bool canClone;
        /// <summary>
        /// May be null; Clone only walks this list when it is non-null.
        /// </summary>
        private IList<AnimationSaveInfo> animations;
        private string elementHyperlink;
        /// <summary>
        /// Stored as HasMask, but also read under the alias IsTexture; on load, true with no stored
        /// clip gives the element an empty PathGeometry clip.
        /// </summary>
        private bool hasMask;
        private bool isErasable;
        private bool isErased;
        /// <summary>
        /// Path markup written with the invariant culture so that Geometry.Parse can read it back;
        /// null or empty means no clip is restored.
        /// </summary>
        private string clipGeometry;
        /// <summary>
        /// Applied on load only when clipGeometry is non-empty, as a MatrixTransform on the
        /// restored clip.
        /// </summary>
        private Matrix clipMatrix;
        private ElementBehaviorSaveInfo elementBehavior;
        /// <summary>
        /// When null on load, the element's logical origin is left unchanged and showRotateOrigin
        /// is ignored.
        /// </summary>
        private Point rotateOrigin;
        /// <summary>
        /// Null means the user never set the origin's visibility; only a value set by the user is
        /// saved, so null keeps the default behaviour.
        /// </summary>
        private bool? showRotateOrigin;
        private Uri thumbnail;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementSaveInfo"/> class.
        /// 实例化一个新的 <see cref="ElementSaveInfo"/> 存储对象。
        /// </summary>
        public ElementSaveInfo()
        {
            // The metadata marks every element record as able to fall back to
            // FallbackElementSaveInfo when its type cannot be read, and as visible for importance
            // ranking.
            Metadata = new AdvancedSaveInfoMetadata
            {
                SupportsFallback = true,
                ImportanceLevel = NodeImportanceLevel.Visible
            };
        }

        /// <summary>
        /// 获取或设置 Element 的唯一标识。
        /// </summary>
        [SaveInfoMember("Id", Description = "唯一标识", IsRequired = true)]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 获取或设置存储信息对象在水平方向上相对于容器左边距的偏移值。
        /// </summary>
        [SaveInfoMember("X", Description = "X坐标", IsRequired = true, DefaultValue = 0.0)]
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// 获取或设置存储信息对象在垂直方向上相对于容器上边距的偏移值。
        /// </summary>
        [SaveInfoMember("Y", Description = "Y坐标", IsRequired = true, DefaultValue = 0.0)]
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// 获取或设置对象的宽度。
        /// </summary>
        [SaveInfoMember("Width", Description = "宽度", IsRequired = true)]
        [DoubleRangeChecker(Minimum = 0.125, Maximun = double.MaxValue)]
        public double Width
        {
            // No check is made in the setter itself; the 0.125 minimum is only declared by the
            // attribute on this property.
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 获取或设置对象的高度。
        /// </summary>
        [SaveInfoMember("Height", Description = "高度", IsRequired = true)]
        [DoubleRangeChecker(Minimum = 0.125, Maximun = double.MaxValue)]
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// 获取或设置对象的旋转角度。
        /// </summary>
        [SaveInfoMember("Rotation", Description = "旋转角度", DefaultValue = 0.0)]
        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// 获取或设置对象的变换。
        /// </summary>
        [CanBeNull]
        [SaveInfoMember("Transform", Description = "元素变换")]
        public Matrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }

        /// <summary>
        /// 获取或设置对象的层级。
        /// </summary>
        [SaveInfoMember("Level", IsRuntime = true, Description = "层级")]
        public string Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象是否已锁定。
        /// </summary>
        [SaveInfoMember("IsLocked", Description = "标记元素是否处于锁定状态", DefaultValue = false)]
        public bool IsLocked
        {
            get { return isLocked; }
            set { isLocked = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象是否可被复制。
        /// </summary>
        [SaveInfoMember("CanClone", Description = "标记元素是否处于可被复制的状态", DefaultValue = false)]
        public bool CanClone
        {
            get { return canClone; }
            set { canClone = value; }
        }

        /// <summary>
        /// 获取或设置元素动画。
        /// </summary>
        [SaveInfoMember("Animations", Description = "动画集合")]
        public IList<AnimationSaveInfo> Animations
        {
            get { return animations; }
            set { animations = value; }
        }

        /// <summary>
        /// 获取或设置超链接。
        /// </summary>
        [SaveInfoMember("Hyperlink", Description = "超链接")]
        public string ElementHyperlink
        {
            get { return elementHyperlink; }
            set { elementHyperlink = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示是否为纹理笔。
        /// 旧文档里的特性名称为IsTexture。
        /// </summary>
        [SaveInfoMember("HasMask", Description = "是否具有纹理笔特性", DefaultValue = false, Aliases = new[] { "IsTexture" })]
        public bool HasMask
        {
            get { return hasMask; }
            set { hasMask = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象是否可被擦除。
        /// </summary>
        [SaveInfoMember("IsErasable", IsRuntime = true, Description = "是否可被擦除",DefaultValue = false)]
        public bool IsErasable
        {
            get { return isErasable; }
            set { isErasable = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象是否已被擦除。
        /// </summary>
        [SaveInfoMember("IsErased", IsRuntime = true, Description = "是否已被擦除",DefaultValue = false)]
        public bool IsErased
        {
            get { return isErased; }
            set { isErased = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象的显示范围。
        /// </summary>
        [SaveInfoMember("ClipGeometry", IsRuntime = true, Description = "显示范围")]
        public string ClipGeometry
        {
            get { return clipGeometry; }
            set { clipGeometry = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象显示范围的Matrix。
        /// </summary>
        [SaveInfoMember("ClipMatrix", IsRuntime = true, Description = "显示范围的Matrix")]
        public Matrix ClipMatrix
        {
            get { return clipMatrix; }
            set { clipMatrix = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示元素行为。
        /// </summary>
        [SaveInfoMember("ElementBehavior", Description = "音视频播放行为")]
        public ElementBehaviorSaveInfo ElementBehavior
        {
            get { return elementBehavior; }
            set { elementBehavior = value; }
        }

        /// <summary>
        /// 获取或设置一个值，表示对象的旋转中心位置。
        /// </summary>
        [SaveInfoMember("RotateOrigin", Description = "旋转中心")]
        public Point RotateOrigin
        {
            get { return rotateOrigin; }
            set { rotateOrigin = value; }
        }
        
        /// <summary>
        /// 获取或设置一个值，表示是否显示旋转中心点。
        /// </summary>
        [SaveInfoMember("ShowRotateOrigin", Description = "是否显示旋转中心")]
        public bool? ShowRotateOrigin
        {
            get { return showRotateOrigin; }
            set { showRotateOrigin = value; }
        }

        /// <summary>
        /// 缩略图文件
        /// </summary>
        [CanBeNull]
        [SaveInfoMember("Thumbnail", Description = "元素缩略图")]
        public Uri Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; }
        }

        /// <summary>
        /// 克隆当前 <see cref="ElementSaveInfo"/> 对象。
        /// </summary>
        /// <returns></returns>
        public ElementSaveInfo Clone()
        {
            // Subclasses return a copy from CloneElement; the base returns null, in which case
            // this same instance is reused and its Id is overwritten.
            ElementSaveInfo clone = CloneElement();
            // CloneElement is called before any field is changed, so a subclass copies the source
            // values, including its original Id.
            if (clone == null)
            {
                // In this branch the result is the caller's own instance, so the Id, flag and
                // animation changes below apply to the original object.
                clone = this;
            }
            // A new Guid gives the copy its own identity, because records are keyed by Id.
            clone.Id = System.Guid.NewGuid().ToString();
            // A copy always starts unlocked and not cloneable, whatever the source held; for
            // example, a source with IsLocked true and CanClone true yields a clone with both
            // false.
            clone.IsLocked = false;
            clone.CanClone = false;
            if (clone.Animations != null)
            {
                // Each entry is replaced in place by index, so the list the clone holds ends up
                // containing cloned animations rather than the source's instances.
                for (int i = 0; i < clone.Animations.Count; i++)
                {
                    clone.Animations[i] = clone.Animations[i].Clone();
                }
            }

            // The result is never null: it is either the subclass copy or this instance, in both
            // cases with a fresh Id.
            return clone;
        }

        /// <summary>
        /// 克隆元素。
        /// </summary>
        protected virtual ElementSaveInfo CloneElement()
        {
            // Returning null makes Clone fall back to reusing the current instance.
            return null;
        }

    }

}
