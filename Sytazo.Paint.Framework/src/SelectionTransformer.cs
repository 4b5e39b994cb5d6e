/*
 * Adapts a selection box to the transform pipeline. Each gesture is routed to a per-behavior
 * partition transformer that computes the box's desired bounds or rotation, while an
 * ElementsTransformer carries the same change to the selected elements. StartTransform must come
 * first: it records the box's bounds and rotation and creates the partition that every
 * PerformTransform and CompleteTransform call uses, and CompleteTransform drops that partition
 * again. Apply writes the final geometry to the box and then to the elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework
{
    public sealed class SelectionTransformer : ITransformAdapter
    {
        private readonly ISelectionOperator owner;

        private readonly ElementsTransformer container;

        private Rect desiredBounds;

        private double desiredRotation;

        private SelectionPartitionTransformer activePartition;

        private Rect originalBounds;

        private double originalRotation;

        [NotNull]
        internal ISelectionOperator Owner => this.owner;

        private ElementsTransformer Container => this.container;

        public IList<Element> Elements => this.Owner.SelectedElements;

        public Rect Bounds => this.Owner.Bounds;

        public double Rotation => this.Owner.Rotation;

        public Rect DesiredBounds
        {
            get => this.desiredBounds;
            private set => this.desiredBounds = value;
        }

        public double DesiredRotation
        {
            get => this.desiredRotation;
            private set => this.desiredRotation = value;
        }

        public SelectionTransformer([NotNull] ISelectionOperator owner)
        {
            this.owner = owner ?? throw new ArgumentNullException(nameof(owner));
            // The owner must also be a DependencyObject, or this cast throws.
            this.container = new ElementsTransformer((DependencyObject)owner, owner.SelectedElements);
        }

        /// <summary>
        /// 开始变换
        /// </summary>
        public void StartTransform(TransformRoutedEventArgs args)
        {
            this.originalBounds = this.Owner.Bounds;
            this.originalRotation = this.Owner.Rotation;
            // The originals are captured before the partition starts, so the rotate and bounds
            // overloads can report them unchanged.
            this.activePartition = this.CreatePartition(args.PrimaryBehavior);
            this.activePartition.StartTransform(this, args);
            this.Container.StartTransform(this.originalBounds, this.originalRotation, args);
            // 通知所选对象的变换已经开始
            this.Owner.NotifyTransformStarted(args);
        }

        /// <summary>
        /// 完成变换
        /// </summary>
        public void CompleteTransform(TransformRoutedEventArgs args)
        {
            // 通知所选对象的变换已经完成
            this.Owner.NotifyTransformCompleted(args);
            this.Container.CompleteTransform(args);
            // The partition is told whether the gesture was canceled; once it is cleared, any
            // PerformTransform before the next StartTransform dereferences null.
            this.activePartition.CompleteTransform(args.IsCanceled);
            this.activePartition = null;
        }

        /// <summary>
        /// Bounds gestures keep the rotation at its starting value; this overload passes the
        /// caller's target bounds to the elements, not the partition's result.
        /// </summary>
        public void PerformTransform(Rect targetBounds, object[] args)
        {
            this.activePartition.PerformTransform(targetBounds, args);
            this.DesiredBounds = this.activePartition.DesiredBounds;
            this.DesiredRotation = this.originalRotation;
            this.Container.PerformTransform(targetBounds, args);
        }

        /// <summary>
        /// The partition turns the drag vector into bounds, and those bounds are what the elements
        /// receive.
        /// </summary>
        public void PerformTransform(Vector movedOffset, object[] args)
        {
            this.activePartition.PerformTransform(movedOffset, args);
            this.DesiredBounds = this.activePartition.DesiredBounds;
            this.DesiredRotation = this.originalRotation;
            this.Container.PerformTransform(this.activePartition.DesiredBounds, args);
        }

        /// <summary>
        /// A rotation keeps the starting bounds; the elements receive the change relative to the
        /// start, so a desired 30° from a 10° start passes 20.
        /// </summary>
        public void PerformTransform(double angle, object[] args)
        {
            this.activePartition.PerformTransform(angle, args);
            this.DesiredBounds = this.originalBounds;
            this.DesiredRotation = this.activePartition.DesiredRotation;
            this.Container.PerformTransform(this.activePartition.DesiredRotation - this.originalRotation, args);
        }

        /// <summary>
        /// The box is updated before the elements.
        /// </summary>
        public void Apply(Rect finalBounds, double finalRotation)
        {
            this.Owner.Bounds = finalBounds;
            this.Owner.Rotation = finalRotation;
            this.Container.Apply(finalBounds, finalRotation);
        }

        /// <summary>
        /// Anything that is not translation, rotation or scaling gets the base partition.
        /// </summary>
        private SelectionPartitionTransformer CreatePartition(TransformBehavior behavior)
        {
            SelectionPartitionTransformer partition;
            if (behavior.IsTranslation())
            {
                partition = new SelectionTranslateTransformer();
            }
            else if (behavior.IsRotation())
            {
                partition = new SelectionRotateTransformer();
            }
            else if (behavior.IsScaling())
            {
                partition = new SelectionScaleTransformer();
            }
            else
            {
                // 正常情况下不应该发生
                partition = new SelectionPartitionTransformer();
            }

            return partition;
        }
    }
}
