/*
 * Hosts a 3D solid inside a 2D slide element. The generic class creates the solid and wraps it in
 * a viewport that becomes the element's child. It then two-way binds size, edge style and the
 * manipulator switches between the element, the viewport and the solid. Thickness changes grow the
 * element about its centre. Save info round-trips size, transform, edge style, surface fills and
 * edge visibilities, and visibilities that arrive before the element is loaded wait for the Loaded
 * handler. A viewport manipulation records where its centre sat on the slide when it starts, then
 * moves the element at the end so that point stays put.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using Sytazo.Mathematics;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Geometry3D
{
    [Transform(PermittedTransforms.FixedRatioTransform)]
    public abstract class Geometry3DElement : Element
    {
        /// <summary>
        /// Fallback the Geometry3DSize setter uses when any component is NaN or infinite; the
        /// property's registered default is a zero Size3D, not this value.
        /// </summary>
        public static Size3D DefaultGeometry3DSize = new Size3D(2, 2, 2);

        public static readonly DependencyProperty Geometry3DSizeProperty =
            DependencyProperty.Register("Geometry3DSize", typeof(Size3D), typeof(Geometry3DElement), new PropertyMetadata(default(Size3D), (o, args) =>
            {
                ((Geometry3DElement)o).OnGeometrySizeChanged((Size3D)args.OldValue, (Size3D)args.NewValue);
            }));

        public Size3D Geometry3DSize
        {
            get => (Size3D)GetValue(Geometry3DSizeProperty);
            set
            {
                // Only assignments through this wrapper are cleaned; WPF bindings and direct
                // SetValue calls write to the property store and skip this check.
                if (MathHelper.HasAnyNaN(value) || MathHelper.HasAnyInfinity(value))
                {
                    value = DefaultGeometry3DSize;
                }
                SetValue(Geometry3DSizeProperty, value);
            }
        }

        /// <summary>
        /// The change callback fires only when the value actually differs, and it runs
        /// synchronously inside SetValue, which the save-info guard in the generic class relies on.
        /// </summary>
        public static readonly DependencyProperty EdgeThicknessProperty =
            DependencyProperty.Register("EdgeThickness", typeof(double), typeof(Geometry3DElement), new PropertyMetadata(2.0, (o, args) =>
            {
                ((Geometry3DElement)o).OnThicknessChanged((double)args.OldValue, (double)args.NewValue);
            }));

        public double EdgeThickness
        {
            get => (double)GetValue(EdgeThicknessProperty);
            set => SetValue(EdgeThicknessProperty, value);
        }

        public static readonly DependencyProperty EdgeBrushProperty =
            DependencyProperty.Register("EdgeBrush", typeof(Brush), typeof(Geometry3DElement), new PropertyMetadata(Brushes.Black));

        public Brush EdgeBrush
        {
            get => (Brush)GetValue(EdgeBrushProperty);
            set => SetValue(EdgeBrushProperty, value);
        }

        public static readonly DependencyProperty IsRotationManipulateEnabledProperty =
            DependencyProperty.Register("IsRotationManipulateEnabled", typeof(bool), typeof(Geometry3DElement), new PropertyMetadata(false));

        public bool IsRotationManipulateEnabled
        {
            get => (bool) GetValue(IsRotationManipulateEnabledProperty);
            set => SetValue(IsRotationManipulateEnabledProperty, value);
        }

        public static readonly DependencyProperty IsResizingManipulationEnabledProperty =
            DependencyProperty.Register("IsResizingManipulationEnabled", typeof(bool), typeof(Geometry3DElement), new PropertyMetadata(false));

        public bool IsResizingManipulationEnabled
        {
            get => (bool)GetValue(IsResizingManipulationEnabledProperty);
            set => SetValue(IsResizingManipulationEnabledProperty, value);
        }

        public event EventHandler Manipulation3DStarted;
        public event EventHandler Manipulation3DCompleted;

        protected void OnManipulation3DStarted()
        {
            Manipulation3DStarted?.Invoke(this, EventArgs.Empty);
        }

        protected void OnManipulation3DCompleted()
        {
            Manipulation3DCompleted?.Invoke(this, EventArgs.Empty);
        }

        public abstract bool FillSurface(Brush brush, Point point);

        protected virtual void OnGeometrySizeChanged(Size3D oldSize, Size3D newSize)
        {
        }

        protected virtual void OnThicknessChanged(double oldThickness, double newThickness)
        {
        }
    }

    /// <summary>
    /// 一般三维模型可以建模的简单几何图形
    /// </summary>
    /// <typeparam name="T">唯一对应一个三维几何图形的标记类型</typeparam>
    public abstract class Geometry3DElement<T, TSaveInfo> : Geometry3DElement, ISavable<TSaveInfo> where T : GeometryVisual3D, new() where TSaveInfo : Geometry3DSaveInfo, new()
    {
        public T Geometry3D { get; }
        protected GeometryViewport3D Viewport3D { get; }

        /// <summary>
        /// These bindings make the element and its viewport share Width and Height, and mirror
        /// EdgeBrush and EdgeThickness onto the solid's LineBrush and LineThickness, so the rest of
        /// the class only sets the element's own properties.
        /// </summary>
        protected Geometry3DElement()
        {
            Geometry3D = new T();
            // 视口
            Viewport3D = new GeometryViewport3D(Geometry3D);
            // Child has to be assigned before the bindings below, because each binding captures
            // Child as its Source when it is created.
            Child = Viewport3D;

            // 视口宽高和组件宽高同步
            SetBinding(WidthProperty, new Binding("Width") { Source = Child, Mode = BindingMode.TwoWay });
            SetBinding(HeightProperty, new Binding("Height") { Source = Child, Mode = BindingMode.TwoWay });
            SetBinding(EdgeBrushProperty, new Binding("LineBrush") { Source = Geometry3D, Mode = BindingMode.TwoWay });
            SetBinding(EdgeThicknessProperty, new Binding("LineThickness") { Source = Geometry3D, Mode = BindingMode.TwoWay });
            SetBinding(IsRotationManipulateEnabledProperty,
                new Binding("IsRotationManipulatorVisible") { Source = Child, Mode = BindingMode.TwoWay });
            SetBinding(IsResizingManipulationEnabledProperty,
                new Binding("IsResizingManipulatorVisible") { Source = Child, Mode = BindingMode.TwoWay });

            Viewport3D.ManipulationStarted += OnManipulationStarted;
            Viewport3D.ManipulationCompleted += OnManipulationCompleted;

            Loaded += OnGeometry3DElementLoaded;
        }

        public virtual TSaveInfo GetSaveInfo()
        {
            // Surface fills are saved in the order of Geometry3D.FillBrushes, and SetSaveInfo
            // assigns them back in that same order, so each fill returns to the same surface.
            var info = new TSaveInfo
            {
                Size = Geometry3DSize,
                Transform3D = Geometry3D.Transform.Value,
                EdgeThickness = EdgeThickness,
                EdgeBrush = EdgeBrush,
                Surfaces = Geometry3D.FillBrushes.Select(x => new SurfaceSaveInfo { Fill = x }).ToList(),
            };

            info.Visibilies = Geometry3D.GeometryBuilder.DeepCloneVisibiles();

            return info;
        }

        /// <summary>
        /// True only while SetSaveInfo runs, so OnThicknessChanged does not resize or move the
        /// element when a stored thickness is restored.
        /// </summary>
        private bool _isSettingSaveInfo = false;

        /// <summary>
        /// Visibilities from save info that arrived before Loaded; the Loaded handler runs this
        /// once and then clears it.
        /// </summary>
        private Action _pendingApplyVisibilities;

        public virtual void SetSaveInfo(TSaveInfo saveInfo)
        {
            _isSettingSaveInfo = true;

            Geometry3DSize = saveInfo.Size;
            Geometry3D.Transform = new MatrixTransform3D(saveInfo.Transform3D);
            EdgeThickness = saveInfo.EdgeThickness;
            EdgeBrush = saveInfo.EdgeBrush;
            Geometry3D.FillBrushes = saveInfo.Surfaces.Select(x => x.Fill).ToList();

            // Drops anything queued by an earlier call, so an older save info cannot override this
            // one when Loaded fires.
            _pendingApplyVisibilities = null;
            if (saveInfo.Visibilies != null && IsLoaded)
            {
                Geometry3D.GeometryBuilder.ApplyVisibiles(saveInfo.Visibilies);
                Geometry3D.ForceToUpdateIgnoringVisibility();
            }
            else if (saveInfo.Visibilies != null)
            {
                var visibilies = saveInfo.Visibilies;
                _pendingApplyVisibilities = () => Geometry3D.GeometryBuilder.ApplyVisibiles(visibilies);
            }

            _isSettingSaveInfo = false;
        }

        protected override void OnThicknessChanged(double oldThickness, double newThickness)
        {
            if(_isSettingSaveInfo) return;

            // Grows the element by the thickness change and shifts it up and left by half, which
            // keeps its centre fixed: going from 2 to 4 with Width 100 and Location.X 10 gives
            // Width 102 and Location.X 9, and the centre stays at 60.
            var dWidth = newThickness - oldThickness;
            var dHeight = newThickness - oldThickness;

            Width = Width + dWidth;
            Height = Height + dHeight;
            Location = new Point(Location.X - dWidth / 2, Location.Y - dHeight / 2);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            // Maps the point into the child's coordinates and lets the viewport's visual tree
            // decide, so the result names a visual inside the child, not this element.
            return VisualTreeHelper.HitTest(Child, TranslatePoint(hitTestParameters.HitPoint, Child));
        }

        protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
        {
            var model = ((GeometryViewport3D)Child).Content;
            var viewportGeometry = model.GeometryBuilder.BoundsGeometry;

            // Tests against the outline reported by the solid's builder rather than the element's
            // rectangle.
            var detail = hitTestParameters.HitGeometry.FillContainsWithDetail(viewportGeometry);
            GeometryHitTestResult r = null;
            // IntersectionDetail ranks NotCalculated and Empty below FullyInside, FullyContains
            // and Intersects, so any overlap yields a result, and no overlap returns null, meaning
            // no hit.
            if (detail > IntersectionDetail.Empty)
            {
                r = new GeometryHitTestResult(this, detail);
            }

            return r;
        }

        public override bool FillSurface(Brush brush, Point point)
        {
            return Geometry3D.FillSurface(brush, point);
        }

        // 图形加载成功后，要强制升级下，因为 Viewport3D 可能还没计算好组件大小
        private void OnGeometry3DElementLoaded(object sender, RoutedEventArgs e)
        {
            // The plain refresh comes first; queued visibilities are applied afterwards, followed
            // by one more refresh with IsLineVisibilitySensitive off, as SetSaveInfo does when it
            // runs while already loaded.
            Geometry3D.ForceToUpdate();
            if (_pendingApplyVisibilities != null)
            {
                var apply = _pendingApplyVisibilities;
                _pendingApplyVisibilities = null;
                apply();
                Geometry3D.ForceToUpdateIgnoringVisibility();
            }
        }

        private void OnManipulationStarted(object sender, EventArgs e)
        {
            // 开始操纵时，设置操纵中心
            var localCenter = Viewport3D.ManipulatorCenter;
            // ManipulatorCenter is taken as a point in the viewport's coordinates: adding Location
            // places it on the slide before rotation, and rotating about the bounds centre gives
            // where it actually appears.
            localCenter.Offset(Location.X, Location.Y);
            var rt = new RotateTransform(Rotation, Geometry2D.Center(Bounds).X, Geometry2D.Center(Bounds).Y);
            var inSlideCenter = rt.Transform(localCenter);

            _manipulationCenterInSlide = inSlideCenter;

            OnManipulation3DStarted();
        }

        Point _manipulationCenterInSlide = new Point();

        private void OnManipulationCompleted(object sender, EventArgs e)
        {
            // Chooses a new Location so the manipulator centre returns to the slide point recorded
            // at the start, even though the viewport may now have a new size. With Rotation 0, a
            // start centre of (30,40) and Location (10,10) give the slide point (40,50). A final
            // centre of (50,60) with Width 100 and Height 120 gives originCenter (40,50) and
            // Location (-10,-10), and (-10,-10)+(50,60) is again (40,50).
            var manipulatorDelta = Viewport3D.ManipulatorCenter;
            // 对操纵中心的偏移向量进行旋转逆变换，求出该向量在旋转前对应的坐标系之中的坐标
            // 1. 旋转操作的变换矩阵是正交矩阵，可以用转置求出逆
            var originalManipulatorDelta = Geometry2D.Rotate(new Point() - manipulatorDelta, -Rotation);
            // 2. 在原始变换矩阵对应的坐标系中操纵中心的坐标
            var originalManipulatorCenter = _manipulationCenterInSlide + originalManipulatorDelta;
            // 3. 结果只是在原始变换矩阵对应的坐标系中操纵中心相对于图形中心点的坐标偏移，由于坐标系之间存在旋转关系，要进行坐标变换
            var centerToOriginalCenter = new Point() - new Point(Width / 2, Height / 2);
            var rotatedCenterToOriginalCenter = Geometry2D.Rotate(centerToOriginalCenter, -Rotation);
            var originCenter = originalManipulatorCenter - rotatedCenterToOriginalCenter;
            // 4. 获得幻灯片坐标系中新定位点坐标
            var originLocation = new Point(originCenter.X - Width / 2, originCenter.Y - Height / 2);

            Location = originLocation;

            OnManipulation3DCompleted();
        }
    }
}
