/*
 * Manipulation adapter for a multi-selection. It keeps one group Bounds and Rotation, applies each
 * transform to every target, and keeps the slide's first selection operator in step. Calls must
 * run in order: NotifyStarted fetches the operator and seeds Bounds and Rotation from it, Apply
 * updates the group and each element, and NotifyCompleted notifies the operator and drops it.
 * Without NotifyStarted the operator is null and Apply does nothing. EventContainer is null,
 * IsSelected and CanManipulate are always true, and PermittedTransform is computed from the
 * targets.
 */
using Sytazo.Diagnostics.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint
{
    public class MultElementManipulationAdapter : IElementManipulationAdapter
    {
        private ISelectionOperator _operator;
        /// <summary>
        /// 构造多选的Adapter
        /// </summary>
        /// <param name="elements">多选的<see cref="Element"/>集合</param>
        public MultElementManipulationAdapter([NotNull] IList<Element> elements)
        {
            // A null or empty list is rejected because CurrentSlide and AlignAngle read
            // Targets.First().
            if (elements == null || !elements.Any())
            {
                throw new ArgumentException("MultElementManipulationAdapter的elements参数不允许为空", nameof(elements));
            }
            Targets = elements;
        }

        #region IElementManipulationAdapter

        /// <inheritdoc/>
        public IInputElement EventContainer
        {
            get { return null; }    //此属性无需要
        }

        /// <inheritdoc/>
        public object EventSender { get; private set; }

        /// <inheritdoc/>
        public IList<Element> Targets { get; private set; }

        /// <inheritdoc/>
        public Rect Bounds { get; private set; }

        /// <inheritdoc/>
        public double Rotation { get; private set; }

        /// <inheritdoc/>
        public bool IsSelected
        {
            get { return true; }
        }
        /// <inheritdoc/>
        public PermittedTransforms PermittedTransform
        {
            get { return PermittedTransformExtensions.GetPermittedTransform(Targets); }
        }

        /// <inheritdoc/>
        public bool CanManipulate
        {
            get { return true; }
        }

        /// <inheritdoc/>
        public bool IsManipulationEnabled { get; set; }

        /// <inheritdoc/>
        public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;

        /// <inheritdoc/>
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        /// <inheritdoc/>
        public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;

        /// <inheritdoc/>
        public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;

        /// <inheritdoc/>
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        /// <inheritdoc/>
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        /// <inheritdoc/>
        public void Apply(Func<Rect, double, Tuple<Rect, double>> apply, Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            //需要强烈依赖
            if (_operator == null) return;

            // apply receives the current group bounds and rotation and returns the new pair. The
            // new values are stored here and pushed to the operator before any element changes.
            Rect targetBounds;
            double targetRotation;
            (targetBounds, targetRotation) = apply(Bounds, Rotation);
            Bounds = targetBounds;
            Rotation = targetRotation;
            _operator.Bounds = targetBounds;
            foreach (var target in Targets)
            {
                // Every target receives the same apply and applyRender delegates.
                ElementManipulationAdapter.ApplyElementTransform(target, apply, applyRender);
            }
        }

        /// <summary>
        /// 对齐到指定角度
        /// </summary>
        /// <param name="align">对齐判断方法</param>
        public void AlignAngle(Action<double, Action<double>> align)
        {
            // The first target's rotation is the reference angle for the whole group.
            var rotation = Targets.First().TransformedRotation();
            //计算多元素操作初始点
            var initialPoint = Sytazo.Mathematics.Geometry2D.Center(Bounds);

            //判断是否可旋转
            if (Targets.All(x => Mathematics.Nearly.Equals(x.TransformedRotation(), rotation,rule: 0.00001)))
            {
                align(rotation, angle =>
                {
                    //计算旋转偏移量，直接对每个Element进行旋转
                    var toRotate = angle - rotation;
                    foreach (var e in Targets)
                    {
                        //对单个操作进行操作
                        ElementManipulationAdapter.ApplyElementTransform(e,
                            (bounds, r) =>
                                new Tuple<Rect, double>(bounds, r + toRotate),
                            (permitted) =>
                                new Tuple<ManipulationDelta, Point>(new ManipulationDelta(new Vector(), toRotate, new Vector(1, 1), new Vector()), initialPoint));
                    }
                });
            }
        }

        /// <inheritdoc/>
        public void NotifyStarted(TransformRoutedEventArgs args)
        {
            // If the slide has no selection operator, _operator stays null and later Apply calls
            // do nothing.
            _operator = CurrentSlide.GetSelectionOperators().FirstOrDefault();
            if (_operator != null)
            {
                //通知操作器变化的变化
                Bounds = _operator.Bounds;
                Rotation = _operator.Rotation;
                // The started event is rebuilt around this slide and these targets, while keeping
                // the behaviors of the incoming arguments.
                _operator.NotifyTransformStarted(new TransformRoutedEventArgs(Transformer.TransformStartedEvent, CurrentSlide, Targets, args.PrimaryBehavior, args.CurrentBehavior));
            }
        }

        /// <inheritdoc/>
        public void NotifyCompleted()
        {
            _operator?.NotifyTransformCompleted(new TransformRoutedEventArgs(Transformer.TransformCompletedEvent, CurrentSlide, Targets));
            // Dropping the operator makes any Apply after completion do nothing until the next
            // NotifyStarted.
            _operator = null;
        }

        private Slide CurrentSlide
        {
            get
            {
                // The slide is looked up from the first target on each access.
                return Slide.GetSlide(Targets.First());
            }
        }
        #endregion
    }
}
