/*
 * Presents a group of elements as one manipulation target that takes its bounds and rotation from
 * the slide's first selection operator. NotifyStarted fetches that operator and copies its state.
 * Apply then advances the state through the caller's function, writes the bounds back to the
 * operator and passes the same functions to each element. NotifyCompleted reports completion and
 * drops the operator, so Apply does nothing outside that window. The slide is found from the first
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 多个元素配合的合成适配器
    /// </summary>
    public class MultElementManipulationAdapter : IElementManipulationAdapter
    {
        /// <summary>
        /// Set only between NotifyStarted and NotifyCompleted, and null when the slide has no
        /// selection operator.
        /// </summary>
        private ISelectionOperator selectionOperator;
        private object eventSender;
        private IReadOnlyList<Element> targets;
        private Rect bounds;
        private double rotation;
        private bool isManipulationEnabled;

        /// <summary>
        /// 初始化<see cref="MultElementManipulationAdapter"/>类的新实例
        /// </summary>
        /// <param name="elements">需要被适配成的元素集合</param>
        public MultElementManipulationAdapter([NotNull] IReadOnlyList<Element> elements)
        {
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            // Rejecting an empty list keeps Targets.First() in CurrentSlide and AlignAngle from
            // failing.
            if(elements.Count==0) throw new ArgumentException("MultElementManipulationAdapter的elements参数不允许为空");
            this.Targets = elements;
        }

        private Slide CurrentSlide => Slide.GetSlide(Targets.First());

        public IInputElement EventContainer => null;

        public object EventSender { get => eventSender; private set => eventSender = value; }

        public IReadOnlyList<Element> Targets { get => targets; private set => targets = value; }

        public Rect Bounds { get => bounds; private set => bounds = value; }

        public double Rotation { get => rotation; private set => rotation = value; }

        public bool IsSelected => true;

        public PermittedTransforms PermittedTransform => Targets.GetPermittedTransform();

        public bool CanManipulate => true;

        public bool CanClone => Targets.All(x => x.GetCanClone());

        public bool IsManipulationEnabled { get => isManipulationEnabled; set => isManipulationEnabled = value; }

        public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;

        public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        public void Apply(Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            if (selectionOperator == null) return;
            // The caller's function maps the current bounds and rotation to new ones. Only the
            // bounds go to the selection operator; Rotation is kept here.
            var (r, rotation) = apply(this.Bounds, this.Rotation);
            this.Bounds = r;
            this.Rotation = rotation;
            selectionOperator.Bounds = r;

            foreach (var item in Targets)
            {
                ElementManipulationAdapter.ApplyElementTransform(item, apply, applyRender);
            }
        }

        public void AlignAngle(Action<double, Action<double>> align)
        {
            // The first element's rotation stands for the group. The callback runs only if every
            // element matches it within Nearly.Equals; otherwise nothing happens.
            var rotation = Targets.First().TransformedRotation();
            // The center is captured once, so every element rotates about the group's bounds as
            // they were before alignment.
            var center = Geometry2D.Center(Bounds);
            if (Targets.All(x => Nearly.Equals(x.TransformedRotation(), rotation)))
            {
                align(rotation, angle =>
                {
                    // Example: elements at 30 aligned to 45 give toRotate 15. That is added to
                    // each rotation and rendered as a pure 15 rotation about the center, with no
                    // translation and unit scale.
                    var toRotate = angle - rotation;
                    foreach (var item in Targets)
                    {
                        ElementManipulationAdapter.ApplyElementTransform(item, (bounds, r) => Tuple.Create(bounds, r + toRotate),
                            permitted =>
                            {
                                return Tuple.Create(
                                    new ManipulationDelta(new Vector(0, 0), toRotate, new Vector(1, 1), new Vector(0, 0)),
                                    center
                                );
                            });
                    }
                });
            }
        }

        public void NotifyStarted(TransformRoutedEventArgs args)
        {
            // Only the first operator is used, and its bounds and rotation seed the group.
            selectionOperator = CurrentSlide.GetSelectionOperators().FirstOrDefault();
            if (selectionOperator != null)
            {
                Bounds = selectionOperator.Bounds;
                Rotation = selectionOperator.Rotation;
                selectionOperator.NotifyTransformStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent, CurrentSlide, Targets, args.PrimaryBehavior, args.CurrentBehavior));
            }
        }

        public void NotifyCompleted()
        {
            selectionOperator?.NotifyTransformCompleted(new TransformRoutedEventArgs(Transformer.TransformCompletedEvent, CurrentSlide, Targets));
            // Clearing the operator makes later Apply calls do nothing until the next
            // NotifyStarted.
            selectionOperator = null;
        }
    }
}
