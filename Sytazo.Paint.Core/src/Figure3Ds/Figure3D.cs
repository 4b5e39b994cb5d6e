/*
 * Shows a set of 3D meshes inside a Viewport3D as half-transparent faces whose edges are drawn by
 * a line texture, lit by a separate light group. Changing the Meshes collection rebuilds every
 * face model and its fill brush. Changing the Lights collection rebuilds the light group. All
 * faces share one line brush and two pens, so Thickness and ForegroundColor change every edge at
 * once, while each face keeps its own fill brush for BackgroundColor and FillMesh. The mouse wheel
 * resizes the element and a left click colours the face under the cursor. Subclasses save and load
 * the shared properties through the protected Save/Load helpers.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows;
using Sytazo.Windows.Controls;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;
using System.Collections.Generic;
using System;
using Sytazo.Windows.Storage;
using System.Windows.Input;

namespace Sytazo.Paint.Figure3Ds {
    /// <summary>
    /// Child elements written in XAML are added to the Meshes collection.
    /// </summary>
    [ContentProperty("Meshes"), DefaultProperty("Meshes")]
    public class Figure3D : FrameworkElement, IFigure3D, IElement, IExtensible<IElement>, ISavable, IForegroundColor, IBackgroundColor, IThickness {
        #region 静态属性:几何形状
        /// <summary>
        /// A 100 by 100 square outline used as the tile drawn on each face, giving the face edges
        /// their lines.
        /// </summary>
        private static readonly Geometry LineTextureGeometry = Geometry.Parse("M0 0 L0 100 100 100 100 0z");
        #endregion

        #region 字段
        // 保存材料等等属性
        private readonly Model3DGroup _meshGroup = new Model3DGroup();
        /// <summary>
        /// Holds the default lights from the constructor until Lights first changes; after that it
        /// holds only the collection's items.
        /// </summary>
        private readonly Model3DGroup _lightGroup = new Model3DGroup();
        /// <summary>
        /// Every add, remove or replace here runs MeshCollection_Changed, which rebuilds all face
        /// models.
        /// </summary>
        private readonly ObservableCollection<MeshGeometry3D> _meshCollection = new ObservableCollection<MeshGeometry3D>();
        private readonly ObservableCollection<Light> _lightCollection = new ObservableCollection<Light>();

        /// <summary>
        /// Shared by both pens, so one colour change recolours front and back edges together.
        /// </summary>
        private readonly SolidColorBrush _materialLineBrush; // 颜色画刷
        private readonly Pen _materialLinePen; // 画笔
        private readonly Pen _backMaterialLinePen; // 后面画笔
        /// <summary>
        /// One brush per face, kept at the same index as the face's model in _meshGroup so FillMesh
        /// can find it.
        /// </summary>
        private readonly List<SolidColorBrush> _materialFillBrush = new List<SolidColorBrush>();
        /// <summary>
        /// Holds only Container3D; GetVisualChild and VisualChildrenCount read from it.
        /// </summary>
        private readonly VisualCollection _visualChildren;
        /// <summary>
        /// Tags handed to faces in mesh order; meshes past the end of this list get no tag.
        /// </summary>
        private List<string> cl = new List<string>() { "底部", "背后", "右边", "左边", "上面", "前面" };

        // 线宽
        private double _thicknessInner;

        private Color _foregroundColorInner;

        private Color _backgroundColorInner;
        #endregion

        #region 构造函数
        /// <summary>
        /// The pens are created before the collection handlers are attached, so materials built
        /// later can always use them.
        /// </summary>
        public Figure3D() {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;

            // 内置线条画刷
            _thicknessInner = 1;
            _foregroundColorInner = Colors.Black;
            _backgroundColorInner = Colors.ForestGreen;
            _materialLineBrush = new SolidColorBrush(_foregroundColorInner);
            _materialLinePen = new Pen(_materialLineBrush, _thicknessInner);
            // Back faces use a dashed pen of zero-length dashes spaced 3 apart, so hidden edges
            // show dotted.
            _backMaterialLinePen = new Pen(_materialLineBrush, _thicknessInner) { DashStyle = new DashStyle(new double[] { 0, 3 }, 0) };

            // 添加默认光源
            foreach (var light in Figure3DConfiguration.DefaultLights) {
                // The defaults go straight into the group, not into Lights, so Lights starts
                // empty.
                _lightGroup.Children.Add(light);
            }

            // 处理集合变化
            _meshCollection.CollectionChanged += MeshCollection_Changed;
            _lightCollection.CollectionChanged += LightCollection_Changed;

            // 创建容器3D并绑定尺寸变化事件
            Container3D = new Viewport3D();
            // Meshes and lights sit in separate visuals so each group can be cleared and refilled
            // on its own.
            Container3D.Children.Add(new ModelVisual3D { Content = _meshGroup });
            Container3D.Children.Add(new ModelVisual3D { Content = _lightGroup });
            // Viewport size changes rescale the edge line width through _thicknessRatio.
            Container3D.SizeChanged += Container3D_SizeChanged;
            // Creating the collection with this as parent makes Container3D a visual child of the
            // element.
            _visualChildren = new VisualCollection(this) { Container3D };

            // 变换系统
            _rotateTransform.Rotation = _axisAngleRotation;
            // Order is scale, then rotate, then translate.
            _modelTransform = new Transform3DGroup {
                Children = { _scaleTransform, _rotateTransform, _translateTransform }
            };
            // Runs while the mesh group is still empty, so it sets nothing here; meshes added
            // later do not get this transform from MeshCollection_Changed.
            UpdateTransform();

            // 事件
            this.MouseWheel += OnMouseWheel;
            this.MouseLeftButtonDown += OnMouseLeftButtonDown;
            Extensions = new ExtensionCollection<IElement>(this);
        }
        #region 事件:变化
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Coordinates relative to this element can be used directly because ArrangeOverride
            // places Container3D at the origin.
            FillMesh(e.GetPosition(this), Colors.Red);
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e) {
            // Each wheel notch direction grows or shrinks both sides by 10.
            double step = e.Delta > 0 ? 10 : -10;
            // An unset (NaN) size starts from the rendered size. Example: ActualWidth 200 and a
            // wheel-down gives Width 190. Sizes never go below 0.
            Width = Math.Max(0, (double.IsNaN(Width) ? ActualWidth : Width) + step);
            Height = Math.Max(0, (double.IsNaN(Height) ? ActualHeight : Height) + step);
        }

        private void Container3D_SizeChanged(object sender, SizeChangedEventArgs e) {
            // 改变线宽
            _thicknessRatio = 600.0 / Container3D.ActualWidth;
            _materialLinePen.Thickness = _thicknessInner * _thicknessRatio;
            _backMaterialLinePen.Thickness = _thicknessInner * _thicknessRatio;
        }

        private void UpdateTransform() {
            foreach (Model3D model in _meshGroup.Children) {
                // All models share one Transform3DGroup instance, so changing its parts moves
                // every model together.
                model.Transform = _modelTransform;
            }
        }
        #endregion
        #endregion

        #region 属性:图形表面 & 图形光照
        /// <summary>
        /// Content visibility makes serializers write the items of this get-only collection rather
        /// than replace it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<MeshGeometry3D> Meshes {
            get { return _meshCollection; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<Light> Lights {
            get { return _lightCollection; }
        }

        public Camera Camera {
            // Passes straight through to the viewport; this element sets no camera itself.
            get { return Container3D.Camera; }
            set { Container3D.Camera = value; }
        }

        /// <summary>
        /// Recolours the fill brush of the face under the point, on both sides, since front and
        /// back materials share it.
        /// </summary>
        public void FillMesh(Point positionToFigure3D, Color color) {
            var location = positionToFigure3D;
            // The cast assumes the hit is on a mesh; a hit of another kind would make the cast
            // throw.
            var hitResult = (RayMeshGeometry3DHitTestResult)VisualTreeHelper.HitTest(Container3D, location);
            if (hitResult != null) {
                // Only GeometryModel3D hits are recoloured; other model kinds are ignored.
                var hitGeo = hitResult.ModelHit as GeometryModel3D;
                if (hitGeo != null) {
                    var ii = _meshGroup.Children.IndexOf(hitGeo);
                    // Brush index matches model index because both lists are rebuilt together in
                    // mesh order.
                    _materialFillBrush[ii].Color = color;
                }
            }
        }
        #endregion

        #region method:闭包函数
        // mesh to material
        private void MeshCollection_Changed(object sender, NotifyCollectionChangedEventArgs e) {
            // Any change rebuilds every model and brush, so colours set through FillMesh are lost
            // and faces return to the background colour.
            _meshGroup.Children.Clear();
            _materialFillBrush.Clear();
            // Counts meshes so each face is matched with its tag in cl.
            int ii = 0;
            foreach (var mesh in _meshCollection) {
                // 创建画刷
                var fillBrush = new SolidColorBrush(_backgroundColorInner) { Opacity = 0.5 };
                _materialFillBrush.Add(fillBrush);
                // Front and back materials share fillBrush but use different pens, so faces turn
                // by colour together while their edges differ.
                DiffuseMaterial material = new DiffuseMaterial(new DrawingBrush(
                    new GeometryDrawing(fillBrush, _materialLinePen, LineTextureGeometry)));
                DiffuseMaterial backMaterial = new DiffuseMaterial(new DrawingBrush(
                    new GeometryDrawing(fillBrush, _backMaterialLinePen, LineTextureGeometry)));
                // create mesh
                var geo = new GeometryModel3D(mesh, material) { BackMaterial = backMaterial };
                // SetTag is the attached-property extension from TransparencySorter.
                if (ii < cl.Count) geo.SetTag(cl[ii]);
                ii++;
                _meshGroup.Children.Add(geo);
            }
        }

        /// <summary>
        /// The whole light group is replaced, so the default lights disappear on the first change
        /// to Lights.
        /// </summary>
        private void LightCollection_Changed(object sender, NotifyCollectionChangedEventArgs e) {
            // 重置
            _lightGroup.Children.Clear();
            // 加入模型组
            foreach (var light in _lightCollection) {
                _lightGroup.Children.Add(light);
            }
        }
        #endregion

        #region 附属属性:窗体
        // 3D窗口容器
        protected Viewport3D Container3D { get; set; }

        protected override Visual GetVisualChild(int index) {
            return _visualChildren[index];
        }

        protected override int VisualChildrenCount {
            get { return _visualChildren.Count; }
        }

        /// <summary>
        /// The viewport is stretched over the full final size starting at (0,0).
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            if (Container3D == null) return base.ArrangeOverride(finalSize);
            Container3D.Arrange(new Rect(finalSize));
            return finalSize;
        }
        #endregion 附属属性:窗体

        #region 接口:IElement
        public ExtensionCollection<IElement> Extensions { get; private set; }
        #region 接口实现:IThickness
        public double Thickness {
            get { return _thicknessInner; }
            // Reading Thickness returns the unscaled value; only the pens hold the scaled width.
            set {
                // Multiplied by the current ratio so the set width stays consistent with viewport
                // scaling.
                _materialLinePen.Thickness = value * _thicknessRatio;
                _backMaterialLinePen.Thickness = value * _thicknessRatio;
                _thicknessInner = value;
            }
        }
        #endregion

        #region 接口实现:IForegroundColor
        public Color ForegroundColor {
            get { return _foregroundColorInner; }
            set {
                _materialLineBrush.Color = value;
                _foregroundColorInner = value;
            }
        }
        #endregion
        #region IBackgroundColor
        public Color BackgroundColor {
            get { return _backgroundColorInner; }
            // New faces also take this colour, because MeshCollection_Changed creates brushes from
            // _backgroundColorInner.
            set {
                // Updates existing face brushes too, overwriting any per-face colours from
                // FillMesh.
                foreach (SolidColorBrush brush in _materialFillBrush) {
                    brush.Color = value;
                }
                _backgroundColorInner = value;
            }
        }
        #endregion
        #region ISavable
        #region 字段
        #region 用于控制缩放
        /// <summary>
        /// These start as identity transforms: scale 1, rotation angle 0 and translation 0.
        /// </summary>
        private readonly ScaleTransform3D _scaleTransform = new ScaleTransform3D();
        private readonly RotateTransform3D _rotateTransform = new RotateTransform3D();
        private readonly AxisAngleRotation3D _axisAngleRotation = new AxisAngleRotation3D();
        private readonly TranslateTransform3D _translateTransform = new TranslateTransform3D();
        #endregion

        #region 控制变化系数
        /// <summary>
        /// Built in the constructor from the three parts above and shared by every mesh model.
        /// </summary>
        private readonly Transform3DGroup _modelTransform;

        // 线宽比例
        private double _thicknessRatio = 1.0; // 默认 1
        #endregion


        #endregion
        public void Transform(TransformDelta delta)
        {
            // Delegates to the FixedRatioTransform extension method.
            this.FixedRatioTransform(delta);
        }

        /// <summary>
        /// Subclasses must override this to save anything; the base always throws.
        /// </summary>
        public virtual SaveInfo GetObjectData() {
            throw new NotSupportedException("Cannot get a base class as object data.");
        }

        /// <summary>
        /// Writes the three shared keys that LoadBaseProperties reads back.
        /// </summary>
        protected void SaveBaseProperties(SaveInfo info) {
            info.SetDouble("Thickness", _thicknessInner);
            info.SetColor("ForegroundColor", _foregroundColorInner);
            info.SetColor("BackgroundColor", _backgroundColorInner);
        }

        /// <summary>
        /// Subclasses must override this to load anything; the base always throws.
        /// </summary>
        public virtual void SetObjectData(SaveInfo info) {
            throw new NotSupportedException("Cannot set a base class as object data.");
        }

        protected void LoadBaseProperties(SaveInfo info) {
            // Set through the properties so pens, brushes and faces take the loaded values.
            Thickness = info.GetDouble("Thickness", 1.0);
            ForegroundColor = info.GetColor("ForegroundColor", Colors.Black);
            // A missing background loads as transparent, unlike the constructor default.
            BackgroundColor = info.GetColor("BackgroundColor", Colors.Transparent);
        }
        #endregion
        #endregion
    }
}
