using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework 
{
  /// <summary>
  /// 表示与画板上图元的移动拖拽变换操作相关的事件数据。
  /// </summary>
  public abstract class ManipulateTransformRoutedEventArgs : ApplyingTransformRoutedEventArgs
  {
    /// <summary>
    /// 初始化 <see cref="ManipulateTransformRoutedEventArgs"/> 类的新实例。
    /// </summary>
    /// <param name="routedEvent">与当前事件数据相关联的事件。</param>
    /// <param name="slide">操作所在的当前页面。</param>
    /// <param name="elements">操作中应用变换的图元。</param>
    protected ManipulateTransformRoutedEventArgs(RoutedEvent routedEvent, Slide slide,
      IEnumerable<Element> elements)
      : base(routedEvent, slide, elements, TransformBehavior.Manipulate, TransformBehavior.Manipulate)
    {
      // Select is deferred, so ElementIds re-reads the source sequence on each enumeration and
      // shows its contents at that moment, not at construction.
      elementIds = elements.Select(x => x.Id);
    }

    /// <summary>
    /// 获取当前变换操作的图元的编号集合。
    /// </summary>
    public IEnumerable<string> ElementIds => elementIds;

    /// <summary>
    /// 获取或设置当前操作中应用的变换矩阵。
    /// </summary>
    /// <remarks>
    /// 这个属性的值将作为变换相关逻辑中应用在各个图元上的 <see cref="Element.RenderTransform">变换矩阵</see>。
    /// </remarks>
    public Matrix TransformMatrix
    {
      get => transformMatrix;
      set { transformMatrix = value; }
    }

    /// <summary>
    /// 获取或设置当前操作中的变换矩阵是否是绝对矩阵。
    /// </summary>
    /// <remarks>
    /// 当 <see cref="IsAbsoluteMatrix"/> 为 <c>false</c> 时，<see cref="TransformMatrix">变换矩阵</see>将会叠加在图元原有变换矩阵上。
    /// 而当该属性值为 <c>true</c> 时，图元的变换矩阵将被替换为 <see cref="TransformMatrix"/>。
    /// </remarks>
    public bool IsAbsoluteMatrix
    {
      get => absoluteMatrix;
      set => absoluteMatrix = value;
    }

    /// <summary>
    /// 请改用 <see cref="IsAbsoluteMatrix"/> 属性。
    /// </summary>
    [Obsolete("请改用 IsAbsoluteMatrix 属性。", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool isAbsoluteMatrix
    {
      get => IsAbsoluteMatrix;
      set => IsAbsoluteMatrix = value;
    }

    /// <summary>
    /// 获取或设置应用在画板上的平移变换。
    /// </summary>
    /// <value>画板上的平移变换。</value>
    /// <remarks>
    /// 该偏移量应当对图元的矩形边框生效，但不影响图元的旋转角度。
    /// </remarks>
    public Vector BoardDeltaOffset
    {
      get => deltaOffset;
      set { deltaOffset = value; }
    }

    /// <summary>
    /// 获取或设置应用在画板上的缩放比率。
    /// </summary>
    /// <value>画板上的缩放比率。</value>
    /// <remarks>
    /// 缩放变换仅指缩放图元，而不指其他，比如字号。该比率不影响图元的旋转角度。
    /// </remarks>
    public double BoardDeltaScale
    {
      get => deltaScale;
      set { deltaScale = value; }
    }

    private readonly IEnumerable<string> elementIds;
    private Matrix transformMatrix;
    private Vector deltaOffset;
    /// <summary>
    /// This starts at 0, not 1, so a handler that never sets BoardDeltaScale reads a scale of 0.
    /// </summary>
    private double deltaScale;
    /// <summary>
    /// This defaults to true, so TransformMatrix replaces the element's transform unless a handler
    /// sets IsAbsoluteMatrix to false.
    /// </summary>
    private bool absoluteMatrix = true;
  }
}
