/*
 * Adapts a single Element to the manipulation-adapter interface so that ElementManipulationHandler
 * can drive it the same way as other adapters. Manipulation events are forwarded straight to the
 * wrapped element, and state queries read the element's attached values. NotifyStarted and
 * NotifyCompleted bracket a gesture: they suspend and resume slide key events, snapshot Bounds and
 * Rotation, and hide and then refresh the selection boxes. Every change goes through
 * ApplyElementTransform. It either appends a matrix to the element's Transform or rewrites the
 * element's Bounds and Rotation through a rect-and-angle function.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Linq;
using Sytazo.Mathematics;
using Sytazo.Paint.Actions;
using Sytazo.Unsafes;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Ink.Strokes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Object;

namespace Sytazo.Paint
{
    /// <summary>
    ///     表示适用于 SelectionBox 和 Element 的变换操作接口适配器。
    /// </summary>
    public class ElementManipulationAdapter : IElementManipulationAdapter
    {
        private readonly Slide _slide;
        private readonly Element _owner;

        public ElementManipulationAdapter([NotNull] Slide slide, [NotNull] Element element)
        {
            if (slide == null)
                throw new ArgumentNullException(nameof(slide));
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            _slide = slide;
            _owner = element;
            // Targets holds exactly this one element, so Targets.FirstOrDefault() in the handler
            // yields it when reading per-element settings.
            Targets = new[] { element };
        }

        /// <summary>
        /// A null container makes the handler fall back to the current slide as the manipulation
        /// container.
        /// </summary>
        public IInputElement EventContainer => null;

        public object EventSender => _owner;

        public IList<Element> Targets { get; }

        /// <summary>
        /// Bounds and Rotation are refreshed only in NotifyStarted and NotifyCompleted, so during a
        /// gesture they hold the values from its start. The handler reads Rotation in its
        /// rotation-threshold check.
        /// </summary>
        public Rect Bounds { get; private set; }

        public double Rotation { get; private set; }

        public void Apply(Func<Rect, double, Tuple<Rect, double>> apply, 
            Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            // Both functions are passed on unchanged, and ApplyElementTransform decides from
            // settings and permissions which one runs.
            ApplyElementTransform(_owner, apply, applyRender);
        }

        public void AlignAngle(Action<double, Action<double>> align)
        {
            // align receives the current rotation and a callback that takes the desired absolute
            // angle. The callback turns that angle into a relative step: a current 87 and a target
            // 90 give toRotate 3.
            align(_owner.TransformedRotation(), angle =>
            {
                var toRotate = angle - _owner.TransformedRotation();
                // The rect path adds the step to the rotation and leaves the bounds alone. The
                // matrix path builds a pure-rotation delta about the transformed center, with
                // scale (1,1) and zero translation and expansion.
                ApplyElementTransform(_owner, (bounds, rotation) => Tuple.Create(bounds, rotation + toRotate),
                    permitted =>
                    {
                        var center = _owner.TransformedBounds().Center();
                        return Tuple.Create(new ManipulationDelta(new Vector(), toRotate, new Vector(1, 1), new Vector()),
                            center);
                    });
            });
        }

        public bool IsSelected => _owner.GetIsSelected();

        public PermittedTransforms PermittedTransform => _owner.GetPermittedTransform();

        /// <summary>
        /// Manipulation is refused for locked elements and for elements whose GetCanClone value is
        /// true.
        /// </summary>
        public bool CanManipulate => !_owner.GetIsLocked() && !_owner.GetCanClone();

        public void NotifyStarted(TransformRoutedEventArgs args)
        {
            // Key events stay suspended until NotifyCompleted resumes them, so each started
            // gesture needs a matching completion.
            _slide.SuspendKeyEvents();
            Bounds = _owner.TransformedBounds();
            Rotation = _owner.TransformedRotation();
            _slide.HideSelectionBoxes();
        }

        public void NotifyCompleted()
        {
            _slide.ResumeKeyEvents();
            Bounds = _owner.TransformedBounds();
            Rotation = _owner.TransformedRotation();
            _slide.RefreshSelectionBoxes();
        }

        public bool IsManipulationEnabled
        {
            get { return (bool) _owner.GetValue(Element.IsManipulationEnabledProperty); }
            set
            {
                if (value)
                {
                    _owner.SetValue(Element.IsManipulationEnabledProperty, true);
                }
                else
                {
                    // Disabling clears the local value instead of writing false, so the property
                    // falls back to its default or inherited value.
                    _owner.ClearValue(Element.IsManipulationEnabledProperty);
                }
            }
        }

        public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting
        {
            // Subscriptions go straight to the element, so handlers receive the Element itself as
            // sender, the same object exposed as EventSender.
            add { _owner.ManipulationStarting += value; }
            remove { _owner.ManipulationStarting -= value; }
        }

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted
        {
            add { _owner.ManipulationStarted += value; }
            remove { _owner.ManipulationStarted -= value; }
        }

        public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting
        {
            add { _owner.ManipulationInertiaStarting += value; }
            remove { _owner.ManipulationInertiaStarting -= value; }
        }

        public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback
        {
            add { _owner.ManipulationBoundaryFeedback += value; }
            remove { _owner.ManipulationBoundaryFeedback -= value; }
        }

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta
        {
            add { _owner.ManipulationDelta += value; }
            remove { _owner.ManipulationDelta -= value; }
        }

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted
        {
            add { _owner.ManipulationCompleted += value; }
            remove { _owner.ManipulationCompleted -= value; }
        }

        /// <summary>
        /// 应用元素的操作变换。
        /// </summary>
        /// <param name="element">目标元素。</param>
        /// <param name="apply">操作应用方法。</param>
        /// <param name="applyRender">渲染应用方法。</param>
		public static void ApplyElementTransform(Element element, Func<Rect, double, Tuple<Rect, double>> apply,
            Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            var permitted = element.GetPermittedTransform();
            // The matrix path is used only when element transforms are enabled in settings and
            // ScaleTransform is permitted. Every other case, including no permissions at all, goes
            // to the rect path, which then filters by flag.
            if (element.Settings().IsElementTransformEnabled && permitted.HasFlag(PermittedTransforms.ScaleTransform))
            {
                TransformElement(element, permitted, applyRender);
                return;
            }
            TransformElement(element, permitted, apply);
        }

        /// <summary>
        /// 应用元素的操作变换（平滑旋转）。
        /// </summary>
        /// <param name="element">目标元素。</param>
        /// <param name="permitted">转换权限。</param>
        /// <param name="apply">操作应用方法。</param>
        private static void TransformElement(Element element, PermittedTransforms permitted,
            Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> apply)
        {
            const double x = 0d;
            const double y = 0d;

            // The delta is composed as translate, then scale about the origin, then rotate about
            // the origin, and it is appended after the existing transform. For example,
            // translation (10,0) with a 90 degree rotation about (0,0) maps the point (1,0) to
            // (11,0) and then to (0,11).
            var pair = apply(permitted);
            var delta = pair.Item1;
            var origin = pair.Item2;
            Matrix dstMatrix = new Matrix();
            dstMatrix.Translate(delta.Translation.X, delta.Translation.Y);
            dstMatrix.ScaleAt(delta.Scale.X, delta.Scale.Y, origin.X - x, origin.Y - y);
            dstMatrix.RotateAt(delta.Rotation, origin.X - x, origin.Y - y);
            var srcMatrix = element.Transform;
            srcMatrix.Append(dstMatrix);
            // Assigning the combined matrix back to element.Transform is what makes the change
            // take effect.
            element.Transform = srcMatrix;

        }

        /// <summary>
        /// 应用元素的操作变换。
        /// </summary>
        /// <param name="permitted">转换权限。</param>
        /// <param name="element">目标元素。</param>
        /// <param name="apply">操作应用方法。</param>
        private static void TransformElement(Element element, PermittedTransforms permitted,
            Func<Rect, double, Tuple<Rect, double>> apply)
        {
            // apply receives the element's current untransformed Bounds and Rotation and returns
            // the desired pair.
            var origin = element.Bounds;
            var originRotation = element.Rotation;
            var value = apply(origin, originRotation);
            // CornerScale takes the full returned rect, size included. Translate alone keeps the
            // current size and only moves the location: a returned (5,5,200,100) on a 100x50
            // element yields (5,5,100,50). With neither flag, the bounds stay unchanged.
            if (permitted.HasFlag(PermittedTransforms.CornerScale))
            {
                element.Bounds = value.Item1;
            }
            else if (permitted.HasFlag(PermittedTransforms.Translate))
            {
                element.Bounds = new Rect(value.Item1.Location, element.Bounds.Size);
            }
            // Rotation is governed by its own flag, independent of which bounds branch ran.
            if (permitted.HasFlag(PermittedTransforms.Rotate))
            {
                element.Rotation = value.Item2;
            }
        }
    }
}
