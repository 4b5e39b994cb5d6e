/*
 * Filters touch manipulation on the current slide's render source and decides for each gesture
 * whether to activate a ManipulationGestureMode. While switched on, manipulation events are
 * enabled; OnManipulationStarting allows all manipulation modes and sets single-touch support from
 * the board's ManipulationGestureSettings. OnManipulationStarted then activates the target mode
 * according to ElementBehaviorOnManipulation. Touches on a selection box are left alone in both
 * handlers. When the activated mode reports completion it is deactivated and manipulation is
 * enabled again on the render source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint
{
    /// <summary>
    ///     提供对 ManipulationGesture 的过滤。
    /// </summary>
    public class ManipulationGestureFilter : ActiveModeFilter
    {
        public ManipulationGestureFilter()
        {
            EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(100);
        }

        /// <inheritdoc />
        protected override void OnSwitchOn()
        {
            var renderSource = Board.GetRenderSource(CurrentSlide);
            renderSource.IsManipulationEnabled = true;
            // OnSwitchOff removes exactly these two handlers from the render source of the then
            // current slide, so both calls must resolve the same slide.
            renderSource.ManipulationStarting += OnManipulationStarting;
            renderSource.ManipulationStarted += OnManipulationStarted;
        }

        /// <inheritdoc />
        protected override void OnSwitchOff()
        {
            var renderSource = Board.GetRenderSource(CurrentSlide);
            renderSource.IsManipulationEnabled = false;
            renderSource.ManipulationStarting -= OnManipulationStarting;
            renderSource.ManipulationStarted -= OnManipulationStarted;
        }

        /// <summary>
        ///     当渲染源即将开始操纵时。
        /// </summary>
        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Returns without changing the event arguments when any touch lies on a selection box.
            if (IsAnyTouchPointOnSelectionBox(e.Manipulators))
            {
                return;
            }

            e.Mode = ManipulationModes.All;
            var settings = BoardAttachedSettingsUtil.Settings<ManipulationGestureSettings>(
                (Board) LogicalTreeHelper.GetParent(CurrentSlide));
            // Settings come from the Board that is the logical parent of the current slide.
            switch (settings.ElementBehaviorOnManipulation)
            {
                // In AutoDetect, IsSingleTouchEnabled is set only when no touch hits an element;
                // otherwise it keeps its incoming value.
                case ElementBehaviorOnManipulation.AutoDetect:
                    //当触点不位于任何元素上时，才允许 ManipulationGestureMode 接收跟踪。
                    if (!IsAnyTouchPointOnElement(e.Manipulators))
                    {
                        e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
                    }
                    break;
                // SlideManipulation and ElementManipulation both apply the setting unconditionally
                // here.
                case ElementBehaviorOnManipulation.SlideManipulation:
                    e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
                    break;
                case ElementBehaviorOnManipulation.ElementManipulation:
                    e.IsSingleTouchEnabled = settings.IsSingleTouchEnabled;
                    break;
            }
        }

        /// <summary>
        ///     当渲染源开始操纵时。
        /// </summary>
        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (IsAnyTouchPointOnSelectionBox(e.Manipulators))
            {
                return;
            }
            // Activation also depends on the base class's CanBeActivated check, made after the
            // selection-box test.
            if (!CanBeActivated())
            {
                return;
            }

            var settings = BoardAttachedSettingsUtil.Settings<ManipulationGestureSettings>(
                (Board) LogicalTreeHelper.GetParent(CurrentSlide));
            switch (settings.ElementBehaviorOnManipulation)
            {
                // AutoDetect activates the gesture mode only when no touch is on an element; the
                // other two behaviours activate it always.
                case ElementBehaviorOnManipulation.AutoDetect:
                    //只有当触点根本不位于任何元素上时，才允许 ManipulationGestureMode 接收手势
                    if (!IsAnyTouchPointOnElement(e.Manipulators))
                    {
                        ActivateTargetMode();
                    }
                    break;
                case ElementBehaviorOnManipulation.SlideManipulation:
                    ActivateTargetMode();
                    break;
                case ElementBehaviorOnManipulation.ElementManipulation:
                    ActivateTargetMode();
                    break;
            }
        }

        protected override Mode GetTargetMode()
        {
            // A new mode is created per activation; its completion handler unsubscribes itself, so
            // each instance is subscribed only once.
            var mode = new ManipulationGestureMode();
            mode.ManipulationCompleted += ModeOnManipulationCompleted;
            return mode;
        }

        private void ModeOnManipulationCompleted(object sender, EventArgs eventArgs)
        {
            ((ManipulationGestureMode) sender).ManipulationCompleted -= ModeOnManipulationCompleted;
            // After deactivation, manipulation is switched on again for the current slide's render
            // source.
            DeactivateTargetMode();
            Board.GetRenderSource(CurrentSlide).IsManipulationEnabled = true;
        }

        /// <summary>
        ///     指示是否任何触点是否位于当前幻灯片之上。
        /// </summary>
        private bool IsAnyTouchPointOnSlide(IEnumerable<IManipulator> manipulators)
        {
            // True when at least one touch point's hit test at Normal level finds no element.
            return manipulators.Select(x => x.GetPosition(CurrentSlide))
                .Select(p => ElementHitTester.HitElement(CurrentSlide, p, 0d, ElementHitTestLevel.Normal, false))
                .Any(x => x == null);
        }

        /// <summary>
        ///     指示是否任何触点是否位于当前幻灯片的任何元素之上。
        /// </summary>
        private bool IsAnyTouchPointOnElement(IEnumerable<IManipulator> manipulators)
        {
            // Uses the Always hit-test level and is true when any touch point finds an element.
            return manipulators.Select(x => x.GetPosition(CurrentSlide))
                .Select(p => ElementHitTester.HitElement(CurrentSlide, p, 0d, ElementHitTestLevel.Always, false))
                .Any(x => x != null);
        }

        /// <summary>
        ///     指示是否任何触点是否位于当前幻灯片的选择框之上。
        /// </summary>
        private bool IsAnyTouchPointOnSelectionBox(IEnumerable<IManipulator> manipulators)
        {
            ISelectionOperator[] boxes = CurrentSlide.GetSelectionOperators().ToArray();
            // With no selection operators there is nothing to hit, so the points are not examined.
            if (!boxes.Any())
            {
                return false;
            }
            // Touch positions in slide coordinates are tested against each box's Bounds.
            return manipulators.Select(x => x.GetPosition(CurrentSlide))
                .Any(p => boxes.Any(b => b.Bounds.Contains(p)));
        }
    }
}
