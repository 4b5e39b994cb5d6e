/*
 * Defines highlighter ink elements that fill a stroke's outline with a brush at reduced opacity
 * (0.3 unless changed), plus the record that saves them. HighlighterInk keeps the source Stroke
 * and draws through a child renderer built each time InnerStroke is set. Its factory shifts a
 * stroke's points so their bounds start at the origin and moves the element by Location instead,
 * clipping to the shifted bounds. GetSaveInfo and SetSaveInfo convert to and from
 * HighlighterInkSaveInfo. HighlighterInk2 draws the outline itself and keeps a separate transform
 * for its clip rectangle, updated from every new element transform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Color = System.Windows.Media.Color;
using Geometry2D = Sytazo.Windows.Mathematics.Geometries.Geometry2D;
using Brush = System.Windows.Media.Brush;
using Geometry = System.Windows.Media.Geometry;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using StylusPoint = System.Windows.Input.StylusPoint;

namespace Sytazo.Paint.Inks.Highlighter
{
    /// <summary>
    /// Highlighter element that renders its stroke outline directly and tracks bounds, rotation and
    /// transform by hand. The stroke geometry and the clip geometry each carry their own
    /// MatrixTransform, and the Transform setter writes both.
    /// </summary>
    [Obsolete("这个类还没完成，现在在克隆移动蒙层橡皮还有坑")]
    [Transform(PermittedTransforms.VerticalCenterScale | PermittedTransforms.HorizontalCenterScale | PermittedTransforms.Translate |
               PermittedTransforms.CanBeRestored | PermittedTransforms.Rotate | PermittedTransforms.EraserClip)]
    internal class HighlighterInk2 : Element, IInk, IEraseSensitive, ITransformedBounds
    {
        private bool m_isCreatedWithStrke;
        private MatrixTransform m_clipGeometryMatrixTransform;
        /// <summary>
        /// Right-hand factor applied to each new Transform before it is written to the clip
        /// transform. It is identity unless the stroke constructor replaces it.
        /// </summary>
        private Matrix m_clipGeometryInvertMatrix = Matrix.Identity;
        /// <summary>
        /// Set by SetErasedClip and drawn only as a filled overlay in OnRender.
        /// </summary>
        private Geometry m_erasedGeometry;
        /// <summary>
        /// Source stroke that GetSaveInfo reads; the constructor and SetSaveInfo set it.
        /// </summary>
        private Stroke m_innerStroke;
        private MatrixTransform m_matrixTransform;


        [UsedImplicitly]
        protected HighlighterInk2()
        {
            Name = "荧光笔";
            IsErasable = true;
        }

        public HighlighterInk2(Stroke stroke) : this()
        {
            m_isCreatedWithStrke = true;

            // Stroke.GetGeometry outlines the stroke using its drawing attributes, so the fill
            // covers the full pen width.
            var clipGeometry = stroke.GetGeometry();
            var highlighterBrush = new SolidColorBrush(stroke.DrawingAttributes.Color);
            m_innerStroke = stroke;
            // A frozen brush is read-only and skips change tracking. CanFreeze guards against
            // brushes that cannot be frozen.
            if (highlighterBrush.CanFreeze)
            {
                highlighterBrush.Freeze();
            }

            Foreground = highlighterBrush;

            m_bounds = clipGeometry.Bounds;
            // Copies the geometry's transform value into a new MatrixTransform, so later changes
            // to MatrixTransform leave clipGeometry untouched.
            var matrixTransform = new MatrixTransform {Matrix = clipGeometry.Transform.Value};
            MatrixTransform = matrixTransform;
            var strokePath = PathGeometry.CreateFromGeometry(clipGeometry);
            Stroke = strokePath;
            // Stroke and MatrixTransform share one object, so the Transform setter moves the drawn
            // outline without rebuilding it.
            Stroke.Transform = MatrixTransform;
            // The clip starts as the rectangle of the stroke bounds and has its own transform,
            // separate from MatrixTransform.
            m_clipGeometry = PathGeometry.CreateFromGeometry(new RectangleGeometry(m_bounds));
            var clipMatrix = new Matrix();
            m_clipGeometryMatrixTransform = new MatrixTransform {Matrix = clipMatrix};
            // Copies clipMatrix element by element, so the clip transform and its right-hand
            // factor start as the same matrix.
            m_clipGeometryInvertMatrix =
                new Matrix(clipMatrix.M11, clipMatrix.M12, clipMatrix.M21,
                    clipMatrix.M22, clipMatrix.OffsetX, clipMatrix.OffsetY);
            m_clipGeometry.Transform = m_clipGeometryMatrixTransform;
        }

        private MatrixTransform ClipGeometryMatrixTransform
        {
            get => this.m_clipGeometryMatrixTransform;
            set => this.m_clipGeometryMatrixTransform = value;
        }

        private Matrix ClipGeometryInvertMatrix
        {
            get => this.m_clipGeometryInvertMatrix;
            set => this.m_clipGeometryInvertMatrix = value;
        }

        private Rect m_bounds;

        /// <inheritdoc />
        public override Rect Bounds
        {
            get => this.m_bounds;
            set => this.UpdateBounds(value);
        }

        /// <inheritdoc />
        public override Point Location
        {
            get => this.m_bounds.Location;
            set => this.UpdateBounds(new Rect(value, this.Size));
        }

        private double m_rotation;

        /// <inheritdoc />
        public override double Rotation
        {
            get => this.m_rotation;
            set
            {
                // UpdateBounds runs before m_rotation is stored because it reads the old rotation
                // to compute the delta. Going from 30 to 45 degrees rotates the element by 15
                // degrees about the centre of its bounds.
                this.UpdateBounds(this.Bounds, value);
                this.m_rotation = value;
            }
        }

        /// <inheritdoc />
        public override Matrix Transform
        {
            get => this.MatrixTransform.Matrix;
            set
            {
                // The first assignment only creates the transform and leaves the clip transform as
                // it is.
                if (this.MatrixTransform == null)
                {
                    this.MatrixTransform = new MatrixTransform(value);
                    return;
                }

                // An equal matrix returns early, so neither transform is rewritten.
                if (Equals(this.MatrixTransform.Matrix, value))
                {
                    return;
                }

                // 对蒙层变换矩阵的处理通过此种方法，橡皮擦裁剪才可以正常工作
                if (ClipGeometryMatrixTransform != null)
                {
                    // With WPF row-vector matrices, value * factor applies value first and then
                    // the factor.
                    ClipGeometryMatrixTransform.Matrix = value * ClipGeometryInvertMatrix;
                }

                MatrixTransform.Matrix = value;
            }
        }

        /// <inheritdoc />
        protected override Size Size
        {
            get => this.m_bounds.Size;
            set => this.UpdateBounds(new Rect(this.Location, value));
        }

        /// <summary>
        /// Moves the element to newBounds by composing the delta transform that
        /// MathMatrix.GetDeltaTransform returns for the new and old bounds onto the current
        /// transform. When a rotation is requested it adds a rotation about the new centre. With no
        /// transform yet, it builds a translation plus rotation from scratch. Bounds, Location,
        /// Size and Rotation all pass through here, and each raises bounds-changed with the old and
        /// new values.
        /// </summary>
        private void UpdateBounds(Rect newBounds, double? rotation = null)
        {
            var bounds = this.m_bounds;

            if (this.MatrixTransform != null)
            {
                var toTransform = MathMatrix.GetDeltaTransform(newBounds, bounds);
                if (rotation != null)
                {
                    var center = Geometry2D.Center(newBounds);
                    // The cast happens only inside the null check, so delta has a value whenever
                    // it is used.
                    var delta = rotation - this.m_rotation;
                    toTransform.RotateAt((double) delta, center.X, center.Y);
                }

                // Assigning through the Transform setter keeps the clip transform in step with the
                // stroke transform.
                this.Transform *= toTransform;
            }
            else
            {
                var matrix = new Matrix();
                // With no existing transform the element is translated to the new origin. The
                // rotation delta is still measured from m_rotation.
                matrix.Translate(newBounds.X, newBounds.Y);
                if (rotation != null)
                {
                    var center = Geometry2D.Center(newBounds);
                    var delta = rotation - this.m_rotation;
                    matrix.RotateAt((double) delta, center.X, center.Y);
                }

                this.MatrixTransform = new MatrixTransform(matrix);
            }

            this.m_bounds = newBounds;
            // The old bounds were captured at the start so that OnBoundsChanged receives both
            // values.
            this.OnBoundsChanged(bounds, newBounds);
            this.InvalidateVisual();
        }

        private Geometry m_stroke;

        public Geometry Stroke
        {
            get => this.m_stroke;
            private set
            {
                this.m_stroke = value;
                this.InvalidateVisual();
            }
        }

        #region IOutlineDefinition

        /// <inheritdoc />
        public override Geometry DefineOutline(IOutlineDefinetionContext context)
        {
            return this.Stroke;
        }

        #endregion

        #region ITransformedBounds

        /// <summary>
        /// Geometry.Bounds includes the geometry's Transform, so this is the stroke outline after
        /// moves, scales and rotations, unlike Bounds.
        /// </summary>
        public Rect TransformedBounds => this.Stroke.Bounds;

        #endregion


        private Geometry m_clipGeometry;

        /// <summary>
        ///     这是个矩形
        /// </summary>
        public override Geometry ClipGeometry
        {
            get => this.m_clipGeometry;
            set
            {
                // Compares references: assigning the same instance again does nothing.
                if (value == this.m_clipGeometry)
                {
                    return;
                }

                // For the first clip, a new clip transform is built from a copy of the incoming
                // transform's matrix, and value keeps its own Transform.
                if (this.m_clipGeometry == null)
                {
                    var matrixTransform = value.Transform;
                    if (matrixTransform != null)
                    {
                        ClipGeometryMatrixTransform = new MatrixTransform(matrixTransform.Value);
                    }
                }
                else
                {
                    // Each later clip gets the shared clip transform, reset to identity, so the
                    // next Transform change positions it too.
                    this.ClipGeometryMatrixTransform.Matrix = new Matrix();
                    value.Transform = this.ClipGeometryMatrixTransform;
                }

                this.m_clipGeometry = value;
                this.InvalidateVisual();
            }
        }

        private Brush m_foreground;

        public Brush Foreground
        {
            get => this.m_foreground;
            set
            {
                this.m_foreground = value;
                this.InvalidateVisual();
            }
        }


        /// <summary>
        /// The four outline and overlay shapes are drawn first, so the highlighter fill from
        /// DrawCore lands on top of them.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 绘制墨迹外接矩形
            drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 2), this.Bounds);
            // 绘制蒙层矩形
            drawingContext.DrawRectangle(null, new Pen(Brushes.Cornsilk, 6), this.Stroke.Bounds);
            // 绘制裁剪矩形
            drawingContext.DrawGeometry(null,
                new Pen(new SolidColorBrush((Color) ColorConverter.ConvertFromString("#AADc10BC")), 1),
                this.ClipGeometry);
            // 绘制橡皮擦矩形
            drawingContext.DrawGeometry(new SolidColorBrush((Color) ColorConverter.ConvertFromString("#AA55105C")),
                null, this.m_erasedGeometry);
            this.DrawCore(drawingContext);
        }

        /// <inheritdoc />
        public override void SetErasedClip(Geometry erasedGeometry, bool sizeChanged,
            ScaleTransform scale = null)
        {
            // Stores a clone so that later changes to the caller's geometry do not alter what
            // OnRender fills. Only the overlay changes here; the stroke geometry itself is not
            // clipped.
            this.m_erasedGeometry = erasedGeometry.Clone();
            var matrix = this.MatrixTransform.Matrix;
            this.InvalidateVisual();
        }

        /// <summary>
        ///     子类改变了影响渲染的属性调用该方法以绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        protected virtual void DrawCore(DrawingContext drawingContext)
        {
            // PushOpacity applies to everything drawn up to the matching Pop, so only the fill is
            // faded.
            drawingContext.PushOpacity(this.HighlighterOpacity);

            drawingContext.DrawGeometry(this.Foreground, null, this.Stroke);

            drawingContext.Pop();
        }

        private double m_highlighterOpacity = 0.3;

        public double HighlighterOpacity
        {
            get => this.m_highlighterOpacity;
            set
            {
                // An equal value returns early and raises no property change.
                if (value.Equals(this.m_highlighterOpacity))
                {
                    return;
                }

                this.m_highlighterOpacity = value;
                this.OnPropertyChanged(nameof(this.HighlighterOpacity));
            }
        }

        private MatrixTransform MatrixTransform
        {
            get => this.m_matrixTransform;
            set => this.m_matrixTransform = value;
        }


        void IEraseSensitive.OnErasingCompleted()
        {
        }

        void IEraseSensitive.OnErasingStarted()
        {
        }


        /// <summary>
        /// Built from the stored source stroke, so the result reflects the stroke given to the
        /// constructor or to SetSaveInfo, not any later transform.
        /// </summary>
        public HighlighterInkSaveInfo GetSaveInfo()
        {
            var attr = m_innerStroke;
            var info = new HighlighterInkSaveInfo
            {
                Points = (StylusPointArray) attr.StylusPoints,
                Thickness = attr.DrawingAttributes.Width,
                Foreground = (Sytazo.Storage.Standard.Color) attr.DrawingAttributes.Color,
                HighlighterOpacity = HighlighterOpacity
            };
            info.SetType("HighlighterInk");
            return info;
        }

        public void SetSaveInfo(HighlighterInkSaveInfo saveInfo)
        {
            // Thickness becomes both width and height, since only the width is saved.
            var stroke = new CombinedStroke((StylusPointCollection) saveInfo.Points, new DrawingAttributes
            {
                Width = saveInfo.Thickness,
                Height = saveInfo.Thickness,
                Color = (Color) saveInfo.Foreground
            });
            m_innerStroke = stroke;
            HighlighterOpacity = HighlighterOpacity;
            var clipGeometry = stroke.GetGeometry();
            var highlighterBrush = new SolidColorBrush((Color) saveInfo.Foreground);
            if (highlighterBrush.CanFreeze)
            {
                highlighterBrush.Freeze();
            }

            Foreground = highlighterBrush;

            this.m_bounds = clipGeometry.Bounds;
            var strokePath = PathGeometry.CreateFromGeometry(clipGeometry);
            Stroke = strokePath;
            // A fresh identity transform is shared by Stroke and, when one exists, the clip
            // geometry, so both start untransformed.
            MatrixTransform = new MatrixTransform();
            Stroke.Transform = MatrixTransform;
            if (m_clipGeometry != null)
            {
                m_clipGeometry.Transform = MatrixTransform;
            }
        }
    }

    /// <summary>
    /// Inherits all behaviour from EraserHandler and adds nothing.
    /// </summary>
    internal class HighlighterInkMaskEraserHandler : EraserHandler
    {
    }

    /// <summary>
    /// Highlighter element that hands drawing to a HighlighterInkRenderer child built from
    /// InnerStroke, and adds colour, opacity and save/restore on top of Element.
    /// </summary>
    [Transform(PermittedTransforms.Default | PermittedTransforms.Rotate | PermittedTransforms.EraserClip)]
    public class HighlighterInk : Element, IInk, ISavable<HighlighterInkSaveInfo>, IPermittedTransform
    {
        private const string HighlighterInKKey = "HighlighterInk";

        private Brush m_foreground;

        /// <summary>
        /// Assigns through the InnerStroke setter, so the child renderer exists by the end of
        /// construction.
        /// </summary>
        public HighlighterInk(Stroke innerStroke) : this()
        {
            InnerStroke = innerStroke;
        }

        private Stroke m_innerStroke;
        private double m_highlighterOpacity = 0.3;

        [UsedImplicitly]
        protected HighlighterInk()
        {
            Name = "荧光笔";
            IsErasable = true;
        }

        public double HighlighterOpacity
        {
            get => this.m_highlighterOpacity;
            set
            {
                if (value.Equals(this.m_highlighterOpacity))
                {
                    return;
                }

                this.m_highlighterOpacity = value;
                this.OnPropertyChanged(nameof(this.HighlighterOpacity));
            }
        }

        public Stroke InnerStroke
        {
            get => this.m_innerStroke;
            protected set
            {
                this.m_innerStroke = value;
                // Clearing first keeps a single renderer. The renderer captures the stroke
                // geometry when it is created, so each new stroke needs a new child.
                Children.Clear();
                Children.Add(new HighlighterInkRenderer(this));
            }
        }

        public Brush Foreground
        {
            get
            {
                // Built on first read from the stroke colour, then frozen. Assigning null makes
                // the next read rebuild it; while there is no stroke it stays null.
                if (this.m_foreground == null && InnerStroke != null)
                {
                    this.m_foreground = new SolidColorBrush(InnerStroke.DrawingAttributes.Color);
                    this.m_foreground.Freeze();
                }

                return this.m_foreground;
            }
            set
            {
                this.m_foreground = value;
                this.InvalidateVisual();
            }
        }


        /// <summary>
        ///     为了便于进行文件保存恢复，设计 bounds 从 (0,0) 开始，矩形橡皮裁剪区域是 bounds 对应的矩形
        /// </summary>
        /// <param name="stroke"></param>
        /// <returns></returns>
        public static HighlighterInk CreateHighlighterInkFromSlideStroke(Stroke stroke)
        {
            // Stroke.GetBounds includes the pen width, so subtracting its corner shifts the whole
            // outline to start at (0,0). If the corner is (95,45), a point at (100,50) moves to
            // (5,5).
            var bounds = stroke.GetBounds();
            var location = bounds.Location;

            // Pressure is carried over and the drawing attributes are reused, so only position
            // changes.
            stroke = new CombinedStroke(
                new StylusPointCollection(stroke.StylusPoints.Select(temp =>
                    new StylusPoint(temp.X - location.X, temp.Y - location.Y, temp.PressureFactor))),
                stroke.DrawingAttributes);
            bounds = stroke.GetBounds();
            var clipGeometry = PathGeometry.CreateFromGeometry(new RectangleGeometry(bounds));

            // Location is set to the original bounds corner while the points stay shifted, and the
            // clip rectangle covers the shifted bounds.
            return new HighlighterInk(stroke) {ClipGeometry = clipGeometry, Location = location};
        }

        /// <inheritdoc />
        PermittedTransforms IPermittedTransform.PermittedTransform => PermittedTransforms.Default |
                                                                      PermittedTransforms.Rotate |
                                                                      PermittedTransforms.EraserClip;

        /// <inheritdoc />
        public HighlighterInkSaveInfo GetSaveInfo()
        {
            // Thickness is the stroke's drawing width; the height is not saved.
            var attr = InnerStroke;
            var info = new HighlighterInkSaveInfo
            {
                Points = (StylusPointArray) attr.StylusPoints,
                Thickness = attr.DrawingAttributes.Width,
                Foreground = (Sytazo.Storage.Standard.Color) attr.DrawingAttributes.Color,
                HighlighterOpacity = HighlighterOpacity
            };
            info.SetType(HighlighterInKKey);
            return info;
        }

        /// <inheritdoc />
        public void SetSaveInfo(HighlighterInkSaveInfo saveInfo)
        {
            var stroke = new CombinedStroke((StylusPointCollection) saveInfo.Points, new DrawingAttributes
            {
                Width = saveInfo.Thickness,
                Height = saveInfo.Thickness,
                Color = (Color) saveInfo.Foreground
            });
            HighlighterOpacity = HighlighterOpacity;
            // Setting InnerStroke rebuilds the child renderer for the restored stroke.
            this.InnerStroke = stroke;
            // The saved clip is read as path markup and converted to a PathGeometry.
            ClipGeometry = PathGeometry.CreateFromGeometry(Geometry.Parse(saveInfo.ClipGeometry));
        }


        /// <summary>
        /// Child visual that fills the outline of the ink's stroke with the ink's Foreground at its
        /// HighlighterOpacity.
        /// </summary>
        private class HighlighterInkRenderer : FrameworkElement
        {
            private readonly HighlighterInk m_highlighterInk;
            private readonly Geometry m_stroke;
            public HighlighterInkRenderer(HighlighterInk highlighterInk)
            {
                this.m_highlighterInk = highlighterInk;
                // The geometry is taken once, here. Opacity and brush are read from the ink on
                // every render.
                this.m_stroke = m_highlighterInk.InnerStroke.GetGeometry();
            }

            private Geometry Stroke => this.m_stroke;

            protected override void OnRender(DrawingContext drawingContext)
            {
                drawingContext.PushOpacity(this.m_highlighterInk.HighlighterOpacity);

                drawingContext.DrawGeometry(this.m_highlighterInk.Foreground, null, this.Stroke);

                drawingContext.Pop();
            }

            /// <summary>
            /// Requests the full size of the stroke's bounds, whatever space is offered.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                return m_highlighterInk.InnerStroke.GetBounds().Size;
            }
        }
    }

    /// <summary>
    /// Save record for HighlighterInk. Points, thickness, colour and clip come from InkSaveInfo;
    /// only opacity is added here.
    /// </summary>
    [SaveInfoContract("HighlighterInk", Description = "荧光笔")]
    public class HighlighterInkSaveInfo : InkSaveInfo
    {
        private double m_highlighterOpacity;

        [SaveInfoMember("HighlighterOpacity", Description = "荧光笔透明度", IsRuntime = true)]
        public double HighlighterOpacity
        {
            get => this.m_highlighterOpacity;
            set => this.m_highlighterOpacity = value;
        }
    }
}
