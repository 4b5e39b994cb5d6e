/*
 * Hosts ink drawn on two threads. Mouse ink goes in a container on the canvas's own thread; touch
 * ink goes in a container owned by a background STA thread and shown here through a HostVisual and
 * VisualTarget. The DynamicRenderer receives input as a StylusPlugIn, on EventSource when one is
 * set and on the canvas otherwise, and is kept in step with the canvas's Init, Start and Stop
 * state even when swapped later. When the renderer collects strokes, the canvas raises
 * StrokesCollected on its own thread, either at once or at the next render. Dispose stops input
 * and shuts the touch thread down.
 */
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 多线程书写的画布。触摸笔迹画在自己的线程里（通过 <see cref="HostVisual"/> 显示），
    /// 鼠标笔迹画在主线程里；写完的笔迹经 <see cref="InkSynchronizer"/> 交回主线程。
    /// 输入来自 <see cref="EventSource"/>，没有设置时画布自己接收输入
    /// </summary>
    public class InkCanvas : FrameworkElement, IInkCanvasThreadManager, IDisposable
    {
        private readonly VisualCollection _children;
        /// <summary>
        /// Stands in this tree for the touch thread's visuals; the VisualTarget made in
        /// EnsureTouchThread attaches to it.
        /// </summary>
        private readonly HostVisual _touchHostVisual = new HostVisual();
        private readonly InkSynchronizer _inkSynchronizer;
        /// <summary>
        /// Reached from more than one place and guarded by locking the list itself.
        /// </summary>
        private readonly List<DryingDrawingVisual> _dryingDrawingVisualList = new List<DryingDrawingVisual>();
        private readonly bool _updateAtRenderTime;
        private readonly bool _captureAllViewObject;
        private DynamicRenderer _dynamicRenderer;
        private Dispatcher _touchDispatcher;
        /// <summary>
        /// Set once Init has run. A renderer assigned afterwards is initialised in the setter.
        /// </summary>
        private bool _isInitialized;
        private bool _isStarted;
        /// <summary>
        /// True while a handler waits on CompositionTarget.Rendering, so several stroke collections
        /// before one frame raise StrokesCollected once.
        /// </summary>
        private bool _isWaitingRender;

        /// <param name="updateAtRenderTime">写完的笔迹等到下一次渲染时再交给 <see cref="StrokesCollected"/></param>
        /// <param name="captureAllViewObject">设置了 <see cref="EventSource"/> 时画布自己也接收输入</param>
        public InkCanvas(bool updateAtRenderTime = false, bool captureAllViewObject = false)
        {
            _updateAtRenderTime = updateAtRenderTime;
            _captureAllViewObject = captureAllViewObject;
            InkFromMouseContainerVisual = new ContainerVisual();
            // The host visual is added after the mouse container, so touch ink is drawn above
            // mouse ink.
            _children = new VisualCollection(this) { InkFromMouseContainerVisual, _touchHostVisual };
            _inkSynchronizer = new InkSynchronizer(this);
            Loaded += (_, _) =>
            {
                if (DebuggingProperties.IsDebug)
                {
                    InkCanvasVisualBrushDebugger.AttachDebugInfo(this);
                }
            };
        }

        /// <summary>
        /// 鼠标笔迹的容器，属于主线程
        /// </summary>
        public ContainerVisual InkFromMouseContainerVisual { get; }

        /// <summary>
        /// 触摸笔迹的容器，属于触摸线程，在 <see cref="Init"/> 之后创建
        /// </summary>
        public ContainerVisual InkFromTouchContainerVisual { get; private set; }

        /// <summary>
        /// 提供输入的层，<see cref="DynamicRenderer"/> 作为它的 StylusPlugIn 接收输入
        /// </summary>
        public IStylusPlugInSource EventSource { get; set; }

        public DynamicRenderer DynamicRenderer
        {
            get => _dynamicRenderer;
            set
            {
                // Setting the same renderer again does nothing, so it is not re-initialised or
                // added twice.
                if (ReferenceEquals(_dynamicRenderer, value))
                {
                    return;
                }

                DynamicRenderer oldRenderer = _dynamicRenderer;
                if (oldRenderer != null)
                {
                    // The old renderer is unplugged from input and unhooked before the new one is
                    // attached.
                    RemoveStylusPlugIn(oldRenderer);
                    oldRenderer.StrokesCollected -= DynamicRenderer_StrokesCollected;
                }

                _dynamicRenderer = value;
                if (value != null)
                {
                    ((IInkDryCanvas) value).InkSynchronizer = _inkSynchronizer;
                    value.StrokesCollected += DynamicRenderer_StrokesCollected;
                    // A renderer swapped in after Init is made ready at once.
                    if (_isInitialized)
                    {
                        value.Init();
                    }

                    // The renderer receives input only if the canvas is already started.
                    if (_isStarted)
                    {
                        AddStylusPlugIn(value);
                    }

                    // Setting null raises no DynamicRendererChanged.
                    DynamicRendererChanged?.Invoke(this, value);
                }
            }
        }

        public event EventHandler<DynamicRenderer> DynamicRendererChanged;

        /// <summary>
        /// 有笔迹写完，在主线程引发
        /// </summary>
        public event EventHandler<InkSynchronizer> StrokesCollected;

        /// <summary>
        /// 启动触摸线程、初始化 <see cref="DynamicRenderer"/> 并开始接收输入
        /// </summary>
        public void Init()
        {
            // The touch thread and InkFromTouchContainerVisual exist before the renderer's Init
            // runs; Init then starts input.
            EnsureTouchThread();
            _isInitialized = true;
            DynamicRenderer?.Init();
            Start();
        }

        public void Start()
        {
            // Repeated Start calls do nothing. Stop clears the flag, so Start works again
            // afterwards.
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;
            if (DynamicRenderer != null)
            {
                AddStylusPlugIn(DynamicRenderer);
                DynamicRenderer.Start();
            }
        }

        /// <summary>
        /// 停止接收输入并清空湿笔迹
        /// </summary>
        public void Stop()
        {
            if (!_isStarted)
            {
                return;
            }

            _isStarted = false;
            if (DynamicRenderer != null)
            {
                RemoveStylusPlugIn(DynamicRenderer);
                // The renderer is stopped only if it reports that it is running.
                if (DynamicRenderer.IsStarted)
                {
                    DynamicRenderer.Stop();
                }
            }

            // Visuals left from unfinished drying are cleared whenever input stops.
            RemoveDryingDrawingVisuals();
        }

        /// <summary>
        /// 释放输入层上的捕获，正在写的笔迹不再跟随移出的输入
        /// </summary>
        public void LostCapture()
        {
            // Capture is released on the input layer when it is a UIElement, and on the canvas
            // otherwise.
            UIElement element = EventSource as UIElement ?? this;
            element.ReleaseAllTouchCaptures();
            element.ReleaseStylusCapture();
            element.ReleaseMouseCapture();
        }

        public void RunInTouchDispatcher(Action action)
        {
            // Before Init or after Dispose there is no touch dispatcher, and the action is
            // dropped. Otherwise it is queued, not waited for.
            _touchDispatcher?.InvokeAsync(action);
        }

        public void RunInTouchDispatcher(Action<ContainerVisual> action)
        {
            _touchDispatcher?.InvokeAsync(() => action(InkFromTouchContainerVisual));
        }

        public void RunInMouseDispatcher(Action<ContainerVisual> action)
        {
            // Runs on the dispatcher that owns the mouse container.
            InkFromMouseContainerVisual.Dispatcher.InvokeAsync(() => action(InkFromMouseContainerVisual));
        }

        public void RunInMainDispatcher(Action action)
        {
            Dispatcher.InvokeAsync(action);
        }

        /// <summary>
        /// 没有写成笔迹的可视对象，等下一次干燥完成或停止时移除
        /// </summary>
        public void AddDryingDrawingVisualList(DryingDrawingVisual dryingDrawingVisual)
        {
            lock (_dryingDrawingVisualList)
            {
                _dryingDrawingVisualList.Add(dryingDrawingVisual);
            }
        }

        internal void RemoveDryingDrawingVisuals()
        {
            DryingDrawingVisual[] dryingVisuals;
            lock (_dryingDrawingVisualList)
            {
                // The list is copied and cleared under the lock, and the removals run outside it.
                dryingVisuals = _dryingDrawingVisualList.ToArray();
                _dryingDrawingVisualList.Clear();
            }

            foreach (DryingDrawingVisual drying in dryingVisuals)
            {
                ContainerVisual container = drying.ContainerVisual;
                // Each removal is posted to the dispatcher of the container holding the visuals,
                // since a visual can only be changed on its owning thread.
                container.Dispatcher.InvokeAsync(() =>
                {
                    foreach (DrawingVisual visual in drying.DryingDrawingVisualList)
                    {
                        container.Children.Remove(visual);
                    }
                });
            }
        }

        public void Dispose()
        {
            Stop();
            // Shutting down the touch dispatcher ends its Dispatcher.Run, after which that thread
            // disposes its VisualTarget. Nulling the field makes later RunInTouchDispatcher calls
            // do nothing and lets a later Init create a new thread.
            _touchDispatcher?.InvokeShutdown();
            _touchDispatcher = null;
        }

        protected override int VisualChildrenCount => _children.Count;

        protected override Visual GetVisualChild(int index) => _children[index];

        /// <summary>
        /// 没有输入层时画布整块区域都接收输入
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // With no input layer, or with captureAllViewObject set, every point inside the canvas
            // hits it even where nothing is drawn, so the canvas receives stylus input.
            if ((EventSource == null || _captureAllViewObject)
                && new Rect(RenderSize).Contains(hitTestParameters.HitPoint))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }

            return base.HitTestCore(hitTestParameters);
        }

        private void EnsureTouchThread()
        {
            if (_touchDispatcher != null)
            {
                return;
            }

            // EnsureTouchThread waits on this until the new thread has set the container and
            // dispatcher, so both are ready when it returns.
            using var created = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var container = new ContainerVisual();
                // The visual target shows the touch thread's visuals inside this canvas.
                var visualTarget = new VisualTarget(_touchHostVisual) { RootVisual = container };
                InkFromTouchContainerVisual = container;
                _touchDispatcher = Dispatcher.CurrentDispatcher;
                created.Set();
                // Blocks here, processing the touch queue, until InvokeShutdown.
                Dispatcher.Run();
                visualTarget.Dispose();
            })
            {
                // A background thread does not keep the process alive.
                IsBackground = true,
                Name = "InkCanvas Touch",
            };
            // WPF threads that own visuals must be STA.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            created.Wait();
        }

        private void AddStylusPlugIn(DynamicRenderer dynamicRenderer)
        {
            if (EventSource != null)
            {
                // The containment checks keep the renderer from being added twice.
                if (!EventSource.ContainsStylusPlugIns(dynamicRenderer))
                {
                    EventSource.AddStylusPlugIns(dynamicRenderer);
                }
            }
            else if (!StylusPlugIns.Contains(dynamicRenderer))
            {
                StylusPlugIns.Add(dynamicRenderer);
            }
        }

        private void RemoveStylusPlugIn(DynamicRenderer dynamicRenderer)
        {
            if (EventSource != null && EventSource.ContainsStylusPlugIns(dynamicRenderer))
            {
                EventSource.RemoveStylusPlugIns(dynamicRenderer);
            }

            // The renderer is removed from both places, since it may have been added to either one
            // depending on EventSource at that time.
            StylusPlugIns.Remove(dynamicRenderer);
        }

        private void DynamicRenderer_StrokesCollected(object sender, EventArgs e)
        {
            // Posted to the canvas's dispatcher, so StrokesCollected is raised on the canvas's
            // thread whichever thread the renderer raised its event from.
            Dispatcher.InvokeAsync(() =>
            {
                if (!_updateAtRenderTime)
                {
                    StrokesCollected?.Invoke(this, _inkSynchronizer);
                }
                else if (!_isWaitingRender)
                {
                    _isWaitingRender = true;
                    CompositionTarget.Rendering += CompositionTarget_Rendering;
                }
            });
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // The handler unhooks itself, so each wait raises StrokesCollected once, at the next
            // frame.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            _isWaitingRender = false;
            StrokesCollected?.Invoke(this, _inkSynchronizer);
        }
    }
}
