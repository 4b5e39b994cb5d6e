/*
 * Keeps the editor caret's scale, bounds, brush and blinking in step with the document and the
 * render output. Document, caret-info, property, selection and render-completed events all lead to
 * Show. Show does nothing unless the document is editable, and it waits while the document is
 * building or no paragraph has been rendered. Otherwise ShowInner runs UpdateCaret to work out the
 * scale, bounds and brush, then either passes the caret info to the caret layer and restarts
 * blinking, or stops blinking. Hide, and any selection that is not empty, stop the timer and hide
 * the caret layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Mathematics;

using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Layout
{
  /// <summary>
  ///   光标管理类，负责计算和显示光标
  /// </summary>
  /// 禁止拆分到 partial，对象锁存在的前提是 不能拆分成多个部分类
  public class CaretManager
  {
    #region -- 外部通知 --

    /// <summary>
    /// Subscribes to every event that can move or recolour the caret. Each handler except the
    /// arranging-type relay ends in Show or Hide.
    /// </summary>
    internal CaretManager(DocumentManager documentManager, RenderManager renderManager, CaretLayer caretLayer)
    {
      _documentManager = documentManager;
      _renderManager = renderManager;
      _documentManager.ArrangingTypeChanged += DocumentManger_OnOnArrangingTypeChanged;
      _documentManager.CaretInfo.ArrangingTypeChanged += DocumentManger_OnCaretInfoOnArrangingTypeChanged;
      _documentManager.CaretInfo.OffsetChanged += DocumentManger_OnCaretInfoOnOffsetChanged;
      _documentManager.CaretInfo.BrushChanged += DocumentManger_OnCaretInfoOnBrushChanged;
      _documentManager.PropertyManager.CurrentRunPropertyChanged += DocumentManger_OnCurrentRunPropertyChanged;
      _documentManager.PropertyManager.CurrentParagraphPropertyChanged += DocumentManger_OnCurrentParagraphPropertyChanged;
      _documentManager.SelectionChanged += DocumentManager_OnSelectionChanged;
      _renderManager.RenderCompleted += RenderManager_OnRenderCompleted;
      _caretLayer = caretLayer;
    }

    /// <summary>
    ///   排版方式变化时，更新光标的排版方式
    /// </summary>
    private void DocumentManger_OnOnArrangingTypeChanged(object sender, ValueChangeEventArgs<ArrangingType> e)
    {
      _documentManager.CaretInfo.ArrangingType = e.NewValue;
    }

    /// <summary>
    ///   监听选区变化事件
    /// </summary>
    private void DocumentManager_OnSelectionChanged(object sender, ValueChangeEventArgs<ISelection> e)
    {
      // A caret is shown only for an empty selection in an editable document. A real selection
      // hides the caret because the selection layer draws the highlight instead.
      if (e.NewValue.IsEmpty && _documentManager.IsEditable)
        Show();
      else
        Hide();
    }

    /// <summary>
    ///   监听当前段落属性变化事件
    /// </summary>
    private void DocumentManger_OnCurrentParagraphPropertyChanged(object sender,
      ValueChangeEventArgs<ParagraphProperty> e)
    {
      Show();
    }

    /// <summary>
    ///   监听当前文本属性变化事件
    /// </summary>
    private void DocumentManger_OnCurrentRunPropertyChanged(object sender, ValueChangeEventArgs<RunProperty> e)
    {
      Show();
    }

    /// <summary>
    ///   更新光标颜色
    /// </summary>
    private void DocumentManger_OnCaretInfoOnBrushChanged(object sender, ValueChangeEventArgs<Brush> e)
    {
      Show();
    }

    /// <summary>
    ///   光标位置变化时，显示光标
    /// </summary>
    private void DocumentManger_OnCaretInfoOnOffsetChanged(object sender, ValueChangeEventArgs<CaretOffset> e)
    {
      Show();
    }

    /// <summary>
    ///   方向改变时，重新计算光标 Bounds 并显示
    /// </summary>
    private void DocumentManger_OnCaretInfoOnArrangingTypeChanged(object sender, ValueChangeEventArgs<ArrangingType> e)
    {
      Show();
    }

    /// <summary>
    ///   渲染完成时，更新光标的位置
    /// </summary>
    /// <param name="sender">事件源</param>
    /// <param name="paragraphLayoutDatas">内容</param>
    private void RenderManager_OnRenderCompleted(object sender, List<ParagraphLayoutData> paragraphLayoutDatas)
    {
      Show();
    }

    /// <summary>
    /// withNotify is passed through to the CaretInfo update calls, so InvalidCaretScale can
    /// recompute the caret without raising notifications.
    /// </summary>
    private void ShowInner(bool withNotify)
    {
      // Show sets ShowNeedRefresh to true just before calling here. The run also stops unless the
      // current feature set includes CaretReadOnlyFeature.
      if (!ShowNeedRefresh
          || !_documentManager.CurrentFeature.HasFeature(
            Document.Features.CaretReadOnlyFeature))
        return;
      UpdateCaret(withNotify);
      var caretInfo = _documentManager.CaretInfo;
      // Empty bounds mean no caret position was resolved. A Transparent brush that the user set by
      // hand means the caret should be invisible. In both cases blinking stops instead of drawing
      // the caret.
      if (caretInfo.Bounds.Equals(Rect.Empty)
          || (caretInfo.Brush.Equals(Brushes.Transparent) && !caretInfo.IsAutoBrush))
      {
        StopBlink();
      }
      else
      {
        _caretLayer.SetCaret(caretInfo);
        StartBlink();
      }
      // Cleared only after a full pass, so an early return above leaves the refresh pending.
      ShowNeedRefresh = false;
    }

    #endregion

    #region -- 光标闪烁控制 --

    /// <summary>
    ///   启动光标闪烁
    /// </summary>
    private void StartBlink()
    {
      // A new timer is built on every start, so the old one must be stopped first or two timers
      // would toggle the caret at once.
      _dispatcherTimer?.Stop();
      if (IsCaretKeyBoardFocusWithin)
        _caretLayer.ShowCaret();
      // The timer is given this manager and is expected to call back into OnTick.
      _dispatcherTimer = new CaretBlinkDispatcherTimer(this);
      var time = TimeSpan.FromMilliseconds(GetCaretBlinkTime());
      // Uses the system blink time in milliseconds and falls back to 553 ms for a zero or negative
      // result.
      _dispatcherTimer.Interval = time.TotalMilliseconds > 0 ? time : TimeSpan.FromMilliseconds(553);
      _dispatcherTimer.Start();
    }

    /// <summary>
    ///   光标闪烁触发方法
    /// </summary>
    internal void OnTick()
    {
      // Blinking alternates visibility on each tick only while focused. Without focus every tick
      // hides the caret, so it stays hidden.
      if (IsCaretKeyBoardFocusWithin)
        _caretLayer.ReverseCaretVisibility();
      else
        _caretLayer.HideCaret();
    }

    /// <summary>
    /// Win32 call that reads the user's caret blink interval in milliseconds.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern int GetCaretBlinkTime();

    /// <summary>
    ///   停止光标闪烁
    /// </summary>
    private void StopBlink()
    {
      _dispatcherTimer?.Stop();
      _caretLayer.HideCaret();
    }

    #endregion

    #region -- 计算和显示光标 --

    /// <summary>
    ///   更新光标信息
    /// </summary>
    private void UpdateCaret(bool withNotify)
    {
      // Cheap check outside the lock. A call that arrives while an update is running, from another
      // thread or nested through a notification handler, returns at once.
      if (_caretUpdating)
        return;
      // 防止光标更新时的并发
      lock (_lockObject)
      {
        // Second check under the lock, so only one caller can set the flag and go on.
        if (_caretUpdating)
          return;
        _caretUpdating = true;
      }

      try
      {
        // 根据光标图层的缩放比计算光标缩放
        var matrix = TextHelperInner.GetScalingRatioToDevice(_caretLayer);
        // The caret scale is the inverse of the layer's device scaling. For example, a matrix
        // Width of 1.25 gives a scale of 0.8.
        SetCaretScale(1.0 / matrix.Width);

        // 根据字体信息更新光标位置
        UpdateCaretBounds(withNotify);

        // 更新光标颜色
        UpdateCaretBrush(withNotify);
      }
      finally
      {
        // Reset in finally, so an exception from bounds or brush code cannot leave the caret
        // locked forever.
        lock (_lockObject)
        {
          _caretUpdating = false;
        }
      }
    }

    /// <summary>
    ///   根据字体信息更新光标位置
    /// </summary>
    private void UpdateCaretBounds(bool withNotify)
    {
      // The caret is placed relative to the run bounds at the current offset, and its flow
      // direction decides which edge the caret sits on.
      var currentCaretOffset = _documentManager.CaretInfo.CurrentCaretOffset;

      // 根据 CurrentCaretOffset 获取 光标位置相关的 Bounds
      var bounds = _renderManager.GetRunBoundsByCaretOffset(currentCaretOffset);
      var runDirection = _renderManager.GetRunDirectionByCaretOffset(currentCaretOffset);

      // 防御当前段落是段落中的第一个段落的情况
      var paragraphNode =
        _documentManager.CharsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(currentCaretOffset.Offset + 1);
      // Looks up the paragraph at Offset + 1 and reads ParagraphBefore from the paragraph numbered
      // one below it. That spacing is added in horizontal layout only, and never for paragraph
      // number 1.
      var paragraphBefore = _documentManager.PropertyManager.GetParagraphProperty
      (
        // 拿上一个段落的 ParagraphBefore
        paragraphNode.ParagraphNumber - 1
      ).ParagraphBefore;
      // Point
      var xPoint = (runDirection == FlowDirection.LeftToRight ? bounds.Right : bounds.Left);
      // Left-to-right runs put the caret after the run: right edge horizontally, bottom edge
      // vertically. Other directions use the left or top edge.
      var yPoint = (runDirection == FlowDirection.LeftToRight ? bounds.Bottom : bounds.Top);
      // 更新光标 Bounds
      switch (_documentManager.ArrangingType)
      {
        // Example: bounds (10, 20, 8, 16) left-to-right, paragraph 3, a ParagraphBefore of 6 and a
        // Weight of 2 give the caret Rect(18, 26, 2, 16).
        case ArrangingType.Horizontal:
          // 横向 x 为光标所在位置，y 是 Bounds 的 y 加上段前距
          _documentManager.CaretInfo.UpdateCaretBounds
          (
            new Rect
            (
              xPoint,
              bounds.Y + (paragraphNode.ParagraphNumber == 1 ? 0 : paragraphBefore),
              _documentManager.CaretInfo.Weight,
              bounds.Height
            )
            , withNotify
          );
          break;
        // In vertical layout the caret lies across the column: it takes the run's full width, and
        // Weight becomes its height.
        case ArrangingType.Vertical:
          // 纵向 x 保持不变，高度为光标宽度
          _documentManager.CaretInfo.UpdateCaretBounds
          (
            new Rect
            (
              bounds.Left,
              yPoint,
              bounds.Width,
              _documentManager.CaretInfo.Weight
            )
            , withNotify
          );
          break;
        case ArrangingType.Mongolian:
          // 蒙古文 x 保持不变，高度为光标宽度
          _documentManager.CaretInfo.UpdateCaretBounds
          (
            new Rect
            (
              bounds.Left,
              yPoint,
              bounds.Width,
              _documentManager.CaretInfo.Weight
            )
            , withNotify
          );
          break;
        default:
          // Any other arranging type throws. This happens inside UpdateCaret's try, so the
          // updating flag is still cleared.
          throw new ArgumentOutOfRangeException();
      }
    }

    private void UpdateCaretBrush(bool withNotify)
    {
      Brush newCaretBrush;
      // 光标颜色显示文本颜色
      switch (CaretType)
      {
        // Normal caret: an automatic brush follows the text colour, otherwise the brush set
        // through SetCaretBrush is used. Any selection makes the caret Transparent.
        case CaretType.Normal:
          // 非选区状态下光标
          if (_documentManager.Selection.IsEmpty)
            // 如果光标颜色自动，获取文本颜色
            newCaretBrush = _documentManager.CaretInfo.IsAutoBrush ? GetCurrentCaretBrush() : _caretBrush;
          else
            // 选区状态下光标
            newCaretBrush = Brushes.Transparent;
          break;
        // DragOver uses a fixed brush regardless of selection or auto setting.
        case CaretType.DragOver:
          newCaretBrush = InnerTextContext.CaretDragOverBrush;
          break;
        // Unknown caret types get Transparent, which ShowInner treats as hidden unless IsAutoBrush
        // is set.
        default:
          newCaretBrush = Brushes.Transparent;
          break;
      }

      _documentManager.CaretInfo.UpdateCaretBrush(newCaretBrush, withNotify);
    }

    /// <summary>
    ///   获取光标颜色
    /// </summary>
    private Brush GetCurrentCaretBrush()
    {
      // Order of precedence is hyperlink colour (hit or normal), then the first fill effect's
      // brush, then the run foreground.
      var runProperty = _documentManager.PropertyManager.CurrentRunProperty;
      if (runProperty.Hyperlink != null)
      {
        if (runProperty.IsHyperlinkHit)
          return InnerTextContext.HyperlinkHitBrush;
        return InnerTextContext.HyperlinkBrush;
      }

      var brush = runProperty.EffectsArgs.OfType<FillEffectArgs>().FirstOrDefault()?.FillBrush;
      if (brush != null)
        return brush;
      return runProperty.Foreground;
    }

    /// <summary>
    /// Clears both flags, so a later RenderCompleted or property event brings the caret back only
    /// by calling Show again.
    /// </summary>
    public void Hide()
    {
      ShowNeedRefresh = false;
      _showRequested = false;

      // 隐藏光标图层
      StopBlink();

      TextTracer.Debug("隐藏光标", "Cursor");
    }

    /// <summary>
    ///   显示光标
    /// </summary>
    public void Show()
    {
      Show(true);
    }

    /// <summary>
    ///   显示光标
    /// </summary>
    private void Show(bool withNotify)
    {
      // 仅可编辑模式下光标可见
      if (!_documentManager.IsEditable)
        return;
      // The flags are set before the deferral check, so GetIsShowing already reports true while
      // the caret waits for rendering.
      _showRequested = true;
      ShowNeedRefresh = true;
      // While building, or before any paragraph is rendered, run bounds cannot be resolved.
      // RenderManager_OnRenderCompleted calls Show again once layout exists.
      if (_documentManager.IsDocumentBuilding
          || !_renderManager.Paragraphs.Any())
        // 文档构建完成后重绘光标
        return;

      // 根据当前点击的位置重绘光标
      ShowInner(withNotify);

      TextTracer.Debug("显示光标", "Cursor");
    }

    /// <summary>
    ///   重新计算光标的变换矩阵
    /// </summary>
    /// 光标缩放问题:
    /// 光标放置于 Caret 层中，而 Caret 层位于 Scroll 层上，此图层按照 _container 的 MarginTransform 进行布局变换
    /// 进而会导致光标在显示上看不到 Caret 本身的缩放
    /// 尝试解决方法，直接修改了 Height 变成了 16 * 98dpi / 设备dpi 这种写法
    /// 但后续如果手动改变 Zoom 父层级 Caret Scroll Container Content 的大小时
    /// Container 层在重绘时将进行 Scale 缩放
    /// 这样就会导致 Caret 的物理像素大小是越来越大的
    /// 与之矛盾的是背景窗口设置的是 SnapToDevicePixels=True 这样保证像素不会落在错误的位置
    /// 但此时 Caret 的大小也变化了，导致层叠关系被破坏，进而导致显示异常
    /// 解决方案，由于无法直接监听 Zoom ，所以尝试重新计算 Caret 的变换矩阵
    public async void InvalidCaretScale()
    {
      // Runs on the caret layer's dispatcher, because the scaling ratio is read from the visual
      // after layout has passed.
      await _caretLayer.Dispatcher.InvokeAsync<Task>(async () =>
      {
        var historyScale0 = _documentManager.CaretInfo.CaretScale;
        var count = 0;
        // Yields to the dispatcher up to five times, waiting for the device scaling to move away
        // from the stored CaretScale by more than 0.001. For example, stored 0.8 against a new
        // matrix Width of 2.0 (0.5) breaks at once.
        while (count < 5)
        {
          await Dispatcher.Yield();
          var matrix0 = TextHelperInner.GetScalingRatioToDevice(_caretLayer);
          if (!Nearly.Equals(historyScale0, 1.0 / matrix0.Width, 0.001))
            break;
          count++;
        }

        // Recomputes without notifications whether the scale changed or the five yields ran out.
        UpdateCaret(false);
      });
    }

    #endregion

    #region -- private 字段 --

    /// <summary>
    /// Set by Show, cleared by Hide, and read through GetIsShowing. It records the request, not
    /// whether the caret is drawn.
    /// </summary>
    private bool _showRequested;

    /// <summary>
    ///   线程锁对象
    /// </summary>
    private readonly object _lockObject = new();

    /// <summary>
    ///   当前是否正在重新计算光标
    /// </summary>
    private bool _caretUpdating;

    /// <summary>
    ///   光标图层
    /// </summary>
    private readonly CaretLayer _caretLayer;

    /// <summary>
    ///   文档管理器
    /// </summary>
    private readonly DocumentManager _documentManager;

    /// <summary>
    ///   渲染管理器
    /// </summary>
    private readonly RenderManager _renderManager;

    /// <summary>
    ///   光标定时器
    /// </summary>
    private CaretBlinkDispatcherTimer _dispatcherTimer;


    /// <summary>
    ///   是否需要重新显示光标
    /// </summary>
    private bool ShowNeedRefresh { get; set; }
    public bool GetIsShowing() => _showRequested;

    #endregion

    #region -- 光标设置 --

    /// <summary>
    ///   光标颜色 默认黑色
    /// </summary>
    private Brush _caretBrush = Brushes.Black;

    /// <summary>
    ///   光标类型
    /// </summary>
    private CaretType _caretType;

    /// <summary>
    ///   设置光标宽度
    /// </summary>
    [Obsolete("禁止外部设置光标宽度", true)]
    public void SetCaretWeight(double weight)
    {
    }

    /// <summary>
    ///   设置光标缩放比例
    /// </summary>
    internal void SetCaretScale(double scale)
    {
      // Stored on CaretInfo rather than here, so the caret layer reads it together with bounds and
      // brush.
      _documentManager.CaretInfo.CaretScale = scale;
    }

    /// <summary>
    ///   设置光标颜色
    /// </summary>
    public void SetCaretBrush(Brush caretBrush)
    {
      // Takes effect only on the next UpdateCaret, and only while IsAutoBrush is off.
      _caretBrush = caretBrush;
    }

    /// <summary>
    ///   设置光标类型
    /// </summary>
    public void SetCaretType(CaretType caretType)
    {
      CaretType = caretType;
    }

    #endregion

    #region -- Property --

    /// <summary>
    ///   光标类型
    /// </summary>
    internal CaretType CaretType
    {
      get => _caretType;
      private set => _caretType = value;
    }

    /// <summary>
    ///   光标所在容器是否拥有键盘焦点
    /// </summary>
    internal bool IsCaretKeyBoardFocusWithin
    {
      get => _isCaretKeyBoardFocusWithin;
      // Losing focus hides the caret at once. Gaining focus shows nothing by itself: the next
      // tick, or the next StartBlink, makes the caret visible.
      set
      {
        _isCaretKeyBoardFocusWithin = value;
        if (!_isCaretKeyBoardFocusWithin)
          _caretLayer.HideCaret();
      }
    }

    private bool _isCaretKeyBoardFocusWithin;

    #endregion
  }
}
