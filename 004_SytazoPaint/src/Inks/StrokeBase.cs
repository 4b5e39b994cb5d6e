/*
 * Base classes for strokes that can be saved: Ink calls the untyped StrokeBase, and the generic
 * StrokeBase forwards those calls to typed GetSaveInfo and SetSaveInfo. The parameterless
 * constructors start with a single point at (0,0), because a WPF Stroke cannot be created with no
 * points; this covers the case where Ink recreates a stroke by type before loading its save info.
 */
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     笔迹基类。
    /// </summary>
    public abstract class StrokeBase : Stroke
    {
        protected StrokeBase()
            : base(new StylusPointCollection(new[] {new StylusPoint(0, 0)}))
        {
        }

        protected StrokeBase([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
        }

        protected StrokeBase([NotNull] StylusPointCollection stylusPoints, [NotNull] DrawingAttributes drawingAttributes)
            : base(stylusPoints, drawingAttributes)
        {
        }

        public virtual InkSaveInfo GetInkSaveInfo()
        {
            // Strokes that do not override this are saved as null by Ink.
            return null;
        }

        public virtual void SetInkSaveInfo(InkSaveInfo saveInfo)
        {
        }
    }

    /// <summary>
    ///     笔迹基类。
    /// </summary>
    /// <typeparam name="TSaveInfo">保存信息类型</typeparam>
    public abstract class StrokeBase<TSaveInfo> : StrokeBase where TSaveInfo : InkSaveInfo
    {
        public abstract TSaveInfo GetSaveInfo();

        public abstract void SetSaveInfo(TSaveInfo saveInfo);

        protected StrokeBase()
            : base(new StylusPointCollection(new[] {new StylusPoint(0, 0)}))
        {
        }

        protected StrokeBase([NotNull] StylusPointCollection stylusPoints)
            : base(stylusPoints)
        {
        }

        protected StrokeBase([NotNull] StylusPointCollection stylusPoints, [NotNull] DrawingAttributes drawingAttributes)
            : base(stylusPoints, drawingAttributes)
        {
        }

        public override InkSaveInfo GetInkSaveInfo()
        {
            return GetSaveInfo();
        }

        public override void SetInkSaveInfo(InkSaveInfo saveInfo)
        {
            // A save info of another type arrives as null because of the as cast.
            SetSaveInfo(saveInfo as TSaveInfo);
        }
    }
}
