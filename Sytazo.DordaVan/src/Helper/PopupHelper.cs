/*
 * Positions WPF popups whose child may be an ArrowBorder, keeps them on the monitor, and manages
 * their z-order. When a PopupOptimization is attached, the first Opened event maps its AlignType
 * to a placement, offsets and arrow direction, then stores those values as the popup's origin
 * data. When smart adjustment is on, every opening measures the predicted popup rectangle against
 * the monitor under the target, then flips or shifts the popup and its arrow starting from that
 * origin. A second attached property subscribes to moves and resizes of a target element or its
 * window and re-runs the popup's internal positioning. A third attached property and a
 * popup-to-window map drive Win32 SetWindowPos calls that make a popup either system-topmost or
 * only above its owner window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.DordaVan.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using CW = Sytazo.Windows.Native.Win32.User32;
using Rectangle = Sytazo.Windows.Native.Win32.Rectangle;

namespace Sytazo.DordaVan.Helper;

/// <summary>
/// All state is static. Per-popup values live in the attached properties below, and the
/// subscriptions that must be undone later live in TargetDetachers and _popups.
/// </summary>
public static class PopupHelper
{
    #region Methods

    /// <summary>
    /// OnPopupOptimizationChanged clears this flag and Popup_Opened sets it. As a result, the
    /// AlignType-based layout runs once after each new PopupOptimization value rather than on every
    /// opening.
    /// </summary>
    private static void SetPopupIsInitialized(Popup element, bool value)
    {
        element.SetValue(PopupIsInitializedProperty, value);
    }

    private static bool GetPopupIsInitialized(Popup element)
    {
        return (bool)element.GetValue(PopupIsInitializedProperty);
    }

    /// <summary>
    /// Runs when PopupOptimization changes on any object, and non-popups are ignored. Removing the
    /// handler before adding it leaves exactly one Opened subscription however often the value
    /// changes. Setting the value to null leaves the popup unsubscribed.
    /// </summary>
    private static void OnPopupOptimizationChanged(DependencyObject obj,
        DependencyPropertyChangedEventArgs e)
    {
        var pop = obj as Popup;
        if (pop == null) return;
        // Resetting the flag makes the next opening redo placement, offsets and arrow setup for
        // the new value.
        SetPopupIsInitialized(pop, false);
        pop.Opened -= Popup_Opened;
        if (e.NewValue != null) pop.Opened += Popup_Opened;
    }

    public static void SetPopupOptimization(Popup element,
        PopupOptimization value)
    {
        element.SetValue(PopupOptimizationProperty, value);
    }

    public static PopupOptimization GetPopupOptimization(Popup element)
    {
        return (PopupOptimization)element.GetValue(PopupOptimizationProperty);
    }

    /// <summary>
    /// The origin data is the snapshot taken on the first opening. Both adjust paths restart from
    /// it rather than from the popup's current values, which may already be flipped from an earlier
    /// opening.
    /// </summary>
    private static void SetOriginData(Popup element, ArrowPopupData value)
    {
        element.SetValue(OriginDataProperty, value);
    }

    private static ArrowPopupData GetOriginData(Popup element)
    {
        return (ArrowPopupData)element.GetValue(OriginDataProperty);
    }

    /// <summary>
    /// Only subscribed while a PopupOptimization is set, but the value is still checked because it
    /// can change before the event fires.
    /// </summary>
    private static void Popup_Opened(object? sender, EventArgs e)
    {
        var pop = (Popup)sender;
        if (pop == null) return;
        var popupOptimization = GetPopupOptimization(pop);
        if (popupOptimization == null) return;
        // The order matters. SetArrowProperties switches on popup.Placement and reads the offsets,
        // so placement and offsets must be set before it. The snapshot is taken last so it holds
        // the finished layout.
        if (!GetPopupIsInitialized(pop))
        {
            SetPopupIsInitialized(pop, true);
            SetPopupPlacement(pop, popupOptimization);
            SetPopupOffset(pop, popupOptimization);
            SetArrowProperties(pop);
            var arrowBorder = pop.Child as ArrowBorder;
            SetPopupOriginData(pop, arrowBorder);
        }

        // Runs on every opening, not just the first, so a popup reopened near another screen edge
        // is checked again against its origin data.
        if (popupOptimization.IsSmartlyAdjust) UpdatePopupDisplay(pop);
    }

    /// <summary>
    /// Without an ArrowBorder the arrow fields fall back to offset 0 and Up. GetPopupBounds calls
    /// it that way when no origin data exists yet. ChildRatio is not set here; GetPopupBounds fills
    /// it in.
    /// </summary>
    private static void SetPopupOriginData(Popup popup, ArrowBorder? arrowBorder = null)
    {
        SetOriginData(popup, new ArrowPopupData
        {
            HorizontalOffset = popup.HorizontalOffset,
            VerticalOffset = popup.VerticalOffset,
            ArrowRelativeOffset = arrowBorder?.ArrowRelativeOffset ?? 0,
            Placement = popup.Placement,
            Oriention = arrowBorder?.ArrowOriention ?? ArrowOriention.Up
        });
    }

    /// <summary>
    /// Sets only the offset along the target's edge: the vertical offset for Left and Right
    /// alignments, and the horizontal offset for Top and Bottom ones. The other offset and a null
    /// AlignType leave values as they are. Example: TopCenter with a 100-wide target, a 60-wide
    /// child and RelativeOffset 5 gives HorizontalOffset (100 - 60) / 2 + 5 = 25. Both casts
    /// require PlacementTarget and Child to be FrameworkElements.
    /// </summary>
    private static void SetPopupOffset(Popup popup, PopupOptimization popupOptimization)
    {
        var target = (FrameworkElement)popup.PlacementTarget;
        var child = (FrameworkElement)popup.Child;
        var relative = popupOptimization.RelativeOffset;
        var alignType = popupOptimization.AlignType;
        if (alignType != null)
            switch (alignType.Value)
            {
                case AlignType.LeftTop:
                case AlignType.RightTop:
                    popup.VerticalOffset = 0 + relative;
                    break;
                case AlignType.LeftCenter:
                case AlignType.RightCenter:
                    popup.VerticalOffset = (target.ActualHeight - child.ActualHeight) / 2 + relative;
                    break;
                case AlignType.LeftBottom:
                case AlignType.RightBottom:
                    popup.VerticalOffset = target.ActualHeight - child.ActualHeight + relative;
                    break;
                case AlignType.BottomLeft:
                case AlignType.TopLeft:
                    popup.HorizontalOffset = 0 + relative;
                    break;
                case AlignType.BottomCenter:
                case AlignType.TopCenter:
                    popup.HorizontalOffset = (target.ActualWidth - child.ActualWidth) / 2 + relative;
                    break;
                case AlignType.BottomRight:
                case AlignType.TopRight:
                    popup.HorizontalOffset = target.ActualWidth - child.ActualWidth + relative;
                    break;
            }
    }

    /// <summary>
    /// Maps the first word of AlignType to the popup's side and points the arrow back toward the
    /// target. For example, LeftCenter places the popup on the left with an arrow pointing Right.
    /// Does nothing when the child is not an ArrowBorder.
    /// </summary>
    private static void SetPopupPlacement(Popup popup,
        PopupOptimization popupOptimization)
    {
        var arrowBorder = popup.Child as ArrowBorder;
        if (arrowBorder == null) return;
        // Left is the starting value because the Right cases keep it: a popup right of its target
        // needs an arrow pointing left. A null AlignType also ends with Left while Placement stays
        // unchanged.
        var arrowOriention = ArrowOriention.Left;
        var alignType = popupOptimization.AlignType;
        if (alignType != null)
            switch (alignType.Value)
            {
                case AlignType.LeftTop:
                case AlignType.LeftCenter:
                case AlignType.LeftBottom:
                    popup.Placement = PlacementMode.Left;
                    arrowOriention = ArrowOriention.Right;
                    break;
                case AlignType.RightTop:
                case AlignType.RightCenter:
                case AlignType.RightBottom:
                    popup.Placement = PlacementMode.Right;
                    break;
                case AlignType.TopLeft:
                case AlignType.TopCenter:
                case AlignType.TopRight:
                    popup.Placement = PlacementMode.Top;
                    arrowOriention = ArrowOriention.Down;
                    break;
                case AlignType.BottomLeft:
                case AlignType.BottomCenter:
                case AlignType.BottomRight:
                    popup.Placement = PlacementMode.Bottom;
                    arrowOriention = ArrowOriention.Up;
                    break;
            }

        arrowBorder.ArrowOriention = arrowOriention;
        // UpdateLayout runs a layout pass now, so the ActualWidth and ActualHeight that
        // SetPopupOffset reads next already reflect the new arrow orientation.
        arrowBorder.UpdateLayout();
    }

    /// <summary>
    /// Puts the arrow at the target's center, measured from the popup's edge. The popup starts
    /// offset units from the target's start, so the center lies at half the target size minus that
    /// offset. Example: Bottom placement, a 100-wide target and HorizontalOffset 20 give
    /// ArrowRelativeOffset -20 + 50 = 30. This reads the live Placement, so it also covers a null
    /// AlignType; other placement modes keep orientation and offset.
    /// </summary>
    private static void SetArrowProperties(Popup popup)
    {
        var target = (FrameworkElement)popup.PlacementTarget;
        var arrowBorder = popup.Child as ArrowBorder;
        if (arrowBorder == null) return;
        arrowBorder.ArrowAlignment = ArrowAlignment.Left;
        switch (popup.Placement)
        {
            case PlacementMode.Left:
                arrowBorder.ArrowOriention = ArrowOriention.Right;
                arrowBorder.ArrowRelativeOffset = -popup.VerticalOffset + target.ActualHeight / 2;
                break;
            case PlacementMode.Right:
                arrowBorder.ArrowOriention = ArrowOriention.Left;
                arrowBorder.ArrowRelativeOffset = -popup.VerticalOffset + target.ActualHeight / 2;
                break;
            case PlacementMode.Top:
                arrowBorder.ArrowOriention = ArrowOriention.Down;
                arrowBorder.ArrowRelativeOffset = -popup.HorizontalOffset + target.ActualWidth / 2;
                break;
            case PlacementMode.Bottom:
                arrowBorder.ArrowOriention = ArrowOriention.Up;
                arrowBorder.ArrowRelativeOffset = -popup.HorizontalOffset + target.ActualWidth / 2;
                break;
        }
    }

    /// <summary>
    ///     调整弹窗的显示位置（超出显示器屏幕区域时，弹窗会反方向弹出）
    /// </summary>
    /// <param name="popup"></param>
    private static void UpdatePopupDisplay(Popup popup)
    {
        // Only the four side placements are adjusted. Any other Placement mode leaves the popup as
        // WPF placed it.
        switch (popup.Placement)
        {
            case PlacementMode.Right:
            case PlacementMode.Left:
                UpdatePopupHorizontalDisplay(popup);
                break;
            case PlacementMode.Top:
            case PlacementMode.Bottom:
                UpdatePopupVerticalDisplay(popup);
                break;
        }
    }

    /// <summary>
    ///     将 popup 在水平方向调整使得其不超出屏幕
    /// </summary>
    private static void UpdatePopupHorizontalDisplay(Popup popup)
    {
        // The bounds come from the origin data, not the live window. Placement is then reset to
        // the origin so the overrange test below starts from the original side.
        var arrowBorder = popup.Child as ArrowBorder;
        var originPopupData = GetOriginData(popup);
        var target = (FrameworkElement)popup.PlacementTarget;
        // 监视器设备坐标
        var screenBounds = GetRelatedScreenBounds(target);
        // popup 设备坐标
        var bounds = GetPopupBounds(popup);
        // 将 popup 弹出方向恢复到原始状态
        popup.Placement = originPopupData.Placement;
        // True only when the popup overflows on its original side and its mirrored rectangle fits
        // on the other side.
        var isOverrange = IsPopupOverrangeHorizontal(popup, bounds, screenBounds, target);
        // Vertical overflow is handled separately. When the bottom overflows, childOffset moves
        // the popup up by the overflow, and the arrow moves down by the same amount divided by
        // ChildRatio.Y. Example: 30 past the bottom at ratio 1.5 gives childOffset -30 and an
        // arrow offset of 20. When only the top overflows, childOffset stays 0 and only the arrow
        // offset turns negative.
        var (arrowOffset, childOffset) = GetVerticalArrowOffset(screenBounds, bounds, originPopupData);
        var newArrowOffset = originPopupData.ArrowRelativeOffset + arrowOffset;
        // After a flip the arrow must point at the target from the other side. For example, a
        // popup first on the left ends up on the right with a Left-pointing arrow.
        var newArrowOriention = isOverrange
            ? popup.Placement == PlacementMode.Left
                ? ArrowOriention.Left
                : ArrowOriention.Right
            : originPopupData.Oriention;
        UpdateArrowOffsetAndOriention(arrowBorder, newArrowOffset,
            newArrowOriention);
        if (isOverrange)
        {
            popup.VerticalOffset = originPopupData.VerticalOffset + childOffset;
            // Negating the origin HorizontalOffset keeps the same gap on the opposite side of the
            // target.
            popup.HorizontalOffset = -originPopupData.HorizontalOffset;
            popup.Placement = popup.Placement == PlacementMode.Left
                ? PlacementMode.Right
                : PlacementMode.Left;
        }
        else
        {
            // With no horizontal flip, offsets and placement are restored from the origin, undoing
            // any flip from an earlier opening.
            popup.VerticalOffset = originPopupData.VerticalOffset + childOffset;
            popup.HorizontalOffset = originPopupData.HorizontalOffset;
            popup.Placement = originPopupData.Placement;
        }
    }

    /// <summary>
    ///     将 popup 在垂直方向调整使得其不超出屏幕
    /// </summary>
    private static void UpdatePopupVerticalDisplay(Popup popup)
    {
        // This path returns when the child is not an ArrowBorder, because the clamp below needs
        // the border's sizes.
        var arrowBorder = popup.Child as ArrowBorder;
        if (arrowBorder == null) return;
        var originPopupData = GetOriginData(popup);
        var target = (FrameworkElement)popup.PlacementTarget;
        // 监视器设备坐标
        var screenBounds = GetRelatedScreenBounds(target);
        // popup 设备坐标
        var bounds = GetPopupBounds(popup);
        popup.Placement = originPopupData.Placement;
        var isOverrange = IsPopupOverrangeVertical(popup, bounds, screenBounds, target);
        // Horizontal overflow of a Top or Bottom popup only shifts the arrow, by the overflow
        // divided by ChildRatio.X. Example: 40 past the right edge at ratio 1.25 adds 32 to the
        // arrow offset.
        var arrowVerticalOffset = GetHorizontalArrowOffset(screenBounds, bounds, originPopupData);
        var newArrowOffset = originPopupData.ArrowRelativeOffset + arrowVerticalOffset;
        // The arrow offset is clamped to the range from padding to ActualWidth minus padding,
        // where padding is half the arrow width plus 12. Example: width 200 and ArrowWidth 16 give
        // padding 20 and a range of 20 to 180. If the border is narrower than twice the padding,
        // Math.Min runs last, so maxOffset wins.
        var padding = arrowBorder.ArrowWidth / 2 + 12;
        var maxOffset = arrowBorder.ActualWidth - padding;
        newArrowOffset = Math.Max(newArrowOffset, padding);
        newArrowOffset = Math.Min(newArrowOffset, maxOffset);
        var newArrowOriention = isOverrange
            ? popup.Placement == PlacementMode.Top
                ? ArrowOriention.Up
                : ArrowOriention.Down
            : originPopupData.Oriention;
        UpdateArrowOffsetAndOriention(arrowBorder, newArrowOffset,
            newArrowOriention);
        if (isOverrange)
        {
            // 修复垂直，水平方向，方向后反方向要调换
            popup.Placement = popup.Placement == PlacementMode.Top
                ? PlacementMode.Bottom
                : PlacementMode.Top;
            // Negating the origin VerticalOffset keeps the same gap on the new side.
            // HorizontalOffset is left as it is in this branch.
            popup.VerticalOffset = -originPopupData.VerticalOffset;
        }
        else
        {
            // Without overflow, all three values come back from the origin, undoing a flip from an
            // earlier opening.
            popup.VerticalOffset = originPopupData.VerticalOffset;
            popup.Placement = originPopupData.Placement;
            popup.HorizontalOffset = originPopupData.HorizontalOffset;
        }

        // 修复正方向超出屏幕的问题
        var newScreenBounds = GetRelatedScreenBounds(popup);
        // The monitor is looked up again from the popup's own center. If that lands on a different
        // monitor than the target's center, the popup is shifted horizontally. Its left edge moves
        // to the monitor's left edge when the target starts left of it. Its right edge meets the
        // monitor's right edge when the target ends beyond it, since the offset is measured from
        // the target's left.
        if (!screenBounds.Equals(newScreenBounds))
        {
            var arrowTargetBounds = new Rect(target.PointToScreen(new Point(0, 0)),
                new Size(target.ActualWidth, target.ActualHeight));
            if (arrowTargetBounds.Left < screenBounds.Left)
            {
                popup.HorizontalOffset = screenBounds.Left - arrowTargetBounds.Left;
            }
            else if (arrowTargetBounds.Right > screenBounds.Right)
            {
                popup.HorizontalOffset = -(popup.ActualWidth -
                                           (screenBounds.Right - arrowTargetBounds.Left));
            }
        }
    }

    /// <summary>
    /// Accepts a null border and then does nothing. The horizontal adjust path relies on this when
    /// the child is not an ArrowBorder.
    /// </summary>
    private static void UpdateArrowOffsetAndOriention(ArrowBorder? arrowBorder,
        double arrowOffset,
        ArrowOriention arrowOriention)
    {
        if (arrowBorder == null) return;
        arrowBorder.ArrowRelativeOffset = arrowOffset;
        arrowBorder.ArrowOriention = arrowOriention;
    }

    /// <summary>
    ///     获取弹出窗口是否超出屏幕范围
    /// </summary>
    /// <param name="popup"></param>
    /// <param name="bounds"></param>
    /// <param name="screenBounds"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private static bool IsPopupOverrangeHorizontal(Popup popup,
        Rect bounds,
        Rect screenBounds,
        FrameworkElement target)
    {
        // Tests a mirrored copy of the bounds. A Left popup past the screen's left edge is shifted
        // right by its width, the target width and twice HorizontalOffset, which is where it lands
        // on the right with the offset negated. Example: width 200, target 80 and offset 0 give a
        // shift of 280. The flip is allowed only if the shifted right edge stays on screen.
        if (popup.Placement == PlacementMode.Left)
        {
            if (bounds.Left < screenBounds.Left)
            {
                // 先计算 x 方向差值
                var xOffset = bounds.Width + target.ActualWidth + popup.HorizontalOffset * 2;
                var blindBounds = new Rect(bounds.Location, bounds.Size);
                blindBounds.Offset(xOffset, 0f);
                return blindBounds.Right <= screenBounds.Right;
            }
        }
        else
        {
            if (bounds.Right > screenBounds.Right)
            {
                // 先计算 x 方向差值
                var xOffset = -bounds.Width - target.ActualWidth + popup.HorizontalOffset * 2;
                var blindBounds = new Rect(bounds.Location, bounds.Size);
                blindBounds.Offset(xOffset, 0f);
                return blindBounds.Left >= screenBounds.Left;
            }
        }

        // False both when the current side fits and when the mirror would not fit either, so the
        // popup then stays on its original side.
        return false;
    }

    /// <summary>
    ///     获取弹出窗口是否超出屏幕范围
    /// </summary>
    /// <param name="popup"></param>
    /// <param name="bounds"></param>
    /// <param name="screenBounds"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private static bool IsPopupOverrangeVertical(Popup popup,
        Rect bounds,
        Rect screenBounds,
        FrameworkElement target)
    {
        // The same mirror test along Y. A Top popup above the screen top is shifted down by its
        // height, the target height and twice VerticalOffset, then checked against the screen
        // bottom.
        if (popup.Placement == PlacementMode.Top)
        {
            if (bounds.Top < screenBounds.Top)
            {
                // 先计算 y 方向差值
                var yOffset = bounds.Height + target.ActualHeight + popup.VerticalOffset * 2;
                var blindBounds = new Rect(bounds.Location, bounds.Size);
                blindBounds.Offset(0, yOffset);
                return blindBounds.Bottom <= screenBounds.Bottom;
            }
        }
        else
        {
            if (bounds.Bottom > screenBounds.Bottom)
            {
                // 先计算 y 方向差值
                var yOffset = -bounds.Height - target.ActualHeight + popup.VerticalOffset * 2;
                var blindBounds = new Rect(bounds.Location, bounds.Size);
                blindBounds.Offset(0, yOffset);
                return blindBounds.Top >= screenBounds.Top;
            }
        }

        // False when nothing overflows or when the opposite side would overflow as well.
        return false;
    }

    /// <summary>
    /// Returns the overflow past the right edge as a positive number or past the left edge as a
    /// negative one, divided by ChildRatio.X. It returns 0 when the popup fits. ChildRatio is
    /// written by GetPopupBounds, so callers must get the bounds first.
    /// </summary>
    private static double GetHorizontalArrowOffset(Rect screenBounds,
        Rect bounds,
        ArrowPopupData originPopupData)
    {
        double arrowVerticalOffset = 0;
        if (bounds.Right > screenBounds.Right)
        {
            arrowVerticalOffset = bounds.Right - screenBounds.Right;
            arrowVerticalOffset /= originPopupData.ChildRatio.X;
        }
        else if (bounds.Left < screenBounds.Left)
        {
            arrowVerticalOffset = bounds.Left - screenBounds.Left;
            arrowVerticalOffset /= originPopupData.ChildRatio.X;
        }

        return arrowVerticalOffset;
    }

    /// <summary>
    /// Returns the arrow shift and the popup shift for vertical overflow. Bottom overflow is
    /// checked first and gives a negative childOffset and a positive arrow shift. Top overflow
    /// gives only a negative arrow shift, and both values are 0 when the popup fits.
    /// </summary>
    private static (double arrowOffset, double childOffset) GetVerticalArrowOffset(Rect screenBounds,
        Rect bounds,
        ArrowPopupData originPopupData)
    {
        double arrowVerticalOffset = 0;
        double childVerticalOffset = 0;
        if (bounds.Bottom > screenBounds.Bottom)
        {
            childVerticalOffset = screenBounds.Bottom - bounds.Bottom;
            arrowVerticalOffset = -childVerticalOffset;
            arrowVerticalOffset /= originPopupData.ChildRatio.Y;
        }
        else if (bounds.Top < screenBounds.Top)
        {
            arrowVerticalOffset = bounds.Top - screenBounds.Top;
            arrowVerticalOffset /= originPopupData.ChildRatio.Y;
        }

        return (arrowVerticalOffset, childVerticalOffset);
    }

    /// <summary>
    /// Gives the matrix that converts device pixels to WPF units for the visual's presentation
    /// source. For a visual that is not connected to one it gives Identity, so values pass through
    /// unscaled.
    /// </summary>
    private static Matrix GetTransformFromDevice(Visual visual)
    {
        var source = PresentationSource.FromVisual(visual);
        return source?.CompositionTarget != null
            ? source.CompositionTarget.TransformFromDevice
            : Matrix.Identity;
    }

    /// <summary>
    ///     获取点击位置所处的屏幕范围（Windows 设备坐标）
    /// </summary>
    /// <returns></returns>
    public static Rect GetRelatedScreenBounds(FrameworkElement placementTarget)
    {
        // This point is the target's center in screen pixels, rounded to integers below for
        // System.Drawing.
        var topLeft = placementTarget.PointToScreen(
            new Point(placementTarget.ActualWidth / 2, placementTarget.ActualHeight / 2));
        var targetCoordinates = new System.Drawing.Point(Convert.ToInt32(topLeft.X),
            Convert.ToInt32(topLeft.Y));
        // When no monitor contains the point, the monitor with the nearest center by squared
        // distance is used. Example: the point (2100, 300) with centers (960, 540) and (2880, 540)
        // picks the second, since 780² + 240² is less than 1140² + 240².
        var screen =
            System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s =>
                s.Bounds.Contains(targetCoordinates));
        if (screen == null)
            screen = System.Windows.Forms.Screen.AllScreens.Select(screen
                    => new
                    {
                        screen = screen,
                        center = screen.Bounds.Location + new System.Drawing.Size(
                            screen.Bounds.Size.Width / 2, screen.Bounds.Size.Height / 2)
                    })
                .Select(a => new { a, deltaX = a.center.X - targetCoordinates.X })
                .Select(a => new { a, deltaY = a.a.center.Y - targetCoordinates.Y })
                .OrderBy(a => a.a.deltaX * a.a.deltaX + a.deltaY * a.deltaY)
                .Select(a => a.a.a.screen)
                .First()!;
        // 这里需要将 Device 坐标转换成 Windows 坐标
        var transform = GetTransformFromDevice(placementTarget);
        // Bounds.Left 和 Bounds.Right 表示的值与分辨率有关，比如 125% 分辨率下实际坐标会等于(0, 1232)
        var min = transform.Transform(new Point(screen.Bounds.Left, screen.Bounds.Top));
        // Both corners are converted and their difference is used as the size. The Rect(Point,
        // Vector) constructor spans from min to min plus delta, giving monitor bounds in WPF
        // units.
        var delta = transform.Transform(new Point(screen.Bounds.Right, screen.Bounds.Bottom)) -
                    min;
        return new Rect(min, delta);
    }

    /// <summary>
    /// Predicts the popup window's screen rectangle from the origin data: the target's screen
    /// position plus the origin offsets, put on the side named by the origin Placement and sized by
    /// the PopupRoot. It returns Rect.Empty when GetPopupRoot yields null or the placement is not
    /// one of the four sides.
    /// </summary>
    public static Rect GetPopupBounds(Popup popup)
    {
        var target = (FrameworkElement)popup.PlacementTarget;
        var transform = GetTransformFromDevice(target);
        var popupData = GetOriginData(popup);
        // Creates origin data from the popup's current values when none exists yet. This happens
        // when this public method runs on a popup never opened with a PopupOptimization.
        if (popupData == null)
        {
            SetPopupOriginData(popup);
            popupData = GetOriginData(popup);
        }

        var offset = new Point(popupData.HorizontalOffset, popupData.VerticalOffset);
        var location = target.PointToScreen(new Point());
        offset = transform.Transform(offset);
        var min = transform.Transform(location);
        var child = (FrameworkElement)popup.Child;
        var root = GetPopupRoot(child);
        if (root == null) return Rect.Empty;
        var popupSize = transform.Transform(
            new Vector(root.ActualWidth, root.ActualHeight));
        var size = new Size(
            popupSize.X - child.Margin.Left - child.Margin.Right,
            popupSize.Y - child.Margin.Top - child.Margin.Bottom);
        var popupPlacement = popupData.Placement;
        // 这里使用设备坐标计算，之后还原为窗口坐标的方式
        popupData.ChildRatio = new Vector(size.Width / child.ActualWidth,
            size.Height / child.ActualHeight);
        // Offsets are scaled by ChildRatio, so with a ratio of 1 they pass through unchanged.
        offset.X = offset.X * popupData.ChildRatio.X;
        offset.Y = offset.Y * popupData.ChildRatio.Y;
        // Left subtracts the popup width and left margin from the target's left, and Right starts
        // at the target's right edge. Top subtracts the height, and Bottom starts below the
        // target. Each case subtracts the margins.
        switch (popupPlacement)
        {
            case PlacementMode.Left:
                return new Rect(
                    new Point(
                        min.X + offset.X - (size.Width + child.Margin.Left),
                        min.Y + offset.Y - child.Margin.Top), popupSize);
            case PlacementMode.Right:
                return new Rect(
                    new Point(
                        min.X + target.ActualWidth + offset.X - child.Margin.Left,
                        min.Y + offset.Y - child.Margin.Top), popupSize);
            case PlacementMode.Top:
                popup.Placement = PlacementMode.Top;
                return new Rect(
                    new Point(
                        min.X + offset.X - child.Margin.Left,
                        min.Y + offset.Y - size.Height - child.Margin.Top), popupSize);
            case PlacementMode.Bottom:
                return new Rect(
                    new Point(
                        min.X + offset.X - child.Margin.Left,
                        min.Y + offset.Y + target.ActualHeight - child.Margin.Top), popupSize);
        }

        return Rect.Empty;
    }

    /// <summary>
    /// Walks up the visual tree from the child until it finds WPF's internal PopupRoot, compared by
    /// full type name because that type is not public. Reaching the top without a match throws
    /// ArgumentException, so null comes back only when the argument is null. A parent that is a
    /// Visual but not a FrameworkElement makes the cast throw InvalidCastException.
    /// </summary>
    private static FrameworkElement? GetPopupRoot(FrameworkElement parent)
    {
        FrameworkElement? root = null;
        while (parent != null)
        {
            parent = (FrameworkElement)VisualTreeHelper.GetParent(parent);
            if (parent == null)
                throw new ArgumentException(
                    "传入的 popup 居然找不到 PopupRoot 对象，在寻找 PopupRoot 的过程发现 VisualTreeHelper.GetParent 返回空");
            if (parent.GetType().FullName == "System.Windows.Controls.Primitives.PopupRoot")
            {
                root = parent;
                break;
            }
        }

        return root;
    }

    /// <summary>
    /// Same field layout as the Win32 RECT: left, top, right and bottom as 32-bit integers.
    /// </summary>
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// The value is the element whose moves trigger repositioning. Its change callback wires that
    /// element, or its window, to UpdatePopupPosition.
    /// </summary>
    public static DependencyObject GetLocationUpdatedOnTarget(DependencyObject obj)
    {
        return (DependencyObject)obj.GetValue(LocationUpdatedOnTargetProperty);
    }

    public static void SetLocationUpdatedOnTarget(DependencyObject obj, DependencyObject value)
    {
        obj.SetValue(LocationUpdatedOnTargetProperty, value);
    }

    /// <summary>
    ///     设置 Popup 的 PlacementTarget 属性的绑定对象每次其位置更新时自动更新 Popup 的位置
    /// </summary>
    private static void OnPopupPlacementTargetChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        // The event handlers below are local functions over this call's closure. Each change first
        // runs and drops the detacher stored for this object, so the previous value's handlers go
        // away before new ones are added.
        var pop = d as Popup;
        if (TargetDetachers.TryGetValue(d, out var detach))
        {
            // Remove must come before the Add below, since ConditionalWeakTable.Add throws when
            // the key is already present.
            TargetDetachers.Remove(d);
            detach();
        }

        if (e.OldValue is DependencyObject oldElement)
        {
            var oldWindow = Window.GetWindow(oldElement);
            if (oldWindow != null) oldWindow.LocationChanged -= OnWindowLocationChanged;
        }

        var newValue = e.NewValue;
        var newElement = newValue as DependencyObject;
        FrameworkElement? frameworkElement = null;
        Window? attachedWindow = null;
        // Registered before any subscription and filled in through captured locals. It can
        // therefore remove whatever frameworkElement or attachedWindow later ends up holding.
        TargetDetachers.Add(d, () =>
        {
            if (newElement is Element attachedElement)
            {
                attachedElement.BoundsChanged -= OnPopupPlacementTargetBoundsChanged;
                attachedElement.SizeChanged -= OnPopupPlacementTargetSizeChanged;
            }

            if (frameworkElement != null) frameworkElement.Loaded -= OnPopupPlaceTargetElementLoaded;
            if (attachedWindow != null)
            {
                attachedWindow.LocationChanged -= OnWindowLocationChanged;
                attachedWindow.SizeChanged -= OnWindowSizeChanged;
            }
        });
        if (newElement != null)
        {
            // An Element target reports moves through BoundsChanged and SizeChanged.
            // Remove-then-add prevents duplicates, and no window is subscribed for it.
            if (newElement is Element element)
            {
                element.BoundsChanged -= OnPopupPlacementTargetBoundsChanged;
                element.BoundsChanged += OnPopupPlacementTargetBoundsChanged;
                element.SizeChanged -= OnPopupPlacementTargetSizeChanged;
                element.SizeChanged += OnPopupPlacementTargetSizeChanged;
                return;
            }

            // An element already in a window follows that window's moves and resizes. One without
            // a window yet waits for Loaded and looks up the window then.
            var window = Window.GetWindow(newElement);
            if (window != null)
            {
                AttachToWindow(window);
            }
            else
            {
                frameworkElement = newElement as FrameworkElement;
                if (frameworkElement != null)
                {
                    frameworkElement.Loaded -= OnPopupPlaceTargetElementLoaded;
                    frameworkElement.Loaded += OnPopupPlaceTargetElementLoaded;
                }
            }
        }

        void AttachToWindow(Window window)
        {
            attachedWindow = window;
            window.LocationChanged -= OnWindowLocationChanged;
            window.LocationChanged += OnWindowLocationChanged;
            window.SizeChanged -= OnWindowSizeChanged;
            window.SizeChanged += OnWindowSizeChanged;
        }

        void OnWindowLocationChanged(object? sender, EventArgs args)
        {
            UpdatePopupPosition(pop);
        }

        void OnWindowSizeChanged(object sender, SizeChangedEventArgs args)
        {
            UpdatePopupPosition(pop);
        }

        void OnPopupPlacementTargetSizeChanged(object sender, SizeChangedEventArgs args)
        {
            UpdatePopupPosition(pop);
        }

        void OnPopupPlacementTargetBoundsChanged(object? sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            UpdatePopupPosition(pop);
        }

        void OnPopupPlaceTargetElementLoaded(object sender, RoutedEventArgs args)
        {
            // The Loaded handler removes itself, so the window lookup happens once.
            frameworkElement!.Loaded -= OnPopupPlaceTargetElementLoaded;
            var window = Window.GetWindow(newElement!);
            if (window != null) AttachToWindow(window);
        }
    }

    /// <summary>
    /// Only acts on open popups. A null popup or a closed one is ignored.
    /// </summary>
    public static void UpdatePopupPosition(Popup? pop)
    {
        if (pop != null && pop.IsOpen)
        {
            // A target that is entirely off the virtual screen hides the child with
            // SetCurrentValue, which sets Visibility while keeping any binding on it.
            if (pop.PlacementTarget is FrameworkElement target && IsOutsideOfScreen(target))
            {
                pop.Child.SetCurrentValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            }
            else
            {
                // Re-evaluates Visibility and refreshes its binding, if any, so the child shows
                // again once the target is back on screen.
                pop.Child.InvalidateProperty(UIElement.VisibilityProperty);
                var expr = BindingOperations.GetBindingExpression(pop.Child,
                    UIElement.VisibilityProperty);
                expr?.UpdateTarget();
                try
                {
                    // Calls WPF's non-public Popup.UpdatePosition through reflection. If the
                    // method is missing nothing happens, and any exception it throws is swallowed.
                    var method = typeof(Popup).GetMethod("UpdatePosition",
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance);
                    method?.Invoke(pop, null);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// True when the rectangle around the target's four corners in screen pixels does not overlap
    /// the virtual screen, which spans all monitors. Using all four corners keeps the rectangle
    /// right under rotating or flipping transforms.
    /// </summary>
    private static bool IsOutsideOfScreen(FrameworkElement target)
    {
        Rect GetPixelBoundsToScreen(FrameworkElement visual)
        {
            var bounds = Rect.Empty;
            bounds.Union(visual.PointToScreen(new Point(0, 0)));
            bounds.Union(visual.PointToScreen(new Point(visual.ActualWidth, 0)));
            bounds.Union(visual.PointToScreen(new Point(0, visual.ActualHeight)));
            bounds.Union(visual.PointToScreen(new Point(visual.ActualWidth, visual.ActualHeight)));
            return bounds;
        }

        Rect GetScreenPixelBounds(FrameworkElement visual)
        {
            // The virtual screen spans all monitors in pixels, the same units PointToScreen
            // returns.
            var x = System.Windows.Forms.SystemInformation.VirtualScreen.Left;
            var y = System.Windows.Forms.SystemInformation.VirtualScreen.Top;
            var w = System.Windows.Forms.SystemInformation.VirtualScreen.Width;
            var h = System.Windows.Forms.SystemInformation.VirtualScreen.Height;
            return new Rect(x, y, w, h);
        }

        try
        {
            var targetBounds = GetPixelBoundsToScreen(target);
            var bounds = GetScreenPixelBounds(target);

            // Rect.Intersect leaves Empty only when the rectangles do not overlap. Touching edges
            // give a zero-size rectangle that is not Empty, so they count as on screen.
            bounds.Intersect(targetBounds);

            return bounds.IsEmpty;
        }
        catch (InvalidOperationException)
        {
            // PointToScreen throws InvalidOperationException when the visual is not connected to a
            // presentation source, and such a target is treated as off screen.
            return true;
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Keyed weakly on the object, so a stored detacher does not keep a discarded popup alive. Each
    /// entry undoes the subscriptions from the latest LocationUpdatedOnTarget change.
    /// </summary>
    private static readonly ConditionalWeakTable<DependencyObject, Action> TargetDetachers = new();

    private static readonly DependencyProperty PopupIsInitializedProperty =
        DependencyProperty.RegisterAttached("PopupIsInitialized", typeof(bool),
            typeof(PopupHelper), new PropertyMetadata(false));

    /// <summary>
    /// A non-null value subscribes the popup to Opened, and null unsubscribes it.
    /// </summary>
    public static readonly DependencyProperty PopupOptimizationProperty =
        DependencyProperty.RegisterAttached("PopupOptimization", typeof(PopupOptimization),
            typeof(PopupHelper),
            new FrameworkPropertyMetadata(null, OnPopupOptimizationChanged));

    /// <summary>
    /// Holds an ArrowPopupData that is null until the first optimized opening or GetPopupBounds
    /// creates it.
    /// </summary>
    private static readonly DependencyProperty OriginDataProperty =
        DependencyProperty.RegisterAttached("OriginData", typeof(ArrowPopupData),
            typeof(PopupHelper),
            new PropertyMetadata(null));

    /// <summary>
    /// Its change callback moves the repositioning subscriptions from the old value to the new one.
    /// </summary>
    public static readonly DependencyProperty LocationUpdatedOnTargetProperty =
        DependencyProperty.RegisterAttached("LocationUpdatedOnTarget", typeof(DependencyObject),
            typeof(PopupHelper),
            new PropertyMetadata(null, OnPopupPlacementTargetChanged));

    #endregion

    #region 弹窗的顶置处理

    public static bool GetTopmostInCurrentWindow(DependencyObject obj)
    {
        return (bool)obj.GetValue(TopmostInCurrentWindowProperty);
    }

    public static void SetTopmostInCurrentWindow(DependencyObject obj, bool value)
    {
        obj.SetValue(TopmostInCurrentWindowProperty, value);
    }

    /// <summary>
    ///     绑定到当前窗口的顶置事件。
    /// </summary>
    private static readonly DependencyProperty TopmostInCurrentWindowProperty =
        DependencyProperty.RegisterAttached("TopmostInCurrentWindow", typeof(bool),
            typeof(PopupHelper),
            new FrameworkPropertyMetadata(false, OnTopmostInCurrentWindowChanged));

    /// <summary>
    /// Only a true value attaches the Opened and Closed handlers. Removing them first avoids
    /// duplicates when the value is set again, and false leaves them detached.
    /// </summary>
    private static void OnTopmostInCurrentWindowChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is Popup popup)
        {
            popup.Opened -= PopupOnOpened;
            popup.Closed -= PopupOnClosed;

            if ((bool)e.NewValue)
            {
                popup.Opened += PopupOnOpened;
                popup.Closed += PopupOnClosed;
            }
        }
    }

    /// <summary>
    /// Maps each open popup to the window it belongs to. A window stays subscribed to Activated and
    /// Deactivated while any popup maps to it.
    /// </summary>
    private static Dictionary<Popup, Window> _popups = new();

    private static void PopupOnOpened(object sender, EventArgs e)
    {
        if (sender is not Popup popup)
        {
            return;
        }

        // Remove-then-add keeps one handler across repeated openings. Passing handledEventsToo as
        // true lets it run even after a child marks the click handled.
        popup.Child?.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent,
            new MouseButtonEventHandler(OnChildPreviewMouseLeftButtonDown));
        popup.Child?.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent,
            new MouseButtonEventHandler(OnChildPreviewMouseLeftButtonDown),
            true);

        var parentWindow = Window.GetWindow(popup);

        if (parentWindow == null)
        {
            return;
        }

        // Remove-then-add keeps one subscription per window, since several popups can share it.
        // The z-order is applied once now and again on every activation change of that window.
        _popups[popup] = parentWindow;
        parentWindow.Activated -= OnParentWindowActivated;
        parentWindow.Deactivated -= OnParentWindowDeactivated;
        parentWindow.Activated += OnParentWindowActivated;
        parentWindow.Deactivated += OnParentWindowDeactivated;
        SetTopmostState(popup);
    }

    private static void PopupOnClosed(object sender, EventArgs e)
    {
        if (sender is Popup popup)
        {
            if (_popups.TryGetValue(popup, out var parentWindow))
            {
                _popups.Remove(popup);

                // The window handlers serve every popup of that window, so they are only removed
                // with the last one.
                if (_popups.ContainsValue(parentWindow))
                {
                    // 父 win 下还有弹窗，继续监听父 win 的 actived 、 deactived
                    return;
                }

                parentWindow.Activated -= OnParentWindowActivated;
                parentWindow.Deactivated -= OnParentWindowDeactivated;
            }
        }
    }

    private static void OnParentWindowActivated(object sender, EventArgs e)
    {
        if (sender is Window parentWindow)
        {
            // Filters _popups by the sending window and re-applies the z-order of each matching
            // popup.
            foreach (var key in _popups.Keys.Where(k =>
                         _popups.TryGetValue(k, out var popParent) && popParent == parentWindow))
            {
                SetTopmostState(key);
            }
        }
    }

    private static void OnParentWindowDeactivated(object sender, EventArgs e)
    {
        if (sender is Window parentWindow)
        {
            // Deactivation re-applies the same z-order as activation.
            foreach (var key in _popups.Keys.Where(k =>
                         _popups.TryGetValue(k, out var popParent) && popParent == parentWindow))
            {
                SetTopmostState(key);
            }
        }
    }

    /// <summary>
    /// A click inside the popup re-applies its z-order and activates its owner window when that
    /// window is inactive.
    /// </summary>
    private static void OnChildPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is UIElement element)
        {
            var popup = element.LogicalAncestor<Popup>();

            if (popup != null)
            {
                SetTopmostState(popup);

                if (_popups.TryGetValue(popup, out var parentWindow) && !parentWindow.IsActive)
                {
                    parentWindow.Activate();
                }
            }
        }
    }

    /// <summary>
    /// Standard Win32 insert-after handles for SetWindowPos: -1 for topmost, -2 for no-topmost, 0
    /// for top and 1 for bottom.
    /// </summary>
    private static readonly IntPtr HWND_TOPMOST = new(-1);
    private static readonly IntPtr HWND_NOTOPMOST = new(-2);
    private static readonly IntPtr HWND_TOP = new(0);
    private static readonly IntPtr HWND_BOTTOM = new(1);
    /// <summary>
    /// Standard SetWindowPos flags. The combination below keeps position, size, redraw, owner order
    /// and activation untouched.
    /// </summary>
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOMOVE = 0x0002;
    private const uint SWP_NOREDRAW = 0x0008;
    private const uint SWP_NOACTIVATE = 0x0010;
    private const uint SWP_NOOWNERZORDER = 0x200;
    private const uint SWP_NOSENDCHANGING = 0x0400;

    // ReSharper disable once InconsistentNaming
    private const uint TOPMOST_FLAGS =
        SWP_NOMOVE | SWP_NOSIZE | SWP_NOREDRAW | SWP_NOOWNERZORDER | SWP_NOSENDCHANGING | SWP_NOACTIVATE;

    [DllImport("user32.dll")]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
        int X, int Y, int cx, int cy, uint uFlags);

    /// <summary>
    /// Reorders the popup's own window, found through the HwndSource of its child. Because the
    /// flags include NOMOVE and NOSIZE, the position and size passed here are ignored and only the
    /// z-order changes.
    /// </summary>
    private static void SetTopmostState(Popup popup)
    {
        var isSystemTopmost = !GetTopmostInCurrentWindow(popup);

        if (popup?.Child == null) return;

        if (PresentationSource.FromVisual(popup.Child) is not HwndSource source) return;

        var handle = source.Handle;

        var rectangle = default(Rectangle);
        // Stops without reordering when the window rectangle cannot be read.
        if (!CW.GetWindowRect(handle, ref rectangle)) return;

        // When the property is false, the popup is made system-topmost. Otherwise it goes to the
        // bottom, then to the top of the non-topmost band, then has its topmost flag cleared.
        if (isSystemTopmost)
        {
            SetWindowPos(handle, HWND_TOPMOST, rectangle.Left, rectangle.Top, (int)popup.Width,
                (int)popup.Height, TOPMOST_FLAGS);
        }
        else
        {
            // SetWindowPos 之后窗口会显示，改为通过合适的顺序一下子设置好
            SetWindowPos(handle, HWND_BOTTOM, rectangle.Left, rectangle.Top, (int)popup.Width,
                (int)popup.Height, TOPMOST_FLAGS);
            SetWindowPos(handle, HWND_TOP, rectangle.Left, rectangle.Top, (int)popup.Width,
                (int)popup.Height, TOPMOST_FLAGS);
            SetWindowPos(handle, HWND_NOTOPMOST, rectangle.Left, rectangle.Top, (int)popup.Width,
                (int)popup.Height, TOPMOST_FLAGS);
        }
    }

    /// <summary>
    ///     修复截图丢失问题（当弹窗发生溢出时，调大弹窗为最大子元素的大小）
    /// </summary>
    public static bool TryFixCropping(this Popup popup)
    {
        try
        {
            // Sizes the PopupRoot to the child's current size. Any exception, including
            // GetPopupRoot's ArgumentException when no root exists, makes the method return false.
            var child = (FrameworkElement)popup.Child;
            var root = GetPopupRoot(child);
            if (root == null) return false;
            root.Width = child.ActualWidth;
            root.Height = child.ActualHeight;
            return true;
        }
        catch (Exception)
        {
            // ignore
        }

        return false;
    }

    public static bool SetTopMostEx(this Popup popup, bool isTopMost)
    {
        // Turning topmost on first brings the popup window to the foreground and returns false if
        // Windows refuses. Turning it off skips that step, and the zero coordinates are ignored
        // because of NOMOVE and NOSIZE.
        if (PresentationSource.FromVisual(popup.Child) is not HwndSource source) return false;

        var handle = source.Handle;
        if (isTopMost && !CW.SetForegroundWindow(handle)) return false;

        return SetWindowPos(handle, isTopMost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0,
            SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
    }

    public static bool SetForegroundPopup(this Popup popup)
    {
        // Returns false when the child has no HwndSource; otherwise it returns the result of
        // SetForegroundWindow.
        if (PresentationSource.FromVisual(popup.Child) is not HwndSource source) return false;

        var handle = source.Handle;

        return CW.SetForegroundWindow(handle);
    }

    #endregion
}
