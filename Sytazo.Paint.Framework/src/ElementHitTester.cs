/*
 * Finds which slide elements lie under a point, inside a geometry, or which interactive button
 * lies under a point, by running WPF's VisualTreeHelper.HitTest over the slide's canvas with a
 * filter callback and a result callback. Filters prune invisible or disabled subtrees, checking
 * both UIElement.IsHitTestVisible and the attached IsHitTestVisible property registered here.
 * Result callbacks map the raw visual hit up to an Element, either the outermost group via
 * TopGroupElement or the nearest Element ancestor. A second attached property holds a slide-wide
 * hit-test flag.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Windows;

namespace Sytazo.Paint.Framework {
    public static class ElementHitTester
    {
        /// <summary>
        /// Takes DependencyObject rather than Element so the filter callbacks can read the attached
        /// flag from any UIElement they visit.
        /// </summary>
        private static bool GetIsHitTestVisible(DependencyObject element)
          => (bool)element.GetValue(IsHitTestVisibleProperty);
        public static bool GetIsHitTestVisible(Element element)
          => (bool)element.GetValue(IsHitTestVisibleProperty);
        public static void SetIsHitTestVisible(Element element, bool value)
          => element.SetValue(IsHitTestVisibleProperty, value);

        private static bool GetIsSlideHitTestVisible([NotNull] Slide slide)
        {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            return (bool)slide.GetValue(IsSlideHitTestVisibleProperty);
        }
        /// <summary>
        /// Returns the slide-wide attached flag, which is true unless it has been set to false on
        /// this slide.
        /// </summary>
        public static bool IsHitTestVisible([NotNull] Slide slide, ElementHitTestLevel level = ElementHitTestLevel.Normal) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));

            return GetIsSlideHitTestVisible(slide);
        }
        [Pure, CanBeNull]
        public static Element HitElement(
          [NotNull] this Slide slide,
          Point hitPoint,
          double allowance = 0,
          ElementHitTestLevel level = ElementHitTestLevel.Normal,
          bool hitInner = false) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            if (allowance < 0) throw new ArgumentException(nameof(allowance));
            Element hitResult = null;
            // A positive allowance first runs an exact point test with allowance 0, so an element
            // directly under the point wins over one that is only within the tolerance circle; the
            // wider test runs only on a miss.
            if (allowance > 0) {
                hitResult = HitElement(slide, hitPoint, 0, level, hitInner);
                if (hitResult != null) return hitResult;
            }
            var canvas = slide.Canvas;
            HitTestFilterCallback filterCallback =
              delegate(DependencyObject target) {
                  if (!(target is UIElement element)) {
                      return HitTestFilterBehavior.ContinueSkipSelf;
                  }
                  var propertyHitVisible = element.IsHitTestVisible && GetIsHitTestVisible(element);
                  // Collapsed or hidden elements prune their whole subtree at every level, before
                  // the enabled flags are considered.
                  if (!element.IsVisible) {
                      return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                  }
                  // At Normal level, a disabled element hides its subtree. At other levels Element
                  // instances are always descended into, and other UIElements are pruned only when
                  // IsHitTestVisible is set locally to false, so inherited or styled values do not
                  // prune them.
                  if (!propertyHitVisible) {
                      if (level == ElementHitTestLevel.Normal) {
                          return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                      }
                      if (!(element is Element) && target.ReadLocalValue(UIElement.IsHitTestVisibleProperty).Equals(false))
                          return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                  }
                  return HitTestFilterBehavior.Continue;
              };
            HitTestResultCallback resultCallback =
              delegate(HitTestResult result) {
                  // With hitInner the innermost Element wins: the hit visual itself, or else its
                  // nearest Element ancestor; otherwise TopGroupElement maps the hit to the
                  // outermost group.
                  if (hitInner) {
                      hitResult = result.VisualHit as Element;
                      if (hitResult == null) hitResult = result.VisualHit.VisualAncestor<Element>();
                  }
                  else {
                      hitResult = result.VisualHit.TopGroupElement();
                  }
                  // WPF reports hits from the top of the z-order down, so stopping at the first
                  // hit that maps to an Element returns the topmost one.
                  if (hitResult != null) return HitTestResultBehavior.Stop;
                  return HitTestResultBehavior.Continue;
              };
            HitTestParameters parameters;
            // Allowances below 0.5, such as 0 or 0.3, use a point test; from 0.5 up a circle of
            // radius allowance around the point is used, so allowance 4 tests a circle 8 units
            // across.
            if (allowance < 0.5) {
                parameters = new PointHitTestParameters(hitPoint);
            }
            else {
                var geometry = new EllipseGeometry(hitPoint, allowance, allowance);
                parameters = new GeometryHitTestParameters(geometry);
            }
            VisualTreeHelper.HitTest(canvas, filterCallback, resultCallback, parameters);
            return hitResult;
        }

        [Pure, CanBeNull]
        public static Element[] HitElements(
          [NotNull] this Slide slide,
          Rect hitBounds) => HitElements(slide, new RectangleGeometry(hitBounds));

        [Pure, CanBeNull]
        public static Element[] HitElements(
          [NotNull] this Slide slide,
          Geometry hitGeometry) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            // Distinct top-group elements in the order they were hit.
            var hitResults = new System.Collections.Generic.List<Element>();
            var partResults = new System.Collections.Generic.List<IElementPartHittable>();
            VisualTreeHelper.HitTest(
              slide.Canvas,
              delegate(DependencyObject target) {
                  // 3D content is never searched, including everything inside it.
                  if (target is Viewport3D) return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                  // Parts are recorded as soon as the filter visits them, before the visibility
                  // checks below, so a hidden part is still collected.
                  if (target is IElementPartHittable part)
                      partResults.Add(part);
                  if (!(target is UIElement element))
                      return HitTestFilterBehavior.ContinueSkipSelf;
                  if (!element.IsHitTestVisible || !GetIsHitTestVisible(element)
                    || element.IsVisible == false)
                      return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                  return HitTestFilterBehavior.Continue;
              },
              delegate(HitTestResult result) {
                  var element = result.VisualHit.TopGroupElement();
                  if (element != null) {
                      // Visibility must be exactly Visible here, a stricter check than the
                      // IsVisible test in the filter; the Contains check drops repeat hits from
                      // several visuals of one group.
                      if (element.IsHitTestVisible && GetIsHitTestVisible(element) && element.Visibility == Visibility.Visible)
                          if (!hitResults.Contains(element)) {
                              hitResults.Add(element);
                          }
                  }
                  return HitTestResultBehavior.Continue;
              },
              new GeometryHitTestParameters(hitGeometry));
            // Every HittedObject is gathered before any HitPart call, so each part receives the
            // full set from all collected parts.
            var hittedObjects = partResults.Select(child => child.HittedObject).ToList();
            partResults.ForEach(child => child.HitPart(hittedObjects));
            // Returns an empty array, not null, when nothing is hit.
            return hitResults.ToArray();
        }

        /// 命中可交互的按钮
        [Pure, CanBeNull]
        public static InteractiveButton HitInteractiveButton(
            [NotNull] Slide slide, Point hitPoint, ElementHitTestLevel level = ElementHitTestLevel.Normal) {
            if (slide == null) throw new ArgumentNullException(nameof(slide));
            InteractiveButton hitResult = null;
            VisualTreeHelper.HitTest(
                slide.Canvas,
                delegate(DependencyObject target) {
                    if (!(target is UIElement element)) {
                        return HitTestFilterBehavior.ContinueSkipSelf;
                    }
                    // The filter sets hitResult to each UIElement it visits if that element is an
                    // InteractiveButton, and clears it otherwise.
                    if (!(element is InteractiveButton dragButton)) {
                        hitResult = null;
                    }
                    else {
                        hitResult = dragButton;
                    }
                    // At levels other than Normal, disabled flags do not prune; invisibility
                    // always does, and it also clears any button just recorded.
                    if ((!(element.IsHitTestVisible && GetIsHitTestVisible(element)) && level == ElementHitTestLevel.Normal || !element.IsVisible)) {
                        hitResult = null;
                        return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                    }
                    // A visible, enabled button reached by the filter ends the whole test with
                    // Stop, and that button is returned.
                    if (hitResult == null) return HitTestFilterBehavior.Continue;
                    return HitTestFilterBehavior.Stop;
                },
                result => {
                    if (result.VisualHit is InteractiveButton dragButton) {
                        hitResult = dragButton;
                        return HitTestResultBehavior.Stop;
                    }
                    else {
                        // A hit on a child visual resolves to its nearest InteractiveButton
                        // ancestor; without one the search goes on to lower hits.
                        hitResult = result.VisualHit.VisualAncestor<InteractiveButton>();
                    }
                    if (hitResult != null) return HitTestResultBehavior.Stop;
                    return HitTestResultBehavior.Continue;
                },
                new PointHitTestParameters(hitPoint));
            return hitResult;
        }

        /// <summary>
        /// Defaults to true, so an element is hit-testable unless the flag is set to false on it.
        /// </summary>
        public static readonly DependencyProperty IsHitTestVisibleProperty =
          DependencyProperty.RegisterAttached(
            "IsHitTestVisible",
            typeof(bool),
            typeof(ElementHitTester),
            new PropertyMetadata(true));

        /// <summary>
        /// Read only through IsHitTestVisible(Slide); defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsSlideHitTestVisibleProperty =
          DependencyProperty.RegisterAttached(
            "IsSlideHitTestVisible",
            typeof(bool),
            typeof(ElementHitTester),
            new PropertyMetadata(true));
    }
}
