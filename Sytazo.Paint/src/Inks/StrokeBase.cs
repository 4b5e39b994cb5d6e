/*
 * Abstract base for strokes used inside Ink. It adds optional per-point input details and virtual
 * save/restore hooks. By default, saving returns null and restoring does nothing, and Ink passes
 * that null on as its own save result.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// StrokeBase 表示在 Ink 中使用的笔划。
    /// </summary>
    public abstract class StrokeBase : Stroke
    {
        private StrokePointCollection _strokePointDetailsList;

        /// <summary>
        /// A WPF Stroke cannot be built from an empty point collection, so the parameterless
        /// constructor starts with a single (0,0) point that restored data can replace.
        /// </summary>
        protected StrokeBase() : base(new StylusPointCollection(new StylusPoint[] { new StylusPoint(0, 0) }))
        {
        }

        protected StrokeBase([NotNull]StylusPointCollection stylusPoints) : base(stylusPoints)
        {
        }

        protected StrokeBase([NotNull]StylusPointCollection stylusPoints, [NotNull]DrawingAttributes drawingAttributes) : base(stylusPoints, drawingAttributes)
        {
        }

        /// <summary>
        /// 提供输入时的详细信息，如压力、时间。
        /// </summary>
        [CanBeNull]
        public StrokePointCollection StrokePointDetailsList
        {
            get { return _strokePointDetailsList; }
            set { _strokePointDetailsList = value; }
        }

        #region 录屏支持

        /// <summary>
        /// 获取保存录屏需要的参数
        /// </summary>
        /// <returns>返回的对象依赖类型，返回 <see cref="InkSaveInfo"/> 即可。</returns>
        public virtual InkSaveInfo GetInkSaveInfo()
        {
            // Null means the stroke has nothing to save, and Ink.GetSaveInfo then returns null.
            return null;
        }

        /// <summary>
        /// 设置并重绘笔迹
        /// </summary>
        /// <param name="saveInfo">各类参数</param>
        public virtual void SetInkSaveInfo(InkSaveInfo saveInfo)
        {
        }
        #endregion
    }
}
