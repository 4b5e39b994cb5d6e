/*
 * Hides the scale handles of a selection box when the watched element becomes too small for them,
 * and widens the handle panel around very small content. On attach it records the size element,
 * which is SizeMonitorTarget or else the parent of TargetPanel, and reruns AdjustCorners on each
 * of that element's size changes until detach. Width and height are judged separately, each
 * against the actual size of the first entry in Corners.
 */
using Sytazo.Linq;
using System.Windows;

namespace Sytazo.Paint.Features.SelectionBoxs;

public class ScaleCornerSizeSensor : CornerSizeSensor
{
    public static readonly DependencyProperty SizeMonitorTargetProperty =
        DependencyProperty.Register
        (
            nameof(SizeMonitorTarget),
            typeof(FrameworkElement),
            typeof(CornerSizeSensor),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// 设置监听 Size 属性的元素
    /// </summary>
    public FrameworkElement SizeMonitorTarget
    {
        get => (FrameworkElement) GetValue(SizeMonitorTargetProperty);
        set => SetValue(SizeMonitorTargetProperty, value);
    }

    /// <summary>
    /// 监听大小的元素，如果不是一定的，则使用 <see cref="CornerSizeSensor.TargetPanel"/> 的 <see cref="FrameworkElement.Parent"/>
    /// </summary>
    private FrameworkElement SizeTarget =>
        SizeMonitorTarget ?? (FrameworkElement) ((FrameworkElement) TargetPanel).Parent;

    /// <summary>
    /// The element is stored so OnDetach unsubscribes from the one used at attach time, even if
    /// SizeMonitorTarget has changed since then. A later change to SizeMonitorTarget takes effect
    /// only at the next attach.
    /// </summary>
    private FrameworkElement _attachedSizeTarget;

    protected override void OnAttach()
    {
        _attachedSizeTarget = SizeTarget;
        _attachedSizeTarget.SizeChanged += Panel_OnSizeChanged;
        // This runs once immediately, so the corners match the current size before any SizeChanged
        // arrives.
        AdjustCorners();
    }

    protected override void OnDetach()
    {
        // The field is null when detach runs without a prior attach.
        if (_attachedSizeTarget != null)
        {
            _attachedSizeTarget.SizeChanged -= Panel_OnSizeChanged;
        }
    }

    private void Panel_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        AdjustCorners();
    }

    /// <summary>
    /// 根据 <see cref="CornerSizeSensor.Corners"/> 中的拐角调节
    /// </summary>
    private void AdjustCorners()
    {
        // 使用第一个作为参考
        var corner = Corners[0];
        // The thresholds are one and two corner widths here, and one and two corner heights below.
        // The first corner stands in for all of them.
        var cornerSizes = new[]
        {
            corner.ActualWidth,
            corner.ActualWidth * 2
        };
        var cornerSizes2 = new[]
        {
            corner.ActualHeight,
            corner.ActualHeight * 2
        };
        // 横向拓展距离
        var horizontalOffset = 0.0;
        // 纵向拓展距离
        var verticalOffset = 0.0;

        // 一半时隐藏
        if (SizeTarget.ActualWidth < cornerSizes[0])
        {
            // 右下角缩放时正确处理内容偏移
            horizontalOffset = cornerSizes[0] / 3;
            // Below one corner width the horizontal corners are hidden and the panel grows by a
            // third of the corner width on each side. A 15-wide corner with a 10-wide target gives
            // an offset of 5, so the left and right margins are -5. Between one and two widths,
            // such as 20, the corners are only hidden; from 30 up they show again.
            HorizontalCorners.ForEach(x => x.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Hidden));
        }
        // 刚好小于时隐藏
        else if (SizeTarget.ActualWidth < cornerSizes[1])
        {
            HorizontalCorners.ForEach(x => x.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Hidden));
        }
        else
        {
            // InvalidateProperty asks WPF to re-evaluate Visibility instead of assigning Visible
            // as a local value, which would override styles or bindings.
            HorizontalCorners.ForEach(x => x.InvalidateProperty(UIElement.VisibilityProperty));
        }

        if (SizeTarget.ActualHeight < cornerSizes2[0])
        {
            // 右下角缩放时正确处理内容偏移
            verticalOffset = cornerSizes2[0] / 3;
            
            // Height follows the same rule as width, using the corner height and the vertical
            // offset.
            VerticalCorners.ForEach(x => x.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Hidden));
        }
        else if (SizeTarget.ActualHeight < cornerSizes2[1])
        {
            VerticalCorners.ForEach(x => x.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Hidden));
        }
        else
        {
            VerticalCorners.ForEach(x => x.InvalidateProperty(UIElement.VisibilityProperty));
        }
        
        // Both offsets start at 0 on each call, so the margin shrinks back once the target is
        // large enough again.
        TargetPanel.Margin = new Thickness(-horizontalOffset, -verticalOffset, -horizontalOffset, -verticalOffset);
    }
}
