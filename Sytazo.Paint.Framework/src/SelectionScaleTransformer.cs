/*
 * Resizes the selection box while one of its eight handles is dragged, working in the box's
 * unrotated frame and converting offsets to and from screen orientation with the rotation's sine
 * and cosine. OnStarted snapshots the box, picks the handle point from Behavior and prepares the
 * aligner, and the later calls read those cached values, so OnDelta needs it to have run first.
 * Each OnDelta turns the drag offset into a new rectangle. It can force the original aspect ratio,
 * snaps to alignment guides unless Alt is held, clamps to the minimum size, and with Ctrl mirrors
 * the change about the original center. The result goes to DesiredBounds, and OnCompleted clears
 * the guides.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework
{
    internal class SelectionScaleTransformer : SelectionPartitionTransformer
    {
        /// <summary>
        /// Snapshot taken in OnStarted; every delta measures from these, so offsets are totals
        /// since the drag began, not increments.
        /// </summary>
        private Rect _originalBounds;
        private Point _originalCenter;
        private double _originalRotation;
        /// <summary>
        /// Sine and cosine of the rotation (held in degrees) are computed once per drag and reused
        /// by every offset conversion.
        /// </summary>
        private double _sinOriginalRotation;
        private double _cosOriginalRotation;
        /// <summary>
        /// 缩放控制点相对中点的偏移（未旋转坐标系）
        /// </summary>
        private Vector _originToCenterOffset;
        /// <summary>
        /// 缩放控制点
        /// </summary>
        private Point _originalScalingPoint;
        /// <summary>
        /// Added to each incoming drag offset; OnStarted resets it to zero.
        /// </summary>
        private Vector _remainder;
        /// <summary>
        /// Fixed for the whole drag; _uniform is recomputed on each delta from it and the Shift
        /// state.
        /// </summary>
        private bool _forceUniform;
        private bool _uniform;
        /// <summary>
        /// Set once the aligner has been cleared while Alt is held, so the guides are cleared only
        /// on the first Alt delta.
        /// </summary>
        private bool _notAlign;
        /// <summary>
        /// 当前容器所支持的的最小缩放尺寸
        /// </summary>
        private Size BoxMinSize { get; set; }

        protected override void OnStarted()
        {
            // The minimum size comes from the first selected element only, or from null when the
            // selection is empty.
            BoxMinSize = TransformHelper.GetTransformMinimumSize(this.Owner.Elements.FirstOrDefault());
            _originalBounds = base.Owner.Bounds;
            _originalCenter = base.Owner.Bounds.Center();
            _originalRotation = base.Owner.Rotation;
            _sinOriginalRotation = Math.Sin(_originalRotation * Math.PI / 180);
            _cosOriginalRotation = Math.Cos(_originalRotation * Math.PI / 180);
            // The aligner snaps against every slide element that is not being transformed.
            this.Aligner.Prepare(base.Slide, base.Slide.Elements.Except(base.TransformingElements), base.TransformingElements);
            PermittedTransforms permittedTransform = this.TransformingElements.GetPermittedTransform();
            // The aspect ratio is locked when the combined permission asks for it, or when any
            // selected element's rotation is not nearly equal to the box's.
            this._forceUniform = (permittedTransform.HasFlag(PermittedTransforms.FixedRatioByDefaultFlag) ||
                                  permittedTransform.HasFlag(PermittedTransforms.FixedRatioFlag) ||
                                  Owner.Elements.Any(x => !x.Rotation.Nearly(Owner.Rotation)));
            Point scalingPoint;
            // Picks the handle's point on the unrotated box; for any other behavior the method
            // returns early and the offset fields keep their earlier values.
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    scalingPoint = new Point(this._originalBounds.Left, this._originalCenter.Y);
                    break;
                case TransformBehavior.ScaleTopLeft:
                    scalingPoint = this._originalBounds.TopLeft;
                    break;
                case TransformBehavior.ScaleTopCenter:
                    scalingPoint = new Point(this._originalCenter.X, this._originalBounds.Top);
                    break;
                case TransformBehavior.ScaleTopRight:
                    scalingPoint = this._originalBounds.TopRight;
                    break;
                case TransformBehavior.ScaleRightCenter:
                    scalingPoint = new Point(this._originalBounds.Right, this._originalCenter.Y);
                    break;
                case TransformBehavior.ScaleBottomRight:
                    scalingPoint = this._originalBounds.BottomRight;
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    scalingPoint = new Point(this._originalCenter.X, this._originalBounds.Bottom);
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    scalingPoint = this._originalBounds.BottomLeft;
                    break;
                default:
                    return;
            }
            // The handle's offset from the center is rotated by the negated rotation;
            // UniformAlignedScale uses its X:Y ratio as the diagonal slope, and AlignScale moves
            // the handle from _originalScalingPoint.
            this._originToCenterOffset =
                (scalingPoint - this._originalCenter).Rotate(-this._originalRotation);
            this._originalScalingPoint = this._originalCenter + this._originToCenterOffset;
            this._remainder = new Vector();
        }

        protected override void OnDelta(Vector userOffset, object[] args)
        {
            // Only corner handles can scale uniformly; edge handles change one dimension and
            // ignore both Shift and the forced lock.
            this._uniform = IsCornerScale && (_forceUniform || IsWithShift);
            Vector uniformOffset = this.UniformScale(userOffset + _remainder);
            Rect rect;
            Vector offset;
            offset = default;
            AlignResult alignResult = null;
            // Alt bypasses snapping: the ratio-locked offset is used as is, and no guides are
            // drawn because alignResult stays null.
            if (IsWithAlt)
            {
                rect = this.Scale(uniformOffset);
                if (!this._notAlign)
                {
                    this.Aligner.Clear();
                    this._notAlign = true;
                }
            }
            else
            {
                this._notAlign = false; // 直接赋值比条件判断性能更高
                // Snapping is tested on the ratio-locked offset, then UniformAlignedScale merges
                // the snap with the lock; the raw offset is passed too, so a uniform snap that
                // strays too far can be rejected.
                alignResult = this.AlignScale(uniformOffset);
                offset = this.UniformAlignedScale(alignResult, userOffset + _remainder, uniformOffset);
                rect = this.Scale(offset);
            }

            // Ctrl is applied after snapping, so the mirrored rectangle is rebuilt from the
            // snapped one.
            if (IsWithCtrl)
            {
                rect = this.ScaleForFullDirection(rect);
            }

            if (alignResult != null)
            {
                Rect rotatedBox = rect.Rotate(this._originalRotation);
                // The last Draw argument is true when the rotation is within 0.1° of a multiple of
                // 90: 45 gives 45 % 90 = 45 and so false, 180.05 gives 0.05 and so true, and
                // Math.Abs makes -45 behave like 45.
                if (Math.Abs(this._originalRotation % 90) > 0.1 && Math.Abs(this._originalRotation % 90) < 90 - 0.1)
                {
                    this.Aligner.Draw(rotatedBox, this._originalScalingPoint + offset, false);
                }
                else
                {
                    this.Aligner.Draw(rotatedBox, this._originalScalingPoint + offset, true);
                }
            }

            this.DesiredBounds = rect;
        }

        protected override void OnCompleted()
        {
            // Clears any guides left by the last delta.
            base.Aligner?.Clear();
        }

        /// <summary>
        /// Turns a drag offset into one that keeps the original width:height ratio. The offset is
        /// moved into the unrotated frame and applied to the box, then the box is grown along
        /// whichever axis falls short of the ratio, so the locked box is never smaller than the
        /// dragged one. E.g. original 200×100 (ratio 2) dragged to 300×100: wideWidth = 200 is not
        /// above 300, so the size becomes 300×150. The corner offset that yields that size is
        /// rebuilt and rotated back to screen orientation.
        /// </summary>
        private Vector UniformScale(Vector offset)
        {
            if (!this._uniform)
            {
                return offset;
            }

            var rotatedOffset = this.ToRotatedOffset(offset);
            Rect rect = this.ExpandBounds(rotatedOffset);
            
            double widthHeightRatio = this._originalBounds.Width / this._originalBounds.Height;
            double wideWidth = rect.Height * widthHeightRatio;
            double wideHeight = rect.Width / widthHeightRatio;
            Size size = (wideWidth > rect.Width) ? new Size(wideWidth, rect.Height) : new Size(rect.Width, wideHeight);

            Vector redundant;
            // Left and top handles shrink the box as their offset grows, hence original minus new
            // size on those axes; right and bottom use new minus original. Edge handles return the
            // offset untouched.
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleTopLeft:
                    redundant = new Vector(this._originalBounds.Width - size.Width,
                        this._originalBounds.Height - size.Height);
                    break;
                case TransformBehavior.ScaleTopRight:
                    redundant = new Vector(size.Width - this._originalBounds.Width,
                        this._originalBounds.Height - size.Height);
                    break;
                case TransformBehavior.ScaleBottomRight:
                    redundant = new Vector(size.Width - this._originalBounds.Width,
                        size.Height - this._originalBounds.Height);
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    redundant = new Vector(this._originalBounds.Width - size.Width,
                        size.Height - this._originalBounds.Height);
                    break;
                default:
                    return offset;
            }
            
            return this.ToPlainOffset(redundant);
            
        }

        /// <summary>
        /// Returns the snap for the moved handle point and for the scaled box in screen
        /// orientation. Edge handles on a box rotated away from a multiple of 90° (by more than
        /// 0.1°) get a result built from two default SingleAlignResult values, without consulting
        /// the aligner.
        /// </summary>
        private AlignResult AlignScale(Vector offset)
        {
            var scalingPoint = this._originalScalingPoint + offset;
            if (Math.Abs(this._originalRotation % 90) > 0.1 && Math.Abs(this._originalRotation % 90) < 90 - 0.1 && !IsCornerScale)
            {
                return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
            }
            
            return this.Aligner.Align(this.Scale(offset).Rotate(this._originalRotation), scalingPoint);
        }

        /// <summary>
        /// Non-uniform drags just add the snap offset when it is aligned. Uniform drags snap only
        /// one axis: the aligned one, or the one with the smaller snap when both are aligned
        /// (horizontal on ties). The other coordinate is derived from the handle-to-center slope so
        /// the ratio holds: center offset (-100, -50) and a snapped x of -20 give y = -10. The snap
        /// is dropped when both coordinates differ from the raw drag by more than the threshold.
        /// </summary>
        private Vector UniformAlignedScale(AlignResult result, Vector originOffset, Vector uniformOffset)
        {
            if (!this._uniform && !result.IsAligned)
                return uniformOffset;

            if (!this._uniform && result.IsAligned)
                return uniformOffset + result.Offset;

            // The setting is divided by the content scale, so a threshold of 8 at a scale of 2
            // becomes 4 content units.
            double threshold = this.Slide.GetSettings<ThresholdBoardSettings>().AlignThreshold /
                               Board.GetContentScale(this.Slide);
            if (result.Horizontal.IsAligned && !result.Vertical.IsAligned ||
                result.Horizontal.IsAligned && result.Vertical.IsAligned &&
                Math.Abs(result.Horizontal.Offset) <= Math.Abs(result.Vertical.Offset))
            {
                double x = uniformOffset.X + result.Horizontal.Offset;
                double y = x * this._originToCenterOffset.Y / this._originToCenterOffset.X;
                if (Math.Abs(x - originOffset.X) > threshold && Math.Abs(y - originOffset.Y) > threshold)
                    return uniformOffset;
                
                return new Vector(x, y);
            }
            else if (!result.Horizontal.IsAligned && result.Vertical.IsAligned ||
                     result.Horizontal.IsAligned && result.Vertical.IsAligned &&
                     Math.Abs(result.Vertical.Offset) <= Math.Abs(result.Horizontal.Offset))
            {
                double y = uniformOffset.Y + result.Vertical.Offset;
                double x = y * this._originToCenterOffset.X / this._originToCenterOffset.Y;
                if (Math.Abs(x - originOffset.X) > threshold && Math.Abs(y - originOffset.Y) > threshold)
                    return uniformOffset;
                
                return new Vector(x, y);
            }

            return uniformOffset;
        }

        /// <summary>
        /// Converts the screen offset into the unrotated frame (the same formula as
        /// ToRotatedOffset) and expands the original box by it. Expanding one side shifts the
        /// center in that frame, so the center's displacement is rotated by the negated rotation
        /// and the rectangle is rebuilt around that point with the expanded size.
        /// </summary>
        private Rect Scale(Vector offset)
        {
            var unrotatedX = offset.X * this._cosOriginalRotation + offset.Y * this._sinOriginalRotation;
            var unrotatedY = -offset.X * this._sinOriginalRotation + offset.Y * this._cosOriginalRotation;
            Rect rect = this.ExpandBounds(new Vector(unrotatedX, unrotatedY));
            var center = (rect.Center() - this._originalCenter).Rotate(-this._originalRotation) + this._originalCenter;
            return new Rect(center.X - rect.Width / 2, center.Y - rect.Height / 2, rect.Width, rect.Height);
        }

        /// <summary>
        /// Used with Ctrl to re-center the result on the original center. It first undoes Scale's
        /// center rotation, then keeps each edge at least 1 unit past the original center on its
        /// own side. The new size is twice the moved edge's distance from the center, and a
        /// dimension the handle does not control keeps its newBounds value. E.g. center x 100 and a
        /// right edge at 160 give width 120 and left 40; a right edge dragged to 95 is held at 101,
        /// giving width 2.
        /// </summary>
        private Rect ScaleForFullDirection(Rect newBounds)
        {
            var center = (newBounds.Center() - this._originalCenter).Rotate(this._originalRotation) + this._originalCenter;
            Rect rect = new Rect(center.X - newBounds.Width / 2, center.Y - newBounds.Height / 2, newBounds.Width, newBounds.Height);
            double leftEdge = rect.Left;
            double topEdge = rect.Top;
            double rightEdge = rect.Right;
            double bottomEdge = rect.Bottom;
            if (leftEdge >= this._originalCenter.X - 1.0)
            {
                leftEdge = this._originalCenter.X - 1.0;
            }

            if (topEdge >= this._originalCenter.Y - 1.0)
            {
                topEdge = this._originalCenter.Y - 1.0;
            }

            if (rightEdge <= this._originalCenter.X + 1.0)
            {
                rightEdge = this._originalCenter.X + 1.0;
            }

            if (bottomEdge <= this._originalCenter.Y + 1.0)
            {
                bottomEdge = this._originalCenter.Y + 1.0;
            }

            double width = newBounds.Width;
            double height = newBounds.Height;
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    width = Math.Abs(leftEdge - this._originalCenter.X) * 2.0;
                    break;
                case TransformBehavior.ScaleTopCenter:
                    height = Math.Abs(topEdge - this._originalCenter.Y) * 2.0;
                    break;
                case TransformBehavior.ScaleRightCenter:
                    width = Math.Abs(rightEdge - this._originalCenter.X) * 2.0;
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    height = Math.Abs(bottomEdge - this._originalCenter.Y) * 2.0;
                    break;
                case TransformBehavior.ScaleTopLeft:
                    width = Math.Abs(leftEdge - this._originalCenter.X) * 2.0;
                    height = Math.Abs(topEdge - this._originalCenter.Y) * 2.0;
                    break;
                case TransformBehavior.ScaleTopRight:
                    width = Math.Abs(rightEdge - this._originalCenter.X) * 2.0;
                    height = Math.Abs(topEdge - this._originalCenter.Y) * 2.0;
                    break;
                case TransformBehavior.ScaleBottomRight:
                    width = Math.Abs(rightEdge - this._originalCenter.X) * 2.0;
                    height = Math.Abs(bottomEdge - this._originalCenter.Y) * 2.0;
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    width = Math.Abs(leftEdge - this._originalCenter.X) * 2.0;
                    height = Math.Abs(bottomEdge - this._originalCenter.Y) * 2.0;
                    break;
            }
            double left = this._originalCenter.X - width / 2.0;
            double top = this._originalCenter.Y - height / 2.0;
            return new Rect(left, top, width, height);
        }

        /// <summary>
        /// Applies the offset to the handle's sides of the original box; the left and top amounts
        /// are negated, so a positive offset moves those sides right or down and shrinks the box.
        /// Each axis is first clamped so the size cannot fall below BoxMinSize: with width 100 and
        /// minimum 10, a left handle dragged right by 95 would leave 5, so offset.X becomes 90 and
        /// the width 10. Unknown behaviors return the original box.
        /// </summary>
        private Rect ExpandBounds(Vector offset)
        {
            Rect rect;
            switch (this.Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    if (this._originalBounds.Width - offset.X < BoxMinSize.Width)
                    {
                        offset.X = this._originalBounds.Width - BoxMinSize.Width;
                    }
                    rect = _originalBounds.Expand(-offset.X, 0, 0, 0);
                    break;
                case TransformBehavior.ScaleTopLeft:
                    if (this._originalBounds.Width - offset.X < BoxMinSize.Width)
                    {
                        offset.X = this._originalBounds.Width - BoxMinSize.Width;
                    }

                    if (this._originalBounds.Height - offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = this._originalBounds.Height - BoxMinSize.Height;
                    }
                    rect = _originalBounds.Expand(-offset.X, -offset.Y, 0, 0);
                    break;
                case TransformBehavior.ScaleTopCenter:
                    if (this._originalBounds.Height - offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = this._originalBounds.Height - BoxMinSize.Height;
                    }
                    rect = _originalBounds.Expand(0, -offset.Y, 0, 0);
                    break;
                case TransformBehavior.ScaleTopRight:
                    if (this._originalBounds.Width + offset.X < BoxMinSize.Width)
                    {
                        offset.X = BoxMinSize.Width - this._originalBounds.Width;
                    }

                    if (this._originalBounds.Height - offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = this._originalBounds.Height - BoxMinSize.Height;
                    }
                    rect = _originalBounds.Expand(0, -offset.Y, offset.X, 0);
                    break;
                case TransformBehavior.ScaleRightCenter:
                    if (this._originalBounds.Width + offset.X < BoxMinSize.Width)
                    {
                        offset.X = this.BoxMinSize.Width - this._originalBounds.Width;
                    }
                    rect = this._originalBounds.Expand(0, 0, offset.X, 0);
                    break;
                case TransformBehavior.ScaleBottomRight:
                    if (this._originalBounds.Width + offset.X < BoxMinSize.Width)
                    {
                        offset.X = this.BoxMinSize.Width - this._originalBounds.Width;
                    }

                    if (this._originalBounds.Height + offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = BoxMinSize.Height - this._originalBounds.Height;
                    }
                    rect = _originalBounds.Expand(0, 0, offset.X, offset.Y);
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    if (this._originalBounds.Height + offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = BoxMinSize.Height - this._originalBounds.Height;
                    }
                    rect = this._originalBounds.Expand(0, 0, 0, offset.Y);
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    if (this._originalBounds.Width - offset.X < BoxMinSize.Width)
                    {
                        offset.X = this._originalBounds.Width - BoxMinSize.Width;
                    }

                    if (this._originalBounds.Height + offset.Y < BoxMinSize.Height)
                    {
                        offset.Y = BoxMinSize.Height - this._originalBounds.Height;
                    }
                    rect = this._originalBounds.Expand(-offset.X, 0, 0, offset.Y);
                    break;
                default:
                    return this._originalBounds;
            }
            return rect;
        }

        /// <summary>
        /// The four corner handles; only these may scale uniformly, or snap while the box is
        /// rotated off a right angle.
        /// </summary>
        private bool IsCornerScale =>
            this.Behavior == TransformBehavior.ScaleTopLeft || this.Behavior == TransformBehavior.ScaleTopRight ||
            this.Behavior == TransformBehavior.ScaleBottomRight || this.Behavior == TransformBehavior.ScaleBottomLeft;

        /// <summary>
        /// Rotates by the negated box rotation; ToPlainOffset is its inverse. At 90°, (10, 0)
        /// becomes about (0, -10) and converts back to about (10, 0).
        /// </summary>
        private Vector ToRotatedOffset(Vector offset)
        {
            return new Vector(
                offset.X * this._cosOriginalRotation + offset.Y * this._sinOriginalRotation,
                -offset.X * this._sinOriginalRotation + offset.Y * this._cosOriginalRotation);
        }

        private Vector ToPlainOffset(Vector offset)
        {
            return new Vector(
                offset.X * this._cosOriginalRotation - offset.Y * this._sinOriginalRotation,
                offset.X * this._sinOriginalRotation + offset.Y * this._cosOriginalRotation);
        }
    }
}
