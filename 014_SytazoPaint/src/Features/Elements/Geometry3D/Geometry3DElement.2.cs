using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Windows.Mathematics.Geometries;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using TimeSpan = Sytazo.Storage.Standard.TimeSpan;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 表示三维几何图形。
/// </summary>
public abstract class Geometry3DElement<TGeometry, TSaveInfo> : Geometry3DElement, ISavable<TSaveInfo>, ISelectionSensitive, IGeometry3DMeasureFrame
    where TGeometry : GeometryVisual3D, new() where TSaveInfo : Geometry3DSaveInfo, new()
{
    private bool _isInitializing;
    private Point _relativeCenterPointInSlide;
    private Vector? _viewportOffsetWhenFolding;
    private Point _slideCenterWhenFolding;
    private Vector? _viewportOffsetWhenExpanding;
    private Point _slideCenterWhenExpanding;
    private bool _isSelected;

    /// <inheritdoc />
    public override GeometryVisual3D Geometry => Geometry3D;

    /// <summary>
    /// 获取三维几何模型。
    /// </summary>
    public TGeometry Geometry3D { get; }

    /// <summary>
    /// 测量工具附加在此容器中。
    /// </summary>
    public ContentControl MeasureFrame { get; }

    /// <summary>
    /// 获取二维刚性形状。
    /// </summary>
    [Obsolete("已经改名成 DefineOutline。")]
    public override Geometry RigidGeometryDefinition
    {
        get
        {
            if (Geometry is not { IsExpanding: true })
            {
                return base.RigidGeometryDefinition;
            }
            var boundsGeometry = Geometry.GeometryBuilder.CalculateBoundsGeometry(Geometry.Content);
            if (boundsGeometry.IsEmpty())
            {
                return base.RigidGeometryDefinition;
            }
            return boundsGeometry;
        }
    }

    /// <summary>
    /// 初始化 <see cref="Geometry3DElement{TGeometry,TSaveInfo}"/> 类的实例。
    /// </summary>
    protected Geometry3DElement()
    {
        Geometry3D = new TGeometry();
        Viewport3D = new GeometryViewport3D(Geometry3D);
        MeasureFrame = new ContentControl
        {
            Name = nameof(MeasureFrame),
        };

        Children.Add(Viewport3D);
        Children.Add(MeasureFrame);

        SetBinding(WidthProperty, new Binding(nameof(GeometryViewport3D.Width)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
        SetBinding(HeightProperty, new Binding(nameof(GeometryViewport3D.Height)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
        SetBinding(EdgeBrushProperty, new Binding(nameof(GeometryVisual3D.LineBrush)) { Source = Geometry3D, Mode = BindingMode.TwoWay });
        SetBinding(EdgeThicknessProperty, new Binding(nameof(GeometryVisual3D.LineThickness)) { Source = Geometry3D, Mode = BindingMode.TwoWay });
        SetBinding(IsRotationManipulateEnabledProperty, new Binding(nameof(Viewport3D.IsRotationManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });
        SetBinding(IsResizingManipulationEnabledProperty, new Binding(nameof(Viewport3D.IsResizingManipulatorVisible)) { Source = Viewport3D, Mode = BindingMode.TwoWay });

        Viewport3D.ManipulationStarted += OnManipulationStarted;
        Viewport3D.ManipulationCompleted += OnManipulationCompleted;
        Viewport3D.Expanding += OnExpanding;
        Viewport3D.Expanded += OnExpanded;
        Viewport3D.Folding += OnFolding;
        Viewport3D.Folded += OnFolded;

        Loaded += OnGeometry3DElementLoaded;
    }

    /// <summary>
    /// 获取保存信息。
    /// </summary>
    /// <returns>保存信息。</returns>
    public virtual TSaveInfo GetSaveInfo()
    {
        var saveInfo = new TSaveInfo();

        saveInfo.ExpandType = ExpandType;
        saveInfo.ExpandDuration = (TimeSpan?)ExpandDuration.TimeSpan;
        saveInfo.ExpandedViewport = (Sytazo.Storage.Standard.Rect?)Viewport3D.ExpandedViewport;
        saveInfo.FoldedViewport = (Sytazo.Storage.Standard.Rect?)Viewport3D.FoldedViewport;
        saveInfo.Size = (Sytazo.Storage.Standard.Size3D)Geometry3DSize;
        saveInfo.Transform3D = (Sytazo.Storage.Standard.Matrix3D)Geometry3D.Transform.Value;

        saveInfo.EdgeThickness = EdgeThickness;
        saveInfo.EdgeBrush = (Sytazo.Storage.Standard.Brush?)EdgeBrush;

        saveInfo.Surfaces = Geometry3D.SurfaceBrushes.Select(x => (SurfaceSaveInfo)x).ToList();
        saveInfo.Edges = Geometry.LineBrushes.Select(x => new EdgeSaveInfo
        {
            GroupId = x.Key,
            Stroke = (Sytazo.Storage.Standard.Brush?)x.Value,
        }).ToList();
        saveInfo.Visibilies = Geometry3D.GeometryBuilder.DeepCloneVisibiles();

        return saveInfo;
    }

    /// <summary>
    /// 应用保存信息。
    /// </summary>
    /// <param name="saveInfo">保存信息。</param>
    public virtual void SetSaveInfo(TSaveInfo saveInfo)
    {
        // This flag stops OnThicknessChanged from resizing and moving the element while
        // EdgeThickness is restored below; it is cleared only at the end of this method.
        _isInitializing = true;

        ExpandType = saveInfo.ExpandType;
        if (saveInfo.ExpandDuration != null)
        {
            ExpandDuration = new Duration((System.TimeSpan)saveInfo.ExpandDuration);
        }
        Viewport3D.ExpandedViewport = saveInfo.ExpandedViewport != null ? (Rect)saveInfo.ExpandedViewport : new Rect();
        Viewport3D.FoldedViewport = saveInfo.FoldedViewport != null ? (Rect)saveInfo.FoldedViewport : new Rect();
        // Without a stored folded viewport, it is rebuilt from the saved outer size minus the edge
        // thickness, e.g. 206 by 106 with thickness 6 gives a 200 by 100 viewport at the origin.
        if (saveInfo.FoldedViewport == null)
        {
            var thickness = saveInfo.EdgeThickness;
            var envelopeSize = new Size(saveInfo.Width - thickness, saveInfo.Height - thickness);
            Viewport3D.FoldedViewport = new Rect(new Point(), envelopeSize);
        }
        Geometry3DSize = (Size3D)saveInfo.Size;
        Geometry3D.Transform = new MatrixTransform3D((Matrix3D)saveInfo.Transform3D);

        EdgeThickness = saveInfo.EdgeThickness;
        EdgeBrush = (Brush?)saveInfo.EdgeBrush;
        Geometry3D.SurfaceBrushes = saveInfo.Surfaces.Select(x => (SurfaceInfo)x).ToList();
        if (saveInfo.Edges != null)
        {
            Geometry3D.LineBrushes = saveInfo.Edges.ToDictionary(x => x.GroupId, y => (Brush)y.Stroke);
        }
        // Visibilities are applied only once the element is loaded; before that only the expand
        // path below forces an update.
        if (saveInfo.Visibilies != null && IsLoaded)
        {
            Geometry3D.GeometryBuilder.ApplyVisibiles(saveInfo.Visibilies);
            Geometry3D.ForceToUpdateIgnoringVisibility();
        }
        // Only a difference between the restored expand type and the viewport's current state
        // triggers an unfold or refold, so a matching state is left alone.
        if (Viewport3D.ExpandType != ExpandType)
        {
            if (ExpandType != ExpandType.Default)
            {
                // Before loading, the model is built once ignoring visibility so that the unfold
                // has geometry to work on.
                if (!IsLoaded)
                {
                    Geometry3D.ForceToUpdateIgnoringVisibility();
                }
                ExpandDirectly(ExpandType);
            }
            else
            {
                FoldDirectly();
            }
        }

        _isInitializing = false;
    }

    /// <inheritdoc />
    protected override void OnThicknessChanged(double oldThickness, double newThickness)
    {
        // While a save is being applied, size and location come from the save itself, so thickness
        // changes must not resize or move the element.
        if (_isInitializing)
        {
            return;
        }

        // Width and height change by the same amount because an edge stroke adds thickness on
        // every side.
        var widthChanged = newThickness - oldThickness;
        var heightChanged = newThickness - oldThickness;
        Width += widthChanged;
        Height += heightChanged;
        // Growing the element by the thickness change and shifting it back by half keeps its
        // centre fixed: going from 2 to 6 adds 4 to width and height and moves Location up and
        // left by 2.
        Location = new Point(Location.X - widthChanged / 2, Location.Y - heightChanged / 2);
    }

    /// <inheritdoc />
    protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters)
    {
        if (hitTestParameters == null)
        {
            throw new ArgumentNullException(nameof(hitTestParameters));
        }

        // 如果当前对象被选中, 那么认为点击的位置都是在其内部（不点击边框，会”移出“）。
        if (_isSelected)
        {
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        if (Viewport3D == null)
        {
            return null;
        }

        // The point is moved into viewport coordinates so that only points over drawn 3D content
        // hit when the element is not selected.
        return VisualTreeHelper.HitTest(Viewport3D, TranslatePoint(hitTestParameters.HitPoint, Viewport3D));
    }

    #region ISelectionSensitive

    /// <summary>
    /// 选中元素。
    /// </summary>
    public void Selected() => _isSelected = true;

    /// <summary>
    /// 取消选中元素。
    /// </summary>
    public void Unselected() => _isSelected = false;

    #endregion

    /// <inheritdoc />
    protected override GeometryHitTestResult? HitTestCore(GeometryHitTestParameters hitTestParameters)
    {
        CheckNull(hitTestParameters, nameof(hitTestParameters));
        CheckNull(hitTestParameters.HitGeometry, $"{nameof(hitTestParameters)}.{nameof(hitTestParameters.HitGeometry)}");

        // Region hit tests are done only when the hit geometry is larger than 6 by 6 in at least
        // one direction; smaller regions return null.
        if (hitTestParameters.HitGeometry.Bounds.Width > HitTestMinimalSize.Width
            || hitTestParameters.HitGeometry.Bounds.Height > HitTestMinimalSize.Height)
        {
            var viewport = Viewport3D;
            CheckNull(viewport);

            Geometry geometry = null;

            // An unfolded shape is tested against its whole viewport rectangle; a folded one
            // against the outline of its projected solid.
            switch (Geometry.IsExpanded)
            {
                case true:
                    geometry = new RectangleGeometry { Rect = new Rect(0, 0, viewport.Width, viewport.Height) };
                    break;

                default:
                    CheckNull(viewport.Content, $"{nameof(viewport)}.{nameof(viewport.Content)}");
                    CheckNull(viewport.Content.GeometryBuilder,
                        $"{nameof(viewport)}.{nameof(viewport.Content)}.{nameof(viewport.Content.GeometryBuilder)}");
                    CheckNull(viewport.Content.GeometryBuilder.BoundsGeometry,
                        $"{nameof(viewport)}.{nameof(viewport.Content)}.{nameof(viewport.Content.GeometryBuilder)}.{nameof(viewport.Content.GeometryBuilder.BoundsGeometry)}");
                    geometry = viewport.Content.GeometryBuilder.BoundsGeometry;
                    break;
            }

            CheckNull(geometry.Transform, $"{nameof(geometry)}.{nameof(geometry.Transform)}");
            // Transform is overwritten on the builder's shared bounds geometry, and the rotation
            // about the element centre matches how the element is drawn on the page.
            geometry.Transform = new RotateTransform { CenterX = ActualWidth / 2, CenterY = ActualHeight / 2, Angle = Rotation };

            var intersectionDetail = hitTestParameters.HitGeometry.FillContainsWithDetail(geometry);

            // Only intersecting or containing results count as hits; Empty and NotCalculated
            // return null.
            switch (intersectionDetail)
            {
                case IntersectionDetail.Intersects:
                case IntersectionDetail.FullyInside:
                case IntersectionDetail.FullyContains:
                    return new GeometryHitTestResult(this, intersectionDetail);
            }
        }

        return null;
    }

    #region IGeometry3DEditor

    /// <inheritdoc />
    public override bool FillSurface(Brush brush, Point point)
    {
        return Geometry3D.FillSurface(brush, point);
    }

    /// <inheritdoc />
    public override bool FillSurface(Brush brush, Model3D surface)
    {
        return Geometry3D.FillSurface(brush, surface);
    }

    /// <inheritdoc />
    public override bool FillSurface(SurfaceInfo surfaceInfo, Model3D surface)
    {
        return Geometry3D.FillSurface(surfaceInfo, surface);
    }

    /// <inheritdoc />
    public override bool FillLine(Brush brush, Point point)
    {
        // A point picks an edge only within a tolerance of 15 passed to the geometry.
        return Geometry3D.FillLine(brush, point, 15);
    }

    /// <inheritdoc />
    public override bool FillLine(Brush brush, Line3DProjection line)
    {
        return Geometry3D.FillLine(brush, line);
    }

    #endregion

    /// <summary>
    /// 获取<see cref="FrameworkElement"/>的布局裁剪区域，以强调其大小。
    /// </summary>
    /// <returns>要设置为<see cref="UIElement.Clip" />值的<see cref="Geometry" /> 。</returns>
    /// <param name="layoutSlotSize">此元素的 <see cref="FrameworkElement.ArrangeOverride(Size)" /> 方法使用的布局槽的大小。</param>
    protected override Geometry? GetLayoutClip(Size layoutSlotSize) => null;

    #region Private members

    private void OnGeometry3DElementLoaded(object sender, RoutedEventArgs e)
    {
        // On loading, a folded shape is built once; an unfolded one is built by its unfold.
        if (ExpandType == ExpandType.Default)
        {
            Geometry3D.ForceToUpdate();
        }
    }

    private void OnExpanding(object sender, ExpandEventArgs e)
    {
        // The viewport offset and on-page centre are captured before unfolding so that the element
        // can be moved back to the same visual place afterwards; when not loaded there is nothing
        // to hold.
        if (IsLoaded)
        {
            _viewportOffsetWhenExpanding = Viewport3D.GetVisualOffset();
            _slideCenterWhenExpanding = Geometry2D.Center(Bounds);
        }
        else
        {
            _viewportOffsetWhenExpanding = null;
        }

        OnExpanding(e);
    }

    private void OnExpanded(object sender, ExpandEventArgs e)
    {
        // The position is held only when a matching capture exists, and the capture is cleared so
        // a later unfold cannot reuse it.
        if (IsLoaded && _viewportOffsetWhenExpanding.HasValue)
        {
            HoldCurrentPosition(_viewportOffsetWhenExpanding.Value, _slideCenterWhenExpanding);
            _viewportOffsetWhenExpanding = null;
        }

        OnExpanded(e);
    }

    private void OnFolding(object sender, FoldEventArgs e)
    {
        // Unlike unfolding, an earlier folding capture is not cleared when not loaded; OnFolded
        // still needs IsLoaded as well.
        if (IsLoaded)
        {
            _viewportOffsetWhenFolding = Viewport3D.GetVisualOffset();
            _slideCenterWhenFolding = Geometry2D.Center(Bounds);
        }
        OnFolding(e);
    }

    private void OnFolded(object sender, FoldEventArgs e)
    {
        if (IsLoaded && _viewportOffsetWhenFolding.HasValue)
        {
            HoldCurrentPosition(_viewportOffsetWhenFolding.Value, _slideCenterWhenFolding);
            _viewportOffsetWhenFolding = null;
        }

        OnFolded(e);
    }

    private void OnManipulationStarted(object sender, EventArgs e)
    {
        // The manipulator centre is recorded in page coordinates at the start so that it can be
        // pinned back to the same page point when the manipulation ends.
        _relativeCenterPointInSlide = ViewportPointToSlide(Viewport3D.ManipulatorCenter);
        OnManipulation3DStarted();
    }


    private void OnManipulationCompleted(object sender, EventArgs e)
    {
        // Rotation changes the manipulator centre inside the viewport; moving Location keeps that
        // centre where it was on the page.
        KeepCenterInSlide(_relativeCenterPointInSlide, Viewport3D.ManipulatorCenter);
        OnManipulation3DCompleted();
    }

    /// <summary>
    /// 将视口中的点转换成幻灯片中的点。
    /// </summary>
    /// <param name="pointInViewport">视口中的点。</param>
    /// <param name="centerInViewport">转换时依赖的中心点。用于呈现旋转视觉效果。</param>
    /// <returns>幻灯片中的点。</returns>
    private Point ViewportPointToSlide(Point pointInViewport, Point? centerInViewport = null)
    {
        // The viewport point is first shifted by Location into unrotated page coordinates, then
        // rotated about the given centre or, when none is given, the current bounds centre.
        pointInViewport.Offset(Location.X, Location.Y);
        centerInViewport ??= Geometry2D.Center(Bounds);
        var relatedX = centerInViewport.Value.X;
        var relatedY = centerInViewport.Value.Y;

        return new RotateTransform(Rotation, relatedX, relatedY).Transform(pointInViewport);
    }

    /// <summary>
    /// 保持几何图形的中心在旋转时（可操纵器的中心）保持不变。
    /// </summary>
    /// <param name="oldCenterInSlide">旋转前的中心点。</param>
    /// <param name="newCenterInViewport">将要旋转到的新中心点。</param>
    private void KeepCenterInSlide(Point oldCenterInSlide, Point newCenterInViewport)
    {
        // Both offsets are rotated by the negative angle to undo the element's rotation before
        // they are added to page coordinates.
        var offsetFromCenter = Geometry2D.Rotate(new Point(0, 0) - newCenterInViewport, -Rotation);
        var centerAfterRotation = oldCenterInSlide + offsetFromCenter;
        var offsetFromLocation = Geometry2D.Rotate(new Point(0, 0) - new Point(Width / 2, Height / 2), -Rotation);
        var locationAfterRotation = centerAfterRotation - offsetFromLocation;

        Location = new Point(locationAfterRotation.X - Width / 2, locationAfterRotation.Y - Height / 2);
    }

    /// <summary>
    /// 修改位置，保持当前视觉位置不变。
    /// </summary>
    /// <param name="oldOffsetInViewport">旧偏移量。</param>
    /// <param name="oldCenterInSlide">旧中心点。</param>
    private void HoldCurrentPosition(Vector oldOffsetInViewport, Point oldCenterInSlide)
    {
        // 该点相对于幻灯片的偏移量至此不变。
        Vector offsetFromSlide = oldOffsetInViewport - Viewport3D.GetVisualOffset();
        // 计算旋转前的中心点相对于幻灯片的绝对坐标。
        Point oldPointInSlide = ViewportPointToSlide(new Point(0, 0) + offsetFromSlide, oldCenterInSlide);
        // 根据偏移量计算新位置。
        double radians = MathHelper.DegreesToRadians(Rotation);
        double sin = Math.Sin(radians);
        double cos = Math.Cos(radians);
        // This matrix rotates by the element angle and translates to the held page point, placing
        // the element's local centre on the page.
        MatrixTransform rotation = new MatrixTransform(cos, sin, -sin, cos, oldPointInSlide.X, oldPointInSlide.Y);
        Point currentCenter = new Point(Width / 2, Height / 2);
        Point newCenterInSlide = rotation.Transform(currentCenter);
        RotateTransform inverseTransform = new RotateTransform(-Rotation, newCenterInSlide.X, newCenterInSlide.Y);
        // Rotating the held point back about the new centre gives the unrotated top-left that
        // makes the rotated element show in the same place.
        Point newLocation = inverseTransform.Transform(oldPointInSlide);
        // 更改位置。
        Location = newLocation;
    }

    /// <summary>
    /// Regions no larger than this in both directions are treated as point-like and get no region
    /// hit.
    /// </summary>
    private static readonly Size HitTestMinimalSize = new(6, 6);

    private static void CheckNull<T>([AllowNull][NotNull] T? value, [CallerArgumentExpression("value")] string? argumentExpression = null) where T : class
    {
        if (value == null)
        {
            // A NullReferenceException is thrown with the checked expression as text, so the
            // message names the exact member that was null.
            throw new NullReferenceException($"{argumentExpression} is null.");
        }
    }

    #endregion
}
