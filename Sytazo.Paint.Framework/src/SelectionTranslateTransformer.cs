/*
 * Moves the selection box by the pointer offset and snaps it to other elements on the slide.
 * OnStarted captures the starting box and two alignment rectangles, then prepares the aligner's
 * snap targets. Each OnDelta shifts all three rectangles from their start positions by the total
 * drag, asks the aligner for a snap correction, applies it to all three, draws guides and
 * publishes the moved box. The flags _notAlign and _alignForFull remember the last modifier state,
 * so the aligner is cleared or re-prepared only when Alt or Ctrl changes.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Moves the selection and snaps it to other elements; Ctrl adds the moving elements themselves
    /// as targets, Alt turns snapping off.
    /// </summary>
    internal class SelectionTranslateTransformer : SelectionPartitionTransformer
    {
        /// <summary>
        /// Box at the start of the drag; each delta offsets it from here, so the user offset is the
        /// total since the start, not an increment.
        /// </summary>
        private Rect _bounds;

        /// <summary>
        /// Alignment bounds of all selected elements, which may differ from the selection box
        /// itself.
        /// </summary>
        private Rect _alignmentBounds;

        /// <summary>
        /// Alignment bounds of only the transforming elements.
        /// </summary>
        private Rect _transformingBounds;

        /// <summary>
        /// True while snapping is off and the guides have already been cleared.
        /// </summary>
        private bool _notAlign;

        /// <summary>
        /// The Ctrl state the aligner's targets were last prepared for in OnDelta.
        /// </summary>
        private bool _alignForFull;

        protected override void OnStarted()
        {
            this._bounds = base.Owner.Bounds;
            this._alignmentBounds = this.Aligner.GetAlignmentBounds(base.Owner.Elements);
            this._transformingBounds = this.Aligner.GetAlignmentBounds(base.TransformingElements);
            this.Aligner.Prepair(base.Slide,
                IsWithCtrl ? this.Slide.Elements : base.Slide.Elements.Except(TransformingElements),
                base.TransformingElements);
        }

        protected override void OnDelta(Vector userOffset, object[] args)
        {
            // Example: a box at (10,20) dragged by (5,-3) starts at (15,17) before snapping.
            Rect rect = new Rect(this._bounds.Left + userOffset.X, this._bounds.Top + userOffset.Y,
                this._bounds.Width, this._bounds.Height);
            Rect alignmentBounds = new Rect(this._alignmentBounds.Left + userOffset.X,
                this._alignmentBounds.Top + userOffset.Y, this._alignmentBounds.Width,
                this._alignmentBounds.Height);
            Rect bounds = new Rect(this._transformingBounds.Left + userOffset.X,
                this._transformingBounds.Top + userOffset.Y, this._transformingBounds.Width,
                this._transformingBounds.Height);
            if (IsWithAlt)
            {
                if (!this._notAlign)
                {
                    this.Aligner.Clear();
                    this._notAlign = true;
                }
            }
            else
            {
                bool isCtrlPressed = IsWithCtrl;
                // Targets are prepared again only when Ctrl changes state, not on every delta.
                if (isCtrlPressed && !this._alignForFull)
                {
                    this.Aligner.Prepair(this.Slide, this.Slide.Elements, base.TransformingElements);
                }
                else if (!isCtrlPressed && this._alignForFull)
                {
                    this.Aligner.Prepair(this.Slide, this.Slide.Elements.Except(TransformingElements),
                        base.TransformingElements);
                }

                this._alignForFull = isCtrlPressed;
                this._notAlign = false;

                // When the alignment bounds of all elements and of the moving ones coincide, a
                // single rectangle is aligned.
                bool isSameBounds = bounds.Nearly(alignmentBounds);
                // The result is a snap correction added on top of the user offset.
                Vector offset = (isSameBounds
                    ? this.Aligner.Align(alignmentBounds)
                    : this.Aligner.Align(bounds, alignmentBounds)).Offset;
                // With Shift the snap is kept only on the axis with the larger drag, so the
                // perpendicular snap is dropped.
                if (this.IsWithShift)
                {
                    if (Math.Abs(userOffset.X) >= Math.Abs(userOffset.Y))
                    {
                        offset = new Vector(offset.X, 0.0);
                    }
                    else
                    {
                        offset = new Vector(0.0, offset.Y);
                    }
                }

                // All three rectangles get the same correction so they stay in step; only rect
                // becomes DesiredBounds.
                rect.Offset(offset);
                alignmentBounds.Offset(offset);
                bounds.Offset(offset);
                if (isSameBounds)
                {
                    this.Aligner.Draw(alignmentBounds);
                }
                else
                {
                    this.Aligner.Draw(bounds, alignmentBounds);
                }
            }

            // With Alt held, the box follows the pointer unsnapped.
            this.DesiredBounds = rect;
        }

        protected override void OnCompleted()
        {
            this.Aligner.Clear();
        }
    }
}
