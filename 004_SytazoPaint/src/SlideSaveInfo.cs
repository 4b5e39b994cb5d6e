/*
 * Saved form of one slide: its size, background, elements, transition key and animation order.
 * Elements can hold any ElementSaveInfo subclass, which SaveInfoProvider.TryCreate maps back to
 * element types.
 */
using System;
using System.Collections.Generic;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    [SaveInfoContract("Slide")]
    public class SlideSaveInfo : SaveInfo, ICloneable<SlideSaveInfo>
    {
        [SaveInfoMember("Id", IsRequired = true, Description = "唯一标识")]
        public string Id { get; set; }

        /// <summary>
        /// Width accepts 15 to 30720 and Height accepts 8.4375 to 17280; both pairs of bounds have
        /// the same ratio, since 15/8.4375 and 30720/17280 both equal about 1.78.
        /// </summary>
        [SaveInfoMember("Width", IsRequired = true, Description = "页面宽度")]
        [DoubleRangeChecker(
            Minimum = 15d, Maximun = 30720d)]
        public double Width { get; set; }

        [SaveInfoMember("Height", IsRequired = true, Description = "页面高度")]
        [DoubleRangeChecker(
            Minimum = 8.4375, Maximun = 17280d)]
        public double Height { get; set; }

        [SaveInfoMember("Background", Description = "背景")]
        public Brush Background { get; set; }

        [SaveInfoMember("Elements", IsRequired = true, Description = "元素集合")]
        public IList<ElementSaveInfo> Elements { get; set; }

        /// <summary>
        /// Written and read by SlideTransitionExtension through its GetSaveInfo and SetSaveInfo.
        /// </summary>
        [SaveInfoMember("TransitionKey", Description = "切页动画")]
        public string TransitionKey { get; set; }

        [SaveInfoMember("AnimationOrders", Description = "动画顺序")]
        public IList<string> AnimationOrders { get; set; }
        
        /// <summary>
        /// A shallow copy with a new Id; the source keeps its own Id.
        /// </summary>
        public SlideSaveInfo Clone()
        {
            var clone = (SlideSaveInfo)MemberwiseClone();
            clone.Id = Guid.NewGuid().ToString();
            return clone;
        }
    }
}
