/*
 * Serves as the base for a live, still-being-drawn stroke shown as an adorner over a UI element.
 * Incoming stylus points enter through AppendPoints or AppendInkPoint. When
 * NeedCollectStrokeDetails is set they are first copied into StrokePointDetailsList, and they are
 * then handed to the OnAppendPoint hook that subclasses override. Subclasses draw by adding
 * visuals through AddVisual, RemoveVisual and ClearVisual, which all work on one private
 * VisualCollection that also backs the sealed child and layout overrides. Stroke colour and size
 * come from DrawingAttributes, either built from InkBoardSettings or passed in, and AsStatic turns
 * the ink into an Element.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 动态画笔的基类实现，用于表示某种类型的笔迹
    /// </summary>
    public abstract class DynamicInk : Adorner
    {
        /// <summary>
        /// 原始的笔触路径
        /// 使用惯性画笔会拦截掉，然后重新分配重新绘制
        /// </summary>
        private Pen _drawingPen;

        /// <summary>
        /// 转换为静态的元素
        /// </summary>
        /// <returns></returns>
        public abstract Element AsStatic();

        /// <summary>
        /// 获取原始的路径笔触
        /// </summary>
        [Obsolete("这个值没地方使用，请不要设置")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected Pen DrawingPen
        {
            get => _drawingPen;
            set => _drawingPen = value;
        }

        /// <summary>
        /// 获取原始的路径点数集合，外部不应该访问和操作这个字段，使用 <see cref="DynamicInk.AppendPoints(StylusPoint[])"/> 方法来添加新的点
        /// </summary>
        protected StylusPointCollection Points { get; } = new StylusPointCollection();

        /// <summary>
        /// 添加点
        /// </summary>
        /// <param name="points">点数</param>
        public void AppendPoints(StylusPoint[] points)
        {
            // Each point is first recorded in the detail list and then passed on. For an empty
            // array neither happens and OnAppendPoint is never called. isLastPoint is true only
            // for the final index, so for three points the flags are false, false, true.
            for (var index = 0; index < points.Length; index++)
            {
                // The point forwarded to OnAppendPoint is rebuilt from X, Y and PressureFactor
                // alone, so no other property of the incoming point is passed on. The detail list
                // receives the point unchanged.
                var stylusPoint = points[index];
                // 收集笔迹详细信息
                CollectStrokePointDetails(stylusPoint);
                // 添加按压点
                OnAppendPoint(new StylusPoint(stylusPoint.X, stylusPoint.Y, stylusPoint.PressureFactor), index == points.Length - 1);
            }
        }

        /// <summary>
        /// 添加墨水点，这是 EasiNote 的添加手写点
        /// </summary>
        /// <param name="point"></param>
        public void AppendInkPoint(StylusPoint point)
        {
            // 收集笔迹详细信息
            CollectStrokePointDetails(point);
            // Unlike AppendPoints, the point reaches OnAppendPoint as given and is always flagged
            // as the last point.
            OnAppendPoint(point, true);
        }

        /// <summary>
        /// 墨迹创建时间
        /// </summary>
        public DateTime CreatedTime { get; private set; }

        /// <summary>
        /// 外观属性
        /// </summary>
        public DrawingAttributes DrawingAttributes { get; }

        /// <summary>
        /// 获取点数集合
        /// <para>不同画笔实现可能会自己修改这些绘制的点数集合，如插值等</para>
        /// </summary>
        /// <returns></returns>
        public virtual StylusPointCollection GetPoints() => Points;

        /// <summary>
        /// 是否允许贝塞尔插值
        /// <remarks>
        /// 开启贝塞尔插值可以更好的保留落笔时候的细节，让移动时不会出现 90 度折角
        /// 虽然底层目前可以通过 <see cref="FitToCurve"/> 来设置更好的插值方法
        /// 但是在实际绘制的时候没有 <see cref="DynamicInk.IsBezierInterpolationEnabled"/> = true; 细节还是不如开启的效果
        /// </remarks>
        /// </summary>
        public bool IsBezierInterpolationEnabled { get; set; }

        /// <summary>
        /// 设备 ID
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 墨迹 ID
        /// </summary>
        public string InkId { get; set; }

        /// <summary>
        /// 原本的呈现墨迹
        /// </summary>
        public Ink Ink { get; set; }

        /// <summary>
        /// EasiNote 没有用到这个功能，请不要设置
        /// </summary>
        [Obsolete("这个属性耦合 EasiNet 业务，考虑删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsLocalInk { get; set; } = true;

        /// <summary>
        /// 课中投屏的客户端ID，暂时不用
        /// </summary>
        [Obsolete("这个属性耦合 EasiNet 业务，考虑删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ClientID { get; set; }

        /// <summary>
        /// 判断笔迹墨水是否绘制
        /// </summary>
        internal bool NeedCollectStrokeDetails { get; set; }

        /// <summary>
        /// 绘制笔迹的时候需要记录的墨迹点
        /// </summary>
        internal StrokePointCollection StrokePointDetailsList { get; } = new StrokePointCollection();

        /// <summary>
        /// 记录笔迹
        /// </summary>
        /// <param name="point"></param>
        private void CollectStrokePointDetails(StylusPoint point)
        {
            // When the flag is off, the point is dropped here and StrokePointDetailsList keeps
            // whatever it already holds.
            if (NeedCollectStrokeDetails)
            {
                StrokePointDetailsList.Add(point);
            }
        }

        /// <summary>
        /// Builds DrawingAttributes from the settings and then runs the main constructor below.
        /// </summary>
        protected DynamicInk(UIElement adornedElement, InkBoardSettings state) : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        protected DynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes) : base(adornedElement)
        {
            CreatedTime = DateTime.Now;

            // The collection must exist before anything can call AddVisual. Passing this makes the
            // ink the parent of every visual added, which is what lets GetVisualChild expose them
            // for rendering.
            _visuals = new VisualCollection(this);

            DrawingAttributes = drawingAttributes;

            // Paint 里面没用到 Brush，但是其他地方用到了
            Brush brush = new SolidColorBrush(DrawingAttributes.Color);
            // The brush and pen are frozen, so neither can be changed after construction.
            brush.Freeze();
            DrawingPen = new Pen(brush, DrawingAttributes.Width)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            DrawingPen.Freeze();
        }

        /// <summary>
        /// 添加一个原始点数
        /// </summary>
        /// <param name="point">添加的点</param>
        /// <param name="isLastPoint">这个点是否是最后一个点</param>
        protected virtual void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
        }

        /// <summary>
        /// 唯一允许入口添加一个视觉效果上的绘制
        /// </summary>
        /// <param name="visual">添加的视觉绘制</param>
        protected void AddVisual(Visual visual) => _visuals.Add(visual);

        /// <summary>
        /// 移除某个视觉效果
        /// </summary>
        /// <param name="visual">移除的话的元素视觉效果</param>
        protected void RemoveVisual(Visual visual)
        {
            // Checking first makes removing a visual that was never added, or was already removed,
            // a no-op.
            if (_visuals.Contains(visual))
            {
                _visuals.Remove(visual);
            }
        }

        /// <summary>
        /// 清空视觉效果
        /// </summary>
        protected void ClearVisual() => _visuals.Clear();

        /// <summary>
        /// 惯性画笔必选是否启动，默认为不启动
        /// </summary>
        public bool IsPostOptimizationEnabled { get; set; }

        /// <summary>
        /// Width and Height both equal thickness times scale, so a thickness of 2 with a scale of
        /// 1.5 gives a 3 by 3 tip.
        /// </summary>
        protected static DrawingAttributes CreateDrawingAttributes(InkBoardSettings state) => new ()
        {
            Color = state.InkColor,
            // 必须要将笔迹的墨迹增大才可以
            // 因为 Sytazo.Paint.Shell.Services.Inking.DynamicInBoardController.OnShouldEnterDynamicInking，会由于方法
            // Sytazo.Paint.Shell.Services.Inking.DynamicInBoardController.GetTransformScale 获取缩放，需要把 ScaleX 设置为与 Y 一样大，才能绘制同样粗细的图形，不然会被压缩图片
            // 这里也存在一个 ScaleX * ScaleY 之后，整个动态笔迹显示不一致的问题，因为原来的动态笔迹加入了一个纯白色的动态笔迹，所以这里如果设非统一的话可能会出现问题
            // 反正遗留问题很多，我没心思调查，还是当前默认全部都统一进行缩放吧
            Width = state.InkThickness * state.InkScale,
            Height = state.InkThickness * state.InkScale,
        };

        #region colleciton

        private readonly VisualCollection _visuals;

        /// <summary>
        /// Layout never resizes the ink: measure and arrange both report the current RenderSize
        /// whatever size is offered. These overrides are sealed, so subclasses cannot replace them.
        /// </summary>
        protected sealed override Size ArrangeOverride(Size finalSize) => RenderSize;

        protected sealed override Size MeasureOverride(Size availableSize) => RenderSize;

        /// <summary>
        /// Children are served straight from _visuals, so the count and index seen by WPF always
        /// match what AddVisual, RemoveVisual and ClearVisual left in the collection.
        /// </summary>
        protected sealed override Visual GetVisualChild(int index) => _visuals[index];

        protected sealed override int VisualChildrenCount => _visuals.Count;


        #endregion
    }
}
