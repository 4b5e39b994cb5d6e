/*
 * Finds slide elements under a point, inside an area, or the interactive button under a point, by
 * running WPF visual-tree hit tests on the slide's canvas. Two attached flags, both true by
 * default, let an element or a slide opt out; the filter callbacks read the element flag together
 * with WPF's own IsHitTestVisible and IsVisible. Point tests keep the first usable hit, which is
 * the topmost one, while area tests collect every distinct group element and then notify
 * part-hittable visuals. The callbacks write into captured local variables, which are read after
 * HitTest returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Windows;

namespace Sytazo.Paint
{
  /// <summary>
  ///     元素命中测试器
  /// </summary>
  public static class ElementHitTester
  {
    /// <summary>
    ///     是否用于点击测试的附加属性
    /// </summary>
    public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.RegisterAttached (
      "IsHitTestVisible", typeof ( Boolean ), typeof ( ElementHitTester ), new PropertyMetadata ( true ) );

    /// <summary>
    ///     幻灯片是否用于点击测试的附加属性
    /// </summary>
    public static readonly DependencyProperty IsSlideHitTestVisibleProperty = DependencyProperty.RegisterAttached ( "IsSlideHitTestVisible", typeof ( Boolean ),
                                                                                                                    typeof ( ElementHitTester ),
                                                                                                                    new PropertyMetadata ( true ) );

    /// <summary>
    /// This overload accepts any DependencyObject so the filter callbacks can read the flag from
    /// any UIElement met in the visual tree, not only from an Element.
    /// </summary>
    private static Boolean GetIsHitTestVisible ( DependencyObject element ) {
      return (Boolean)element.GetValue ( IsHitTestVisibleProperty );
    }

    /// <summary>
    ///     获取在幻灯片中的某个元素是否用于点击测试
    /// </summary>
    public static Boolean GetIsHitTestVisible ( Element element ) {
      return (Boolean)element.GetValue ( IsHitTestVisibleProperty );
    }

    /// <summary>
    ///     设置在幻灯片中的某个元素是否用于点击测试
    /// </summary>
    /// <param name="element">元素</param>
    public static void SetIsHitTestVisible ( Element element, Boolean value ) {
      element.SetValue ( IsHitTestVisibleProperty, value );
    }

    private static Boolean GetIsSlideHitTestVisible ( [NotNull] Slide slide ) {
      if ( slide == null ) {
        throw new ArgumentNullException ( nameof ( slide ) );
      }
      return (Boolean)slide.GetValue ( IsSlideHitTestVisibleProperty );
    }

    /// <summary>
    /// Only the slide's attached flag decides the result, after the null check.
    /// </summary>
    internal static Boolean IsHitTestVisible ( [NotNull] Slide slide, ElementHitTestLevel level = ElementHitTestLevel.Normal ) {
      if ( slide == null ) {
        throw new ArgumentNullException ( nameof ( slide ) );
      }
      return GetIsSlideHitTestVisible ( slide );
    }

    /// <summary>
    ///     返回指定位置的最顶层元素。
    /// </summary>
    /// <param name="slide">要选择元素的幻灯片。</param>
    /// <param name="hitPoint">用来测试的坐标。</param>
    /// <param name="allowance">点击的容差范围（由于触摸设备的精度影响导致的尺寸因素）。</param>
    /// <param name="level">选择器的测试级别。默认为“正常”。</param>
    /// <param name="hitInner">是否选择内部的最顶层元素。</param>
    /// <returns>指定位置的最顶层元素。</returns>
    [CanBeNull]
    [Pure]
    public static Element HitElement ( [NotNull] this Slide slide, Point hitPoint, Double allowance = 0, ElementHitTestLevel level = ElementHitTestLevel.Normal, Boolean hitInner = false ) {
      if ( slide == null ) {
        throw new ArgumentNullException ( nameof ( slide ) );
      }
      // A negative tolerance is rejected. Zero means an exact point test.
      if ( allowance < 0 ) {
        throw new ArgumentException ( nameof ( allowance ) );
      }
      Element hitResult = null;
      // With a positive tolerance, an exact hit is tried first through a recursive call with
      // allowance 0. The element right under the point therefore wins over a neighbour that merely
      // falls inside the tolerance circle. The widened test runs only when the exact test finds
      // nothing.
      if ( allowance > 0 ) {
        hitResult = slide.HitElement ( hitPoint, 0, level, hitInner );
        if ( hitResult != null ) {
          return hitResult;
        }
      }
      var hitTarget = slide.Canvas;
      // Non-UIElement visuals skip only themselves, so their children are still visited. An
      // invisible element is pruned with its whole subtree. An element whose WPF or attached
      // hit-test flag is false is pruned only at the Normal level; other levels still test it.
      HitTestFilterCallback filter = target => {
        var element = target as UIElement;
        if ( element == null ) {
          return HitTestFilterBehavior.ContinueSkipSelf;
        }
        if ( ( element.IsHitTestVisible && GetIsHitTestVisible ( element ) ) == false && level == ElementHitTestLevel.Normal || element.IsVisible == false ) {
          return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }
        return HitTestFilterBehavior.Continue;
      };
      // WPF reports hits from the top down, so stopping at the first non-null mapping yields the
      // topmost element. With hitInner the nearest Element ancestor is taken, otherwise
      // TopGroupElement. Hits that map to no element are passed over with Continue.
      HitTestResultCallback callBack = result => {
        hitResult = hitInner ? result.VisualHit.VisualAncestor<Element> () : result.VisualHit.TopGroupElement ();
        if ( hitResult != null ) {
          return HitTestResultBehavior.Stop;
        }
        return HitTestResultBehavior.Continue;
      };
      HitTestParameters point;
      // At 0.5 or more, a circle of radius allowance centred on the point is tested; for example,
      // allowance 8 tests a 16-unit-wide disc. A value between 0 and 0.5 falls back to a plain
      // point test.
      if ( allowance >= 0.5 ) {
        point = new GeometryHitTestParameters ( new EllipseGeometry ( hitPoint, allowance, allowance ) );
      }
      else {
        point = new PointHitTestParameters ( hitPoint );
      }
      VisualTreeHelper.HitTest ( hitTarget, filter, callBack, point );
      return hitResult;
    }

    /// <summary>
    ///     返回指定区域的元素。
    /// </summary>
    /// <param name="slide">要选择元素的幻灯片。</param>
    /// <param name="hitBounds">用来测试的范围。</param>
    /// <returns>指定区域的元素列表。</returns>
    [CanBeNull]
    [Pure]
    public static Element[] HitElements ( [NotNull] this Slide slide, Rect hitBounds ) {
      // The rectangle is wrapped in a RectangleGeometry and handled by the geometry overload.
      return slide.HitElements ( new RectangleGeometry ( hitBounds ) );
    }

    /// <summary>
    ///     返回指定区域的元素。
    /// </summary>
    /// <param name="slide">要选择元素的幻灯片。</param>
    /// <param name="hitGeometry">用来测试的范围。</param>
    /// <returns>指定区域的元素列表。</returns>
    [CanBeNull]
    [Pure]
    public static Element[] HitElements ( [NotNull] this Slide slide, Geometry hitGeometry ) {
      if ( slide == null ) {
        throw new ArgumentNullException ( nameof ( slide ) );
      }
      // hitResults keeps the first-hit order; partResults collects every part-hittable visual the
      // filter visits.
      var hitResults = new List<Element> ();
      var partResults = new List<IElementPartHittable> ();
      VisualTreeHelper.HitTest ( slide.Canvas, target => {
        // 3D viewports are skipped together with all their children.
        if ( target is Viewport3D ) {
          return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }
        // A part is recorded when the traversal reaches it, whether or not the geometry later
        // reports it as hit.
        if ( target is IElementPartHittable ) {
          partResults.Add ( (IElementPartHittable)target );
        }
        var element = target as UIElement;
        // Non-visible visuals and non-UIElements skip only themselves; their children are still
        // tested.
        return element?.IsVisible == true ? HitTestFilterBehavior.Continue : HitTestFilterBehavior.ContinueSkipSelf;
      }, result => {
        // Many child visuals of one group map to the same element, and the Contains check
        // collapses them to one entry. An element is kept only if both hit-test flags are true and
        // its Visibility is Visible.
        Element element = result.VisualHit.TopGroupElement ();
        if ( element != null ) {
          if ( element.IsHitTestVisible && GetIsHitTestVisible ( element ) && element.Visibility == Visibility.Visible && hitResults.Contains ( element ) == false ) {
            hitResults.Add ( element );
          }
        }
        // Continue keeps the traversal going so every intersecting element is collected.
        return HitTestResultBehavior.Continue;
      }, new GeometryHitTestParameters ( hitGeometry ) );
      // Each part's HittedObject is gathered into one list before any HitPart call, so all parts
      // receive the same full snapshot.
      var hittedObjects = partResults.Select ( child => child.HittedObject ).ToList ();
      partResults.ForEach ( child => child.HitPart ( hittedObjects ) );
      // With no hits, the result is an empty array.
      return hitResults.ToArray ();
    }

    /// <summary>
    ///     返回指定位置的按钮。
    /// </summary>
    /// <param name="slide">要选择元素的幻灯片。</param>
    /// <param name="hitPoint">用来测试的坐标。</param>
    /// <param name="level">选择器的测试级别。默认为“正常”。</param>
    /// <returns>指定位置的按钮。</returns>
    [CanBeNull]
    [Pure]
    internal static InteractiveButton HitInteractiveButton ( [NotNull] Slide slide, Point hitPoint, ElementHitTestLevel level = ElementHitTestLevel.Normal ) {
      // The filter stores a visited InteractiveButton, or resets the stored result to null for
      // other visuals. A button that is invisible, or not hit-testable at the Normal level, is
      // cleared and pruned with its subtree. A kept button returns Stop, which ends the hit test
      // with that button as the result. Otherwise the result callback takes the first hit visual
      // that is a button or has a button ancestor.
      if ( slide == null ) {
        throw new ArgumentNullException ( nameof ( slide ) );
      }
      InteractiveButton hitResult = null;
      VisualTreeHelper.HitTest ( slide.Canvas, target => {
        var element = target as UIElement;
        if ( element == null ) {
          return HitTestFilterBehavior.ContinueSkipSelf;
        }
        var button = target as InteractiveButton;
        if ( button != null ) {
          hitResult = button;
        }
        else {
          hitResult = null;
        }
        if ( ( element.IsHitTestVisible && GetIsHitTestVisible ( element ) ) == false && level == ElementHitTestLevel.Normal || element.IsVisible == false ) {
          hitResult = null;
          return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }
        if ( hitResult == null ) {
          return HitTestFilterBehavior.Continue;
        }
        return HitTestFilterBehavior.Stop;
      }, result => {
        var button = result.VisualHit as InteractiveButton;
        if ( button != null ) {
          hitResult = button;
          return HitTestResultBehavior.Stop;
        }
        hitResult = result.VisualHit.VisualAncestor<InteractiveButton> ();
        if ( hitResult != null ) {
          return HitTestResultBehavior.Stop;
        }
        return HitTestResultBehavior.Continue;
      }, new PointHitTestParameters ( hitPoint ) );
      return hitResult;
    }
  }
}
