/*
 * A WPF ScrollViewer that takes its manipulation input from a DeviceManipulationInputSource, while
 * its own manipulation overrides are left empty. Starting, delta and completed events from that
 * source reach the base handlers only while a non-mouse scroll is active, tracked by
 * IsScrollStarted. A mouse event during such a scroll ends it by passing the base a synthetic
 * completed args, built when the first non-mouse manipulation starts. Mouse-wheel scrolling is
 * switched off from manipulation starting until completion. Layout turns manipulation and
 * exclusive mode on or off depending on scroll bar visibility. It also implements
 * IScrollTranslatorControl, so ScrollViewerAutoTranslator can scroll it.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.Paint.Features.Controls.Navigation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Controls;

public class ScrollViewer : System.Windows.Controls.ScrollViewer, ISupportManipulationControl, IScrollTranslatorControl
{
    #region dp

    /// <summary>
    /// Defaults to true; when false, inertial delta events are not forwarded to the base, so a
    /// flick stops when the finger lifts.
    /// </summary>
    public static readonly DependencyProperty IsInertiaEnabledProperty =
        DependencyProperty.Register(nameof(IsInertiaEnabled),
                                    typeof(bool),
                                    typeof(ScrollViewer),
                                    new PropertyMetadata(true));

    public bool IsInertiaEnabled
    {
        get => (bool)this.GetValue(IsInertiaEnabledProperty);
        set => SetValue(IsInertiaEnabledProperty, value);
    }

    /// <summary>
    /// Defaults to true. Changing it starts or stops the auto translator, but setting the default
    /// does not invoke the callback; Loaded calls Start, and the translator's handler checks this
    /// property itself.
    /// </summary>
    public static readonly DependencyProperty IsAutoTranslatorProperty =
        DependencyProperty.Register(nameof(IsAutoTranslator),
                                    typeof(bool),
                                    typeof(ScrollViewer),
                                    new PropertyMetadata(true, (s, e) =>
                                    {
                                        var scrollViewer = (ScrollViewer)s;
                                        if (e.NewValue is true)
                                        {
                                            scrollViewer.ScrollViewerAutoTranslator.Start();
                                        }
                                        else if (e.NewValue is false)
                                        {
                                            scrollViewer.ScrollViewerAutoTranslator.Stop();
                                        }
                                    }));


    public bool IsAutoTranslator
    {
        get => (bool)this.GetValue(IsAutoTranslatorProperty);
        set => SetValue(IsAutoTranslatorProperty, value);
    }

    #endregion

    public ScrollViewer()
    {
        // 如果永远设置为False，某些场合会有问题，例如PanningMode会设置IsManipulationEnabled为True
        // 因此强制设置为True，确保逻辑统一
        this.IsManipulationEnabled = true;

        // All manipulation reaches the base class through this source's three events, because this
        // class's own manipulation overrides are empty.
        var deviceMonitor = new DeviceManipulationInputSource(this);
        deviceMonitor.ManipulationStarting += this.DeviceManipulationInputSource_ManipulationStarting;
        deviceMonitor.ManipulationDelta += this.DeviceManipulationInputSource_ManipulationDelta;
        deviceMonitor.ManipulationCompleted += this.DeviceManipulationInputSource_ManipulationCompleted;
        this._manipulationInputSource = deviceMonitor;

        this._scrollViewerAutoTranslator = new ScrollViewerAutoTranslator(this);

        // Loaded can run more than once; Start removes its handler before adding it, so this does
        // not register twice.
        Loaded += (s, e) =>
        {
            ScrollViewerAutoTranslator.Start();

            this.Trace($"{nameof(this.IsManipulationEnabled)}: {IsManipulationEnabled}");
            this.Trace($"{nameof(this.PanningMode)}: {PanningMode}");
        };
        // Turned on at construction; MeasureOverride later sets or clears it on each measure from
        // the actual scroll bar visibility.
        ExclusiveModeFilter.SetIsExclusiveMode(this, true);
    }


    private readonly ScrollViewerAutoTranslator _scrollViewerAutoTranslator;

    private ScrollViewerAutoTranslator ScrollViewerAutoTranslator => _scrollViewerAutoTranslator;


    private bool _isScrollStarted;

    private bool IsScrollStarted
    {
        get => _isScrollStarted;
        set => _isScrollStarted = value;
    }

    private ManipulationCompletedEventArgs _manipulationCompletedEventArgs;
    private DeviceManipulationInputSource _manipulationInputSource;

    /// <summary>
    /// Mouse completions only end a scroll that is still active. Non-mouse completions are
    /// forwarded only when a scroll was started, then the flag is reset.
    /// </summary>
    private void DeviceManipulationInputSource_ManipulationCompleted(object sender, DeviceManipulationCompletedEventArgs e)
    {
        // Re-enabled on every completion, mouse included, undoing the switch-off made in the
        // starting handler.
        this.HandlesMouseWheelScrolling = true;
        if (e.VirtualType is VirtualDeviceType.Mouse)
        {
            if (this.IsScrollStarted)
            {
                this.CleanManipulation();
            }

            return;
        }

        if (!IsScrollStarted)
        {
            return;
        }

        // Calls the base directly, because this class's OnManipulationCompleted override is empty.
        base.OnManipulationCompleted(e.OriginEventArgs);
        IsScrollStarted = false;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        var size = base.MeasureOverride(constraint);

        // Manipulation is disabled when panning is off, when the panning axis has no visible
        // scroll bar, or when neither bar is visible. Example: HorizontalOnly with a collapsed
        // horizontal bar disables it even if the vertical bar is visible.
        if (PanningMode is PanningMode.None 
            || (PanningMode is PanningMode.HorizontalOnly && ComputedHorizontalScrollBarVisibility != Visibility.Visible) 
            ||(PanningMode is PanningMode.VerticalOnly && ComputedVerticalScrollBarVisibility is not Visibility.Visible)
            ||(ComputedHorizontalScrollBarVisibility != Visibility.Visible && ComputedVerticalScrollBarVisibility != Visibility.Visible))
        {
            // ClearValue returns exclusive mode to its default or inherited value instead of
            // writing false.
            ClearValue(ExclusiveModeFilter.IsExclusiveModeProperty);
            IsManipulationEnabled = false;
            return size;
        }

        // 如果存在滚动条的场合
        ExclusiveModeFilter.SetIsExclusiveMode(this, true);
        IsManipulationEnabled = true;
        return size;
    }

    private void DeviceManipulationInputSource_ManipulationDelta(object sender, DeviceManipulationDeltaEventArgs e)
    {
        if (e.VirtualType is VirtualDeviceType.Mouse)
        {
            if (this.IsScrollStarted)
            {
                this.CleanManipulation();
            }

            return;
        }

        if (IsScrollStarted is false)
        {
            return;
        }

        // Non-inertial deltas are always forwarded; inertial ones only when IsInertiaEnabled is
        // true.
        if (e.OriginEventArgs.IsInertial is false || this.IsInertiaEnabled)
        {
            base.OnManipulationDelta(e.OriginEventArgs);
        }
    }

    private void DeviceManipulationInputSource_ManipulationStarting(object sender, DeviceManipulationStartingEventArgs e)
    {
        // Switched off before the mouse filter, so even a mouse manipulation disables wheel
        // scrolling until the completed handler turns it back on.
        this.HandlesMouseWheelScrolling = false;

        // 过滤鼠标手势
        if (e.VirtualType is VirtualDeviceType.Mouse)
        {
            return;
        }

        IsScrollStarted = true;

        base.OnManipulationStarting(e.OriginEventArgs);

        // 收集ManipulationCompletedEventArgs就参设，供后续合成使用
        NewFakeDeviceManipulationStartingEventArgs(e);
    }

    /// <summary>
    /// Builds a zeroed ManipulationCompletedEventArgs once, from the first non-mouse starting
    /// event's device, timestamp and container. Later starts reuse it, so it always carries that
    /// first gesture's values.
    /// </summary>
    private void NewFakeDeviceManipulationStartingEventArgs(DeviceManipulationStartingEventArgs e)
    {
        if (this._manipulationCompletedEventArgs == null)
        {
            var device = e.OriginEventArgs.Device;
            var timestamp = e.OriginEventArgs.Timestamp;
            var container = e.OriginEventArgs.ManipulationContainer;

            var origin = new Point();


            var delta = new ManipulationDelta(new Vector(), 0, new Vector(), new Vector());

            var velocities = new ManipulationVelocities(new Vector(), 0, new Vector());

            // Takes the first constructor found by reflection and passes seven arguments in the
            // order device, timestamp, container, origin, delta, velocities, inertia flag. Invoke
            // throws if that constructor's parameters differ.
            var constructorInfo = typeof(ManipulationCompletedEventArgs).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)[0];

            this._manipulationCompletedEventArgs =
                (ManipulationCompletedEventArgs)constructorInfo.Invoke(new object[]
                {
                    device, timestamp, container,
                    origin, // ManipulationOrigin
                    delta, // cumulativeManipulation
                    velocities, // cumulativeVelocity
                    false, //ManipulationIsInertia
                });

        }
    }

    /// <summary>
    /// Reached only while IsScrollStarted is true, which requires a non-mouse starting event to
    /// have run, so the synthetic args has already been created.
    /// </summary>
    private void CleanManipulation()
    {
        base.OnManipulationCompleted(this._manipulationCompletedEventArgs);
        IsScrollStarted = false;
    }

    /// <summary>
    /// Calls are removed at compile time unless this symbol is defined, and their interpolated
    /// arguments are then not evaluated either.
    /// </summary>
    [Conditional("DEBUG_取消注释这句话调试滚动条")]
    private void Trace(string str)
    {
    }

    #region 兼容滚轮Scroll

    // 当指定区域时，添加到手势状态。滚动相关手势未触发前使用鼠标手势
    // 从而实现指定区域使用鼠标滚动手势来滚动Scroll的行为

    /// <summary>
    /// 是否处理鼠标滚动。目的是触摸滚动时进行鼠标手势的过滤
    /// </summary>
    private bool HandlesMouseWheelScrolling { get; set; } = true;

    /// <summary>
    /// Left empty so that WPF's own manipulation events do nothing here; the device source handlers
    /// call the base versions instead.
    /// </summary>
    protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
    {
    }

    /// <summary>
    /// Wheel input is ignored while a touch manipulation is running, so it cannot fight with the
    /// touch scroll.
    /// </summary>
    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        if (HandlesMouseWheelScrolling)
        {
            base.OnMouseWheel(e);
        }
    }

    protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
    {
    }

    protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
    {
    }

    protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
    {
    }

    #endregion

    #region 实现IScrollTranslatorControl

    /// <summary>
    /// The size comes from DesiredSize, not the viewport size, and the position comes from the
    /// current scroll offsets.
    /// </summary>
    public Rect VisibleBounds =>
        new(new Point(this.HorizontalOffset, this.VerticalOffset), this.DesiredSize);

    /// <summary>
    /// Each axis is scrolled only when its component is not nearly zero, so a purely vertical
    /// offset leaves the horizontal offset untouched.
    /// </summary>
    public void Translate(System.Windows.Vector offset)
    {
        if (Nearly.Equals(offset.X, 0) is false)
        {
            this.ScrollToHorizontalOffset(this.HorizontalOffset + offset.X);
        }

        if (Nearly.Equals(offset.Y, 0) is false)
        {
            this.ScrollToVerticalOffset(this.VerticalOffset + offset.Y);
        }
    }

    #endregion
}
