/*
 * Links the untyped save hooks of StrokeBase to typed abstract methods, so each stroke class
 * declares exactly which save-info type it produces and accepts.
 */
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks.Storage;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 与 <see cref="StrokeBase"/> 相似的泛型实现。
    /// 之前设想的新 <see cref="StrokeBase"/> 会有保存与绘制的方法，但是后来实现的时候发现，绘制会重写 Draw 方法，而保存需要每一个笔迹类自己去实现，而且每个笔迹类需要返回的保存类不相同，所以只是在基类上做了接口功能而已，而笔迹这一部分没有进行任何变化。
    /// </summary>
    public abstract class StrokeBase<TSaveInfo> : StrokeBase
        where TSaveInfo : InkSaveInfo
    {
        public abstract TSaveInfo GetSaveInfo();
        public abstract void SetSaveInfo(TSaveInfo saveInfo);

        /// <summary>
        /// Same single (0,0) placeholder as in StrokeBase, because a Stroke needs at least one
        /// point.
        /// </summary>
        protected StrokeBase() : base(new StylusPointCollection(new StylusPoint[] { new StylusPoint(0, 0) }))
        {
        }

        protected StrokeBase([NotNull] System.Windows.Input.StylusPointCollection stylusPoints) : base(stylusPoints)
        {
        }

        protected StrokeBase([NotNull] System.Windows.Input.StylusPointCollection stylusPoints, [NotNull] System.Windows.Ink.DrawingAttributes drawingAttributes) : base(stylusPoints, drawingAttributes)
        {
        }

        public override InkSaveInfo GetInkSaveInfo()
        {
            return GetSaveInfo();
        }

        public override void SetInkSaveInfo(InkSaveInfo saveInfo)
        {
            // The as-cast yields null when the info has another type, so SetSaveInfo
            // implementations receive null instead of an exception.
            SetSaveInfo(saveInfo as TSaveInfo);
        }
    }
}
