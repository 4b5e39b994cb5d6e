/*
 * Provides a base class and a rotate variant for transforms started from one of the selection
 * box's handle regions. StartTransform stores the owner, slide, elements, behavior and keyboard
 * manager, sets up a lazily created alignment engine, then calls OnStarted. The offset and angle
 * PerformTransform overloads forward to OnDelta, and CompleteTransform calls OnCompleted before
 * dropping the references. The rotate variant turns the owner's starting angle plus the user's
 * rotation into DesiredRotation. It snaps to anchor angles, or, for a lone rotate-sensitive
 * element, to that element's own angles while drawing alignment results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sytazo.Paint.Framework.Input;
using Sytazo.Windows.Mathematics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework
{
  /// <summary>
  /// 为分区域变换提供基类。
  /// </summary>
  public class SelectionPartitionTransformer
  {

    #region auxilliary fields, properties and methodss
    /// <summary>
    /// 获取 <see cref="SelectionPartitionTransformer"/> 类当前实例所使用的页面。
    /// </summary>
    protected Slide Slide { get; private set; }

    /// <summary>
    /// 获取创建当前选择集变换实例的编辑框。
    /// </summary>
    protected SelectionTransformer Owner { get; private set; }

    /// <summary>
    /// 获取当前选择集所依据的初始点击变换工具行为。
    /// </summary>
    protected TransformBehavior Behavior { get; private set; }

    /// <summary>
    /// 获取当前选择集使用的智能对齐引擎。
    /// </summary>
    protected IAlignmentEngine Aligner => aligner?.Value;

    /// <summary>
    /// 获取将要根据当前选择集分区域变换进行变换的图元集合。
    /// </summary>
    protected Element[] TransformingElements { get; private set; }


    /// <summary>
    /// 从当前变换中计算得到的边框。
    /// </summary>
    protected internal Rect DesiredBounds { get; protected set; }

    /// <summary>
    /// 从当前变换中计算得到的图元旋转角度。
    /// </summary>
    protected internal double DesiredRotation { get; protected set; }
    #endregion

    #region state fields and lazy evaluations
    /// <summary>
    /// Created per gesture in StartTransform and dropped in CompleteTransform; the engine itself is
    /// only built when Aligner is first read.
    /// </summary>
    private Lazy<IAlignmentEngine> aligner;
    #endregion

    /// <summary>
    /// 实现变换开始之后的操作。
    /// </summary>
    /// <param name="owner">整个选择集框选信息。</param>
    /// <param name="args">当前操作指向8个分区时的变换事件参数。</param>
    internal void StartTransform(SelectionTransformer owner, TransformRoutedEventArgs args)
    {
      Owner = owner;
      Slide = args.Slide;
      TransformingElements = args.TransformingElements;
      Behavior = args.CurrentBehavior;
      BoardKeyboardManager = BoardKeyboardManager.GetBoardKeyboardManager(Slide);

      // When every element sits inside a group, which an empty selection also satisfies, an empty
      // engine turns alignment off; otherwise the engine attached to the owner's owner is used, or
      // an empty one when none is attached.
      if (owner.Elements.All(e => e.IsGroupInnerElement()))
        aligner = new Lazy<IAlignmentEngine>(() => new EmptyAlignmentEngine(), LazyThreadSafetyMode.None);
      else
        aligner = new Lazy<IAlignmentEngine>(() => AlignmentDependencyProperty.GetAlignmentEngine((DependencyObject)owner.Owner) ?? new EmptyAlignmentEngine(), LazyThreadSafetyMode.None);


      // Runs last, so overrides see every field already set.
      OnStarted();
    }

    /// <summary>
    /// 实现变换完成之后的操作。
    /// </summary>
    /// <param name="isCanceled">当前变换是否被取消。</param>
    internal void CompleteTransform(bool isCanceled)
    {
      // Called before the fields are cleared, so overrides can still use Slide, Owner and Aligner.
      OnCompleted();
      Slide = null;
      TransformingElements = null;
      Owner = null;
      aligner = null;
    }

    /// <summary>
    /// 输入为边框的进行的分区域变换。
    /// </summary>
    /// <param name="targetBounds">进行变换期望达到的矩形。</param>
    /// <param name="args">用外部输入来修饰变换行为的参数。</param>
    internal void PerformTransform(Rect targetBounds, object[] args)
    {
    }

    /// <summary>
    /// 输入为二维偏移量的分区域变换。
    /// </summary>
    /// <param name="userOffset">进行变换的二维偏移量。</param>
    /// <param name="args">用外部输入来修饰变换行为的参数。</param>
    internal void PerformTransform(Vector userOffset, object[] args)
    {
      // Offset and angle input go to the OnDelta overrides; the rotate subclass sets
      // DesiredRotation there.
      OnDelta(userOffset, args);
    }

    /// <summary>
    /// 输入为角度的分区域变换。
    /// </summary>
    /// <param name="userRotated">进行变换的角度偏移量。</param>
    /// <param name="args">用外部输入来修饰变换行为的参数。</param>
    internal void PerformTransform(double userRotated, object[] args)
    {
      OnDelta(userRotated, args);
    }

    protected virtual void OnStarted()
    {
    }

    protected virtual void OnDelta(Vector userOffset, object[] args)
    {
    }

    protected virtual void OnDelta(double userRotated, object[] args)
    {
    }

    protected virtual void OnCompleted()
    {
    }

    /// <summary>
    /// Reads the physical Shift keys directly; unlike IsWithShift it ignores the board keyboard
    /// manager, and it is what static FindNearestMinAngle uses.
    /// </summary>
    protected static bool WithShift
    {
      get
      {
        return Keyboard.IsKeyDown(Key.LeftShift) ||
               Keyboard.IsKeyDown(Key.RightShift);
      }
    }

    protected static bool WithCtrl => Keyboard.Modifiers.HasFlag(ModifierKeys.Control);

    protected static bool WithAlt => Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);

   

    [CanBeNull]
    private BoardKeyboardManager BoardKeyboardManager { get; set; }

    /// <summary>
    /// Prefers the slide's board keyboard manager, found in StartTransform, and falls back to the
    /// keyboard's modifier state when there is none.
    /// </summary>
    protected bool IsWithShift =>
      BoardKeyboardManager?.WithShift ?? Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

    protected bool IsWithCtrl =>
      BoardKeyboardManager?.WithCtrl ?? Keyboard.Modifiers.HasFlag(ModifierKeys.Control);

    protected bool IsWithAlt =>
      BoardKeyboardManager?.WithAlt ?? Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
  }

  /// <summary>
  /// 实现分区域变换中的旋转变换。
  /// </summary>
  public class SelectionRotateTransformer : SelectionPartitionTransformer
  {
    /// <summary>
    /// 旋转时的参考角度集合。
    /// </summary>
    private static readonly double[] fixedAngles = new double[] { 0, 90, 180, 270 };

    /// <summary>
    /// 15度变换中的需要吸附的角度。
    /// </summary>
    static private readonly Lazy<double[]> extraAngles
      = new System.Lazy<double[]>(() => Enumerable.Range(0, 24).Select(x => (double)(x * 15)).ToArray());

    /// <summary>
    /// Static; OnStarted replaces it with the lone rotate-sensitive element's angles, and
    /// FindNearestMinAngle searches only this list while isSingle is set.
    /// </summary>
    static List<double> rotateSensitiveAngles = new();

    /// <summary>
    /// 当前选择集吸附的角度列表的虚拟对象。
    /// </summary>
    private List<double> alignedAngles;

    /// <summary>
    /// 用于区分选择集的边框/矩阵变换起始点击的角度。
    /// </summary>
    private double initialRotation;


    /// <summary>
    /// 15度变换中，吸附到固定角度的最小偏移量。
    /// </summary>
    private const double baseThreshold = 15;

    /// <summary>
    /// Static, so it is shared by every instance and read by static FindNearestMinAngle; set in
    /// OnStarted for a lone rotate-sensitive element and cleared in OnCompleted.
    /// </summary>
    static private bool isSingle;
    protected override void OnStarted()
    {
      // Base angle that OnDelta adds the user's rotation to.
      initialRotation = Owner.Rotation;
      if (TransformingElements.Length == 1)
      {
        var element = TransformingElements[0] as IRotateSensitive;
        if (element != null)
        {
          isSingle = true;
          rotateSensitiveAngles = element.GetSensitiveAngles();
          Aligner.Prepare(Slide, Slide.Elements.Except(TransformingElements), TransformingElements);
          return;
        }
      }
      //复制
      alignedAngles = fixedAngles.ToList();
      // The starting angle joins the anchors so it can be snapped back to; e.g. a start of 37
      // gives anchors 0, 90, 180, 270 and 37.
      if (!alignedAngles.Contains(initialRotation))
      {
        alignedAngles.Add(initialRotation);
      }
    }

    protected override void OnDelta(double userRotated, object[] args)
    {
      // args[0], when present, is unboxed as a double radius; with no arguments the radius is 0.
      var radius = args.Any() ? (double)args[0] : 0;
      var angle = initialRotation + userRotated;
      // Wraps into the 0 to 360 range before rounding to one decimal; e.g. start 350 plus 20 gives
      // 10, and a total of -5 gives 355.
      angle = Math.Round((angle % 360 + 360) % 360, 1);
      // Clears the previous frame's alignment drawing before a new one may be drawn.
      if (isSingle)
        Aligner.Clear();
      // Holding Alt turns snapping off and keeps the raw angle.
      if (!IsWithAlt)
      {
        double baseThreshold;
        if (IsWithShift)
        {
          baseThreshold = SelectionRotateTransformer.baseThreshold;
        }
        else
        {
          // Without Shift the threshold is the angle whose sine is 10/radius, clamped to 3..15
          // degrees, so it shrinks as the radius grows: radius 100 gives about 5.7, any positive
          // radius up to 20 gives 15, radius 1000 gives 3, and a radius of 0 or less gives 3.
          baseThreshold = radius <= 0 ? 3 : Math.Asin(Math.Min(1, 10 / radius)) * 180 / Math.PI;
          baseThreshold = Math.Min(SelectionRotateTransformer.baseThreshold, baseThreshold);
          baseThreshold = Math.Max(3, baseThreshold);
        }

        // Snaps only when the nearest anchor is strictly closer than the threshold.
        var (nearestAngle, minOffset) = FindNearestMinAngle(angle, alignedAngles);
        if (minOffset < baseThreshold)
        {
          angle = nearestAngle;
          // Alignment is drawn only for a lone rotate-sensitive element with a real engine, using
          // the result that element reports for the snapped angle.
          if (isSingle && !(Aligner is EmptyAlignmentEngine))
          {
            if (TransformingElements[0] is IRotateSensitive element)
            {
              var result = element.GetAlignResult(angle);
              Aligner.DrawAlignResult(result);
            }
          }
        }
      }

      DesiredRotation = angle;
    }

    protected override void OnCompleted()
    {
      initialRotation = 0;
      if (isSingle)
      {
        // aligner may be null
        Aligner?.Clear();
        // Resetting the shared flag keeps the next gesture, on any instance, from searching this
        // element's sensitive angles.
        isSingle = false;
      }
      else
      {
        alignedAngles = null;
      }
    }

    /// <summary>
    /// 输出给定角度附近的最近锚定角度及偏移量信息。
    /// </summary>
    /// <param name="angle">输入的角度。</param>
    /// <param name="aligningAngles">期望吸附到的备选锚定角度集合。</param>
    /// <returns>第一个返回值为输出吸附的角度，第二个返回值为该角度和输入角度的偏移量。</returns>
    public static (double nearestAngle, double minOffset) FindNearestMinAngle(double angle,
      IList<double> aligningAngles = null)
    {
      // Falls back to a copy of 0, 90, 180, 270 when no list is given.
      aligningAngles ??= fixedAngles.ToList();

      // Shift, read from the physical keys, adds every multiple of 15 from 0 to 345.
      var angles = WithShift ? aligningAngles.Union(extraAngles.Value).Distinct().ToList() : aligningAngles;
      // 如果单个图元，用旋转敏感点的角度，进行智能对齐
      IList<double> condition;
      // For a lone rotate-sensitive element the static sensitive angles replace the candidate list
      // entirely, Shift additions included.
      if (isSingle)
      {
        condition = rotateSensitiveAngles;
      }
      else
      {
        condition = angles;
      }
      // The chosen list must hold at least one angle, since its first entry is read
      // unconditionally. Offsets are measured around the circle, so 355 is 5 away from 0, and on
      // ties the earlier entry wins because the comparison is strict.
      var targetAngle = condition[0];
      var minOffset = Math.Abs(condition[0] - angle);
      minOffset = minOffset > 180 ? 360 - minOffset : minOffset;
      for (int index = 1; index < condition.Count; index++)
      {
        var currentAngle = condition[index];
        var currentOffset = Math.Abs(currentAngle - angle);
        currentOffset = currentOffset > 180 ? 360 - currentOffset : currentOffset;
        if (currentOffset < minOffset)
        {
          minOffset = currentOffset;
          targetAngle = currentAngle;
        }
      }
      return (targetAngle, minOffset);
    }

    /// <summary>
    /// 建议使用 <see cref="FindNearestMinAngle"/> 方法代替
    /// </summary>
    [Obsolete("建议使用 FindNearestMinAngle 方法代替")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static Tuple<double, double> FindNearestAngle(double angle, IList<double> aligningAngles = null)
    {
      // Same result as FindNearestMinAngle, wrapped in a Tuple.
      var (nearestAngle, minOffset) = FindNearestMinAngle(angle, aligningAngles);
      return new Tuple<double, double>(nearestAngle, minOffset);
    }

    /// <summary>
    /// 输入的旋转角度是否足够大以至于不吸附到0或360度。
    /// </summary>
    /// <param name="rotation">旋转角度数。</param>
    /// <param name="threshold">阈值偏移角度。</param>
    public static bool IsRotationBigEnough(double rotation, double threshold)
    {
      // True when |rotation| mod 360 lies strictly between threshold and 360 minus threshold; e.g.
      // with threshold 3, -365 (mod 5) gives true and 358 gives false.
      return Math.Abs(rotation) % 360 > threshold &&
             Math.Abs(rotation) % 360 < 360 - threshold;
    }
  }
}
