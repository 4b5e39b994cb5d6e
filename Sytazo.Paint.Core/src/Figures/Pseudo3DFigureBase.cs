/*
 * Draws a flat picture of a solid from axis vectors kept in V. Subclasses describe the solid
 * outline in unit-sized coordinates and may add dashed hidden edges. This base sizes and places
 * both through one shared matrix. Dragging scales the untransformed outline so its bounds span the
 * drag, Transform appends further matrices, and rendering draws the dashed geometry with a dash
 * pen over the base rendering. Serialization stores the background color, the matrix and V, with
 * V's entries passed through the nested vector-data class under "v"-prefixed keys.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Serialization;
using Sytazo.Windows.Storage;

namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 伪三维几何体的基类
    /// </summary>
    /// <remarks>它的绘制场景可以理解成平面直角坐标系中的绘制(需要注意的是三个轴之间的角度, 他们之间的夹角可以理解只有090度, 240度, 300度三种情况)</remarks>
    public abstract class Pseudo3DFigureBase : FigureBase, IBackgroundColor
    {
        /// <summary>
        /// Reused for every dashed redraw. Its transform is always set together with the solid
        /// geometry's, so both parts stay aligned.
        /// </summary>
        private readonly StreamGeometry _dashedGeometry = new StreamGeometry
        {
            Transform = new MatrixTransform()
        };

        /// <summary>
        /// Built lazily from V by the SolidGeometry property. After that, only its Transform is
        /// replaced.
        /// </summary>
        private Geometry _solidGeometry;

        /// <summary>
        /// Subclass constructors fill keys 1 to 3, and deserialization replaces the whole
        /// dictionary.
        /// </summary>
        private Dictionary<int, Vector> _vectors = new Dictionary<int, Vector>();

        /// <summary>
        /// 在上下文中描述三维几何体中由实线绘制的部分
        /// </summary>
        protected abstract void DrawSolidGeometry(StreamGeometryContext context);

        /// <summary>
        /// 获取轴向量数据字典
        /// </summary>
        /// <remarks>整个图形的绘制由着三个轴向量(三维几何图形的尺寸等数据同样包括坐标轴偏移向量及缩放)
        /// 需要补充注释说明下, 是这样计算的, 图形的绘制包括相同尺寸的实线轮廓外加必要的虚线结构（可参考二面角）
        /// 三个向量并不需要绘制出来, 他们只是提供构造图形轮廓的绘制依据(二面角和圆柱除外, 他们除了提供绘制依据, 本省也是绘制的一部分)
        /// 虚线绘制各不相同, 它的构成由子类全权决定其数据(绘制虚线, 三个向量绘制虚线的情况下需要用到的额外向量, 由子类提供)
        /// </remarks>
        protected Dictionary<int, Vector> V
        {
            get { return _vectors; }
        }

        #region 拖拽绘制处理

        /// <summary>
        /// 拖拽绘制
        /// </summary>
        /// <param name="startPoint">起始点</param>
        /// <param name="endPoint">结束点</param>
        protected override void OnDraggingDrawing(SlidePoint startPoint, SlidePoint endPoint)
        {
            // 暂时只允许自由变换

            // 三个几何体都是从原点开始的
            var rect = GetOriginalGeometry().Bounds;
            var width = rect.Width;
            var height = rect.Height;

            // The drag vector becomes the target size of the outline's bounds, keeping its sign so
            // upward or leftward drags mirror the shape.
            var vector = endPoint - startPoint;
            var x = vector.X;
            var y = vector.Y;

            // Each component is pushed to at least 1 in magnitude, so neither scale factor can
            // become zero.
            MakeAbsBiggerThan(1, ref x);
            MakeAbsBiggerThan(1, ref y);

            var xScale = x / width;

            var yScale = y / height;

            // Translating first and then scaling about the start point maps each outline point p
            // to start + p·scale. For a cube (bounds 1.4 by 1.2), dragging from (100, 100) to
            // (240, 220) gives scale (100, 100) and maps (1.4, 1.2) onto (240, 220).
            Matrix newMatrix = new Matrix();
            newMatrix.Translate(startPoint.X, startPoint.Y);
            newMatrix.ScaleAt(xScale, yScale, startPoint.X, startPoint.Y);
            SetTransformMatrix(newMatrix);
        }

        #endregion

        /// <summary>
        /// Keeps the sign and raises the magnitude to at least min. For example, 0 becomes min, 0.3
        /// becomes 1, -0.3 becomes -1, and 5 stays 5.
        /// </summary>
        private static void MakeAbsBiggerThan(double min, ref double d)
        {
            if (d >= 0)
                d = d < min ? min : d;
            else
                d = d > -min ? -min : d;
        }

        /// <summary>
        /// 序列化此图形
        /// </summary>
        public override SaveInfo GetObjectData()
        {
            var info = base.GetObjectData();
            info.SetBackgroundColor(BackgroundColor);
            // The matrix is read from the solid geometry, which holds the same matrix as the
            // dashed one.
            info.SetMatrix("Transform", GetTransformMatrix());
            // V goes into a nested package under "Data" with one entry per key.
            info.AddPackage("Data", new FigureVectorData() { Dictionary = _vectors }.GetObjectData());
            return info;
        }

        /// <summary>
        /// 反序列化此图形
        /// </summary>
        public override void SetObjectData(SaveInfo info)
        {
            base.SetObjectData(info);
            // The background defaults to transparent, and the matrix defaults to identity.
            BackgroundColor = info.GetBackgroundColor(Colors.Transparent);
            var matrix = info.GetMatrix("Transform", Matrix.Identity);
            SetTransformMatrix(matrix);
            var vectorData = new FigureVectorData();
            vectorData.SetObjectData(info.GetPackage("Data"));
            // The deserialized dictionary replaces V entirely, including the keys the constructor
            // set.
            _vectors = vectorData.Dictionary;
        }

        /// <summary>
        /// Hit points follow the solid outline only; dashed edges are not included.
        /// </summary>
        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            return
                PointInterpolation.GetInterpolatedPoints(SolidGeometry, 2);
        }

        /// <summary>
        /// Built once from V on first access and then cached. Sizing and moving change only its
        /// Transform.
        /// </summary>
        private Geometry SolidGeometry
        {
            get { return _solidGeometry ?? (_solidGeometry = GetOriginalGeometry()); }
        }

        /// <summary>
        /// Append applies deltaMatrix after the current matrix, so repeated calls compose in call
        /// order.
        /// </summary>
        public override void Transform(Matrix deltaMatrix)
        {
            var matrix = SolidGeometry.Transform.Value;
            matrix.Append(deltaMatrix);
            SetTransformMatrix(matrix);
        }

        #region IBackgroundColor

        public Color BackgroundColor
        {
            // Assumes Fill holds a SolidColorBrush. The setter always stores one, and
            // deserialization goes through the setter.
            get { return ((SolidColorBrush)Fill).Color; }
            set { Fill = new SolidColorBrush(value); }
        }

        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The dashed overlay uses the foreground color and stroke width, is drawn with no
            // fill, and is drawn after the base rendering.
            var dashedPen = new Pen
            {
                Brush = new SolidColorBrush(ForegroundColor),
                Thickness = Thickness,
                DashStyle = DashStyles.Dash
            };
            drawingContext.DrawGeometry(null, dashedPen, DashedGeometry);
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return SolidGeometry;
            }
        }

        #region 几何体相关操作

        /// <summary>
        /// 虚线几何体属性
        /// </summary>
        protected Pen DashedPen { get; set; }

        /// <summary>
        /// Each call builds a new outline with its own identity transform. Dragging uses one just
        /// to measure the untransformed bounds.
        /// </summary>
        protected Geometry GetOriginalGeometry()
        {
            var originalGeometry = new StreamGeometry
            {
                FillRule = FillRule.Nonzero,
                Transform = new MatrixTransform()
            };

            // The context must be closed, here by using, before the geometry can be read.
            using (var context = originalGeometry.Open())
            {
                DrawSolidGeometry(context);
            }

            return originalGeometry;
        }

        /// <summary>
        /// Giving both geometries the same matrix keeps the dashed edges on top of the solid
        /// outline.
        /// </summary>
        protected void SetTransformMatrix(Matrix matrix)
        {
            SolidGeometry.Transform = new MatrixTransform(matrix);
            _dashedGeometry.Transform = new MatrixTransform(matrix);
        }

        /// <summary>
        /// The cast holds because every Transform assigned in this class is a MatrixTransform.
        /// </summary>
        protected Matrix GetTransformMatrix()
        {
            return ((MatrixTransform)SolidGeometry.Transform).Matrix;
        }

        protected virtual void DrawDashedGeometry(StreamGeometryContext context)
        { }

        /// <summary>
        /// Each access redraws the dashed edges from the current V into the same instance, whose
        /// Transform SetTransformMatrix keeps in step with the solid one.
        /// </summary>
        protected Geometry DashedGeometry
        {
            get
            {
                using (var context = _dashedGeometry.Open())
                {
                    DrawDashedGeometry(context);
                }
                return _dashedGeometry;
            }
        }
        #endregion
    }

    /// <summary>
    /// 抽取在图形之间操作的公共数据（三个系数和图形偏移量）
    /// </summary>
    class FigureVectorData : ISavable
    {

        /// <summary>
        /// 获取或设置<see cref="Figures.Pseudo3DFigureBase.V"/>实例
        /// </summary>
        public Dictionary<int, Vector> Dictionary { get; set; }

        /// <summary>
        /// Keys are "v" plus the integer in invariant culture, so entry 3 is stored as "v3".
        /// SetObjectData strips exactly one character, so the prefix must stay one character long.
        /// </summary>
        private const string KeyPrefix = "v";

        #region ISavable
        public SaveInfo GetObjectData()
        {
            var info = SaveInfoFactory.New(this);
            // A null dictionary produces a package with no vector entries.
            if (Dictionary != null)
                foreach (var item in Dictionary)
                {
                    info.SetVector(KeyPrefix + item.Key.ToString(System.Globalization.CultureInfo.InvariantCulture), item.Value);
                }
            return info;
        }

        public void SetObjectData(SaveInfo info)
        {
            Dictionary = new Dictionary<int, Vector>();
            foreach (var item in info.DataCollection)
            {
                // Every entry in DataCollection is read as a vector. Its key minus the first
                // character must parse as an int and its value as a Vector, or the parse throws.
                // Two keys that strip to the same number make Add throw.
                var key = int.Parse(item.Key.Substring(1));
                var value = Vector.Parse(item.Value);
                Dictionary.Add(key, value);
            }
        }

        #endregion
    }
}
