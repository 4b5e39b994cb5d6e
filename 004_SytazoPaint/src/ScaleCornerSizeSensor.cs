/*
 * Hides corner handles when the monitored element becomes too small to fit them, and pushes them
 * outward when it is smaller than a single handle. On attach it subscribes to SizeChanged of the
 * explicit SizeMonitorTarget, or of TargetPanel's parent when none is set. It then runs
 * AdjustCorners at once and again after every size change. The thresholds come from the actual
 * size of the first corner.
 */
using System;
using System.Windows;
using Sytazo.Linq;

namespace Sytazo.Paint
{
  /// <summary>
  ///     角落尺寸感应器
  /// </summary>
  public class ScaleCornerSizeSensor : CornerSizeSensor
  {
    /// <summary>
    ///     大小监控目标属性标识
    /// </summary>
    public static readonly DependencyProperty SizeMonitorTargetProperty = DependencyProperty.Register
      ( "SizeMonitorTarget", typeof ( FrameworkElement ), typeof ( CornerSizeSensor ), new PropertyMetadata ( null ) );

    /// <inheritdoc />
    public ScaleCornerSizeSensor () {
    }

    /// <summary>
    ///     获取或设置用于大小监控的目标元素
    /// </summary>
    /// <remarks>
    ///     通过该属性显式设置监控目标，只检测目标元素大小发生的改变。<br/>
    ///     如果没有显式设置，则将监控父容器的大小。
    /// </remarks>
    public FrameworkElement SizeMonitorTarget {
      get { return (FrameworkElement)GetValue ( SizeMonitorTargetProperty ); }
      set { SetValue ( SizeMonitorTargetProperty, value ); }
    }

    private FrameworkElement SizeTarget {
      // The explicit target takes precedence; the parent of TargetPanel is the fallback.
      get { return SizeMonitorTarget ?? (FrameworkElement)TargetPanel.Parent; }
    }

    /// <summary>
    /// The element subscribed at attach time is kept, so detach unsubscribes that same element even
    /// if SizeMonitorTarget has changed since.
    /// </summary>
    private FrameworkElement _attachedSizeTarget;

    /// <inheritdoc />
    protected override void OnAttach () {
      // The target is captured once, so a later change to SizeMonitorTarget does not move the
      // subscription. AdjustCorners, however, reads SizeTarget fresh each time.
      _attachedSizeTarget = SizeTarget;
      _attachedSizeTarget.SizeChanged += Panel_OnSizeChanged;
      AdjustCorners ();
    }

    /// <inheritdoc />
    protected override void OnDetach () {
      if ( _attachedSizeTarget != null )
        _attachedSizeTarget.SizeChanged -= Panel_OnSizeChanged;
    }

    private void Panel_OnSizeChanged ( Object sender, SizeChangedEventArgs e ) {
      AdjustCorners ();
    }

    /// <summary>
    /// Example with a corner 10 wide: a width under 10 hides the horizontal corners and sets an
    /// offset of 10 / 3 ≈ 3.33. A width from 10 to under 20 hides them without an offset. A width
    /// of 20 or more re-evaluates their Visibility through InvalidateProperty instead of assigning
    /// it. Heights are handled the same way with the vertical corners.
    /// </summary>
    private void AdjustCorners () {
      FrameworkElement corner = Corners[0];
      var widthLimits = new[] {
                                corner.ActualWidth,
                                corner.ActualWidth * 2
                              };
      var heightLimits = new[] {
                                 corner.ActualHeight,
                                 corner.ActualHeight * 2
                               };
      // Offsets start at zero, so the margin returns to zero once the target is large enough
      // again.
      Double hOffset = 0;
      Double vOffset = 0;
      if ( SizeTarget.ActualWidth < widthLimits[0] ) {
        hOffset = widthLimits[0] / 3;
        HorizontalCorners.ForEach ( x => x.SetCurrentValue ( UIElement.VisibilityProperty, Visibility.Hidden ) );
      }
      else if ( SizeTarget.ActualWidth < widthLimits[1] ) {
        HorizontalCorners.ForEach ( x => x.SetCurrentValue ( UIElement.VisibilityProperty, Visibility.Hidden ) );
      }
      else {
        HorizontalCorners.ForEach ( x => x.InvalidateProperty ( UIElement.VisibilityProperty ) );
      }
      if ( SizeTarget.ActualHeight < heightLimits[0] ) {
        vOffset = heightLimits[0] / 3;
        VerticalCorners.ForEach ( x => x.SetCurrentValue ( UIElement.VisibilityProperty, Visibility.Hidden ) );
      }
      else if ( SizeTarget.ActualHeight < heightLimits[1] ) {
        VerticalCorners.ForEach ( x => x.SetCurrentValue ( UIElement.VisibilityProperty, Visibility.Hidden ) );
      }
      else {
        VerticalCorners.ForEach ( x => x.InvalidateProperty ( UIElement.VisibilityProperty ) );
      }
      // A negative margin grows TargetPanel outward by the offset on each side.
      TargetPanel.Margin = new Thickness ( -hOffset, -vOffset, -hOffset, -vOffset );
    }
  }
}
