/*
 * Snaps a point, or a single line, to the nearest reference line of an ElementAlignments that lies
 * within a tolerance. AlignPoint checks horizontal lines against Y and vertical lines against X
 * separately, so a point can snap on one axis, both or neither. AlignLines searches only the list
 * with the target's orientation and reports the signed gap. Both get the tolerance by dividing
 * AlignmentThreshold by PantographRatio, and both pass candidates through Matches, which decides
 * which line kinds a requested kind may snap to.
 */
using System;
using Sytazo.Algorithm;
using Sytazo.Windows.Annotations;

namespace Sytazo.Paint
{
    public static class AlignmentExtensions
    {
        /// <exception cref="NullReferenceException"><paramref name="alignments"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="state"/> is null.</exception>
        [Pure]
        public static SlidePoint AlignPoint([NotNull] this ElementAlignments alignments, SlidePoint point, [NotNull] BoardState state, AlignmentLineType type = AlignmentLineType.Default)
        {
            if (alignments == null)
                throw new NullReferenceException("alignments");
            if (state == null)
                throw new ArgumentNullException("state");

            // 根据对齐线的不同种类和容差判断是否需要对齐
            var threshold = state.AlignmentThreshold / state.PantographRatio / 1;

            // 设置容差
            double horizontalThreshold = threshold, verticalThreshold = threshold;
            double x = point.X, y = point.Y;

            foreach (var horizontalLine in alignments.HorizontalLineArray)
            {
                var distance = Math.Abs(horizontalLine.Position - point.Y);
                if (distance >= horizontalThreshold) continue;
                // A line of a non-matching kind leaves the bound unchanged, so it cannot block a
                // farther line that does match.
                if (!type.Matches(horizontalLine.Type)) continue;
                horizontalThreshold = distance;
                y = horizontalLine.Position;
            }

            foreach (var verticalLine in alignments.VerticalLineArray)
            {
                var distance = Math.Abs(verticalLine.Position - point.X);
                if (distance >= verticalThreshold) continue;
                if (!type.Matches(verticalLine.Type)) continue;
                verticalThreshold = distance;
                x = verticalLine.Position;
            }

            return new SlidePoint(x, y);
        }

        /// <exception cref="NullReferenceException"><paramref name="alignments"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="targetLine"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="state"/> is null.</exception>
        [Pure]
        public static AlignmentResult AlignLines([NotNull] this ElementAlignments alignments, [NotNull] AlignmentLine targetLine, [NotNull] BoardState state)
        {
            if (alignments == null)
                throw new NullReferenceException("alignments");
            if (targetLine == null)
                throw new ArgumentNullException("targetLine");
            if (state == null)
                throw new ArgumentNullException("state");

            // 找出最靠近目标的参考线
            var threshold = state.AlignmentThreshold / state.PantographRatio;
            double factor = 0;
            AlignmentLine result = null;
            // A target made with the four-argument AlignmentLine constructor, and never passed
            // through ElementAlignments, keeps Orientation's default, Horizontal.
            var lines = targetLine.Orientation == System.Windows.Controls.Orientation.Horizontal ?
                alignments.HorizontalLineArray : alignments.VerticalLineArray;

            foreach (var line in lines)
            {
                var distance = Math.Abs(line.Position - targetLine.Position);
                if (!(distance < threshold) || !targetLine.Type.Matches(line.Type)) continue;
                threshold = distance;
                // The offset is signed and runs from the target to the line: a target at 50 and a
                // line at 53 give 3. If no line is in range, the result has a null line and an
                // offset of 0.
                factor = line.Position - targetLine.Position;
                result = line;
            }

            return new AlignmentResult(result, factor);
        }

        /// <exception cref="ArgumentException">The <paramref name="left"/> cannot be any other <see cref="AlignmentLineType"/> value besides defined values.</exception>
        private static bool Matches(this AlignmentLineType left, AlignmentLineType right)
        {
            // left is the requested kind and right is the candidate's kind. A candidate typed
            // Default, which the builder makes when unlike kinds merge, matches every request. A
            // Center request accepts Center, Grid and GridCenter but not Boundary or GridBoundary.
            if (right == AlignmentLineType.Default)
                return true;
            switch (left)
            {
                case AlignmentLineType.Default:
                    return true;
                case AlignmentLineType.Boundary:
                    return right == AlignmentLineType.Boundary || right == AlignmentLineType.Grid || right == AlignmentLineType.GridBoundary;
                case AlignmentLineType.Center:
                    return right == AlignmentLineType.Center || right == AlignmentLineType.Grid || right == AlignmentLineType.GridCenter;
                case AlignmentLineType.Grid:
                    return right == AlignmentLineType.Grid || right == AlignmentLineType.GridBoundary || right == AlignmentLineType.GridCenter;
                case AlignmentLineType.GridBoundary:
                    return right == AlignmentLineType.GridBoundary;
                case AlignmentLineType.GridCenter:
                    return right == AlignmentLineType.GridCenter;
                // Reached only for an undefined left value when right is not Default.
                default:
                    throw new ArgumentException("AlignmentLineType cannot be any other value.");
            }
        }

    }
}
