/*
 * Adapts a selection operator for the Transformer. For each session it builds a partition
 * transformer chosen by the primary behavior and lets it compute the desired bounds or rotation
 * for every step. It then forwards that result to an ElementsTransformer over the operator's
 * selected elements. Calls must run StartTransform, then any number of PerformTransform, then
 * CompleteTransform, because _partition exists only between start and completion.
 * SelectionTranslateTransformer is the translation partition: it moves the box by the drag offset
 * and snaps it against slide elements through an Aligner, with Alt turning snapping off and Ctrl
 * changing the snap targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Mathematics;

namespace Sytazo.Paint {
    internal sealed class SelectionTransformer : ITransformAdapter {

        internal SelectionTransformer(ISelectionOperator owner) {
            this.Owner     = owner;
            // The owner is cast to DependencyObject, so an operator that is not one fails here
            // with InvalidCastException.
            this.Container = new ElementsTransformer((DependencyObject)owner, owner.SelectedElements);
        }

        internal ISelectionOperator Owner { get; }

        private ElementsTransformer Container { get; }

        public IList<Element> Elements => this.Owner.SelectedElements;

        public Rect Bounds => this.Owner.Bounds;

        public double Rotation => this.Owner.Rotation;

        public Rect DesiredBounds { get; private set; }

        public double DesiredRotation { get; private set; }

        private SelectionPartitionTransformer _partition;

        private Rect _originBounds;

        private double _originAngle;

        /// <summary>
        /// Origin bounds and angle are captured before the partition starts, and every later step
        /// is measured against them; the owner is notified last.
        /// </summary>
        public void StartTransform(TransformRoutedEventArgs args) {
            this._originBounds = this.Owner.Bounds;
            this._originAngle  = this.Owner.Rotation;
            this._partition    = this.CreatePartition(args.PrimaryBehavior);
            this._partition.StartTransform(this, args);
            this.Container.StartTransform(this._originBounds, this._originAngle, args);
            this.Owner.NotifyTransformStarted(args);
        }

        public void CompleteTransform(TransformRoutedEventArgs args) {
            this.Owner.NotifyTransformCompleted(args);
            this.Container.CompleteTransform(args);
            this._partition.CompleteTransform(args.IsCancled);
            this._partition = null;
        }

        public void PerformTransform(Rect targetBounds, object[] args) {
            this._partition.PerformTransform(targetBounds, args);
            this.DesiredBounds   = this._partition.DesiredBounds;
            this.DesiredRotation = this._originAngle;
            this.Container.PerformTransform(targetBounds, args);
        }

        /// <summary>
        /// The container receives the partition's DesiredBounds rather than the raw offset, so any
        /// snap offset added by the partition reaches the elements.
        /// </summary>
        public void PerformTransform(Vector movedOffset, object[] args) {
            this._partition.PerformTransform(movedOffset, args);
            this.DesiredBounds   = this._partition.DesiredBounds;
            this.DesiredRotation = this._originAngle;
            this.Container.PerformTransform(this._partition.DesiredBounds, args);
        }

        /// <summary>
        /// The elements get a relative angle: with an origin of 30 and a desired rotation of 75,
        /// they are rotated by 45. DesiredBounds stays at the origin bounds.
        /// </summary>
        public void PerformTransform(double angle, object[] args) {
            this._partition.PerformTransform(angle, args);
            this.DesiredBounds   = this._originBounds;
            this.DesiredRotation = this._partition.DesiredRotation;
            this.Container.PerformTransform(this._partition.DesiredRotation - this._originAngle, args);
        }

        public void Apply(Rect finalBounds, double finalRotation) {
            Owner.Bounds   = finalBounds;
            Owner.Rotation = finalRotation;
            this.Container.Apply(finalBounds, finalRotation);
        }

        /// <summary>
        /// Manual, Manipulate and any other behavior that is not translation, rotation or scaling
        /// fall back to the plain base partition.
        /// </summary>
        private SelectionPartitionTransformer CreatePartition(TransformBehavior behavior) {
            return behavior.IsTranslation() ? (SelectionPartitionTransformer)new SelectionTranslateTransformer() :
                   behavior.IsRotation()    ? (SelectionPartitionTransformer)new SelectionRotateTransformer() :
                   behavior.IsScaling()     ? (SelectionPartitionTransformer)new SelectionScaleTransformer() : new SelectionPartitionTransformer();
        }
    }

    /// <summary>
    ///     多重选择的矩形平移变换器。
    /// </summary>
    internal class SelectionTranslateTransformer : SelectionPartitionTransformer {
        private Rect _originBounds;

        private Rect _originAlignBounds;

        private Rect _originWholeAlignBounds;

        private bool _altPressed;

        private bool _ctrlPressed;

        protected override void OnStarted() {
            this._originBounds          = Owner.Bounds;
            this._originAlignBounds     = this.Aligner.GetAlignmentBounds(this.Owner.Elements);
            this._originWholeAlignBounds = this.Aligner.GetAlignmentBounds(this.TransformingElements);
            // Without Ctrl, the moving elements are excluded from the snap targets; with Ctrl,
            // every slide element is a target.
            this.Aligner.Prepair(this.Slide, WithCtrl ? this.Slide.Elements : this.Slide.Elements.Except(this.TransformingElements),
                                         this.TransformingElements);
        }

        /// <summary>
        /// Offsets are measured from the drag start and added to the captured rects, not to the
        /// previous result, so snaps never accumulate. For example, origin Left 100 with offset
        /// (20, -5) gives Left 120 and moves Top up by 5.
        /// </summary>
        protected override void OnDelta(Vector userOffset, object[] args) {
            var newBounds =
                new Rect(this._originBounds.Left + userOffset.X, this._originBounds.Top + userOffset.Y, this._originBounds.Width, this._originBounds.Height);
            var newAlignBounds = new Rect(this._originAlignBounds.Left             + userOffset.X, this._originAlignBounds.Top             + userOffset.Y,
                                          this._originAlignBounds.Width, this._originAlignBounds.Height);
            var newWholeAlignBounds = new Rect(this._originWholeAlignBounds.X           + userOffset.X, this._originWholeAlignBounds.Top           + userOffset.Y,
                                               this._originWholeAlignBounds.Width, this._originWholeAlignBounds.Height);
            // While Alt is held, no snapping occurs and the guides are cleared once, on the first
            // such delta. Releasing Alt resets the flag, so the next press clears them again.
            if (WithAlt) {
                if (!_altPressed) {
                    this.Aligner.Clear();
                    this._altPressed = true;
                }
            } else {
                var ctrl = WithCtrl;
                // Snap targets are rebuilt only when the Ctrl state changes, not on every delta.
                if (ctrl && !this._ctrlPressed) {
                    this.Aligner.Prepair(this.Slide, this.Slide.Elements, this.TransformingElements);
                } else if (!ctrl && this._ctrlPressed) {
                    this.Aligner.Prepair(this.Slide, this.Slide.Elements.Except(this.TransformingElements), this.TransformingElements);
                }
                this._ctrlPressed = ctrl;
                this._altPressed = false;
                // When the whole transforming set matches the owner's elements within 1e-05, the
                // one-rect Align and Draw are used; otherwise both rects are passed.
                var include = Nearly.Equals(newWholeAlignBounds, newAlignBounds, 1e-05);
                var result = include ? this.Aligner.Align(newAlignBounds) : this.Aligner.Align(newWholeAlignBounds, newAlignBounds);
                newBounds.Offset(result.Offset);
                newAlignBounds.Offset(result.Offset);
                newWholeAlignBounds.Offset(result.Offset);
                if (include) this.Aligner.Draw(newAlignBounds);
                else this.Aligner.Draw(newWholeAlignBounds, newAlignBounds);
            }
            DesiredBounds = newBounds;
        }

        protected override void OnCompleted() {
            this.Aligner.Clear();
        }
    }
}
