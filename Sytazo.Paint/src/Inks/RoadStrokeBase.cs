/*
 * Base class for strokes drawn as a repeating pattern. A subclass fills DrawActions with one
 * drawing action per step, and DrawPoint runs them in turn, wrapping back to the first, so the
 * pattern repeats along the stroke. CheckPoint gates drawing: it rejects points at negative
 * infinity and treats a PrePoint at negative infinity as having no previous point. In that case it
 * adopts the incoming point as the reference and restarts the pattern.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 线条笔迹的基类
/// </summary>
public abstract class RoadStrokeBase : StrokeBase, IRoadStroke
{
    /// <summary>
    /// 每个步的偏移行为
    /// </summary>
    protected abstract void InitialDrawBehaviors();

    #region 构造方法

    /// <summary>
    /// 线条笔迹
    /// </summary>
    protected RoadStrokeBase([NotNull] StylusPointCollection stylusPoints, double scale) : base(stylusPoints)
    {
        // A scale of zero or below throws ArgumentException. The other constructor skips this
        // check and leaves Scale at the field default of 1.
        if (scale <= 0)
        {
            throw new ArgumentException($"{scale}必须为正");
        }
        Scale = scale;
    }

    /// <summary>
    /// 线条笔迹
    /// </summary>
    protected RoadStrokeBase(
        [NotNull] StylusPointCollection stylusPoints,
        [NotNull] DrawingAttributes drawingAttributes) : base(stylusPoints,
        drawingAttributes)
    {
    }

    #endregion 构造方法

    #region 字段与属性

    /// <summary>
    /// 当前笔迹的模型高度
    /// </summary>
    protected double RoadHeight { get; set; }

    /// <summary>
    /// 当前笔迹的笔刷
    /// </summary>
    protected Brush Brush { get; set; }

    /// <summary>
    /// 当前笔迹的线条
    /// </summary>
    protected Pen Pen { get; set; }

    /// <summary>
    /// 上一次绘制的点
    /// </summary>
    protected Point PrePoint { get; set; }

    /// <summary>
    /// 笔刷的宽度
    /// </summary>
    public double StepLength
    {
        get => _stepLength;
        protected set => _stepLength = value;
    }

    /// <summary>
    /// 笔刷的个数
    /// </summary>
    public int StepAmount => DrawActions == null ? -1 : DrawActions.Count;

    /// <summary>
    /// 笔刷反射
    /// </summary>
    public IList<Action<DrawingContext, Point>> DrawActions
    {
        get => _drawActions;
        set => _drawActions = value;
    }

    /// <summary>
    /// 缩放
    /// </summary>
    protected double Scale
    {
        get => _scale;
        set => _scale = value;
    }

    /// <summary>
    /// 检查点是否满足要求
    /// </summary>
    protected bool CheckPoint(Point point)
    {
        // Only negative infinity is rejected here. NaN and positive infinity pass this check.
        if (point.X.Equals(Double.NegativeInfinity) || point.Y.Equals(Double.NegativeInfinity))
        {
            return false;
        }

        if (PrePoint.X.Equals(Double.NegativeInfinity) || PrePoint.Y.Equals(Double.NegativeInfinity))
        {
            // The first valid point after a reset becomes the reference and restarts the pattern
            // at step 0. Returning false means the point is not drawn as a step itself.
            PrePoint = point;
            _iterator = 0;
            return false;
        }

        return true;
    }

    /// <summary>
    /// 画点，会转俩用笔迹迭代器中的笔刷绘制点
    /// </summary>
    protected void DrawPoint(DrawingContext drawingContext, Point pt)
    {
        if (DrawActions == null)
        {
            throw new InvalidOperationException("必须先设置DrawActions才可以调用");
        }

        // Steps cycle in order. With three actions, successive calls use indices 0, 1, 2, 0, 1 and
        // so on.
        DrawActions[_iterator](drawingContext, pt);
        EnsureIndex();
    }

    #endregion 字段与属性

    #region 私有方法

    /// <summary>
    /// 用于更新笔刷迭代器的当前索引
    /// </summary>
    private void EnsureIndex()
    {
        _iterator++;
        // For example, with StepAmount 3, index 2 advances to 3, which is ≥ 3, so it wraps to 0.
        if (_iterator >= StepAmount)
        {
            _iterator = 0;
        }
    }

    /// <summary>
    /// 初始化笔迹的样式
    /// </summary>
    protected virtual void InitialDrawingAttributes(Color color, double width)
    {
        // Square caps extend each line end by half the pen width beyond its endpoint, which is
        // standard WPF PenLineCap.Square behaviour.
        Brush = new SolidColorBrush(color);
        Pen = new Pen(Brush, width)
        {
            StartLineCap = PenLineCap.Square,
            EndLineCap = PenLineCap.Square
        };
    }

    #endregion 私有方法

    #region 私有字段

    /// <summary>
    /// Index of the next action in DrawActions. It is shared across DrawPoint calls and reset to 0
    /// by CheckPoint.
    /// </summary>
    private int _iterator;

    private double _scale = 1;

    private double _stepLength;

    private IList<Action<DrawingContext, Point>> _drawActions;

    #endregion 私有字段
}
