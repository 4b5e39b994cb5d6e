/*
 * Watches a Board and throws when a VisualBrush references it or any of its Slides.
 * AttachDebugInfo walks up from an InkCanvas to the nearest Board, retrying up to ten times one
 * second apart, and attaches one debugger per Board through an attached property. The debugger
 * loops once a second until the Board unloads. On each pass it probes whether the Board's
 * dispatcher answers within two seconds, then runs the check on the UI thread if it does, or on
 * the current thread-pool thread if not. The check reads WPF's internal cyclic brush map through
 * reflection.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 调试高性能笔迹的时候，是否采用了 VisualBrush 的调试工具
    /// </summary>
    /// <remarks>
    /// 由于我们使用 VirtualImage 作为涂墨载体，而 VirtualImage 是简单封装的 VisualBrush ，如果高性能笔迹下 Board 或 Slide 还设置了 VisualBrush ，则会由于我们设置了封装的 VisualBrush 而导致锁住 UI 线程
    /// </remarks>
    internal class InkCanvasVisualBrushDebugger
    {
        /// <summary>
        /// Holds the debugger attached to a Board, so SetDebugger can find an existing one and Stop
        /// can clear it.
        /// </summary>
        private static readonly DependencyProperty DebuggerProperty = DependencyProperty.RegisterAttached(
            "Debugger", typeof(InkCanvasVisualBrushDebugger), typeof(InkCanvasVisualBrushDebugger), new PropertyMetadata(default(InkCanvasVisualBrushDebugger)));

        /// <summary>
        /// The loop tests this only before each one-second delay, so a Stop during the delay still
        /// lets one more check run.
        /// </summary>
        private bool _hasStop;
        private readonly Board _board;

        private InkCanvasVisualBrushDebugger(Board board)
        {
            _board = board;
        }

        /// <summary>
        /// async void, so callers cannot await it; any exception during the search, including one
        /// from SetDebugger, is swallowed by the catch.
        /// </summary>
        public static async void AttachDebugInfo(InkCanvas inkCanvas)
        {
            try {
                // 重试 10 次，直到找到了顶级的 Board 元素
                for (var j = 0; j < 10; j++) {
                    // Each retry restarts the walk from the InkCanvas's parent, since the canvas
                    // may not yet sit inside a Board when it loads.
                    DependencyObject parent = VisualTreeHelper.GetParent(inkCanvas);
                    while (parent != null) {
                        // 找到最开始的 Board
                        var board = parent as Board;
                        if (board != null) {
                            // Stops at the nearest Board ancestor; outer Boards are never reached.
                            InkCanvasVisualBrushDebugger.SetDebugger(board);
                            return;
                        }

                        parent = VisualTreeHelper.GetParent(parent);
                    }
                    // 有一定概率 inkCanvas 的 Loaded 比 NavigateContent 还要早
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
            }
            catch {
                // ignored
            }
        }

        private static void SetDebugger(Board board)
        {
            // Attaching happens once per Board, so several InkCanvases in one Board share one
            // loop.
            if (InkCanvasVisualBrushDebugger.GetDebugger(board) != null) {
                // 附加过了
                return;
            }

            var inkCanvasVisualBrushDebugger = new InkCanvasVisualBrushDebugger(board);
            // Start runs synchronously up to its first await, so the Unloaded handler is
            // subscribed before the debugger is stored.
            inkCanvasVisualBrushDebugger.Start();
            InkCanvasVisualBrushDebugger.SetDebugger(board, inkCanvasVisualBrushDebugger);
        }

        private async void Start()
        {
            _board.Unloaded += Board_OnUnloaded;

            while (!_hasStop) {
                // 先稍微等一下
                await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);

                // After ConfigureAwait(false) this runs on a thread-pool thread, so when the
                // dispatcher looks hung the check runs here instead of queuing behind the blocked
                // UI thread.
                if (await CheckDispatcherHangAsync(_board.Dispatcher).ConfigureAwait(false)) {
                    // 在后台线程检查
                    CheckAttachedVisualBrush();
                }
                else {
                    // UI 线程正常，使用 UI 线程检查
                    await _board.Dispatcher.InvokeAsync(CheckAttachedVisualBrush);
                }
            }
        }

        /// <summary>
        /// 检查呈现主题上是否存在 VisualBrush 。因为存在 VisualBrush 会导致性能差
        /// </summary>
        private void CheckAttachedVisualBrush()
        {
            // 必须先检查 Board 是否引用 VisualBrush ，因为 Board 的 View 层次结构包含所有 Slide
            CheckAttachedVisualBrush(_board);

            // Each Slide is checked on its own after the Board.
            foreach (Slide slide in _board.Slides)
            {
                CheckAttachedVisualBrush(slide);
            }
        }

        private void CheckAttachedVisualBrush(Visual visual)
        {
            List<VisualBrush> visualBrushes = GetVisualBrushes(visual);
            if (visualBrushes.Count > 0) {
                // Throwing here leaves the loop in Start, so checking ends at the first Board or
                // Slide found with brushes; the exception carries the brushes for inspection.
                throw new InvalidVisualBrushOperationException("在开启高性能笔迹的时候，禁止给 Board 或 Slide 设置 VisualBrush 以防止锁主线程。仅调试下抛出，请找张三。可以在此异常里面的属性了解有哪个 VisualBrush 引用了",
                    visualBrushes);
            }
        }

        /// <summary>
        /// Posts a trivial item at the default Normal priority and races it against a two-second
        /// delay; a UI thread blocked for three seconds yields true.
        /// </summary>
        private static async Task<bool> CheckDispatcherHangAsync(Dispatcher dispatcher)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            // 移除后台的优先级，以免不知道插在哪个地方
            dispatcher.InvokeAsync(() => taskCompletionSource.TrySetResult(true));
            // 等待 2s 看看是否超时被卡了
            await Task.WhenAny(taskCompletionSource.Task, Task.Delay(TimeSpan.FromSeconds(2)));
            // On timeout the posted item is not cancelled; it completes the source later, and
            // TrySetResult ignores that late result.
            return !taskCompletionSource.Task.IsCompleted;
        }

        private void Board_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void Stop()
        {
            // 让任务停止
            _hasStop = true;
            // Unsubscribing and clearing the property drop the Board's references to this
            // instance.
            _board.Unloaded -= Board_OnUnloaded;
            // 移除，防止内存泄露
            _board.ClearValue(DebuggerProperty);
        }

        private List<VisualBrush> GetVisualBrushes(Visual visual)
        {
            // Reads a non-public static field of Visual by name; if it is absent, the
            // null-forgiving access throws a NullReferenceException.
            var field = typeof(Visual).GetField("CyclicBrushToChannelsMapField", BindingFlags.Static | BindingFlags.NonPublic);
            object value = field!.GetValue(null);
            // Calls the map's GetValue method with the visual as its only argument to fetch that
            // visual's entry.
            var visualBrushMap = value.GetType().GetMethod("GetValue")!.Invoke(value, new object[] { visual });

            // Only a dictionary result counts; keys that are VisualBrush instances are returned,
            // and other key types are skipped.
            if (visualBrushMap is IDictionary { Keys: IEnumerable keys }) {
                return keys.OfType<VisualBrush>().ToList();
            }

            // Any other result, including null for a visual with no entry, gives an empty list.
            return new List<VisualBrush>(0);
        }

        private static void SetDebugger(DependencyObject element, InkCanvasVisualBrushDebugger value)
        {
            element.SetValue(DebuggerProperty, value);
        }

        private static InkCanvasVisualBrushDebugger GetDebugger(DependencyObject element)
        {
            return (InkCanvasVisualBrushDebugger)element.GetValue(DebuggerProperty);
        }
    }

    /// <summary>
    /// 非法的 VisualBrush 调用异常
    /// </summary>
    public class InvalidVisualBrushOperationException : InvalidOperationException
    {
        /// <summary>
        /// Stored as given; a null list is accepted.
        /// </summary>
        private readonly List<VisualBrush> _visualBrushList;

        public InvalidVisualBrushOperationException(string message, List<VisualBrush> visualBrushList) : base(message)
        {
            _visualBrushList = visualBrushList;
        }

        /// <summary>
        /// 引用 VisualBrush 的对象列表
        /// </summary>
        [PublicAPI]
        public List<VisualBrush> VisualBrushList => _visualBrushList;
    }

    /// <summary>
    /// Pairs a ContainerVisual with a list of DrawingVisuals and rejects null for either; the list
    /// is kept by reference, so the caller's later changes show through DryingDrawingVisualList.
    /// </summary>
    public class DryingDrawingVisual
    {
        private readonly ContainerVisual _containerVisual;
        private readonly List<DrawingVisual> _dryingDrawingVisualList;

        public DryingDrawingVisual([NotNull] ContainerVisual containerVisual,
            [NotNull] List<DrawingVisual> dryingDrawingVisualList)
        {
            if (containerVisual == null)
                throw new ArgumentNullException(nameof(containerVisual));
            if (dryingDrawingVisualList == null)
                throw new ArgumentNullException(nameof(dryingDrawingVisualList));

            _containerVisual = containerVisual;
            _dryingDrawingVisualList = dryingDrawingVisualList;
        }

        public ContainerVisual ContainerVisual => _containerVisual;

        public List<DrawingVisual> DryingDrawingVisualList => _dryingDrawingVisualList;
    }
}
