/*
 * Resizes a possibly rotated selection while one of its eight handles is dragged. OnStarted
 * records the start box, center, angle with its sine and cosine, the dragged handle point and
 * whether the ratio is locked, and prepares the aligner. Each OnDelta passes the drag through four
 * steps: ratio correction (corner handles only), snapping against other slide elements unless Alt
 * is held, the resize in the box's own axes, and the Ctrl symmetric variant. It then stores
 * DesiredBounds. The aligner's guides are cleared on the first Alt delta and at completion.
 */
using Sytazo.Mathematics;
using System;
using System.Linq;
using static System.Math;
using System.Windows;

namespace Sytazo.Paint
{
    internal class SelectionScaleTransformer : SelectionPartitionTransformer
    {
        private Rect _originBounds;
        private Point _originCenter;
        private double _originAngle;
        private double _sin;
        private double _cos;
        /// <summary>
        /// The handle's offset from the center, rotated by the negative start angle.
        /// UniformAlignedScale uses its X:Y ratio as the drag diagonal, and added to the center it
        /// becomes the handle point passed to the aligner.
        /// </summary>
        private Vector _cornerVector;
        private Point _originCorner;
        private Vector _offsetToCorner;
        private bool _originUniformScale;
        private bool _uniformScale;
        /// <summary>
        /// Makes Aligner.Clear run once per Alt press instead of on every delta while Alt is held.
        /// </summary>
        private bool _altPressed;


        /* ---------------------------------------------- 常数与静态成员 */
        // 最小宽高
        private Size BoxMinSize => new Size(2, 2);

        /* ---------------------------------------------- Override Methods */

        protected override void OnStarted()
        {
            // Bounds and Rotation are kept separately; offsets are turned into the box's axes with
            // _sin and _cos of the start angle.
            _originBounds = Owner.Bounds;
            _originCenter = _originBounds.Center();
            _originAngle = Owner.Rotation;
            _sin = Sin(_originAngle * PI / 180);
            _cos = Cos(_originAngle * PI / 180);

            // Other slide elements are the alignment targets; the selection itself is excluded.
            Aligner.Prepair(Slide, Slide.Elements.Except(TransformingElements), TransformingElements);

            var transform = TransformingElements.GetPermittedTransform();
            // Locked when the permitted transforms carry either fixed-ratio flag, or when any
            // element's rotation differs from the group's by more than 1e-5. Otherwise Shift turns
            // uniform scaling on per delta.
            _originUniformScale = transform.HasFlag(PermittedTransforms.FixedRatioByDefaultFlag) ||
                                           transform.HasFlag(PermittedTransforms.FixedRatioFlag) ||
                                           Owner.Elements.Any(x => !Nearly.Equals(x.Rotation, Owner.Rotation, 1e-05));

            Point originCorner;
            switch (Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    originCorner = new Point(_originBounds.Left, _originCenter.Y);
                    break;

                case TransformBehavior.ScaleTopLeft:
                    originCorner = _originBounds.TopLeft;
                    break;

                case TransformBehavior.ScaleTopCenter:
                    originCorner = new Point(_originCenter.X, _originBounds.Top);
                    break;

                case TransformBehavior.ScaleTopRight:
                    originCorner = _originBounds.TopRight;
                    break;

                case TransformBehavior.ScaleRightCenter:
                    originCorner = new Point(_originBounds.Right, _originCenter.Y);
                    break;

                case TransformBehavior.ScaleBottomRight:
                    originCorner = _originBounds.BottomRight;
                    break;

                case TransformBehavior.ScaleBottomCenter:
                    originCorner = new Point(_originCenter.X, _originBounds.Bottom);
                    break;

                case TransformBehavior.ScaleBottomLeft:
                    originCorner = _originBounds.BottomLeft;
                    break;

                default:
                    // Non-handle behaviors return here, leaving the handle fields unset for this
                    // gesture.
                    return;
            }
            _cornerVector = (originCorner - _originCenter).Rotate(-_originAngle);
            _originCorner = _originCenter + _cornerVector;
            _offsetToCorner = default(Vector);
        }

        protected override void OnDelta(Vector userOffset, object[] args)
        {
            // Uniform scaling applies only to corner handles.
            _uniformScale = IsCornerScale && (_originUniformScale || WithShift);
            var scaledOffset = UniformScale(userOffset + _offsetToCorner);

            Rect newBounds;
            var overflowOffset = default(Vector);
            AlignResult alignResult = null;
            // Alt skips snapping and scales from the raw offset.
            if (WithAlt)
            {
                newBounds = Scale(scaledOffset);
                if (!_altPressed)
                {
                    Aligner.Clear();
                    _altPressed = true;
                }
            }
            else
            {
                _altPressed = false;

                alignResult = AlignScale(scaledOffset);
                overflowOffset = UniformAlignedScale(alignResult, userOffset + _offsetToCorner, scaledOffset);
                newBounds = Scale(overflowOffset);
            }

            // Ctrl makes the box grow symmetrically about the start center.
            if (WithCtrl)
                newBounds = ScaleForFullDirection(newBounds);

            // Only a snapping pass draws guides. The box is passed through Rotate(_originAngle)
            // for the aligner, with the handle point at its moved position.
            if (alignResult != null)
            {
                var notRotatedBounds = newBounds.Rotate(_originAngle);
                //可能由于界面地方误差导致绘制对齐线的位置不对，所以用两个end point参数画线。目前已知的是高级投影模式下
                if (Abs(_originAngle % 90) > 0.1)
                    Aligner.Draw(notRotatedBounds, _originCorner + overflowOffset);//绘制前传入旋转角度为零角度control的bounds参数，canvas中的元素需要知道依次旋转回当前自身角度时的bounds参数才能画线
                else
                    Aligner.Draw(notRotatedBounds, _originCorner + overflowOffset, true);//传入offset参数，所以在画线函数内部做了特殊处理
            }

            DesiredBounds = newBounds;
        }

        protected override void OnCompleted()
        {
            Aligner?.Clear();
        }

        /* ---------------------------------------------- Private Methods */

        private Vector UniformScale(Vector offset)
        {
            // Keeps the width:height ratio by enlarging whichever dimension lags. Example: start
            // 100x50 (ratio 2) dragged to 120x50 gives candidates 100x50 and 120x60; the wider
            // 120x60 wins, so a bottom-right offset becomes (20,10) before being turned back. The
            // comparison works in the box's axes, so the offset is rotated in first.
            if (!_uniformScale)
                return offset;
            var rotatedOffset = ToRotatedOffset(offset);
            var expandedBounds = ExpandBounds(rotatedOffset);
            var ratio = _originBounds.Width / _originBounds.Height;

            var flippedWidth = expandedBounds.Height * ratio;
            var flippedHeight = expandedBounds.Width / ratio;
            var fixedSize = flippedWidth > expandedBounds.Width
                ? new Size(flippedWidth, expandedBounds.Height)
                : new Size(expandedBounds.Width, flippedHeight);

            Vector fixedOffset;
            switch (Behavior)
            {
                case TransformBehavior.ScaleTopLeft:
                    // Left and top handles move opposite to growth, hence the reversed
                    // subtraction.
                    fixedOffset = new Vector(_originBounds.Width - fixedSize.Width, _originBounds.Height - fixedSize.Height);
                    break;
                case TransformBehavior.ScaleTopRight:
                    fixedOffset = new Vector(fixedSize.Width - _originBounds.Width, _originBounds.Height - fixedSize.Height);
                    break;
                case TransformBehavior.ScaleBottomRight:
                    fixedOffset = new Vector(fixedSize.Width - _originBounds.Width, fixedSize.Height - _originBounds.Height);
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    fixedOffset = new Vector(_originBounds.Width - fixedSize.Width, fixedSize.Height - _originBounds.Height);
                    break;
                default:
                    return offset;
            }

            return ToPlainOffset(fixedOffset);
        }

        private AlignResult AlignScale(Vector offset)
        {
            var newCorner = _originCorner + offset;
            // For a selection whose angle is not within 0.1 of a multiple of 90, dragged by an
            // edge handle, the aligner is not consulted. A result built from parameterless
            // SingleAlignResult instances is returned instead.
            if (Abs(_originAngle % 90) > 0.1 && !IsCornerScale)
                return new AlignResult(new SingleAlignResult(), new SingleAlignResult());

            // Scale(offset) gives the candidate box; Rotate(_originAngle) converts it for the
            // aligner together with the new handle point.
            var alignResult = Aligner.Align(Scale(offset).Rotate(_originAngle), newCorner);

            return alignResult;
        }

        private Vector UniformAlignedScale(AlignResult result, Vector originOffset, Vector uniformOffset)
        {
            // Without uniform scaling, the snap offset, when there is one, is simply added.
            if (!_uniformScale && !result.IsAligned)
                return uniformOffset;
            if (!_uniformScale && result.IsAligned)
                return uniformOffset + result.Offset;
            // 以下, uniform Scale

            if ((result.Horizontal.IsAligned && !result.Vertical.IsAligned) || (result.Horizontal.IsAligned && result.Vertical.IsAligned &&
                                                              Abs(result.Horizontal.Offset) <= Abs(result.Vertical.Offset)))
            {
                // The horizontal snap wins when only it aligned, or when its offset is not larger
                // than the vertical one. The height then follows the handle's X:Y ratio so the
                // corner stays on its diagonal: _cornerVector (50,25) and a new X offset of 10
                // give a Y offset of 5. If both components end up more than AlignThreshold from
                // the raw drag, the snap is dropped.
                var newWidthOffset = uniformOffset.X + result.Horizontal.Offset; // used for Scale,x
                var newHeightOffset = newWidthOffset * _cornerVector.Y / _cornerVector.X; // calc by proportion, y

                if (Abs(newWidthOffset - originOffset.X) > Aligner.AlignThreshold &&
                    Abs(newHeightOffset - originOffset.Y) > Aligner.AlignThreshold)
                    return uniformOffset;
                return new Vector(newWidthOffset, newHeightOffset);
            }

            if ((!result.Horizontal.IsAligned && result.Vertical.IsAligned) || (result.Horizontal.IsAligned && result.Vertical.IsAligned &&
                                                              Abs(result.Vertical.Offset) <= Abs(result.Horizontal.Offset)))
            {
                // Mirror case for a vertical snap; with equal offsets the horizontal branch above
                // has already returned.
                var newHeightOffset = uniformOffset.Y + result.Vertical.Offset; // used for Scale,y
                var newWidthOffset = newHeightOffset * _cornerVector.X / _cornerVector.Y; // calc by proportion, x

                if (Abs(newWidthOffset - originOffset.X) > Aligner.AlignThreshold &&
                    Abs(newHeightOffset - originOffset.Y) > Aligner.AlignThreshold)
                    return uniformOffset;
                return new Vector(newWidthOffset, newHeightOffset);
            }

            // No axis aligned, so the ratio-corrected offset is kept.
            return uniformOffset;
        }

        private Rect Scale(Vector offset)
        {
            // Turns the offset into the box's axes and resizes the start box there. It then
            // rotates the resized box's center about the start center by the negative start angle
            // and rebuilds a box of the new size around it. Rotation itself is not changed here.
            var dx = offset.X;
            var dy = offset.Y;

            // rotate as xy-coordinates
            var rx = dx * _cos + dy * _sin;
            var ry = -dx * _sin + dy * _cos;

            var expandedBounds = ExpandBounds(new Vector(rx, ry));
            var newCenter = (expandedBounds.Center() - _originCenter).Rotate(-_originAngle) + _originCenter;
            return new Rect(newCenter.X - expandedBounds.Width / 2, newCenter.Y - expandedBounds.Height / 2,
                expandedBounds.Width, expandedBounds.Height);
        }

        private Rect ScaleForFullDirection(Rect newBounds)
        {
            // Takes the new center back into the box's axes. If the dragged box does not reach
            // past the start center on the right or bottom, it is returned as is.
            var localCenter = _originCenter + (newBounds.Center() - _originCenter).Rotate(_originAngle);
            var localBounds = new Rect(localCenter.X - newBounds.Width / 2, localCenter.Y - newBounds.Height / 2, newBounds.Width, newBounds.Height);
            if (localBounds.Right <= _originCenter.X || localBounds.Bottom <= _originCenter.Y)
                return newBounds;
            newBounds = localBounds;

            // The dragged sides' distance from the start center is doubled, so the box grows
            // equally on both sides. Example: center (50,50) and a bottom-right drag to right 80,
            // bottom 90 give 60 by 80 centered at (50,50). Since the result is centered on the
            // rotation pivot, no rotation back is needed.
            var outWidth = newBounds.Width;
            var outHeight = newBounds.Height;
            switch (Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    outWidth = Abs(newBounds.Left - _originCenter.X) * 2;
                    break;
                case TransformBehavior.ScaleTopCenter:
                    outHeight = Abs(newBounds.Top - _originCenter.Y) * 2;
                    break;
                case TransformBehavior.ScaleRightCenter:
                    outWidth = Abs(newBounds.Right - _originCenter.X) * 2;
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    outHeight = Abs(newBounds.Bottom - _originCenter.Y) * 2;
                    break;
                case TransformBehavior.ScaleTopLeft:
                    outWidth = Abs(newBounds.Left - _originCenter.X) * 2;
                    outHeight = Abs(newBounds.Top - _originCenter.Y) * 2;
                    break;
                case TransformBehavior.ScaleTopRight:
                    outWidth = Abs(newBounds.Right - _originCenter.X) * 2;
                    outHeight = Abs(newBounds.Top - _originCenter.Y) * 2;
                    break;
                case TransformBehavior.ScaleBottomRight:
                    outWidth = Abs(newBounds.Right - _originCenter.X) * 2;
                    outHeight = Abs(newBounds.Bottom - _originCenter.Y) * 2;
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    outWidth = Abs(newBounds.Left - _originCenter.X) * 2;
                    outHeight = Abs(newBounds.Bottom - _originCenter.Y) * 2;
                    break;
            }

            var outX = _originCenter.X - outWidth / 2;
            var outY = _originCenter.Y - outHeight / 2;
            return new Rect(outX, outY, outWidth, outHeight);
        }

        private Rect ExpandBounds(Vector offset)
        {
            Rect newBounds;
            switch (Behavior)
            {
                case TransformBehavior.ScaleLeftCenter:
                    // Clamps each offset so the box never falls below BoxMinSize. For a left or
                    // top handle the new size is the start size minus the offset; for a right or
                    // bottom handle it is the start size plus the offset. Example: width 100 with
                    // a left handle offset of 120 is clamped to 98, leaving width 2.
                    if (_originBounds.Width - offset.X < BoxMinSize.Width)
                        offset.X = _originBounds.Width - BoxMinSize.Width;
                    newBounds = _originBounds.Expand(-offset.X, 0, 0, 0);
                    break;
                case TransformBehavior.ScaleTopLeft:
                    if (_originBounds.Width - offset.X < BoxMinSize.Width)
                        offset.X = _originBounds.Width - BoxMinSize.Width;
                    if (_originBounds.Height - offset.Y < BoxMinSize.Height)
                        offset.Y = _originBounds.Height - BoxMinSize.Height;
                    newBounds = _originBounds.Expand(-offset.X, -offset.Y, 0, 0);
                    break;
                case TransformBehavior.ScaleTopCenter:
                    if (_originBounds.Height - offset.Y < BoxMinSize.Height)
                        offset.Y = _originBounds.Height - BoxMinSize.Height;
                    newBounds = _originBounds.Expand(0, -offset.Y, 0, 0);
                    break;
                case TransformBehavior.ScaleTopRight:
                    if (_originBounds.Width + offset.X < BoxMinSize.Width)
                        offset.X = BoxMinSize.Width - _originBounds.Width;
                    if (_originBounds.Height - offset.Y < BoxMinSize.Height)
                        offset.Y = _originBounds.Height - BoxMinSize.Height;
                    newBounds = _originBounds.Expand(0, -offset.Y, offset.X, 0);
                    break;
                case TransformBehavior.ScaleRightCenter:
                    if (_originBounds.Width + offset.X < BoxMinSize.Width)
                        offset.X = BoxMinSize.Width - _originBounds.Width;
                    newBounds = _originBounds.Expand(0, 0, offset.X, 0);
                    break;
                case TransformBehavior.ScaleBottomRight:
                    if (_originBounds.Width + offset.X < BoxMinSize.Width)
                        offset.X = BoxMinSize.Width - _originBounds.Width;
                    if (_originBounds.Height + offset.Y < BoxMinSize.Height)
                        offset.Y = BoxMinSize.Height - _originBounds.Height;
                    newBounds = _originBounds.Expand(0, 0, offset.X, offset.Y);
                    break;
                case TransformBehavior.ScaleBottomCenter:
                    if (_originBounds.Height + offset.Y < BoxMinSize.Height)
                        offset.Y = BoxMinSize.Height - _originBounds.Height;
                    newBounds = _originBounds.Expand(0, 0, 0, offset.Y);
                    break;
                case TransformBehavior.ScaleBottomLeft:
                    if (_originBounds.Width - offset.X < BoxMinSize.Width)
                        offset.X = _originBounds.Width - BoxMinSize.Width;
                    if (_originBounds.Height + offset.Y < BoxMinSize.Height)
                        offset.Y = BoxMinSize.Height - _originBounds.Height;
                    newBounds = _originBounds.Expand(-offset.X, 0, 0, offset.Y);
                    break;
                default:
                    // Other behaviors return the start box unchanged.
                    return _originBounds;
            }
            return newBounds;
        }

        private bool IsCornerScale =>
            Behavior == TransformBehavior.ScaleTopLeft ||
            Behavior == TransformBehavior.ScaleTopRight ||
            Behavior == TransformBehavior.ScaleBottomRight ||
            Behavior == TransformBehavior.ScaleBottomLeft;

        /// <summary>
        /// Rotates an offset into the box's axes by the start angle; ToPlainOffset applies the
        /// inverse rotation, so the two round-trip.
        /// </summary>
        private Vector ToRotatedOffset(Vector offset)
            => new Vector(offset.X * _cos + offset.Y * _sin, -offset.X * _sin + offset.Y * _cos);

        private Vector ToPlainOffset(Vector offset)
            => new Vector(offset.X * _cos - offset.Y * _sin, offset.X * _sin + offset.Y * _cos);
    }
}
