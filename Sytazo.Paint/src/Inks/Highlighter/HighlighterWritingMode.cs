/*
 * Highlighter writing mode for input that comes from the board. While switched on, it listens to
 * the slide's highlighter settings and pushes each change to the canvas's dynamic renderer. The
 * renderer draws live strokes into container visuals: one shared container for the mouse and a
 * reused pool for touch. Translucency is applied to the whole container, not to the pen color.
 * Synchronized strokes become highlighter inks with the configured opacity, and the dry step is
 * queued on the slide's dispatcher.
 */
using System.Windows.Ink;
using System.Windows;
using System.Linq;
using DrawingAttributes = System.Windows.Ink.DrawingAttributes;
using System.Windows.Media;
using Sytazo.Paint.Settings;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sytazo.Paint.Inks.Highlighter
{
    public class HighlighterWritingMode : HardPenInputFromBoardWritingMode
    {
        protected override void OnSwitchOn()
        {
            // The settings are assigned and subscribed before the base switch-on runs, and the
            // renderer reads them through this mode when it builds pen attributes and containers.
            HighlighterWritingModeSettings = CurrentSlide.GetSettings<HighlighterWritingModeSettings>();
            HighlighterWritingModeSettings.PropertyChanged += HighlighterWritingModeSettings_PropertyChanged;
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            // Unsubscribing stops the settings object from calling into this mode after it is
            // switched off.
            HighlighterWritingModeSettings.PropertyChanged -= HighlighterWritingModeSettings_PropertyChanged;
            base.OnSwitchOff();
        }

        private void HighlighterWritingModeSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any settings change, whether to opacity or to the width-height ratio, re-sends the
            // whole board settings so the renderer recomputes both.
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        protected override Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var stylusPoints = synchronizer.StylusPointCollection;
            // A null or empty point collection yields null instead of an element.
            if (stylusPoints is not null && stylusPoints.Any())
            {
                // The attributes are cloned so the new stroke does not share its instance with the
                // synchronizer.
                var drawingAttributes = synchronizer.DrawingAttributes.Clone();
                var combinedStroke = new CombinedStroke(stylusPoints, drawingAttributes);
                combinedStroke.GetGeometry(combinedStroke.DrawingAttributes);
                var highlighterInk = HighlighterInk.CreateHighlighterInkFromSlideStroke(combinedStroke);
                highlighterInk.HighlighterOpacity = HighlighterWritingModeSettings.HighlighterOpacity;
                return highlighterInk;
            }
            else return null;
        }

        protected override void EndDry(InkSynchronizer synchronizer)
        {
            // base.EndDry is queued on the slide's dispatcher at Normal priority, so this method
            // returns before the dry step runs.
            CurrentSlide.Dispatcher.InvokeAsync(() =>
            {
                base.EndDry(synchronizer);
            }, DispatcherPriority.Normal);
        }

        private HighlighterWritingModeSettings HighlighterWritingModeSettings { get; set; }

        protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new HighlighterDynamicRenderer(inkCanvas, this);
        }

        private class HighlighterDynamicRenderer : HardPenInputFromBoardDynamicRenderer
        {
            /// <summary>
            /// This field is assigned only after the base constructor finishes, so it is null while
            /// base construction runs; the overrides below check for that.
            /// </summary>
            private readonly HighlighterWritingMode _mode;

            private HighlighterWritingMode HighlighterWritingMode => _mode;

            /// <summary>
            /// 鼠标书写容器
            /// </summary>
            private ContainerVisual MouseContainerVisual { get; set; }

            /// <summary>
            /// 触摸书写容器
            /// </summary>
            private readonly List<ContainerVisual> TouchContainerVisualCacheList = new List<ContainerVisual>();

            private HighlighterWritingModeSettings HighlighterWritingModeSettings => HighlighterWritingMode.HighlighterWritingModeSettings;

            public HighlighterDynamicRenderer(InkCanvas inkCanvas, HighlighterWritingMode highlighterWritingMode)
                : base(inkCanvas)
            {
                _mode = highlighterWritingMode;
            }

            /// <summary>
            /// After the base update, the current highlighter opacity is applied to every live
            /// container: the mouse container on its own dispatcher, and all touch containers on
            /// the dispatcher of the first one.
            /// </summary>
            public override void UpdateInkBoardSettings(InkBoardSettings inkBoardSettings)
            {
                base.UpdateInkBoardSettings(inkBoardSettings);

                if (HighlighterWritingMode is null) return;
                var currentOpacity = HighlighterWritingModeSettings.HighlighterOpacity;

                if (HighlighterWritingMode is not null)
                {
                    var mouseContainerVisual = MouseContainerVisual;
                    if (mouseContainerVisual is not null)
                    {
                        mouseContainerVisual.Dispatcher.InvokeAsync(() => mouseContainerVisual.Opacity = currentOpacity);
                    }

                    // A snapshot array is taken so the queued loop works on a fixed set even if
                    // the list changes before the loop runs.
                    var touchContainerVisualCacheList = TouchContainerVisualCacheList.ToArray();
                    if (touchContainerVisualCacheList.Any())
                    {
                        touchContainerVisualCacheList[0].Dispatcher.InvokeAsync(() =>
                        {
                            foreach (ContainerVisual visual in touchContainerVisualCacheList)
                            {
                                visual.Opacity = currentOpacity;
                            }
                        });
                    }
                }
            }

            /// <summary>
            /// 重写设置笔的参数的方法
            /// </summary>
            /// <param name="inkBoardSettings"></param>
            /// <returns></returns>
            protected override System.Windows.Ink.DrawingAttributes UpdateDrawingAttributes(InkBoardSettings inkBoardSettings)
            {
                if (HighlighterWritingMode is null)
                    return base.UpdateDrawingAttributes(inkBoardSettings);

                // The ellipse tip's height is the thickness times WidthHeightRatio, so thickness
                // 10 with ratio 2 gives a tip 10 wide and 20 tall, while the default ratio 1.0
                // gives a round tip. No transparency is set here because opacity comes from the
                // container.
                var drawingAttributes = new System.Windows.Ink.DrawingAttributes
                {
                    FitToCurve = false,
                    IgnorePressure = false,
                    StylusTip = StylusTip.Ellipse,
                    Color = inkBoardSettings.InkColor,
                    Width = inkBoardSettings.InkThickness,
                    Height = inkBoardSettings.InkThickness * HighlighterWritingModeSettings.WidthHeightRatio,
                };
                return drawingAttributes;
            }

            /// <summary>
            /// 获取Visual容器对象
            /// </summary>
            /// <param name="stylusDeviceId"></param>
            protected override ContainerVisual GetContainerVisual(int stylusDeviceId)
            {
                // Device id 0 is treated as the mouse, which gets one container created lazily
                // with the current opacity and kept until Stop.
                if (stylusDeviceId == 0)
                {
                    if (MouseContainerVisual == null)
                    {
                        var visual = new ContainerVisual() { Opacity = HighlighterWritingModeSettings.HighlighterOpacity };
                        InkCanvas.InkFromMouseContainerVisual.Children.Add(visual);
                        MouseContainerVisual = visual;
                    }
                    return MouseContainerVisual;
                }
                else
                {
                    ContainerVisual containerVisual = null;
                    // Any other device picks or creates a touch container synchronously on the
                    // touch parent's dispatcher. The container is then recorded in the cache list
                    // so that Stop and opacity updates reach it.
                    InkCanvas.InkFromTouchContainerVisual.Dispatcher.Invoke(() => containerVisual = GetTouchContainerVisual());
                    TouchContainerVisualCacheList.Add(containerVisual);
                    return containerVisual;
                }
            }

            public override void Stop()
            {
                if (MouseContainerVisual != null)
                {
                    // MouseContainerVisual is set to null inside the mouse dispatcher callback, so
                    // the next mouse stroke after it runs creates a fresh container; the parent's
                    // children are removed too.
                    InkCanvas.RunInMouseDispatcher((visual) =>
                    {
                        var current = MouseContainerVisual;
                        MouseContainerVisual = null;
                        current.Children.Clear();
                        visual.Children.Clear();
                    });
                }

                // The list is copied and emptied at once, and then the copied containers and their
                // parent are cleared on the touch dispatcher.
                var cacheList = TouchContainerVisualCacheList.ToList();
                TouchContainerVisualCacheList.Clear();

                if (cacheList.Any())
                {
                    InkCanvas.RunInTouchDispatcher((visual) =>
                    {
                        foreach (ContainerVisual item in cacheList)
                        {
                            item.Children.Clear();
                        }
                        visual.Children.Clear();
                    });
                }
            }

            /// <summary>
            /// 获取空闲的触摸容器对象
            /// </summary>
            private ContainerVisual GetTouchContainerVisual()
            {
                // A cached container with no children counts as idle and is reused. Otherwise a
                // new one with the current opacity is added under the touch parent, and the caller
                // adds it to the cache.
                var containerVisual = TouchContainerVisualCacheList.FirstOrDefault(temp => temp.Children.Count == 0);
                if (containerVisual == null)
                {
                    containerVisual = new ContainerVisual() { Opacity = HighlighterWritingModeSettings.HighlighterOpacity };
                    InkCanvas.InkFromTouchContainerVisual.Children.Add(containerVisual);
                }
                return containerVisual;
            }
        }
    }
}
