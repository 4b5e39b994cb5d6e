/*
 * Turns a press-move-release sequence into either one tap or a drag started, delta and completed
 * series, depending on whether the pointer ever leaves a circle of the given tolerance around the
 * press point. Down must come first: it records the origin and resets state, and Move and Up do
 * nothing until it has. Move checks distance from the origin until the threshold is crossed and
 * then reports every later move. Up picks tap or drag completed from the same flag and clears it.
 */
namespace Sytazo.Windows.Input;

/// <summary>
///     将一次“按下、移动、抬起”的输入序列转换为“点击”或“拖动开始、拖动、拖动结束”。移动距离超过容差后才算拖动。
/// </summary>
public class DownMoveUpToDragTapEventConverter
{
    private readonly Action<Point, Point> _tap;
    private readonly Action<Point, Point, Vector, Vector> _dragStarted;
    private readonly Action<Point, Point, Vector, Vector> _dragDelta;
    private readonly Action<Point, Point, Vector, Vector> _dragCompleted;
    /// <summary>
    /// _origin stays fixed for the whole sequence and anchors every total offset, while _last is
    /// the previous reported point, used for per-step deltas.
    /// </summary>
    private Point _origin;
    private Point _last;
    private double _tolerance;
    private bool _isDown;
    private bool _isDragging;

    /// <summary>
    ///     使用点击和拖动的回调初始化转换器。拖动回调的参数依次是：起点、当前点、相对起点的偏移、相对上一点的偏移。
    /// </summary>
    public DownMoveUpToDragTapEventConverter(Action<Point, Point> tap,
        Action<Point, Point, Vector, Vector> dragStarted,
        Action<Point, Point, Vector, Vector> dragDelta,
        Action<Point, Point, Vector, Vector> dragCompleted)
    {
        _tap = tap;
        _dragStarted = dragStarted;
        _dragDelta = dragDelta;
        _dragCompleted = dragCompleted;
    }

    /// <summary>
    ///     获取当前输入是否已成为拖动。
    /// </summary>
    public bool IsDragging => _isDragging;

    /// <summary>
    ///     开始一次输入。
    /// </summary>
    /// <param name="position">按下的位置。</param>
    /// <param name="tolerance">移动超过此距离才开始拖动。</param>
    public void Down(Point position, double tolerance)
    {
        _origin = position;
        _last = position;
        _tolerance = tolerance;
        _isDown = true;
        _isDragging = false;
    }

    /// <summary>
    ///     输入移动。首次超出容差时先报告拖动开始（位于起点），再报告这次移动。
    /// </summary>
    public void Move(Point position)
    {
        if (!_isDown)
        {
            return;
        }

        if (!_isDragging)
        {
            // A distance equal to the tolerance still counts as no movement: with tolerance 4 and
            // origin (0,0), a move to (3,0) returns here, and a move to (5,0) starts the drag.
            if ((position - _origin).Length <= _tolerance)
            {
                return;
            }

            _isDragging = true;
            _dragStarted?.Invoke(_origin, _origin, new Vector(), new Vector());
        }

        // _last is not advanced while inside the tolerance, so the first delta equals the full
        // offset: (5,0) minus (0,0) gives (5,0).
        var last = _last;
        _last = position;
        _dragDelta?.Invoke(_origin, position, position - _origin, position - last);
    }

    /// <summary>
    ///     结束一次输入：拖动过则报告拖动结束，否则报告点击。
    /// </summary>
    public void Up(Point position)
    {
        if (!_isDown)
        {
            return;
        }

        _isDown = false;
        if (_isDragging)
        {
            _isDragging = false;
            _dragCompleted?.Invoke(_origin, position, position - _origin, position - _last);
        }
        else
        {
            _tap?.Invoke(_origin, position);
        }
    }
}
