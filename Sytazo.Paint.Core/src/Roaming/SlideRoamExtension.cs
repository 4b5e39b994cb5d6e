using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Roaming
{
    /// <summary>
    /// Represents a 模式的InertialEvent
    /// </summary>
    internal class InertialEventArgs : InputEventArgs
    {
        /// <summary>
        /// 元素
        /// </summary>
        private UIElement _element;

        private SlidePoint _position;

        /// <summary>
        /// Initializes a new instance of the <see cref="InertialEventArgs"/> class.
        /// 参数构造函数
        /// </summary>
        /// <param name="element">触发元素</param>
        /// <param name="position">惯性(导航)</param>
        /// <param name="deviceId">DeviceId</param>
        public InertialEventArgs(UIElement element, SlidePoint position, int deviceId)
            : base(null, 0)
        {
            // The base receives no input device and a zero timestamp. These args always report
            // ManipulationInertiaStarting.
            this._element = element;
            this._position = position;
            this.DeviceId = deviceId;
            this.RoutedEvent = UIElement.ManipulationInertiaStartingEvent;
        }

        /// <summary>
        /// Gets or sets DeviceId
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// 返回惯性的位置
        /// </summary>
        /// <param name="element">父级别相对的元素</param>
        /// <returns>返回位置的相对位置</returns>
        /// <exception cref="System.NotSupportedException">元素不是触发元素时</exception>
        public SlidePoint GetPosition(UIElement element)
        {
            // A position exists only for the element given at construction; any other element
            // throws NotSupportedException.
            if (this._element.Equals(element))
            {
                return this._position;
            }

            throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Represents a SlideRoam的拓展
    /// </summary>
    public class SlideRoamExtension : IExtension<Slide>, ISavable
    {
        /// <summary>
        /// Kept in memory only. GetObjectData writes no deltas and SetObjectData restores none, so
        /// records start empty after loading.
        /// </summary>
        public Stack<TransformDelta> TransformDeltas = new Stack<TransformDelta>();

        public SaveInfo GetObjectData()
        {
            return SaveInfoFactory.New(this);
        }

        public void SetObjectData(SaveInfo info)
        {
        }

        public void Attached(Slide owner)
        {
        }

        public void Detached(Slide owner)
        {
        }
    }

    /// <summary>
    /// Represents a 幻灯片回溯方法的集合
    /// </summary>
    public static class SlideRoamWatcher
    {
        /// <summary>
        /// 将变化对象记录到回溯记录
        /// </summary>
        /// <param name="slide">被记录的幻灯片</param>
        /// <param name="delta">Transform对象增量</param>
        public static void RecordRoam(this Slide slide, TransformDelta delta)
        {
            // Records stack up with the newest on top, so ResetRoam undoes them last-first.
            slide.GetSlideRoamRecords().Push(delta);
        }

        /// <summary>
        /// 清除所有回溯记录
        /// </summary>
        /// <param name="slide">被回溯记录的幻灯片</param>
        public static void ClearRoamRecords(this Slide slide)
        {
            slide.GetSlideRoamRecords().Clear();
        }

        /// <summary>
        /// 将幻灯片内容经过变换回到变换之前的位置
        /// </summary>
        /// <param name="slide">被回溯记录的幻灯片</param>
        public static void ResetRoam(this Slide slide)
        {
            Stack<TransformDelta> slideRecords = slide.GetSlideRoamRecords();
            // Each popped delta is inverted: translation and rotation negated, scale inverted.
            // A delta translates first and then scales and rotates about its center, so the
            // inverse scales and rotates about the center less the translation. Example:
            // translation (10,-5) at scale 2 about (0,0) undoes as (-10,5) at scale 0.5 about
            // (-10,5). The stack is empty afterwards.
            while (slideRecords.Count != 0)
            {
                TransformDelta delta = slideRecords.Pop();

                Vector translation = new Vector(-delta.Translation.X, -delta.Translation.Y);
                Vector scale = new Vector(1 / delta.Scale.X, 1 / delta.Scale.Y);
                TransformDelta reverseTransformDelta = new TransformDelta(translation, -delta.Rotation, scale, delta.Center - delta.Translation);
                slide.Elements.Transform(reverseTransformDelta);
            }
        }

        /// <summary>
        /// 获取幻灯片的回溯记录，如果不存在此拓展属性，则创建。
        /// </summary>
        /// <param name="slide">被回溯记录的幻灯片</param>
        /// <returns>该幻灯片的回溯记录</returns>
        private static Stack<TransformDelta> GetSlideRoamRecords(this Slide slide)
        {
            // The first SlideRoamExtension found is used. If none exists, one is created and
            // attached, so even clearing records adds the extension.
            var roamExtension = slide.Extensions.FirstOrDefault(x => x is SlideRoamExtension) as SlideRoamExtension;
            if (null == roamExtension)
            {
                roamExtension = new SlideRoamExtension();
                slide.Extensions.Add(roamExtension);
            }

            return roamExtension.TransformDeltas;
        }
    }
}
