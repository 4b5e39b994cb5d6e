/*
 * Snaps moving element bounds or points to alignment candidates, and draws the matching guide
 * lines over a slide. Each engine runs its ordered aligner list. For snapping it keeps the first
 * horizontal and the first vertical match. For drawing it merges every match from every aligner.
 * Prepare must run before aligning or drawing: it records the host slide and its settings, then
 * hands the static and operating elements to each aligner. Drawing lazily attaches an adorner to
 * the slide's adorner layer, which renders each alignment data item with a presenter named by an
 * attribute on the data's class. The remaining types are the data items themselves: vertex lists,
 * edges, planes, bounds with a corner, and axis-aligned lengths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Features.Utils;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
  public class AlignmentEngine : IAlignmentEngine
  {
    /// <summary>
    /// Shared engine created by the static constructor with its aligner list emptied; Get(Slide)
    /// returns it when no engine is attached to the slide.
    /// </summary>
    private static readonly AlignmentEngine _empty;

    /// <summary>
    /// Replaced on every Prepare from the slide's settings and read by the adorner on each render.
    /// </summary>
    private Settings.AlignmentSettings _presenterSettings;

    /// <summary>
    /// Null until Prepare runs; the adorner setup and the board coordinate conversion both read it,
    /// so drawing before Prepare has no slide to attach to.
    /// </summary>
    private Slide _hostSlide;

    /// <summary>
    /// Null until the first DrawAlignResult; Clear sets it back to null so the next draw builds and
    /// attaches a fresh adorner.
    /// </summary>
    private DispatcherLazy<(AdornerLayer AdornerLayer, AlignPresenterAdorner Adorner)> _presenterAdornerGroup;

    /// <summary>
    /// 获取该面板中对齐辅助线使用的对齐器引擎。
    /// </summary>
    /// <param name="board">要获取对齐引擎的面板。</param>
    public static AlignmentEngine Get(Board board)
    {
      // Reads the engine attached to the board; a missing one is created once and stored, so later
      // calls on the same board return the same instance.
      var engine = (AlignmentEngine)AlignmentDependencyProperty.GetAlignmentEngine(board);
      if (engine == null)
      {
        // A new engine starts with an empty Aligners list.
        engine = new AlignmentEngine();
        AlignmentDependencyProperty.SetAlignmentEngine(board, engine);
      }

      return engine;
    }
    /// <summary>
    /// 设置该面板中对齐辅助线使用的对齐器引擎。
    /// </summary>
    /// <param name="board">要设置对齐引擎的面板。</param>
    /// <param name="engine">要设置的对齐引擎。</param>
    public static void Set(Board board, AlignmentEngine engine)
    {
      AlignmentDependencyProperty.SetAlignmentEngine(board, engine);
    }
    /// <summary>
    /// 获取绘制中的幻灯片使用的对齐引擎，如果没有则返回一个空的对齐引擎，该引擎不会生成任何对齐关系。
    /// </summary>
    /// <param name="slide">要获取对齐引擎的幻灯片。</param>
    public static AlignmentEngine Get(Slide slide)
    {
      // Unlike Get(Board), this never creates an engine, so callers get results built from default
      // SingleAlignResult instances instead of a null.
      return (AlignmentEngine)AlignmentDependencyProperty.GetAlignmentEngine(slide) ?? Empty;
    }

    /// <summary>
    /// 获取一个空的对齐引擎，该引擎不会生成任何对齐关系。
    /// </summary>
    public static AlignmentEngine Empty => _empty;

    static AlignmentEngine()
    {
      _empty = new AlignmentEngine();
      _empty.Aligners.Clear();
    }

    private readonly List<AlignerBase> _aligners = new List<AlignerBase>();

    /// <summary>
    /// 创建 <see cref="AlignmentEngine"/> 类新实例。
    /// </summary>
    private AlignmentEngine()
    {
    }

    /// <summary>
    /// 获取用于呈现对齐线装饰器的装饰器层和装饰器。
    /// </summary>
    /// <returns>返回一个元组，其中包含呈现对齐线的装饰器层和装饰器。</returns>
    private (AdornerLayer AdornerLayer, AlignPresenterAdorner Adorner) GetAlignPresenterGroup()
    {
      // Runs through the DispatcherLazy on first access of PresenterAdorner or
      // PresenterAdornerLayer; the adorner covers the board's render source for the host slide.
      var adorner = new AlignPresenterAdorner(Board.GetRenderSource(_hostSlide), this);
      var layer = AdornerLayer.GetAdornerLayer(_hostSlide);
      // A slide that is not yet in the visual tree has no adorner layer, so the first draw fails
      // here.
      if (layer == null)
      {
        throw new InvalidOperationException("Slide 必须已经显示在可视化树中才可以呈现对齐线。");
      }
      layer.Add(adorner);
      return ( layer, adorner );
    }

    /// <summary>
    /// 获取用于进行对齐的对齐器。
    /// </summary>
    public List<AlignerBase> Aligners => _aligners;

    /// <summary>
    /// 属性用于获取呈现器的设置选项。
    /// </summary>
    internal AlignmentSettings PresenterSettings
    {
      get => _presenterSettings;
      private set => _presenterSettings = value;
    }

    /// <summary>获取一组元素的对齐区域。</summary>
    /// <param name="elements">要获取对齐区域的元素集合。</param>
    /// <returns>返回对齐区域。</returns>
    public Rect GetAlignmentBounds(IEnumerable<Element> elements)
    {
      // Starting from Rect.Empty makes the first union adopt that element's bounds; no elements
      // yields Rect.Empty. Example: (0,0,10,10) and (20,5,10,10) unite to (0,0,30,15).
      var resultBounds = Rect.Empty;
      //计算指定元素构成的边框区域
      foreach (var element in elements)
      {
        resultBounds.Union(element.GetTransformedAlignmentBounds());
      }
      return resultBounds;
    }

    /// <summary>
    /// 准备对齐引擎，使其可以进行绘制或对齐。在进行绘制或对齐之前必须经过此方法。
    /// </summary>
    /// <param name="slide">准备对齐引擎的幻灯片。</param>
    /// <param name="staticElements">幻灯片中的静态场景元素集合。这些元素在对齐或绘制的过程中不会发生变化。</param>
    /// <param name="operatingElements">幻灯片中的正在参与对齐的元素。这些元素在对齐或绘制的过程中会发生变化。</param>
    public void Prepare(Slide slide, IEnumerable<Element> staticElements, IEnumerable<Element> operatingElements)
    {
      _hostSlide = slide;
      PresenterSettings = slide.GetSettings<AlignmentSettings>();
      // Materialising deferred sequences once lets every aligner enumerate the same elements
      // repeatedly without re-running the query.
      var static1 = staticElements as ICollection<Element> ?? staticElements.ToArray();
      var operating = operatingElements as ICollection<Element> ?? operatingElements.ToArray();
      foreach (var aligner in Aligners)
      {
        aligner.Prepair(slide, static1, operating);
      }
    }


    #region Align
    #region Align with single Target

    /// <summary>
    /// 进行对齐，获取可能产生的对齐结果。
    /// </summary>
    /// <param name="bounds">已知的执行对齐操作的元素的区域。</param>
    /// <param name="point">已知的图形变换中心。</param>
    /// <returns>返回一个 <see cref="AlignResult"/> 对象，其中包含可能产生的对齐结果。</returns>
    public AlignResult Align(Rect bounds, Point point)
    {
      // The lambda ignores its value argument and uses the captured bounds and point; the apply
      // step moves a point by the chosen offsets, e.g. offsets 3 and -2 turn (10,10) into (13,8).
      return Align(point, (aligner, value) => aligner.Align(bounds, point), (result, value) => new Point(result.Horizontal.Offset + value.X, result.Vertical.Offset + value.Y));
    }
    /// <summary>
    /// 进行对齐，获取可能产生的对齐结果。
    /// </summary>
    /// <param name="bounds">将要进行对齐的区域。</param>
    /// <returns>返回一个 <see cref="AlignResult"/> 对象，其中包含可能产生的对齐结果。</returns>
    public AlignResult Align(Rect bounds)
    {
      // The apply step moves the rectangle's position by the offsets but keeps the width and
      // height of the captured bounds, not those of the value it is applied to.
      return Align(bounds, (aligner, value) => aligner.Align(bounds), (result, value) => new Rect(result.Horizontal.Offset + value.X, result.Vertical.Offset + value.Y, bounds.Width, bounds.Height));
    }


    #endregion

    #region Align with multi target
    /// <summary>
    /// 对齐传入的参数，并返回可能产生的对齐结果。
    /// </summary>
    /// <param name="boundsArray">传入的用于对齐的数组。这些数组必须对应相同的元素。</param>
    /// <returns>返回一个 <see cref="AlignResult"/> 对象，其中包含可能产生的第一个对齐结果。</returns>
    public AlignResult Align(params Rect[] boundsArray)
    {
      // Each rectangle goes through the full aligner pass in array order; the first rectangle to
      // align on an axis decides that axis, and the loop stops once both axes are found.
      SingleAlignResult horizontalResult = null, verticalResult = null;
      foreach (var bounds in boundsArray)
      {
        var alignResult = Align(bounds);
        if (alignResult.Horizontal.IsAligned && horizontalResult is null)
        {
          horizontalResult = alignResult.Horizontal;
        }

        if (alignResult.Vertical.IsAligned && verticalResult is null)
        {
          verticalResult = alignResult.Vertical;
        }

        if (horizontalResult is not null && verticalResult is not null)
        {
          break;
        }
      }

      // An empty array or no match on an axis leaves a default SingleAlignResult for that axis.
      var result = new AlignResult(horizontalResult ?? new SingleAlignResult(), verticalResult ?? new SingleAlignResult());
      // Unlike the single-rectangle overload, this apply step keeps the size of the value passed
      // in.
      result.SetApplyMethod<Rect>((r, v) => new Rect(r.Horizontal.Offset + v.X, r.Vertical.Offset + v.Y, v.Width, v.Height));
      return result;

    }

    #endregion

    /// <summary>
    /// 对齐传入的参数，并返回可能产生的对齐结果。
    /// </summary>
    /// <typeparam name="T">传入的用于对齐的参数的类型。</typeparam>
    /// <returns>返回一个 <see cref="AlignResult"/> 对象，其中包含可能产生的第一个对齐结果。</returns>
    private AlignResult Align<T>(T source, Func<AlignerBase, T, AlignResult> align, Func<AlignResult, T, T> apply)
    {
      // Aligners are consulted in list order, so an earlier aligner takes priority per axis; later
      // aligners run only while an axis is still unmatched.
      SingleAlignResult horizontalResult = null, verticalResult = null;
      foreach (var aligner in Aligners)
      {
        var alignResult = align(aligner, source);
        if (alignResult.Horizontal.IsAligned && horizontalResult is null)
        {
          horizontalResult = alignResult.Horizontal;
        }

        if (alignResult.Vertical.IsAligned && verticalResult is null)
        {
          verticalResult = alignResult.Vertical;
        }

        if (horizontalResult is not null && verticalResult is not null)
        {
          break;
        }
      }

      var result = new AlignResult(horizontalResult ?? new SingleAlignResult(), verticalResult ?? new SingleAlignResult());
      // The caller's apply function is stored on the result so it can later turn the offsets into
      // an adjusted value of type T.
      result.SetApplyMethod(apply);
      return result;

    }

    #endregion

    /// <summary>
    /// 属性用于获取对齐辅助线展示装饰器层。
    /// </summary>
    private AdornerLayer PresenterAdornerLayer => _presenterAdornerGroup.Value.AdornerLayer;

    /// <summary>
    /// 属性用于获取对齐辅助展示器装饰器。
    /// </summary>
    private AlignPresenterAdorner PresenterAdorner => _presenterAdornerGroup.Value.Adorner;

    #region Draw

    /// <summary>
    /// 执行绘制对齐线的操作。
    /// </summary>
    /// <param name="bounds">执行操作的元素的边框。</param>
    public void Draw(Rect bounds)
    {
      // No extra data is merged for a plain rectangle.
      DrawCore(aligner => aligner.Align(bounds),
        dc => { });
    }
    /// <summary>
    /// 执行绘制对齐线的操作。
    /// </summary>
    /// <param name="boundsArray">执行操作的元素的边框集合。</param>
    public void Draw(params Rect[] boundsArray)
    {
      // Unlike Align(params Rect[]), every aligned axis from every rectangle is merged, so all
      // matching guides appear rather than only the first.
      DrawCore(aligner =>
      {
        var horizontal = new SingleAlignResult();
        var vertical = new SingleAlignResult();
        foreach (var bounds in boundsArray)
        {
          var alignResult = aligner.Align(bounds);
          if (alignResult.Horizontal.IsAligned)
          {
            horizontal.AlignmentData.Merge(alignResult.Horizontal.AlignmentData);
          }
          if (alignResult.Vertical.IsAligned)
          {
            vertical.AlignmentData.Merge(alignResult.Vertical.AlignmentData);
          }
        }
        return new AlignResult(horizontal, vertical);
      },
        dc => { });
    }

    /// <summary>
    /// 执行绘制对齐线的操作。
    /// </summary>
    /// <param name="bounds">执行操作的元素的边框。</param>
    /// <param name="point">执行操作的元素的基点。</param>
    /// <param name="mergeBoundsEdgeOverPoint">获取是否总是使用边缘线覆盖当前点。</param>
    public void Draw(Rect bounds, Point point, bool mergeBoundsEdgeOverPoint = false)
    {
      // Anchor data is merged only into an axis that some aligner matched, as AlignForDrawing
      // invokes mergeData per aligned axis.
      DrawCore(aligner => aligner.Align(bounds, point),
        dc =>
        {
          // With the flag set, edges whose coordinate lies within 0.0625 of the point are added
          // instead of the point. Example: bounds (0,0,100,50) and point (100,25) add the right
          // edge from (100,0) to (100,50).
          if (mergeBoundsEdgeOverPoint)
          {
            // Top and bottom exclude each other through the else-if, so a zero-height bounds
            // matches top only; left and right are tested independently.
            if (Nearly.Equals(bounds.Top, point.Y, 0.0625))
            {
              dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.TopRight), true);
            }
            else if (Nearly.Equals(bounds.Bottom, point.Y, 0.0625))
            {
              dc.Merge(new AlignmentLine(bounds.BottomLeft, bounds.BottomRight), true);
            }

            if (Nearly.Equals(bounds.Left, point.X, 0.0625))
            {
              dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.BottomLeft), true);
            }
            if (Nearly.Equals(bounds.Right, point.X, 0.0625))
            {
              dc.Merge(new AlignmentLine(bounds.TopRight, bounds.BottomRight), true);
            }
          }
          else
          {
            // Without the flag only the point itself is added as alignment data.
            dc.Merge(new AlignmentPoint(point), true);
          }
        });
    }

    /// <summary>
    /// 绘制对齐辅助线的内部实现。
    /// </summary>
    /// <param name="doAligning">对齐的实际方法。</param>
    /// <param name="mergeData">向对齐数据集合合并新的数据的方法。</param>
    private void DrawCore(Func<AlignerBase, AlignResult> doAligning, Action<AlignmentDataCollection> mergeData)
    {
      // Alignment and presentation are split so DrawAlignResult can also show results computed
      // elsewhere.
      var alignResult = AlignForDrawing(doAligning, mergeData);
      DrawAlignResult(alignResult);
    }
    #endregion

    /// <summary>
    /// A null result is ignored. The first real call creates the lazy adorner group, and clearing
    /// also goes through the adorner, so even an unaligned result attaches it.
    /// </summary>
    public void DrawAlignResult(AlignResult result)
    {
      if (result is null)
      {
        return;
      }

      // The adorner must be created on the current thread, as CurrentThreadOnly is requested.
      _presenterAdornerGroup ??= new DispatcherLazy<(AdornerLayer AdornerLayer, AlignPresenterAdorner Adorner)>(GetAlignPresenterGroup, DispatcherLazyCreationMode.CurrentThreadOnly);
      if (result.IsAligned)
      {
        PresenterAdorner.Draw(result);
      }
      else
      {
        PresenterAdorner.ClearPresenter();
      }
    }

    /// <summary>
    /// 执行的对齐操作的内部实现。
    /// </summary>
    /// <param name="doAligning">对齐的实际方法。</param>
    /// <param name="mergeData">向对齐数据集合合并新的数据的方法。</param>
    /// <returns>返回执行操作完成的对齐结果。</returns>
    private AlignResult AlignForDrawing(Func<AlignerBase, AlignResult> doAligning,
      Action<AlignmentDataCollection> mergeData)
    {
      // Both axes collect data merged from every aligner instead of keeping only the first match
      // as Align<T> does.
      var horizontalAlignData = new SingleAlignResult();
      var verticalAlignData = new SingleAlignResult();
      //遍历所有的对齐器
      foreach (var aligner in Aligners)
      {
        var oldThreshold = aligner.AlignThreshold;
        // Each aligner temporarily uses the drawing threshold from AlignmentDataCollection and
        // gets its own value back afterwards, so snapping thresholds are not changed by drawing.
        aligner.AlignThreshold = AlignmentDataCollection.Threshold;
        var alignResult = doAligning(aligner);
        aligner.AlignThreshold = oldThreshold;
        if (alignResult.Horizontal.IsAligned)
        {
          horizontalAlignData.AlignmentData.Merge(alignResult.Horizontal.AlignmentData);
          mergeData(horizontalAlignData.AlignmentData);
        }

        if (alignResult.Vertical.IsAligned)
        {
          verticalAlignData.AlignmentData.Merge(alignResult.Vertical.AlignmentData);
          mergeData(verticalAlignData.AlignmentData);
        }
      }
      return new AlignResult(horizontalAlignData, verticalAlignData);
    }
    /// <summary>
    /// 清除与绘制对齐辅助线相关的内部状态。
    /// </summary>
    public void Clear()
    {
      // Nothing was drawn yet, so there is no adorner to remove.
      if (_presenterAdornerGroup == null)
      {
        return;
      }
      PresenterAdorner.ClearPresenter();
      PresenterAdornerLayer.Remove(PresenterAdorner);
      // Dropping the lazy group makes the next DrawAlignResult create and attach a new adorner.
      _presenterAdornerGroup = null;
    }

    /// <summary>
    /// 对齐线呈现器的装饰器。
    /// </summary>
    private class AlignPresenterAdorner : Adorner
    {
      /// <summary>
      /// Gives render access to the engine's current settings and host slide.
      /// </summary>
      private readonly AlignmentEngine _owner;

      /// <summary>
      /// Latest result to render; null means render nothing.
      /// </summary>
      private AlignResult _data;

      /// <summary>
      /// Child DrawingVisuals reused by index across renders; only ClearPresenter empties the
      /// collection.
      /// </summary>
      private readonly VisualCollection _visualCollection;

      /// <summary>
      /// One presenter per data type, created once; types without a presenter attribute are stored
      /// with null so the reflection lookup is not repeated.
      /// </summary>
      private readonly Dictionary<Type, AlignmentPresenter> _presenterPool = new Dictionary<Type, AlignmentPresenter>();

      internal AlignPresenterAdorner([NotNull] UIElement adornedElement, [NotNull] AlignmentEngine owner)
        : base(adornedElement ?? throw new ArgumentNullException(nameof(adornedElement)))
      {
        _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        this._visualCollection = new VisualCollection(this);
      }

      /// <summary>
      /// 绘制实际的对齐线。
      /// </summary>
      /// <param name="result">指示要绘制的对齐线对应的对齐线。</param>
      internal void Draw(AlignResult result)
      {
        // Only stores the result; actual drawing happens in the next OnRender.
        _data = result;
        InvalidateVisual();
      }
      /// <summary>
      /// 清除已经绘制的对齐线。
      /// </summary>
      internal void ClearPresenter()
      {
        // Unlike ClearRestDrawing, this removes the child visuals themselves.
        this._data = null;
        _visualCollection.Clear();
        InvalidateVisual();
      }

      /// <inheritdoc />
      protected sealed override void OnRender(DrawingContext context)
      {
        // The data is read into a local once, so the whole render works on one result.
        var presentData = _data;
        if (presentData == null)
        {
          return;
        }
        var settings = _owner.PresenterSettings;
        var index = 0;
        // LINQ Union yields the horizontal and vertical items with duplicates removed; index
        // counts only drawn items, so the children stay packed from zero.
        foreach (var alignmentData in presentData.Horizontal.AlignmentData.Union(presentData.Vertical.AlignmentData))
        {
          if (!_presenterPool.TryGetValue(alignmentData.GetType(), out var presenter))
          {
            // 只会创建最低层级的自定义 AlignmentPresenterAttribute
            var presenterType = alignmentData.GetType().GetCustomAttribute<AlignmentPresenterAttribute>()?.PresenterType;
            if (presenterType == null)
            {
              // 此处要记住这个，即使这个对齐数据不存在，或指示的对齐呈现器不存在，也要记住，避免每次绘制都获取对象。
              _presenterPool.Add(alignmentData.GetType(), null);
              continue;
            }

            // The presenter type needs a public parameterless constructor for Activator to build
            // it.
            presenter = (AlignmentPresenter)Activator.CreateInstance(presenterType);
            _presenterPool.Add(alignmentData.GetType(), presenter);
          }

          if (presenter == null)
          {
            continue;
          }

          // Presenters are shared across items, so the coordinate converter and settings are
          // reassigned before every draw.
          presenter.BoardPoint = BoardPoint;
          presenter.Settings = settings;
          Draw(index, presenter, alignmentData);
          index++;
        }

        ClearRestDrawing(index);
      }

      private void Draw(int index, AlignmentPresenter presenter, AlignmentData data)
      {
        // RenderOpen replaces whatever that child drew before, and disposing the context commits
        // the new content.
        using var dc = EnsureChildrenIndex<DrawingVisual>(index).RenderOpen();
        presenter.Draw(dc, data);
      }

      private void ClearRestDrawing(int fromThisIndex)
      {
        // Opening and closing a context without drawing empties each leftover child while keeping
        // it for reuse.
        for (var i = fromThisIndex; i < _visualCollection.Count; i++)
        {
          using var dc = ((DrawingVisual)_visualCollection[i]).RenderOpen();
          //Empty
        }
      }
      private T EnsureChildrenIndex<T>(int index) where T : Visual, new()
      {
        // Grows the collection until the index exists; the cast assumes existing children are of
        // type T, and only DrawingVisuals are added here.
        while (_visualCollection.Count < index + 1)
        {
          _visualCollection.Add(new T());
        }
        return (T)_visualCollection[index];
      }

      private Point BoardPoint(double x, double y)
      {
        // Scale and offset are read on every call. Example: scale 2 and offset (10,5) map (3,4) to
        // (16,13).
        var scale = Board.GetContentScale(_owner._hostSlide);
        var offset = Board.GetContentOffset(_owner._hostSlide);
        return new Point(x * scale + offset.X, y * scale + offset.Y);
      }

      /// <inheritdoc />
      protected override int VisualChildrenCount => _visualCollection.Count;

      /// <inheritdoc />
      protected override Visual GetVisualChild(int index)
      {
        return _visualCollection[index];
      }
    }
  }

  /// <summary>
  /// 表示对齐的数据是三维的线段或平面。
  /// </summary>
  [AlignmentPresenter(typeof(Alignment3DPresenter))]
  internal class Alignment3DData : AlignmentData
  {
    private readonly IEnumerable<Point> _vertexes;

    /// <summary>获取该三维对齐数据所有的顶点集合。</summary>
    public IEnumerable<Point> Vertexes => _vertexes;

    /// <summary>
    /// 创建 <see cref="Alignment3DData"/> 类新实例。
    /// </summary>
    /// <param name="vertexes"></param>
    public Alignment3DData(IEnumerable<Point> vertexes)
    {
      // Copied into a new list, so later changes to the caller's sequence do not affect this data.
      _vertexes = new List<Point>(vertexes);
    }
  }


  /// <summary>
  /// 表示对齐的数据是一条三维的线段。
  /// </summary>
  [AlignmentPresenter(typeof(Alignment3DPresenter))]
  internal class EdgeAlignmentData : Alignment3DData
  {
    /// <summary>
    /// Decides which point of the edge GetAlignPoint returns.
    /// </summary>
    private readonly EdgeAlignType _type;

    /// <summary>
    /// 获取该对齐边的起点。
    /// </summary>
    public Point Start => Vertexes.First();
    /// <summary>
    /// 获取该对齐边的终点。
    /// </summary>
    public Point End => Vertexes.Last();


    /// <summary>
    /// 获取该对齐边的对齐方式。
    /// </summary>
    public EdgeAlignType AlignType => _type;

    /// <summary>
    /// 创建 <see cref="EdgeAlignmentData"/> 类新实例。
    /// </summary>
    /// <param name="start">该对齐边的起点。</param>
    /// <param name="end">该对齐边的终点。</param>
    /// <param name="type">该对齐边的对齐方式。</param>
    public EdgeAlignmentData(Point start, Point end, EdgeAlignType type)
      : this(new Point[] { start, end })
    {
      _type = type;
    }

    /// <summary>
    /// 创建 <see cref="EdgeAlignmentData"/> 类新实例。
    /// </summary>
    /// <param name="vertexes">建立该对齐边集合。</param>
    private EdgeAlignmentData(IEnumerable<Point> vertexes) : base(vertexes)
    {
    }

    /// <summary>
    /// 获取该边的对齐点。
    /// </summary>
    public Point GetAlignPoint()
    {
      // Start and End are the first and last stored vertices; any other align type gives the
      // midpoint, e.g. (0,0) to (10,4) gives (5,2).
      switch (AlignType)
      {
        case EdgeAlignType.Start:
          return Start;
        case EdgeAlignType.End:
          return End;
        default:
          return new Point((Start.X + End.X) / 2, (Start.Y + End.Y) / 2);
      }
    }
  }





  /// <summary>
  /// 表示对齐的数据是一个三维的平面。
  /// </summary>
  [AlignmentPresenter(typeof(Alignment3DPresenter))]
  internal class PlaneAlignmentData : Alignment3DData
  {
    /// <summary>
    /// Stored separately from the vertices; nothing here requires it to be one of them.
    /// </summary>
    private readonly Point _center;

    /// <summary>获取该平面中的对齐中心。</summary>
    public Point Center => _center;

    /// <summary>
    /// 创建 <see cref="PlaneAlignmentData"/> 类新实例。
    /// </summary>
    /// <param name="center">该平面的对齐中心。</param>
    /// <param name="vertices">指定该平面中所有顶点的位置。</param>
    public PlaneAlignmentData(Point center, IEnumerable<Point> vertices)
      : this(vertices)
    {
      _center = center;
    }

    /// <summary>
    /// 创建 <see cref="PlaneAlignmentData"/> 类新实例。
    /// </summary>
    /// <param name="vertices">指定该平面中所有顶点的位置。</param>
    private PlaneAlignmentData(IEnumerable<Point> vertices) : base(vertices)
    {
    }
  }

  /// <summary>
  /// 表示对齐的数据是一个边界区域及其基点。
  /// </summary>
  [AlignmentPresenter(typeof(AlignmentBoundsPresenter))]
  [DebuggerDisplay("AlignmentBounds: Bounds={Bounds,nq}")]
  public sealed class AlignmentBounds : AlignmentData
  {
    /// <summary>
    /// Together with _corner it tells the presenter which bounds to show and which corner is the
    /// base point.
    /// </summary>
    private readonly Rect _bounds;
    private readonly BoundsCorner _corner;

    /// <summary>
    /// 获取该对齐数据的对齐边界。
    /// </summary>
    public Rect Bounds => _bounds;

    /// <summary>
    /// 获取该对齐数据的基点。
    /// </summary>
    public BoundsCorner Corner => _corner;

    /// <summary>
    /// 创建 <see cref="AlignmentBounds"/> 类新实例。
    /// </summary>
    /// <param name="bounds">该对齐数据的对齐边界。</param>
    /// <param name="corner">该对齐数据的基点。</param>
    public AlignmentBounds(Rect bounds, BoundsCorner corner)
    {
      _bounds = bounds;
      _corner = corner;
    }

    /// <summary>
    /// 包含可用的边界角的类型。
    /// </summary>
    public enum BoundsCorner
    {
      /// <summary>
      /// 边界的左上角。
      /// </summary>
      TopLeft,
      /// <summary>
      /// 边界的右上角。
      /// </summary>
      TopRight,
      /// <summary>
      /// 边界的右下角。
      /// </summary>
      BottomRight,
      /// <summary>
      /// 边界的左下角。
      /// </summary>
      BottomLeft
    }
  }

  /// <summary>
  /// 表示对齐的数据是两个点构成的线段的信息。
  /// </summary>
  [AlignmentPresenter(typeof(AlignmentLengthPresenter))]
  [DebuggerDisplay("AlignmentLength: Min={PointMin,nq}, Max={PointMax,nq}")]
  public sealed class AlignmentLength : AlignmentData, IComparable<AlignmentLine>
  {
    private readonly IntegerPrecisePoint _min;
    private readonly IntegerPrecisePoint _max;
    private readonly BoundsDirection _direction;
    private readonly IntegerPreciseDouble _position;

    public IntegerPrecisePoint PointMin => _min;

    public IntegerPrecisePoint PointMax => _max;

    /// <summary>
    /// Converts both points through the shared precise factory before the validating constructor
    /// runs.
    /// </summary>
    public AlignmentLength(Point point1, Point point2, BoundsDirection direction) : this(
      AlignerBase.PreciseFactory.Convert(point1),
      AlignerBase.PreciseFactory.Convert(point2), direction)
    {
    }

    public AlignmentLength(IntegerPrecisePoint point1, IntegerPrecisePoint point2, BoundsDirection direction)
    {
      // The segment must be axis-aligned: both points need a shared X or a shared Y.
      if (point1.X != point2.X && point1.Y != point2.Y)
      {
        throw new ArgumentException($"对齐线的两个点必须在同一水平线或垂直线上。point1:({point1}), point2:({point2})");
      }

      if (point1 == point2)
      {
        throw new ArgumentException($"不能使用两个相同的点 {point1} 创建对齐线，是否出现元素宽或高等于零的情况？");
      }

      // A horizontal segment must be marked Top or Bottom. Ends are ordered by X, and the shared Y
      // becomes the position. Example: (30,5), (10,5) with Top give min (10,5), max (30,5),
      // position 5.
      if (point1.Y == point2.Y)
      {
        // Top or bottom direction.
        if (direction != BoundsDirection.Top && direction != BoundsDirection.Bottom)
        {
          throw new ArgumentException("指定的线段方向与实际的线段方向不一致。",nameof(direction));
        }
        _min = point1.X < point2.X ? point1 : point2;
        _max = point1.X < point2.X ? point2 : point1;
        _position = point1.GetY();
      }
      else if (point1.X == point2.X)
      {
        // Left or right direction.
        if (direction != BoundsDirection.Left && direction != BoundsDirection.Right)
        {
          throw new ArgumentException("指定的线段方向与实际的线段方向不一致。", nameof(direction));
        }
        _min = point1.Y < point2.Y ? point1 : point2;
        _max = point1.Y < point2.Y ? point2 : point1;
        _position = point1.GetX();
      }

      _direction = direction;
    }

    public BoundsDirection Direction => _direction;

    public IntegerPreciseDouble Position => _position;

    /// <summary>
    /// Orders by position alone, reduced to a sign: position 5 against 8 gives -1; length and
    /// direction are ignored.
    /// </summary>
    public int CompareTo(AlignmentLine other)
    {
      var difference = Position - other.Position;
      if (difference > 0)
      {
        return 1;
      }
      if (difference < 0)
      {
        return -1;
      }
      return 0;
    }

    public enum BoundsDirection
    {
      Left,
      Top,
      Right,
      Bottom
    }
  }
}
