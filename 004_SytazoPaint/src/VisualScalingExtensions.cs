/*
 * Computes how much one unit of a visual's coordinate space measures in device pixels along X and
 * Y. It combines the transform up to the topmost ancestor with the composition target's device
 * transform, removes any rotation, and measures the bounding box of a transformed unit square.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint
{
    public static class VisualScalingExtensions
    {
        /// <summary>
        /// 获取所提供的 Visual 的渲染尺寸到设备映射比率
        /// </summary>
        public static Size GetScalingRatioToDevice(this Visual visual)
        {
            var visualRoot = VisualRoot(visual);

            // The cast requires the transform to the root to be a MatrixTransform.
            var matrix = ((MatrixTransform)visual.TransformToAncestor(visualRoot)).Value;

            // When the visual has no PresentationSource, the device transform is skipped and the
            // result is in root units.
            var target = PresentationSource.FromVisual(visual)?.CompositionTarget;

            if (target != null)
            {
                matrix.Append(target.TransformToDevice);
            }

            var vx = new Vector(1, 0);
            var vr = matrix.Transform(vx);

            var angle = Vector.AngleBetween(vx, vr);
            // Undoing the angle that the X axis was turned through keeps the bounding box from
            // growing with rotation. For example, scale 2 with a 45-degree turn gives about 2.83 x
            // 2.83 without this step and 2 x 2 with it.
            matrix.Rotate(-angle);

            var bounds = new Rect(new Size(1, 1));

            bounds.Transform(matrix);

            return bounds.Size;
        }

        /// <summary>
        /// 获取 Visual 顶级容器
        /// </summary>
        private static Visual VisualRoot(Visual visual)
        {
            var root = visual;
            // Walks every parent up to the top. Non-Visual parents such as Visual3D are passed
            // through, and a visual without a parent is its own root.
            for (var visualAncestor = VisualTreeHelper.GetParent(visual); visualAncestor != null; visualAncestor = VisualTreeHelper.GetParent(visualAncestor))
            {
                if (visualAncestor is Visual)
                {
                    root = visualAncestor as Visual;
                }
            }
            return root;
        }
    }
}
