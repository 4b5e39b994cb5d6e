/*
 * Hosts a GeometryVisual3D in a WPF Viewport3D and layers its projected edge lines as 2D drawings
 * around the 3D scene, with two more 3D viewports for rotation and resizing manipulators. Five
 * visual children are kept in a fixed order, and the geometry viewport, resizing viewport and both
 * line drawings share one translation. AdjustContentToFitViewport3D keeps the control sized to the
 * content: it runs when bounds change, on arrange, after manipulation and after expand or fold,
 * then records the folded or expanded viewport rectangle. Expand and fold animation is delegated
 * to a player created for each Content, whose events are re-raised with 2D centers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Vector = System.Windows.Vector;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
	public sealed class GeometryViewport3D : System.Windows.Controls.Viewport3D, IManipulator
	{
		#region Fields

		/// <summary>
		/// Defaults to true; every change rebuilds the camera through InitializeCamera, which
		/// discards the previous camera and its position.
		/// </summary>
		public static readonly DependencyProperty IsOrthogonalProperty =
			DependencyProperty.Register("IsOrthogonal", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(true, (o, args) => ((GeometryViewport3D)o).OnIsOrthogonalChanged()));

		/// <summary>
		/// The change callback runs UpdateContent, which hooks the visual's events, adds it to the
		/// 3D children and creates the expand/fold player for it.
		/// </summary>
		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content", typeof(GeometryVisual3D), typeof(GeometryViewport3D),
				new PropertyMetadata(null, (o, args) => ((GeometryViewport3D)o).OnContentChanged(args)));

		/// <summary>
		/// UpdateContent replaces any local value with a one-way binding to the content's property
		/// of the same name.
		/// </summary>
		public static readonly DependencyProperty IsLineVisibleProperty =
			DependencyProperty.Register("IsLineVisible", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(true));

		public static readonly DependencyProperty IsSurfaceVisibleProperty =
			DependencyProperty.Register("IsSurfaceVisible", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(false));

		/// <summary>
		/// Changing either manipulator flag attaches or detaches the manipulators and sets
		/// ClipToBounds to false while any of them is visible.
		/// </summary>
		public static readonly DependencyProperty IsRotationManipulatorVisibleProperty =
			DependencyProperty.Register("IsRotationManipulatorVisible", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(false, (o, args) => ((GeometryViewport3D)o).OnManipulatorVisibleChanged()));

		public static readonly DependencyProperty IsResizingManipulatorVisibleProperty =
			DependencyProperty.Register("IsResizingManipulatorVisible", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(false, (o, args) => ((GeometryViewport3D)o).OnManipulatorVisibleChanged()));

		/// <summary>
		/// Copied to the resizing manipulators only when they are attached, so a later change has
		/// no effect until they are detached and attached again.
		/// </summary>
		public static readonly DependencyProperty IsZResizingEnabledProperty =
			DependencyProperty.Register("IsZResizingEnabled", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(true));

		public static readonly DependencyProperty IsZRotationEnabledProperty =
			DependencyProperty.Register("IsZRotationEnabled", typeof(bool), typeof(GeometryViewport3D),
				new PropertyMetadata(true));

		/// <summary>
		/// Shared by the geometry's directional and spot lights and by the directional lights of
		/// both manipulator viewports.
		/// </summary>
		private static readonly Vector3D s_defaultLightDirection = new Vector3D(-3, -2, -1);

		private static readonly Color s_defaultLightColor = Colors.White;

		/// <summary>
		/// Used for the manipulators' directional lights, so handles are lit more dimly than the
		/// white geometry lighting.
		/// </summary>
		private static readonly Color s_defaultLightGrayColor = Color.FromRgb(100, 100, 100);

		/// <summary>
		/// Initial Width and Height of the control, 300 by 300, before the first fit replaces them.
		/// </summary>
		public static Size DefaultViewport3DSize = new Size(300, 300);

		/// <summary>
		/// Initial viewport of the geometry visual and the reference width that scales the resizing
		/// handle thickness.
		/// </summary>
		public static Size DefaultViewportSize = new Size(1000, 1000);

		/// <summary>
		/// Width of the view volume, used only when an orthographic camera is created.
		/// </summary>
		private static double s_defaultDefaultCameraViewWidth = 12;

		/// <summary>
		/// Static and writable, so a new value affects only cameras built by later InitializeCamera
		/// calls.
		/// </summary>
		private static Point3D s_defaultCameraPosition = new Point3D(30, 20, 50);

		private static readonly Point3D s_defaultLightPosition = new Point3D(30, 20, 50);

		private static Vector3D s_defaultLookDirection = new Vector3D(-3, -2, -5);

		private Point _mManipulatorCenter;

		/// <summary>
		/// Zero after a fold; after an expand it holds the type passed to Expand or ExpandDirectly.
		/// </summary>
		private int _mExpandType;

		private EventHandler<Manipulation3DEventArgs> _mManipulationStarted;

		private EventHandler<Manipulation3DEventArgs> _mManipulationCompleted;

		private EventHandler<Manipulation3DEventArgs> _mManipulationDelta;

		private EventHandler<ExpandEventArgs> _mExpanding;

		private EventHandler<ExpandEventArgs> _mExpanded;

		private EventHandler<FoldEventArgs> _mFolding;

		private EventHandler<FoldEventArgs> _mFolded;

		private Viewport3DVisual _geometryVisual;

		private DrawingVisual _visibleLineVisual;

		private DrawingVisual _invisibleLineVisual;

		private Viewport3DVisual _rotationVisual;

		private Viewport3DVisual _resizingVisual;

		/// <summary>
		/// Set between BeginManipulating and EndManipulating; while true, content bounds changes do
		/// not refit the control.
		/// </summary>
		private bool m_inManipulation;

		/// <summary>
		/// Snapshot of the content's position bounds taken when manipulation begins;
		/// EndManipulating divides the final bounds by it.
		/// </summary>
		private Rect _mInitialContentBounds;

		/// <summary>
		/// Captured while the control is not yet loaded and an expanded viewport is known; used as
		/// the fallback size when expanded bounds are NaN or the control is unloaded.
		/// </summary>
		private Size _mInitialSize;

		/// <summary>
		/// Control size in the folded state, restored by OnFolded; a zero size means none has been
		/// recorded.
		/// </summary>
		private Size _mLastSize;

		/// <summary>
		/// Offset and viewport size recorded while expanding; OnFolded resets it to an empty
		/// rectangle.
		/// </summary>
		private Rect _mExpandedViewport;

		/// <summary>
		/// Offset and viewport size recorded while folded; reapplied when the content's position
		/// bounds contain NaN.
		/// </summary>
		private Rect _mFoldedViewport;

		private readonly RotationManipulators _rotationManipulators;

		private readonly ResizingManipulators _resizingManipulators;

		/// <summary>
		/// Added to the geometry lights when expansion starts and removed after folding ends.
		/// </summary>
		private readonly AmbientLight _ambientLight;

		/// <summary>
		/// The same collection instance is set as the light group's children, so adding or removing
		/// the ambient light changes the rendered scene directly.
		/// </summary>
		private readonly Model3DCollection _geometryLightCollection;

		private IGeometry3DPlayer _mPlayer;

		/// <summary>
		/// Lower limit for the scaled geometry viewport.
		/// </summary>
		public readonly Size MinViewportSize;

		public readonly Size DefaultRotationViewportSize;

		/// <summary>
		/// Handle thickness and radius at the 1000-wide reference viewport; both are divided by the
		/// viewport's scale so the handles do not grow with it.
		/// </summary>
		public const double DefaultResizingThickness = 0.015;

		public const double DefaultResizingRadius = 0.07;
		#endregion

		#region Properties

		/// <summary>
		/// 相机类型是否是正交相机
		/// </summary>
		public bool IsOrthogonal
		{
			get => (bool)GetValue(IsOrthogonalProperty);
			set => SetValue(IsOrthogonalProperty, value);
		}

		/// <summary>
		/// GeometryVisual3D
		/// </summary>
		public GeometryVisual3D Content
		{
			get => (GeometryVisual3D)GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}

		/// <summary>
		/// 线条是否可视
		/// </summary>
		public bool IsLineVisible
		{
			get => (bool)GetValue(IsLineVisibleProperty);
			set => SetValue(IsLineVisibleProperty, value);
		}

		/// <summary>
		/// 是否呈现表面
		/// </summary>
		public bool IsSurfaceVisible
		{
			get => (bool)GetValue(IsSurfaceVisibleProperty);
			set => SetValue(IsSurfaceVisibleProperty, value);
		}

		/// <summary>
		/// 旋转操纵器是否可见
		/// </summary>
		public bool IsRotationManipulatorVisible
		{
			get => (bool)GetValue(IsRotationManipulatorVisibleProperty);
			set => SetValue(IsRotationManipulatorVisibleProperty, value);
		}

		/// <summary>
		/// 缩放操纵其是否可见
		/// </summary>
		public bool IsResizingManipulatorVisible
		{
			get => (bool)GetValue(IsResizingManipulatorVisibleProperty);
			set => SetValue(IsResizingManipulatorVisibleProperty, value);
		}

		/// <summary>
		/// 是否允许Z轴方向的缩放
		/// </summary>
		public bool IsZResizingEnabled
		{
			get => (bool)GetValue(IsZResizingEnabledProperty);
			set => SetValue(IsZResizingEnabledProperty, value);
		}

		/// <summary>
		/// 是否允许Z轴方向的旋转
		/// </summary>
		public bool IsZRotationEnabled
		{
			get => (bool)GetValue(IsZRotationEnabledProperty);
			set => SetValue(IsZRotationEnabledProperty, value);
		}

		/// <summary>
		/// 使用的照相机
		/// </summary>
		public new Camera Camera
		{
			// Both manipulator viewports bind their cameras to this property, so the handles are
			// projected with the geometry's camera.
			get => base.Camera;
			private set => base.Camera = value;
		}

		/// <summary>
		/// 操纵器控件的中心，辅助[Viewport3D]用来定位操纵器的相对位置
		/// </summary>
		public Point ManipulatorCenter
		{
			// Projection of the model origin into control coordinates, recomputed when a
			// manipulation starts and when it completes.
			get => _mManipulatorCenter;
			private set => _mManipulatorCenter = value;
		}

		/// <summary>
		/// 当前的伸缩状态
		/// </summary>
		public int ExpandType
		{
			get => _mExpandType;
			private set => _mExpandType = value;
		}

		/// <summary>
		/// 展开状态下占据的视图，用于动画过程中展开/收起图形的参考
		/// </summary>
		public Rect ExpandedViewport
		{
			get => _mExpandedViewport;
			// Also resizes the geometry viewport to this size with its origin at 0,0; the
			// rectangle's location is only stored.
			set
			{
				_mExpandedViewport = value;
				SetGeometryVisualViewportSize(value.Size);
			}
		}

		/// <summary>
		/// 折叠状态下占据的视图，用于动画过程中展开/收起图形的参考。
		/// 更新此值基本上不会改变当前的视图大小。
		/// </summary>
		public Rect FoldedViewport
		{
			get => _mFoldedViewport;
			set
			{
				// As with ExpandedViewport, only the size reaches the geometry viewport; the
				// location is kept for later use.
				_mFoldedViewport = value;
				SetGeometryVisualViewportSize(value.Size);
			}
		}

		public event EventHandler<Manipulation3DEventArgs> ManipulationStarted
		{
			add => _mManipulationStarted += value;
			remove => _mManipulationStarted -= value;
		}

		public event EventHandler<Manipulation3DEventArgs> ManipulationCompleted
		{
			add => _mManipulationCompleted += value;
			remove => _mManipulationCompleted -= value;
		}

		public event EventHandler<Manipulation3DEventArgs> ManipulationDelta
		{
			add => _mManipulationDelta += value;
			remove => _mManipulationDelta -= value;
		}

		public event EventHandler<ExpandEventArgs> Expanding
		{
			add => _mExpanding += value;
			remove => _mExpanding -= value;
		}

		public event EventHandler<ExpandEventArgs> Expanded
		{
			add => _mExpanded += value;
			remove => _mExpanded -= value;
		}

		public event EventHandler<FoldEventArgs> Folding
		{
			add => _mFolding += value;
			remove => _mFolding -= value;
		}

		public event EventHandler<FoldEventArgs> Folded
		{
			add => _mFolded += value;
			remove => _mFolded -= value;
		}

		/// <summary>
		/// The base Viewport3D's 3D children, which hold the geometry light model and the content
		/// visual.
		/// </summary>
		private Visual3DCollection Children => base.Children;

		private Viewport3DVisual GeometryVisual
		{
			get => _geometryVisual;
			set => _geometryVisual = value;
		}

		private DrawingVisual VisibleLineVisual
		{
			get => _visibleLineVisual;
			set => _visibleLineVisual = value;
		}

		private DrawingVisual InvisibleLineVisual
		{
			get => _invisibleLineVisual;
			set => _invisibleLineVisual = value;
		}

		private Viewport3DVisual RotationVisual
		{
			get => _rotationVisual;
			set => _rotationVisual = value;
		}

		private Viewport3DVisual ResizingVisual
		{
			get => _resizingVisual;
			set => _resizingVisual = value;
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Order matters: Content is set first so the player and event hooks exist, the geometry
		/// visual must exist before the resizing viewport binds to its Viewport, and the
		/// manipulators and manipulator lights need both manipulator viewports. A null visual
		/// leaves Content null, because the property's default is already null and no change
		/// callback runs.
		/// </summary>
		public GeometryViewport3D(GeometryVisual3D visual)
		{
			// 初始化操纵器
			_rotationManipulators = new RotationManipulators();
			_resizingManipulators = new ResizingManipulators();
			// 初始化灯光
			_ambientLight = new AmbientLight { Color = DefaultLightColor };
			// A white directional light and a white spot light share one direction; the spot light
			// also uses the default position.
			_geometryLightCollection = new Model3DCollection
			{
				new DirectionalLight
				{
					Direction = DefaultLightDirection,
					Color = DefaultLightColor
				},
				new SpotLight()
				{
					Color = DefaultLightColor,
					Position = DefaultLightPosition,
					Direction = DefaultLightDirection
				}
			};
			MinViewportSize = new Size(1, 1);
			DefaultRotationViewportSize = new Size(500, 500);
			Content = visual; // 先设置Content，方便其他部分的初始化
			InitializeInvisibleLineVisual();
			InitializeGeometryVisual();
			InitializeVisibleLineVisual();
			InitializeGeometryLight();
			InitializeCamera();
			InitializeRotationVisual();
			InitializeResizingVisual();
			InitializeManipulators();
			InitializeRotationLight();
			InitializeResizingLight();
		}
		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// The bounds snapshot feeds the size ratio in EndManipulating; clipping is turned off only
		/// when no manipulator is shown, so the content may draw past the control during the drag.
		/// </summary>
		public void BeginManipulating()
		{
			m_inManipulation = true;
			_mInitialContentBounds = Content.GeometryBuilder.CalculatePositionBounds();
			Content.IsLiveRendering = true;
			if (!HasAnyManipulator())
			{
				ClipToBounds = false;
			}
		}

		/// <summary>
		/// Scales the control by how much the content grew, refits only if it did, recenters the
		/// rotation handle, turns live rendering off, restores clipping and redraws the projected
		/// lines from the final geometry.
		/// </summary>
		public void EndManipulating()
		{
			m_inManipulation = false;
			if (ApplyManipulationToViewport3D())
			{
				AdjustContentToFitViewport3D(new Size(Width, Height));
			}
			AdjustRotationManipulatorToCenter();
			Content.IsLiveRendering = false;
			if (!HasAnyManipulator())
			{
				ClipToBounds = true;
			}
			UpdateProjectionLines();
		}

		/// <summary>
		/// Translation currently applied to the geometry visual, or a zero vector when no transform
		/// is set; RecordViewportSize uses it as the rectangle origin.
		/// </summary>
		public Vector GetVisualOffset()
		{
			Transform transform = GeometryVisual?.Transform;
			if (transform == null)
				return default;

			return new Vector(transform.Value.OffsetX, transform.Value.OffsetY);
		}

		/// <summary>
		/// The duration is set before Expand so the player uses it; ExpandType changes as soon as
		/// the call returns, not when the animation ends.
		/// </summary>
		public void Expand(Duration duration, int type = 1)
		{
			_mPlayer.Duration = duration;
			_mPlayer.Expand(type);
			ExpandType = type;
		}

		/// <summary>
		/// Starts the expansion and stops the player right after, with ExpandType set the same way
		/// as in Expand.
		/// </summary>
		public void ExpandDirectly(Duration duration, int type = 1)
		{
			_mPlayer.Duration = duration;
			_mPlayer.Expand(type);
			_mPlayer.Stop();
			ExpandType = type;
		}

		public void Fold(Duration duration)
		{
			_mPlayer.Duration = duration;
			_mPlayer.Fold();
			ExpandType = 0;
		}

		/// <summary>
		/// Unlike Fold, no duration is set, so the player keeps the one it last had.
		/// </summary>
		public void FoldDirectly()
		{
			_mPlayer.Fold();
			_mPlayer.Stop();
			ExpandType = 0;
		}

		public void Stop()
		{
			_mPlayer.Stop();
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Fixed at five because the base viewport's own visual is taken over as one of the five
		/// children listed below.
		/// </summary>
		protected override int VisualChildrenCount => 5;

		/// <summary>
		/// The index order is the drawing order: hidden lines under the 3D geometry, visible lines
		/// over it, then the rotation and resizing handles on top.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			switch (index)
			{
				case 0:
					return InvisibleLineVisual;
				case 1:
					return GeometryVisual;
				case 2:
					return VisibleLineVisual;
				case 3:
					return RotationVisual;
				case 4:
					return ResizingVisual;
				default:
					throw new IndexOutOfRangeException("index");
			}
		}

		/// <summary>
		/// Refits only when no manipulator is shown and the final size differs from RenderSize by
		/// more than 1e-05; finalSize is always returned unchanged.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			if (!HasAnyManipulator() && !Nearly.Equals(finalSize, RenderSize, 1e-05))
			{
				AdjustContentToFitViewport3D(finalSize); // 此处Content可能已经加载完毕，但是ViewPort可能会发生变化
				// Skipped while expanding, because the expanding branch of the fit relies on the
				// expanded bounds rather than a fresh geometry update.
				if (!Content.IsExpanding)
				{
					Geometry3DHelper.ForceToUpdateIgnoringVisibility(Content);
				}
			}
			return finalSize;
		}
		#endregion

		#region Initialization

		private void InitializeInvisibleLineVisual()
		{
			InvisibleLineVisual = new DrawingVisual();
			AddVisualChild(InvisibleLineVisual);
		}

		/// <summary>
		/// base.GetVisualChild(0) is the Viewport3D's built-in Viewport3DVisual that renders its
		/// Children and Camera; it is removed and re-added so it becomes this control's child. Its
		/// viewport starts at 1000 by 1000, independent of Width and Height.
		/// </summary>
		private void InitializeGeometryVisual()
		{
			Width = DefaultViewport3DSize.Width; // 设置宽高主要用于设计时预览，不会影响真实的实例。
			Height = DefaultViewport3DSize.Height;
			GeometryVisual = (Viewport3DVisual)base.GetVisualChild(0);
			if (GeometryVisual == null)
				throw new InvalidOperationException("GeometryVisual is null");
			RemoveVisualChild(GeometryVisual);
			AddVisualChild(GeometryVisual);
			GeometryVisual.Viewport = new Rect(DefaultViewportSize);
		}

		private void InitializeVisibleLineVisual()
		{
			VisibleLineVisual = new DrawingVisual();
			AddVisualChild(VisibleLineVisual);
		}

		/// <summary>
		/// Fixed 500 by 500 viewport; it does not share the geometry transform and is positioned by
		/// AdjustRotationManipulatorToCenter instead.
		/// </summary>
		private void InitializeRotationVisual()
		{
			RotationVisual = new Viewport3DVisual { Viewport = new Rect(DefaultRotationViewportSize) };
			var cameraBinding = new Binding("Camera") { Source = this };
			BindingOperations.SetBinding(RotationVisual, Viewport3DVisual.CameraProperty, cameraBinding);
			AddVisualChild(RotationVisual);
		}

		/// <summary>
		/// Shares both camera and viewport with the geometry visual, and later the same
		/// translation, so the resizing handles line up with the geometry on screen.
		/// </summary>
		private void InitializeResizingVisual()
		{
			ResizingVisual = new Viewport3DVisual();
			var cameraBinding = new Binding("Camera") { Source = this };
			var viewportBinding = new Binding("Viewport") { Source = GeometryVisual };
			BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.CameraProperty, cameraBinding);
			BindingOperations.SetBinding(ResizingVisual, Viewport3DVisual.ViewportProperty, viewportBinding);
			AddVisualChild(ResizingVisual);
		}

		/// <summary>
		/// Replaces the camera on each call and resets position and look direction to the static
		/// defaults; the perspective camera keeps its default field of view.
		/// </summary>
		private void InitializeCamera()
		{
			if (IsOrthogonal)
			{
				Camera = new OrthographicCamera { Width = DefaultCameraViewWidth };
			}
			else
			{
				Camera = new PerspectiveCamera();
			}
			((ProjectionCamera)Camera).Position = DefaultCameraPosition;
			((ProjectionCamera)Camera).LookDirection = DefaultLookDirection;
		}

		/// <summary>
		/// 将模型照射到需要的光线
		/// </summary>
		private void InitializeGeometryLight()
		{
			Children.Add(
				new ModelVisual3D
				{
					Content = new Model3DGroup { Children = _geometryLightCollection }
				}
			);
		}

		/// <summary>
		/// 将旋转操纵器照射到需要的光线
		/// </summary>
		private void InitializeRotationLight()
		{
			// Gray directional light plus a default AmbientLight, placed inside the rotation
			// viewport so it lights only the rotation handles.
			Visual3DCollection collection = RotationVisual.Children;
			var visual = new ModelVisual3D();
			var group = new Model3DGroup();
			var lightCollection = new Model3DCollection
			{
				new DirectionalLight
				{
					Direction = DefaultLightDirection,
					Color = DefaultLightGrayColor
				},
				new AmbientLight()
			};
			group.Children = lightCollection;
			visual.Content = group;
			collection.Add(visual);
		}

		/// <summary>
		/// 将缩放操纵器照射到需要的光线
		/// </summary>
		private void InitializeResizingLight()
		{
			// Same lighting as the rotation viewport, kept separate because each Viewport3DVisual
			// lights only its own children.
			Visual3DCollection collection = ResizingVisual.Children;
			var visual = new ModelVisual3D();
			var group = new Model3DGroup();
			var lightCollection = new Model3DCollection
			{
				new DirectionalLight
				{
					Direction = DefaultLightDirection,
					Color = DefaultLightGrayColor
				},
				new AmbientLight()
			};
			group.Children = lightCollection;
			visual.Content = group;
			collection.Add(visual);
		}
		#endregion

		/// <summary>
		/// Rebuilds both line drawings from Content.Lines. Pens are keyed by group flag from
		/// Content.LineBrushes, and lines whose flag has no brush are skipped. Each RenderOpen
		/// replaces the previous drawing entirely.
		/// </summary>
		private void UpdateProjectionLines()
		{
			if (Content == null || InvisibleLineVisual == null || VisibleLineVisual == null)
				return;

			// 可视线的画笔集合
			var visiblePens = new Dictionary<int, Pen>();
			foreach (KeyValuePair<int, Brush> lineBrush in Content.LineBrushes)
			{
				visiblePens.Add(
					lineBrush.Key,
					new Pen(lineBrush.Value, Content.LineThickness)
					{
						StartLineCap = PenLineCap.Round,
						EndLineCap = PenLineCap.Round
					}
				);
			}

			// 不可见线的画刷集合
			var invisibleBrushes = new Dictionary<int, Brush>();
			// Brushes are cloned so the 0.3 opacity below changes only the hidden-line copies and
			// not the content's own brushes.
			foreach (KeyValuePair<int, Brush> brushPair in Content.LineBrushes)
			{
				invisibleBrushes.Add(brushPair.Key, brushPair.Value.Clone());
			}
			// 不可见线的画笔
			var invisiblePens = new Dictionary<int, Pen>();
			foreach (KeyValuePair<int, Brush> brushPair in invisibleBrushes)
			{
				invisiblePens.Add(
					brushPair.Key,
					new Pen(brushPair.Value, Content.LineThickness)
					{
						DashStyle = DashStyles.Dash,
						StartLineCap = PenLineCap.Round,
						EndLineCap = PenLineCap.Round
					}
				);
			}
			// Hidden lines end up dashed and faint, drawn in the layer under the geometry.
			invisiblePens.ForEach(x => x.Value.Brush.Opacity = 0.3);
			using (DrawingContext context = InvisibleLineVisual.RenderOpen())
			{
				IEnumerable<Line3DProjection> lines = Content.Lines.Where(x => !x.IsVisible);
				foreach (Line3DProjection projection in lines)
				{
					if (invisibleBrushes.ContainsKey(projection.GroupFlag))
					{
						context.DrawLine(invisiblePens[projection.GroupFlag], projection.Start, projection.End);
					}
				}
				context.Close();
			}
			using (DrawingContext context = VisibleLineVisual.RenderOpen())
			{
				IEnumerable<Line3DProjection> lines = Content.Lines.Where(x => x.IsVisible);
				foreach (Line3DProjection projection in lines)
				{
					if (visiblePens.ContainsKey(projection.GroupFlag))
					{
						context.DrawLine(visiblePens[projection.GroupFlag], projection.Start, projection.End);
					}
				}
				context.Close();
			}
		}

		/// <summary>
		/// The old visual loses its handlers and its player is disposed. For the new one, handlers
		/// are removed before being added so they are never subscribed twice. The factory receives
		/// Content, which already equals newVisual because this runs from the property-changed
		/// callback. A null player throws.
		/// </summary>
		private void UpdateContent(GeometryVisual3D oldVisual, GeometryVisual3D newVisual)
		{
			if (oldVisual != null)
			{
				oldVisual.BoundsChanged -= OnVisualBoundsChanged;
				oldVisual.LinesUpdated -= OnVisualOnLinesUpdated;
				if (Children.Contains(oldVisual))
				{
					Children.Remove(oldVisual);
				}
				if (_mPlayer != null)
				{
					_mPlayer.Expanding -= OnExpanding;
					_mPlayer.Expanded -= OnExpanded;
					_mPlayer.Folding -= OnFolding;
					_mPlayer.Folded -= OnFolded;
					_mPlayer.Dispose();
				}
			}
			if (newVisual != null)
			{
				newVisual.BoundsChanged -= OnVisualBoundsChanged;
				newVisual.BoundsChanged += OnVisualBoundsChanged;
				newVisual.LinesUpdated -= OnVisualOnLinesUpdated;
				newVisual.LinesUpdated += OnVisualOnLinesUpdated;
				var lineVisibleBinding = new Binding { Source = newVisual, Path = new PropertyPath("IsLineVisible"), Mode = BindingMode.OneWay };
				var surfaceVisibleBinding = new Binding { Source = newVisual, Path = new PropertyPath("IsSurfaceVisible"), Mode = BindingMode.OneWay };
				SetBinding(IsLineVisibleProperty, lineVisibleBinding);
				SetBinding(IsSurfaceVisibleProperty, surfaceVisibleBinding);
				if (!Children.Contains(newVisual))
				{
					Children.Add(newVisual);
				}
				_mPlayer = Geometry3DPlayerFactory.CreatePlayer(Content);
				if (_mPlayer == null)
					throw new InvalidOperationException("_player is null; Failed to find palyer for Content");
				_mPlayer.Expanding += OnExpanding;
				_mPlayer.Expanded += OnExpanded;
				_mPlayer.Folding += OnFolding;
				_mPlayer.Folded += OnFolded;
			}
		}

		/// <summary>
		/// Each branch checks Contains first, so repeated calls attach or detach at most once.
		/// Attaching sets the target, subscribes, adds the handles to their viewport and positions
		/// them. Attaching the resizing handles also turns off line visibility sensitivity on the
		/// content, and detaching turns it back on.
		/// </summary>
		private void InitializeManipulators()
		{
			if (IsRotationManipulatorVisible)
			{
				if (!RotationVisual.Children.Contains(_rotationManipulators))
				{
					_rotationManipulators.Target = Content;
					_rotationManipulators.ManipulationStarted += OnRotationStarted;
					_rotationManipulators.ManipulationCompleted += OnRotationCompleted;
					_rotationManipulators.ManipulationDelta += OnManipulationDelta;
					RotationVisual.Children.Add(_rotationManipulators);
					AdjustRotationManipulatorToCenter();
				}
			}
			else
			{
				if (RotationVisual.Children.Contains(_rotationManipulators))
				{
					_rotationManipulators.Target = null;
					_rotationManipulators.ManipulationStarted -= OnRotationStarted;
					_rotationManipulators.ManipulationCompleted -= OnRotationCompleted;
					_rotationManipulators.ManipulationDelta -= OnManipulationDelta;
					RotationVisual.Children.Remove(_rotationManipulators);
				}
			}
			if (IsResizingManipulatorVisible)
			{
				if (!ResizingVisual.Children.Contains(_resizingManipulators))
				{
					_resizingManipulators.Target = Content;
					_resizingManipulators.IsZVisibile = IsZResizingEnabled;
					_resizingManipulators.SizeChanged += OnResizingSizeChanged;
					_resizingManipulators.ManipulationStarted += OnResizingStarted;
					_resizingManipulators.ManipulationCompleted += OnResizingCompleted;
					_resizingManipulators.ManipulationDelta += OnManipulationDelta;
					ResizingVisual.Children.Add(_resizingManipulators);
					Content.IsLineVisibilitySensitive = false;
					AdjustResizingManipulatorSize();
					KeepResizingManipulatorSpecifiedThickness();
				}
			}
			else
			{
				if (ResizingVisual.Children.Contains(_resizingManipulators))
				{
					_resizingManipulators.Target = null;
					_resizingManipulators.SizeChanged -= OnResizingSizeChanged;
					_resizingManipulators.ManipulationStarted -= OnResizingStarted;
					_resizingManipulators.ManipulationCompleted -= OnResizingCompleted;
					_resizingManipulators.ManipulationDelta -= OnManipulationDelta;
					ResizingVisual.Children.Remove(_resizingManipulators);
					Content.IsLineVisibilitySensitive = true;
				}
			}
		}

		#region Content/Viewport3D大小布局相关

		/// <summary>
		/// Fits the control to the content and moves all layered visuals so the geometry's top-left
		/// lands at half the line thickness. Expanded state: the size is the expanded bounds plus
		/// thickness, e.g. bounds (-10, 5, 200, 100) with thickness 2 give 202 by 102 and offset
		/// (11, -4). Folded state: the geometry is scaled uniformly to fill desiredSize.
		/// </summary>
		private void AdjustContentToFitViewport3D(Size desiredSize)
		{
			if (Content != null && GeometryVisual != null)
			{
				if (Content.IsExpanding)
				{
					Rect bounds = Content.ExpandedBounds;
					double thickness = Content.LineThickness;
					double width = bounds.Width + thickness;
					double height = bounds.Height + thickness;
					if (width < 0)
					{
						width = 0;
					}
					if (height < 0)
					{
						height = 0;
					}
					double offsetX = thickness / 2 - bounds.Left;
					double offsetY = thickness / 2 - bounds.Top;
					// NaN bounds or an unloaded control fall back to the captured initial size and
					// the recorded expanded offset.
					if (bounds.HasAnyNaN() || !IsLoaded)
					{
						Width = _mInitialSize.Width;
						Height = _mInitialSize.Height;
						offsetX = _mExpandedViewport.Left;
						offsetY = _mExpandedViewport.Top;
					}
					else
					{
						if (!Nearly.Equals(width, Width, 1e-05))
						{
							Width = width;
						}
						if (!Nearly.Equals(height, Height, 1e-05))
						{
							Height = height;
						}
					}
					ApplyTransformToVisuals(offsetX, offsetY);
				}
				else
				{
					// Before loading, with an expanded viewport known, only the current size is
					// captured and no transform is applied.
					if (!IsLoaded && !_mExpandedViewport.IsZeroSize())
					{
						_mInitialSize = new Size(Width, Height);
					}
					else
					{
						Rect viewport = GeometryVisual.Viewport;
						Rect geometryBounds = Content.GeometryBuilder.CalculatePositionBounds();
						// Unusable bounds restore the recorded folded viewport and offset instead
						// of fitting.
						if (geometryBounds.HasAnyNaN())
						{
							SetGeometryVisualViewportSize(_mFoldedViewport.Size);
							ApplyTransformToVisuals(_mFoldedViewport.X, _mFoldedViewport.Y);
							return;
						}
						double offsetX = Content.LineThickness / 2 - Content.Bounds.Left, offsetY = Content.LineThickness / 2 - Content.Bounds.Top;
						if (geometryBounds != Rect.Empty && geometryBounds != new Rect())
						{
							// The smaller ratio wins so both axes fit, e.g. desired 300 by 300,
							// thickness 2 and bounds 149 by 98 give ratios 2 and about 3.04, so
							// ratio 2, size 300 by 198, and a 1000-wide viewport scaled to 2000.
							double ratio = (desiredSize.Width - Content.LineThickness) / geometryBounds.Width,
								   ratioY = (desiredSize.Height - Content.LineThickness) / geometryBounds.Height;
							if (ratioY < ratio)
								ratio = ratioY;
							// 视口内容尽可能撑满显示区域（除了边线的厚度和操纵器的高/宽空间）
							double width = geometryBounds.Width * ratio + Content.LineThickness,
								   height = geometryBounds.Height * ratio + Content.LineThickness;
							if (width < 0)
							{
								width = 0;
							}
							if (height < 0)
							{
								height = 0;
							}
							if (!Nearly.Equals(Width, width, 1e-05) || !Nearly.Equals(Height, height, 1e-05))
							{
								Width = width;
								Height = height;
							}
							double viewportWidth = viewport.Width * ratio,
								   viewportHeight = viewport.Height * ratio;
							// 调整长宽比 viewport
							if (viewportWidth < MinViewportSize.Width)
							{
								viewportWidth = MinViewportSize.Width;
							}
							if (viewportHeight < MinViewportSize.Height)
							{
								viewportHeight = MinViewportSize.Width;
							}
							viewport = new Rect(0, 0, viewportWidth, viewportHeight);
							// Viewport3D 的 Viewport 属性发生变化时，计算出的几何图形的位置边界可能会绝对改变
							if (!Nearly.Equals(viewport, GeometryVisual.Viewport, 1e-05))
							{
								GeometryVisual.Viewport = viewport;
								// Bounds are recomputed because the projected positions change
								// with the viewport, and the offsets below must match the new
								// projection.
								geometryBounds = Content.GeometryBuilder.CalculatePositionBounds();
							}
							offsetX = Content.LineThickness / 2 - geometryBounds.Left;
							offsetY = Content.LineThickness / 2 - geometryBounds.Top;
						}
						ApplyTransformToVisuals(offsetX, offsetY);
					}
				}
			}
		}

		/// <summary>
		/// One TranslateTransform is shared by the geometry, the resizing handles and both line
		/// drawings but not the rotation viewport; each call also records the current viewport.
		/// </summary>
		private void ApplyTransformToVisuals(double offsetX, double offsetY)
		{
			var transform = new TranslateTransform(offsetX, offsetY);
			GeometryVisual.Transform = transform;
			ResizingVisual.Transform = transform;
			InvisibleLineVisual.Transform = transform;
			VisibleLineVisual.Transform = transform;
			RecordViewportSize(GeometryVisual.Viewport.Size);
		}

		private void SetGeometryVisualViewportSize(Size size)
		{
			GeometryVisual.Viewport = new Rect(new Point(), size);
		}

		/// <summary>
		/// Moves the center of the rotation handles' bounds onto the projected origin, e.g. desired
		/// (120, 80) and handle center (250, 250) give a translation of (-130, -170).
		/// </summary>
		private void AdjustRotationManipulatorToCenter()
		{
			Point desiredCenter = CalculateManipulationCenter();
			Point controlCenter = RotationVisual.DescendantBounds.Center();
			double x = desiredCenter.X - controlCenter.X;
			double y = desiredCenter.Y - controlCenter.Y;
			RotationVisual.Transform = new TranslateTransform(x, y);
		}
		#endregion

		#region Resizing manipulator

		/// <summary>
		/// 让Resizing操纵器的大小合适，以便显示
		/// </summary>
		private void AdjustResizingManipulatorSize()
		{
			// Does nothing unless the resizing handles are attached; they take the content's
			// GeometrySize.
			if (Content != null && ResizingVisual.Children.Contains(_resizingManipulators))
			{
				_resizingManipulators.Size = Content.GeometrySize;
				_resizingManipulators.ApplySizeToManipulators();
			}
		}

		/// <summary>
		/// 让Resizing操纵器的厚度和半径保持一份同样，这样操纵器就不会随着视图大小而变化
		/// 主要是因为三维中改变了视图大小，那么操作器也会被迫改变自己的大小
		/// </summary>
		private void KeepResizingManipulatorSpecifiedThickness()
		{
			// Ratio of the current viewport width to the 1000 reference, e.g. a 2000-wide viewport
			// gives 2, so thickness becomes 0.0075 and radius 0.035.
			double offset = ResizingVisual.Viewport.Width / DefaultViewportSize.Width;
			_resizingManipulators.Thickness = DefaultResizingThickness / offset;
			_resizingManipulators.Radius = DefaultResizingRadius / offset;
		}

		/// <summary>
		/// Returns false when both width and height ratios are within 1e-05 of 1. Otherwise only
		/// the part of Width and Height without the line thickness is scaled, e.g. Width 202,
		/// thickness 2 and bounds width 100 to 150 give 200 × 1.5 + 2 = 302.
		/// </summary>
		private bool ApplyManipulationToViewport3D()
		{
			double offsetX = Content.Bounds.Width / _mInitialContentBounds.Width,
				   offsetY = Content.Bounds.Height / _mInitialContentBounds.Height;
			if (Nearly.Equals(offsetX, 1, 1e-05) && Nearly.Equals(offsetY, 1, 1e-05))
				return false;

			Width = (Width - Content.LineThickness) * offsetX + Content.LineThickness;
			Height = (Height - Content.LineThickness) * offsetY + Content.LineThickness;
			return true;
		}

		#endregion

		/// <summary>
		/// Expanding stores the expanded rectangle; otherwise the folded rectangle and the control
		/// size are stored for OnFolded to restore.
		/// </summary>
		private void RecordViewportSize(Size viewportSize)
		{
			if (Content.IsExpanding)
			{
				_mExpandedViewport = new Rect((Point)GetVisualOffset(), viewportSize);
			}
			else
			{
				_mLastSize = new Size(Width, Height);
				// 记录视口和几何在视口的位置，展开或折叠后还原位置
				_mFoldedViewport = new Rect((Point)GetVisualOffset(), viewportSize);
			}
		}

		private Point CalculateManipulationCenter()
		{
			// The center is the model origin (0,0,0) projected to 2D.
			return PointToViewport3D(new Point3D());
		}

		private Point PointToViewport3D(Point3D point)
		{
			// The point from Content.VisualToScreen is shifted by the geometry visual's
			// translation so it is in this control's coordinates.
			Point screenPoint = Content.VisualToScreen(point);
			Transform transform = GeometryVisual.Transform;
			if (transform != null)
				screenPoint = transform.Transform(screenPoint);
			return screenPoint;
		}
		#endregion

		#region Events

		/// <summary>
		/// Ignored during manipulation. With clipping on, the content is fitted to the current
		/// size; with clipping off, which happens while a manipulator is shown, the target is the
		/// geometry's projected size plus thickness, so the control grows with the content. Handles
		/// are resized and recentered afterwards.
		/// </summary>
		private void OnVisualBoundsChanged(object sender, ValueChangeEventArgs<Rect> e)
		{
			if (!m_inManipulation)
			{
				// 此处会改变GeometryVisual.Viewport
				if (ClipToBounds)
				{
					AdjustContentToFitViewport3D(new Size(Width, Height));
				}
				else
				{
					double thickness = Content.LineThickness;
					Size desiredSize = Content.GeometryBuilder.CalculatePositionBounds().Size;
					AdjustContentToFitViewport3D(
						new Size(
							desiredSize.Width + thickness,
							desiredSize.Height + thickness));
				}
				AdjustResizingManipulatorSize();
				AdjustRotationManipulatorToCenter();
			}
		}

		private void OnVisualOnLinesUpdated(IEnumerable<Line3DProjection> lines)
		{
			UpdateProjectionLines();
		}

		private void OnContentChanged(DependencyPropertyChangedEventArgs args)
		{
			// The as casts pass null for a missing or non-matching value, which UpdateContent
			// treats as no visual.
			UpdateContent(args.OldValue as GeometryVisual3D, args.NewValue as GeometryVisual3D);
		}

		private void OnExpanding(object sender, ExpandEventArgs e)
		{
			// Handlers receive the center already in control coordinates; the ambient light is
			// added after they run.
			e.Center = PointToViewport3D(e.Center3D);

			if (_mExpanding != null)
				_mExpanding(this, e);

			AddAmbientLight();
		}

		private void OnExpanded(object sender, ExpandEventArgs e)
		{
			// Fits to the expanded bounds plus line thickness; the Expanded event is raised only
			// when neither the expanded width nor the control Height is NaN.
			Size size = Content.ExpandedBounds.Size;
			var desiredSize = new Size(size.Width + Content.LineThickness,
				size.Height + Content.LineThickness);
			// 展开使得增加了一次View的转换
			AdjustContentToFitViewport3D(desiredSize);

			if (double.IsNaN(size.Width) == false && double.IsNaN(Height) == false)
			{
				e.Center = PointToViewport3D(e.Center3D);
				if (_mExpanded != null)
					_mExpanded(this, e);
			}
		}

		private void OnFolding(object sender, FoldEventArgs e)
		{
			e.Center = PointToViewport3D(e.Center3D);

			if (_mFolding != null)
				_mFolding(this, e);
		}

		private void OnFolded(object sender, FoldEventArgs e)
		{
			bool executeAdjustContent = false;
			// Prefers the size recorded in the folded state; without one it falls back to the
			// vertex bounds plus thickness. If both are unavailable, no fit happens and Folded is
			// not raised.
			if (_mLastSize != new Size())
			{
				Width = _mLastSize.Width;
				Height = _mLastSize.Height;
				executeAdjustContent = true;
			}
			else
			{
				Rect bounds = Content.GeometryBuilder.CalculateVertexBounds();
				if (bounds.HasAnyNaN() == false)
				{
					Width = bounds.Width + Content.LineThickness;
					Height = bounds.Height + Content.LineThickness;
					executeAdjustContent = true;
				}
			}

			if (executeAdjustContent)
			{
				// View转换，这个过程会调整Viewport3D的大小把图形内容填充满
				AdjustContentToFitViewport3D(new Size(Width, Height));
				e.Center = PointToViewport3D(e.Center3D);

				if (_mFolded != null)
					_mFolded(this, e);
			}
			// Always runs, so the expanded rectangle is empty again and the unloaded-control check
			// in the fit no longer captures an initial size.
			_mExpandedViewport = new Rect();
			RemoveAmbientLight();
		}

		private void OnIsOrthogonalChanged()
		{
			InitializeCamera();
		}

		private void OnManipulatorVisibleChanged()
		{
			InitializeManipulators();
			// Clipping is on only while no manipulator is visible, which matches the branch choice
			// in OnVisualBoundsChanged.
			ClipToBounds = !HasAnyManipulator();
		}

		private void OnResizingSizeChanged(object sender, ValueChangeEventArgs<Size3D> e)
		{
			// The resizing handles' new size is written back to the content.
			Content.GeometrySize = e.NewValue;
		}

		private void OnRotationStarted(object sender, EventArgs e)
		{
			OnManipulationStarted();
		}

		private void OnRotationCompleted(object sender, EventArgs e)
		{
			OnManipulationCompleted();
		}

		private void OnResizingStarted(object sender, EventArgs e)
		{
			OnManipulationStarted();
		}

		private void OnResizingCompleted(object sender, EventArgs e)
		{
			// 仅当Resizing操纵完成后，才让图形成为可见，否则图形直接跳转到完整大小看起来不太自然
			// 但是如果修改Content的时候不处理隐藏的几何图形，那么会显示错误
			Geometry3DHelper.ForceToUpdateWithVisibility(Content);
			OnManipulationCompleted();
		}

		private void OnManipulationStarted()
		{
			// BeginManipulating runs before the event so handlers see live rendering already on.
			BeginManipulating();
			ManipulatorCenter = CalculateManipulationCenter();
			if (_mManipulationStarted != null)
				_mManipulationStarted(this, new Manipulation3DEventArgs());
		}

		private void OnManipulationCompleted()
		{
			// EndManipulating may refit and move the visuals, so the center is computed after it
			// to reflect the new translation.
			EndManipulating();
			ManipulatorCenter = CalculateManipulationCenter();
			if (_mManipulationCompleted != null)
				_mManipulationCompleted(this, new Manipulation3DEventArgs());
		}

		private void OnManipulationDelta(object sender, EventArgs e)
		{
			// Set on every delta from either manipulator; EndManipulating turns it off again.
			Content.IsLiveRendering = true;

			if (_mManipulationDelta != null)
				_mManipulationDelta(this, new Manipulation3DEventArgs());
		}

		private bool HasAnyManipulator()
		{
			return IsResizingManipulatorVisible || IsRotationManipulatorVisible;
		}

		private void AddAmbientLight()
		{
			// The Contains checks keep repeated expand or fold events from adding the light twice
			// or removing it when absent.
			if (!_geometryLightCollection.Contains(_ambientLight))
			{
				_geometryLightCollection.Add(_ambientLight);
			}
		}

		private void RemoveAmbientLight()
		{
			if (_geometryLightCollection.Contains(_ambientLight))
			{
				_geometryLightCollection.Remove(_ambientLight);
			}
		}
		#endregion

		#region Static Properties

		public static Vector3D DefaultLightDirection => s_defaultLightDirection;

		public static Color DefaultLightColor => s_defaultLightColor;

		public static Color DefaultLightGrayColor => s_defaultLightGrayColor;

		/// <summary>
		/// 查看范围窗口，只针对正交相机
		/// </summary>
		public static double DefaultCameraViewWidth
		{
			get => s_defaultDefaultCameraViewWidth;
			set => s_defaultDefaultCameraViewWidth = value;
		}

		public static Point3D DefaultCameraPosition
		{
			get => s_defaultCameraPosition;
			set => s_defaultCameraPosition = value;
		}

		public static Point3D DefaultLightPosition => s_defaultLightPosition;

		public static Vector3D DefaultLookDirection
		{
			get => s_defaultLookDirection;
			set => s_defaultLookDirection = value;
		}

		#endregion
	}
}
