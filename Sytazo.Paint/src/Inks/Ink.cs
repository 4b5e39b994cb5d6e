/*
 * Wraps one WPF Stroke as a transformable, erasable canvas element. A clone of the stroke taken
 * when it is assigned serves as the source for every committed move, scale or rotation, so the
 * points are rebuilt from it each time instead of being transformed again and again. Between
 * TransformStarted and TransformCompleted, changes only set the element's render Transform;
 * completion then applies the final state to the points and resets that transform. The element can
 * draw the stroke as-is or as a Bezier path through point midpoints, saves and restores through a
 * type-name lookup, and during erasing renders a temporary StrokeCollection whose strokes later
 * become new Ink elements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Cache;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Windows.Mathematics.Geometries;

using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using LineSegment = System.Windows.Media.LineSegment;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 笔迹类,用于封装 StrokeCollection 中的单个墨迹
    /// </summary>
    [TransformAttribute(PermittedTransforms.FreeRenderTransform)]
    [DebuggerDisplay("points = {InnerStroke.StylusPoints.Count}, id = {GetHashCode()}")]
    public class Ink : Element, ISavable<InkSaveInfo>, ITransformSensitive, ITransformedBounds, IErasableInk, ISplitErasableInk, IPermittedTransform
    {
        private bool _isConstrain;
        private bool _isBezierInterpolationEnabled;
        private Rect _bounds;
        /// <summary>
        /// Maps a type name to a compiled factory that calls that type's parameterless constructor;
        /// Type.GetType returning null yields a null factory.
        /// </summary>
        private readonly CachePool<string, Func<StrokeBase>> _strokeCreatorCache = new CachePool<string, Func<StrokeBase>>(name =>
        {
            var type = Type.GetType(name);
            return type == null ? null : Expression.Lambda<Func<StrokeBase>>(Expression.New(type)).Compile();
        }, false);
        private Stroke _innerStroke;
        /// <summary>
        /// Snapshot of the stroke's points as assigned; InstantlyTransform always starts again from
        /// this copy.
        /// </summary>
        private Stroke _transformOrigin;
        /// <summary>
        /// Bounds of the snapshot, including half the thickness on each side; the reference for
        /// scaling in InstantlyTransform.
        /// </summary>
        private Rect _boundsOrigin;
        /// <summary>
        /// True only between TransformStarted and TransformCompleted, while Bounds and Rotation
        /// report the _lazy values.
        /// </summary>
        private bool _islazy;
        private Rect _lazyBounds;
        private double _rotation;
        private double _lazyRotation;
        #region ISaveBack

        /// <summary>
        /// Maps the type name written into save info to a name Type.GetType can resolve;
        /// SetSaveInfo ignores any saved type missing from this map.
        /// </summary>
        private static readonly Dictionary<string, string> _inkSaveInfotypeDict;

        static Ink()
        {
            _inkSaveInfotypeDict = new Dictionary<string, string>();
            //硬笔由于历史原因，用的是 HardPenStroke 来保存的，所以 HardPenStroke 要进行特殊处理
            _inkSaveInfotypeDict.Add(nameof(HardPenStroke), typeof(HardPenStroke).AssemblyQualifiedName);
            _inkSaveInfotypeDict.Add(nameof(CombinedStroke), typeof(CombinedStroke).AssemblyQualifiedName);
        }
        #endregion
        #region ctor

        /// <summary>
        /// 用于反序列化
        /// </summary>
        [UsedImplicitly]
        protected Ink()
        {

        }

        public Ink(StrokeBase stroke) : this((Stroke)stroke)
        {
        }

        public static Ink Make(Color color, double thickness, Point[] points)
        {
            // Width and height both get the thickness so the tip keeps the same size in both
            // directions.
            return new Ink(new Stroke(new StylusPointCollection(points.Select(p => new StylusPoint(p.X, p.Y))))
            {
                DrawingAttributes = new DrawingAttributes
                {
                    Color = color,
                    Width = thickness,
                    Height = thickness
                }
            });
        }

        internal Ink(Stroke stroke)
        {
            Name = "笔迹";
            InnerStroke = stroke;
        }
        #endregion ctor
        #region 属性
        /// <summary>
        /// 获取或设置墨迹
        /// </summary>
        public Stroke InnerStroke
        {
            get { return _innerStroke; }
            protected set
            {
                // Unsubscribes from the old stroke so its later changes no longer redraw this
                // element.
                if (_innerStroke != null)
                {
                    InnerStroke.Invalidated -= InnerStroke_Invalidated;
                }

                _innerStroke = value;
                // The value must not be null, because the event subscription on the next line
                // dereferences it.
                InnerStroke.Invalidated += InnerStroke_Invalidated;
                // The snapshot is taken before bounds are computed, because
                // UpdateBoundsAndRotation measures the snapshot, not the live points.
                _transformOrigin = _innerStroke.Clone();
                UpdateBoundsAndRotation();

                // The hook runs after bounds and rotation have been reset, so overrides see the
                // new state.
                OnInnerStrokeChanged();
            }
        }

        /// <summary>
        /// 获取或设置是否锁定直线模式
        /// </summary>
        [Obsolete("此属性已无效，设置了没有啥用")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsConstrain
        {
            get { return _isConstrain; }
            set { _isConstrain = value; }
        }

        /// <summary>
        /// 是否启用贝塞尔曲线连接笔迹的相邻点
        /// </summary>
        public bool IsBezierInterpolationEnabled
        {
            get { return _isBezierInterpolationEnabled; }
            set { _isBezierInterpolationEnabled = value; }
        }

        public IEnumerable<Point> Points => InnerStroke.StylusPoints.Select(x => x.ToPoint());
        #endregion 属性

        #region ITransformSensitive

        public override Rect Bounds
        {
            get { return _islazy ? _lazyBounds : _bounds; }
            set
            {
                if (InnerStroke == null)
                {
                    return;
                }

                // Old bounds come from the committed value even in lazy mode, so the change event
                // during a drag reports bounds relative to the drag's start.
                Rect oldBounds = _bounds;

                if (_islazy)
                    LazylyTransform(value, Rotation);
                else
                    InstantlyTransform(value, Rotation);
                
                OnBoundsChanged(oldBounds, value);
            }
        }

        public override double Rotation
        {
            get { return _islazy ? _lazyRotation : _rotation; }
            set
            {
                if (InnerStroke == null)
                {
                    return;
                }

                if (_islazy)
                {
                    // In lazy mode, only the rotation changes and the current bounds are kept; the
                    // visual effect comes from the render Transform.
                    LazylyTransform(Bounds, value);
                    return;
                }

                InstantlyTransform(Bounds, value);
            }
        }

        public override Point Location
        {
            get { return Bounds.Location; }
            set
            {
                if (InnerStroke == null)
                {
                    return;
                }

                // Only the position changes; width and height are kept, so the stroke is moved,
                // not scaled.
                Rect bounds = Bounds;
                bounds.X = value.X;
                bounds.Y = value.Y;
                Bounds = bounds;
            }
        }

        protected override Size Size
        {
            get { return Bounds.Size; }
            set
            {
                if (InnerStroke == null)
                {
                    return;
                }

                // Only the size changes and the top-left corner stays fixed, so the stroke scales
                // away from that corner.
                Rect bounds = Bounds;
                bounds.Width = value.Width;
                bounds.Height = value.Height;
                Bounds = bounds;
            }
        }

        public Rect TransformedBounds
        {
            // Measured from the live points without the thickness margin, so it is usually smaller
            // than Bounds. In lazy mode the points have not moved yet, so it reflects the last
            // committed state.
            get { return Geometry2D.UnionRect(InnerStroke.StylusPoints.Select(x => x.ToPoint())); }
        }
        #endregion ITransformSensitive
        #region 笔迹属性
        public Color ForegroundColor
        {
            get { return InnerStroke.DrawingAttributes.Color; }
            set
            {
                // Strokes that implement IForegroundColor apply the color in their own way,
                // instead of having it written straight into their attributes.
                if (InnerStroke is IForegroundColor foregroundColor)
                {
                    foregroundColor.ForegroundColor = value;
                }
                else
                {
                    InnerStroke.DrawingAttributes.Color = value;
                }
                InvalidateVisual();
            }
        }

        public double Thickness
        {
            get { return InnerStroke.DrawingAttributes.Width; }
            set
            {
                // Setting only the width would leave the height unchanged and change the tip
                // shape.
                InnerStroke.DrawingAttributes.Width = value;
                InnerStroke.DrawingAttributes.Height = value; //宽高要一直，否则会导致笔尖形状变化
                InvalidateVisual();
            }
        }
        #endregion 笔迹属性

        public PermittedTransforms PermittedTransform => PermittedTransforms.FreeRenderTransform;

        #region StrokeFunctor

        protected virtual void OnInnerStrokeChanged()
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // While erasing, the strokes in the temporary container are drawn instead of
            // InnerStroke.
            if (((IErasableInk)this).IsErasing)
            {
                TempInkContainer.Draw(drawingContext);
            }
            else
            {
                if (IsBezierInterpolationEnabled)
                {
                    DrawBezierStroke(drawingContext);
                }
                else
                {
                    DrawStroke(drawingContext);
                }
            }
        }

        private void DrawStroke(DrawingContext drawingContext)
        {
            //绘制笔迹
            InnerStroke.Draw(drawingContext);
        }

        private void DrawBezierStroke(DrawingContext drawingContext)
        {
            // With no points there is no start point to build a figure from.
            if (!InnerStroke.StylusPoints.Any())
            {
                return;
            }

            var points = Points.ToArray();
            int n = points.Length;

            var pathFigure = new PathFigure();
            var startPoint = points.First();
            pathFigure.StartPoint = startPoint;

            //实现：我们存储上一段贝塞尔路线的终点及控制点分别存储在 currP 和 controlP1 中

            Point currP = startPoint;
            // The curve runs through the midpoints between neighboring points and uses each actual
            // point as a control point. For (0,0),(10,0),(10,10), it curves to (5,0), then to
            // (10,5) shaped by (10,0), then draws a line to (10,10), so corners are rounded and
            // the path still ends on the last point.
            Point controlP1 = startPoint;
            Point controlP2 = default;


            for (var i = 1; i < n; i++)
            {
                //如果两个点相同的话，则跳过
                if (Sytazo.Windows.Mathematics.Nearly.Equals(currP, points[i], 1E-6))
                {
                    if (i == n - 1)
                    {
                        pathFigure.Segments.Add(new LineSegment(points[i], true));
                        break;
                    }

                    continue;
                }

                //计算两个点的中点
                controlP2.X = (currP.X + points[i].X) / 2;
                controlP2.Y = (currP.Y + points[i].Y) / 2;

                // The first control point equals the segment's start (the previous midpoint), the
                // second is the actual point, and the segment ends at the next midpoint.
                var curve = new BezierSegment(controlP1, currP, controlP2, true)
                {
                    IsSmoothJoin = true
                };
                pathFigure.Segments.Add(curve);
                currP = points[i];
                controlP1 = controlP2;

                if (i == n - 1)
                    pathFigure.Segments.Add(new LineSegment(currP, true));
            }

            Geometry geometry =
                new PathGeometry(new[] { pathFigure });
            // The pen uses only color and thickness, with round caps at both ends; other
            // attributes such as FitToCurve or the tip shape have no effect on this path.
            var pen = new Pen
            {
                Brush = new SolidColorBrush(ForegroundColor),
                Thickness = Thickness,
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };

            pen.Freeze();
            drawingContext.DrawGeometry(null, pen, geometry);
        }
        #endregion StrokeFunctor

        #region Transformation

        void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
        {
            // Lazy values start from the committed state, so the first lazy change is measured
            // against it.
            _lazyBounds = _bounds;
            _lazyRotation = _rotation;
            _islazy = true;
        }

        //批量变换时，不要进行变换，否则会导致多次你变换，使笔迹变形（实测不会变形）
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("此方法没有任何作用，里面没有代码")]
        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
        {
            // Lazy mode is turned off first, so that Bounds and Rotation report the committed
            // values set by the call below.
            _islazy = false;
            //这里切换，不需要再次计算Transform
            InstantlyTransform(_lazyBounds, _lazyRotation);
            // The points now contain the whole transform, so the render Transform must be reset;
            // leaving it would apply the change a second time.
            Transform = Matrix.Identity;
            _lazyBounds = _bounds;
            _lazyRotation = _rotation;
        }

        private Matrix GetDeltaTransform(Rect newBounds, Rect oldBounds)
        {
            Matrix transform = default;

            // 0/0 gives NaN, which is treated as no scaling on that axis.
            double ratioX = newBounds.Width / oldBounds.Width;
            if (double.IsNaN(ratioX))
            {
                ratioX = 1.0;
            }

            double ratioY = newBounds.Height / oldBounds.Height;
            if (double.IsNaN(ratioY))
            {
                ratioY = 1.0;
            }

            //先“Scale”再“Translate”，否则结果将是错误的
            transform.Scale(ratioX, ratioY);
            // Each old coordinate maps to new = old * ratio + offset. For old (10,10,20,20) and
            // new (0,0,40,40), the ratio is 2 and the offset is (-20,-20), so (10,10) maps to
            // (0,0) and (30,30) maps to (40,40).
            transform.Translate(newBounds.X - oldBounds.X * ratioX, newBounds.Y - oldBounds.Y * ratioY);
            return transform;
        }

        private void InstantlyTransform(Rect bounds, double rotation)
        {
            // The scale is measured against the snapshot's bounds, and the rotation is absolute
            // around the new center, so each call produces the full result from the original
            // points.
            var transform = GetDeltaTransform(bounds, _boundsOrigin);
            var center = Geometry2D.Center(bounds);
            transform.RotateAt(rotation, center.X, center.Y);
            // The snapshot's points are cloned so that the transform below never changes the
            // snapshot itself.
            InnerStroke.StylusPoints = _transformOrigin.StylusPoints.Clone();
            // Passing false leaves the stylus tip untransformed, so scaling moves the points
            // without changing the pen width.
            InnerStroke.Transform(transform, false);
            
            _bounds = bounds;
            _rotation = rotation;
        }

        private void LazylyTransform(Rect bounds, double rotation)
        {
            // Measured against the committed bounds and rotation. The render Transform is
            // replaced, not combined, so each call states the full change since the drag began;
            // for example, committed 30° and requested 45° rotate by 15°.
            var transform = GetDeltaTransform(bounds, _bounds);
            var center = Geometry2D.Center(bounds);
            double lazyRotation = rotation - _rotation;
            transform.RotateAt(lazyRotation, center.X, center.Y);
            Transform = transform;
            _lazyBounds = bounds;
            _lazyRotation = rotation;
        }
        #endregion Transformation
        #region Event

        private void InnerStroke_Invalidated(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        private void UpdateBoundsAndRotation()
        {
            _boundsOrigin = Geometry2D.UnionRect(_transformOrigin.StylusPoints.Select(x => x.ToPoint()));
            // A stroke of thickness 4 whose points span 0 to 100 on X gets bounds from -2 to 102.
            _boundsOrigin.Inflate(Thickness / 2, Thickness / 2);
            _bounds = _boundsOrigin;
            _lazyBounds = _bounds;
            // A new inner stroke starts unrotated, so the rotation starts from zero as well.
            _rotation = 0;
            _lazyRotation = _rotation;
        }
        #endregion Event

        public InkSaveInfo GetSaveInfo()
        {
            // Returns null when the stroke is not a StrokeBase or when the stroke returns null.
            return (InnerStroke as StrokeBase)?.GetInkSaveInfo();
        }

        public void SetSaveInfo(InkSaveInfo saveInfo)
        {
            if (!_inkSaveInfotypeDict.TryGetValue(saveInfo.Type, out var typeName))
            {
                return;
            }

            var stroke = _strokeCreatorCache[typeName]();
            if (stroke == null)
            {
                return;
            }
            // Save info is applied before assignment, so the InnerStroke setter takes its snapshot
            // and computes bounds from the restored points.
            stroke.SetInkSaveInfo(saveInfo);
            InnerStroke = stroke;
            InvalidateVisual();
        }

        #region 笔迹擦除支持
        private StrokeCollection TempInkContainer { get; set; }
        StrokeCollection IErasableInk.TempInkContainer => TempInkContainer;

        bool IErasableInk.IsErasing { get; set; } = false;

        private bool _isInkingErasable = true;
        public bool IsInkingErasable
        {
            get => _isInkingErasable; set => _isInkingErasable = value;
        }        
        bool IErasableInk.IsErasable => IsInkingErasable;

        void IEraseSensitive.OnErasingStarted()
        {
            // A new container is created for each erase session and starts out holding the current
            // stroke; while IsErasing is set, OnRender draws this container.
            TempInkContainer = new StrokeCollection();
            ((IErasableInk)this).IsErasing = true;
            TempInkContainer.Add(InnerStroke);
        }

        void IEraseSensitive.OnErasingCompleted()
        {
            ((IErasableInk)this).IsErasing = false;
            //擦除结束后，应该清空缓冲区的临时笔迹。
            TempInkContainer.Clear();
        }


        /// <summary>
        /// 用于支持笔迹部分被擦除后，进行分割的实现
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<Element> CreateNewInkOnErased()
            => TempInkContainer.Distinct().Select(temp =>
            {
                // Distinct drops repeated references to the same stroke. ToList runs the selection
                // right away, so the result is built before OnErasingCompleted clears the
                // container. The method must be called after OnErasingStarted, because before that
                // the container is null.
                var newInk = CreateNewInkOnErased(temp);
                // Each piece is placed directly after this element in level order.
                LevelManager.SetInitializedLevelProperties(newInk, new InitializedLevelProperties(this, InsertAction.After));
                return newInk;
            }).ToList();
        protected virtual Element CreateNewInkOnErased(Stroke stroke)
        {
            // Subclasses override this to wrap each piece in their own element type.
            return new Ink(stroke);
        }
        #endregion

    }
}
