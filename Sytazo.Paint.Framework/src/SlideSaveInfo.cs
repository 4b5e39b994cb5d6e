using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using TimeSpan = Sytazo.Storage.Standard.TimeSpan;

namespace  Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示 Slide 类型的存储对象。
    /// </summary>
    [SaveInfoContract("Slide", UniqueIdentifyMemberName = "Id", Description = "页面")]
    public class SlideSaveInfo : SaveInfo, ICloneable<SlideSaveInfo>
    {
        /// <summary>
        /// The constructor guarantees a non-null list, but the setter does not check for null.
        /// </summary>
        [NotNull]
        private IList<ElementSaveInfo> elements;
        private string id;
        private string title;
        private double width;
        private double height;
        private bool keepIndependentSize;
        private Brush background;
        private string transitionKey;
        private TimeSpan duration;
        private IList<string> animationOrders;

        /// <summary>
        /// Initializes a new instance of the <see cref="SlideSaveInfo"/> class.
        /// 实例化一个新的 <see cref="SlideSaveInfo"/> 存储对象。
        /// </summary>
        public SlideSaveInfo()
        {
            // A FallbackArray is used so element entries that cannot be read can fall back instead
            // of failing the whole slide.
            elements = new FallbackArray<ElementSaveInfo>();
        }

        /// <summary>
        /// 获取或设置 Slide 的唯一标识。
        /// </summary>
        [SaveInfoMember("Id", IsRequired = true, Description = "唯一标识")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的标题。
        /// </summary>
        [CanBeNull]
        [SaveInfoMember("Title", Description = "页面标题")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的宽度。
        /// </summary>
        [SaveInfoMember("Width", IsRequired = true, Description = "页面宽度")]
        [DoubleRangeChecker(Minimum = 15.0, Maximun = 30720.0)]
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的高度。
        /// </summary>
        [SaveInfoMember("Height", IsRequired = true, Description = "页面高度")]
        [DoubleRangeChecker(Minimum = 8.4375, Maximun = 17280.0)]
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的高度是否使用独立大小，设置为true则表示和壁纸大小不一致。
        /// </summary>
        [SaveInfoMember("KeepIndependentSize", IsRequired = false, Description = "大小是否独立")]
        public bool KeepIndependentSize
        {
            get { return keepIndependentSize; }
            set { keepIndependentSize = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的背景。
        /// </summary>
        [SaveInfoMember("Background", Description = "背景")]
        public Brush Background
        {
            get { return background; }
            set { background = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的元素集合。
        /// </summary>
        [SaveInfoMember("Elements", Description = "元素集合", IsFallbackArray = true)]
        [NotNull]
        public IList<ElementSaveInfo> Elements
        {
            get { return elements; }
            set { elements = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的切页动画。
        /// </summary>
        [SaveInfoMember("TransitionKey", Description = "切页动画")]
        public string TransitionKey
        {
            get { return transitionKey; }
            set { transitionKey = value; }
        }

        /// <summary>
        /// 获取或设置 Slide 的切页动画时长。
        /// </summary>
        [SaveInfoMember("Duration", Description = "切页动画时长")]
        public TimeSpan Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>
        /// 获取或设置Slide元素的动画播放顺序
        /// </summary>
        [SaveInfoMember("AnimationOrders", Description = "动画顺序")]
        public IList<string> AnimationOrders
        {
            get { return animationOrders; }
            set { animationOrders = value; }
        }

        /// <summary>
        /// 克隆当前 <see cref="SlideSaveInfo"/> 对象。
        /// </summary>
        /// <returns></returns>
        public SlideSaveInfo Clone()
        {
            // Clone is a shallow copy with a new Id, so the source keeps its own Id; the lists
            // (elements, animation orders, extensions, unknown nodes) are shared with the source.
            var clone = (SlideSaveInfo)MemberwiseClone();
            clone.Id = System.Guid.NewGuid().ToString();
            return clone;
        }
    }

}
