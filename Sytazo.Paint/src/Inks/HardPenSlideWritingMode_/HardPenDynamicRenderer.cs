/*
 * A dynamic renderer that, when isInkInBoard is true, passes each down, move and up batch of
 * points through CollectPoints before the base renderer handles it. CollectPoints rewrites the
 * points in place, first by TransformFromBoard and then by its inverse. The matrix is set from
 * outside by HardPenWritingMode2.
 */
using Sytazo.Paint.Settings;
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HardPenSlideWritingMode_
{
    /// <summary>
    /// 方便对笔迹的变换
    /// </summary>
    
    [Obsolete("这个类还没实现完成，暂时放在这里")]
    public class HardPenDynamicRenderer : DynamicRenderer
    {
        /// <summary>
        /// Fixed at construction and controls whether points are rewritten.
        /// </summary>
        private readonly bool _isInkInBoard;

        public HardPenDynamicRenderer(InkCanvas inkCanvas, bool isInkInBoard)
            : base(inkCanvas)
        {
            _isInkInBoard = isInkInBoard;
        }

        public bool IsInkInBoard => _isInkInBoard;

        /// <summary>
        /// Until it is set, this is a default Matrix, which WPF treats as identity.
        /// </summary>
        public Matrix TransformFromBoard
        {
            get => _transformFromBoard;
            set => _transformFromBoard = value;
        }

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }

            base.OnDown(stylusPointCollectionInfo);
        }
        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }

            base.OnMove(stylusPointCollectionInfo);
        }
        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }

            base.OnUp(stylusPointCollectionInfo);
        }

        private void CollectPoints(StylusPointCollection stylusPlugInCollection)
        {
            TransformPoints(stylusPlugInCollection, TransformFromBoard);

            Matrix inverse = TransformFromBoard;
            // Invert throws when the matrix has no inverse, for example a zero scale.
            inverse.Invert();

            TransformPoints(stylusPlugInCollection, inverse);
        }

        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            // Each point is a struct copy, so writing it back through points[i] is what changes
            // the collection.
            for (int i = 0; i < points.Count; i++)
            {
                StylusPoint point = points[i];
                Point local = point.ToPoint();
                local = matrix.Transform(local);
                point.X = local.X;
                point.Y = local.Y;
                points[i] = point;
            }
        }
        private Matrix _transformFromBoard;
        
    }
}
