/*
 * Converts between WPF screen coordinates and slide coordinates using a BoardState, whose
 * PantographRatio acts as a scale and whose Translation acts as an offset. Positions (points, rect
 * origins) subtract the offset and then divide by the ratio; the To… methods reverse this by
 * multiplying and then adding. Displacements (vectors, sizes, rect extents) are only scaled. The
 * StreamGeometryContext and Matrix helpers cast slide values straight to WPF types with no board
 * scaling, so geometry built through them stays in slide units.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint
{
    public static class CoordExtensions
    {
        public static StylusPoint ToStylusPoint(this SlidePoint point)
        {
            return new StylusPoint(point.X, point.Y);
        }

        public static StylusPoint ToStylusPoint(this Point point)
        {
            return new StylusPoint(point.X, point.Y);
        }

        /// <summary>
        /// With ratio 2 and Translation (10, 20), screen (30, 40) gives slide ((30-10)/2,
        /// (40-20)/2) = (10, 10), and ToPoint maps it back to 10*2+10 = 30, 10*2+20 = 40. A ratio
        /// of zero yields infinite or NaN coordinates.
        /// </summary>
        public static SlidePoint ToSlidePoint(this Point point, BoardState state)
        {
            var ratio = state.PantographRatio;
            var offset = state.Translation;

            return new SlidePoint((point.X - offset.X) / ratio, (point.Y - offset.Y) / ratio);
        }

        public static Point ToPoint(this SlidePoint point, BoardState state)
        {
            var ratio = state.PantographRatio;
            var offset = state.Translation;

            return new Point(point.X * ratio + offset.X, point.Y * ratio + offset.Y);
        }

        /// <summary>
        /// Vectors are differences between points, so the offset cancels out and only the ratio
        /// applies.
        /// </summary>
        public static SlideVector ToSlideVector(this Vector vector, BoardState state)
        {
             var ratio = state.PantographRatio;

             return new SlideVector(vector.X / ratio, vector.Y / ratio);
        }

        public static Vector ToVector(this SlideVector vector, BoardState state)
        {
            var ratio = state.PantographRatio;

            return new Vector(vector.X * ratio, vector.Y * ratio);
        }

        /// <summary>
        /// The SlideSize constructor throws on negative dimensions, so a negative ratio or an input
        /// of Size.Empty (negative infinity) makes this throw.
        /// </summary>
        public static SlideSize ToSlideSize(this Size point, BoardState state)
        {
            var ratio = state.PantographRatio;

            return new SlideSize(point.Width / ratio, point.Height / ratio);
        }

        public static Size ToSize(this SlideSize point, BoardState state)
        {
            var ratio = state.PantographRatio;

            return new Size(point.Width * ratio, point.Height * ratio);
        }

        /// <summary>
        /// Only the origin is shifted by Translation; the width and height are just divided by the
        /// ratio.
        /// </summary>
        public static SlideRect ToSlideRect(this Rect rect, BoardState state)
        {
            var ratio = state.PantographRatio;
            var offset = state.Translation;

            return new SlideRect((rect.X - offset.X) / ratio, (rect.Y - offset.Y) / ratio, rect.Width / ratio, rect.Height / ratio);
        }

        public static Rect ToRect(this SlideRect rect, BoardState state)
        {
            var ratio = state.PantographRatio;
            var offset = state.Translation;

            return new Rect(rect.X * ratio + offset.X, rect.Y * ratio + offset.Y, rect.Width * ratio, rect.Height * ratio);
        }

        /// <summary>
        /// Center is a position and loses the offset, while Translation is a displacement and is
        /// only scaled. Scale and Rotation are copied unchanged because they have no length units.
        /// </summary>
        public static TransformDelta ToSlideDelta(this TransformDelta delta, BoardState state)
        {
            return new TransformDelta()
            {
                Center = (Point)delta.Center.ToSlidePoint(state),
                Scale = delta.Scale,
                Rotation = delta.Rotation,
                Translation = (Vector)delta.Translation.ToSlideVector(state),
                TransformOperation = delta.TransformOperation
            };
        }

        #region Extend
        /// <summary>
        /// These overloads pass slide values to the context as-is and apply no BoardState.
        /// </summary>
        public static void BeginFigure(this StreamGeometryContext context, SlidePoint startPoint, bool isFilled, bool isClosed)
        {
            context.BeginFigure((Point)startPoint, isFilled, isClosed);
        }

        public static void LineTo(this StreamGeometryContext context, SlidePoint point, bool isStroked, bool isSmoothJoin)
        {
            context.LineTo((Point)point, isStroked, isSmoothJoin);
        }

        public static void ArcTo(this StreamGeometryContext context, SlidePoint startPoint, SlideSize size, double rotationAngle, bool isLargeArc, SweepDirection sweepDirection, bool isStroked, bool isSmoothJoin)
        {
            context.ArcTo((Point)startPoint, (Size)size, rotationAngle, isLargeArc, sweepDirection, isStroked, isSmoothJoin);
        }

        public static void PolyLineTo(this StreamGeometryContext context, IList<SlidePoint> points, bool isStroked, bool isSmoothJoin)
        {
            // The points are copied into a new List of Point before the call.
            context.PolyLineTo(points.Select(x => (Point)x).ToList(), isStroked, isSmoothJoin);
        }

        /// <summary>
        /// The matrix is applied directly in slide space.
        /// </summary>
        public static SlidePoint Transform(this Matrix matrix, SlidePoint point)
        {
            return (SlidePoint)matrix.Transform((Point)point);
        }
        #endregion
    }

}
