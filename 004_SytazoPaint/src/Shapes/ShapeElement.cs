/*
 * Hosts one ShapeBase in ContainerGrid, a TextEditor in TextGrid and free paint paths in
 * PaintGrid, and keeps the element's Width/Height, the shape's key points, the text layout and the
 * reflection/shadow effects in step with each other. An element is built from a shape type
 * (InitUiDetail runs CreateShapes, then SetSizeFromShape, then AddTextElement), from slide points
 * that are translated into local coordinates once Loaded fires, from animation points used as
 * given, or from save info through SetSaveInfo. When the bounds change, ChangeShapeFromSize
 * rescales the key points, moves the text and reapplies effects; the _isTransforming and
 * _isCreateFromSaveInfo flags hold those reactions back during transforms and loading. Mouse
 * handlers switch between node editing and double-click text editing, and the key hooks start text
 * entry and replay IME keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Core.cc;
using Sytazo.Paint.Actions;
using Sytazo.Paint.Effects;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditor;
using Sytazo.Paint.Input;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Framework;
using Sytazo.Windows.TextEditor.Editing;
using Sytazo.Windows.TextEditor.Rendering;
using Sytazo.Windows.TextEditor.Storage;
using Sytazo.Paint.Tablets;
using Sytazo.Paint.Texts;
using Sytazo.Paint.Utils;
using Point = System.Windows.Point;
using Brush = System.Windows.Media.Brush;
using Matrix = System.Windows.Media.Matrix;
using Size = System.Windows.Size;
using Rect = System.Windows.Rect;

namespace Sytazo.Paint.Shapes
{
    /// <summary>
    /// 形状元素
    /// </summary>
    public partial class ShapeElement : Element, Sytazo.Storage.ISavable<ShapeSaveInfo>, ISelectionSensitive, ITransformSensitive,
        IMask, ISelectionKeyboardSensitive, IAlignmentSelfAspectRatio, IAlignmentBounds, ICustomTextEditor, IActiveTextEditors, IContainsTextEditors,
        IPermittedTransform, IShapeBase
    {
        #region 字段属性

        /// <summary>
        /// 用于形状编辑的 Adorner
        /// </summary>
        public ShapeAdorner EditShapeAdorner;

        /// <summary>
        /// 文本显示区默认字体大小
        /// </summary>
        public static readonly int TextFontSize = 30;

        /// <summary>
        /// 形状
        /// </summary>
        private ShapeBase _shape;

        /// <summary>
        /// 是否输入文字
        /// </summary>
        private bool _isEditingText;

        /// <summary>
        /// 形状初始化时，各点坐标
        /// </summary>
        private readonly List<Point> _initPoints;

        /// <summary>
        /// 是否编辑节点
        /// </summary>
        private bool _isEditingNode;


        /// <summary>
        /// 添加节点的光标
        /// </summary>
        private Cursor _addCursor;


        /// <summary>
        /// 悬浮状态的光标
        /// </summary>
        private Cursor _hoverCursor;

        /// <summary>
        /// 处于展示模式下
        /// </summary>
        private bool _isDisplayMode;

        /// <summary>
        /// 输入法
        /// </summary>
        private bool _isImeProcessed;

        /// <summary>
        /// 处于存档创建状态
        /// </summary>
        private bool _isCreateFromSaveInfo;


        /// <summary>
        /// 自身宽高比为元素与字体比例
        /// </summary>
        private static readonly Dictionary<ShapeType, Size> ShapeAspectRatioDictionary = new Dictionary<ShapeType, Size>
        {
            {ShapeType.Rectangle, new Size(1, 1)},
            {ShapeType.Circle, new Size(1, 1)},
            {ShapeType.RoundRectangle, new Size(1, 1)},
        };

        /// <summary>
        /// 元素在变换过程中
        /// </summary>
        private bool _isTransforming;

        /// <summary>
        /// 幻灯片
        /// </summary>
        public Slide OwnerSlide => Slide.GetSlide(this);

        /// <summary>
        /// 形状类型
        /// </summary>
        public ShapeType ShapeType
        {
            // Reads and writes through _shape, so CreateShapes must have run before this property
            // is touched; the parameterless constructor leaves _shape unset.
            get => _shape.ShapeType;
            set => _shape.ShapeType = value;
        }

        /// <summary>
        /// 形状对象
        /// </summary>
        public ShapeBase Shape => _shape;

        /// <summary>
        /// 关键点的绝对位置
        /// </summary>
        public PointCollection KeyPoints
        {
            // The getter hands back the shape's own collection. The setter resizes the element to
            // the new geometry straight away.
            get => _shape.KeyPoints;
            set
            {
                _shape.KeyPoints = value;
                SetSizeFromShape();
            }
        }

        /// <summary>
        /// 编辑节点的 Index 编号
        /// </summary>
        public int EditNodeIndex { get; set; }


        /// <summary>
        /// No summary of its own: delegates to the shape and makes sure the element is at least as
        /// large as the stroke in both directions.
        /// </summary>
        public double StrokeThickness
        {
            get => _shape.StrokeThickness;
            set
            {
                // Growing the element keeps a degenerate outline visible. For example, a
                // horizontal line of height 0 given thickness 4 gets Height 4; a larger size is
                // never shrunk.
                _shape.StrokeThickness = value;
                if (Height < value) Height = value;
                if (Width < value) Width = value;
            }
        }

        /// <summary>
        /// 起点箭头类型
        /// </summary>
        public ArrowType StartArrow
        {
            get => _shape.StartArrow;
            set
            {
                // Arrow heads change the geometry bounds, so the size is recomputed and the
                // slide's selection boxes are redrawn; OwnerSlide is dereferenced without a null
                // check.
                _shape.StartArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();
            }
        }

        /// <summary>
        /// 终点箭头类型
        /// </summary>
        public ArrowType EndArrow
        {
            get => _shape.EndArrow;
            set
            {
                // Same sequence as StartArrow: the geometry changes, then the size is recomputed,
                // then the selection boxes are refreshed.
                _shape.EndArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();
            }
        }

        /// <summary>
        /// 文本编辑
        /// </summary>
        public TextEditor TextEditor { get; private set; }

        /// <summary>
        /// 是否显示轮廓编辑器
        /// </summary>
        public bool IsShowEditNode => _shape is LineShape || IsEditingNode || _shape.KeyPoints.Count == 2;

        /// <summary>
        /// 是否正在文字输入
        /// </summary>
        public bool IsEditText => _isEditingText;

        /// <summary>
        /// 几何边界
        /// </summary>
        public override Geometry BoundGeometry => _shape.GetBaseGeometry();

        /// <summary>
        /// 为了关键点进行的 Visibility 和 IsHitTestVisible 的属性通知
        /// </summary>
        public bool PropertyFeedback { get; } = true;

        /// <summary>
        /// 是否为编辑节点状态
        /// </summary>
        public bool IsEditingNode
        {
            get => _isEditingNode;
            set
            {
                // Only switching on has a side effect (adding the adorner once); switching off
                // keeps any adorner already added.
                _isEditingNode = value;
                if (value) AddShapeAdorner();
            }
        }

        /// <summary>
        /// 几何信息
        /// </summary>
        public BezierInfos BezierInfo
        {
            get
            {
                // Non-free shapes get a fresh empty BezierInfos. FreeLine and FreeShape return the
                // shape's own instance, or null if _shape is not of the matching class.
                if (ShapeType != ShapeType.FreeLine && ShapeType != ShapeType.FreeShape) return new BezierInfos();
                return ShapeType == ShapeType.FreeLine
                    ? (_shape as FreeLineShape)?.BezierInfos
                    : (_shape as FreeShape)?.BezierInfos;
            }
        }

        /// <summary>
        /// 自身宽高比
        /// </summary>
        public Size? SelfAspectRatio
        {
            get
            {
                // Only Rectangle, Circle and RoundRectangle report a fixed 1:1 ratio; every other
                // type returns null, meaning no ratio is imposed.
                if (ShapeAspectRatioDictionary.TryGetValue(ShapeType, out var size)) return size;
                return null;
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShapeElement()
        {
            Init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="shapeType"></param>
        public ShapeElement(ShapeType shapeType)
        {
            // Builds a default shape of the given type together with its text editor.
            Init();
            InitUiDetail(shapeType);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="shapeType">shape类型</param>
        /// <param name="slidePoints">幻灯片中的点列表</param>
        /// <param name="bezierInfos">贝塞尔信息列表</param>
        /// <param name="isClosed">是否闭合的</param>
        public ShapeElement(ShapeType shapeType, List<Point> slidePoints, BezierInfos bezierInfos,
            bool isClosed)
        {
            // The order matters: CreateShapes must create _shape before ShapeType, IsClosed and
            // BezierInfos are written to it. Any type other than FreeLine is cast to FreeShape, so
            // only these two free types fit this constructor.
            Init();
            CreateShapes(shapeType);
            ShapeType = shapeType;
            _shape.IsClosed = isClosed;
            if (ShapeType == ShapeType.FreeLine)
                ((FreeLineShape) _shape).BezierInfos = bezierInfos;
            else
                ((FreeShape) _shape).BezierInfos = bezierInfos;
            // The points are in slide coordinates. They are stored here and converted in
            // ShapeElement_Loaded, because TranslatePoint needs the element to be in the slide's
            // visual tree.
            _initPoints = slidePoints;
            AddTextElement();
            Loaded += ShapeElement_Loaded; // 注册 Loader 事件回调用于坐标系转换
        }

        /// <summary>
        /// 动效编辑器新建
        /// </summary>
        /// <param name="animationList">点列表</param>
        /// <param name="bezierInfos">贝塞尔信息列表</param>
        public ShapeElement(List<Point> animationList, BezierInfos bezierInfos)
        {
            // Animation-editor path: the points are applied directly as key points, with no slide
            // translation and no Loaded step.
            Init();
            CreateShapes(ShapeType.FreeLine);
            ShapeType = ShapeType.FreeLine;
            _shape.IsClosed = false;
            ((FreeLineShape) _shape).BezierInfos = bezierInfos;
            // The location is taken from the raw points, plus the shape's OffsetXy, after
            // SetSizeFromShape has sized the element.
            var oriPoint = ShapeElementHelper.InitLocationFromPoints(animationList);
            _shape.KeyPoints = new PointCollection(animationList);
            SetSizeFromShape();
            Location = new Point(oriPoint.X + _shape.OffsetXy.X, oriPoint.Y + _shape.OffsetXy.Y);
            AddTextElement();
        }

        #endregion

        #region 公有方法

        /// <summary>
        /// 结束编辑节点
        /// </summary>
        /// <param name="middle"></param>
        public void EndEditNode(Point middle)
        {
            // EditNodeIndex -1 means no node is being dragged, so the call does nothing. Otherwise
            // the shape rebuilds its key points around the edited index.
            if (EditNodeIndex == -1) return;
            _shape.EditIndex = EditNodeIndex;
            _shape.RefreshKeyPoints();
            SetSizeFromShape();
            // Re-centres the resized element on the given middle point. For example, middle
            // (200,150) with a new size of 100×60 gives Location (150,120).
            Location = new Point(middle.X - Width / 2, middle.Y - Height / 2);
            EditNodeIndex = -1;
            // Reset only after the location is computed; the text box's maximum width then follows
            // the shape's new width.
            TextEditor.MaxWidth = _shape.Size.Width; // 编辑文本框大小与对应 Shape 尺寸联动
        }

        /// <summary>
        /// 绘制预览图片
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public void DrawPreviewShape(int index, Point point)
        {
            // For triangles, right triangles and flags the text area depends on the preview
            // geometry, so the text box is moved on each preview step; other types keep their text
            // position.
            _shape.DrawPreviewGeometry(index, point);
            if (ShapeType == ShapeType.Triangle || ShapeType == ShapeType.RightTriangle || ShapeType == ShapeType.Flag)
                SetTextLocationFromShape();
        }

        /// <summary>
        /// 编辑文字
        /// </summary>
        public void EditText()
        {
            // Does nothing for shapes that hold no text, and in display mode.
            if (!_shape.IsContainText || _isDisplayMode) return;
            if (!TextEditor.IsEditable)
                TextEditor.IsEditable = true;
            if (TextEditor.Visibility == Visibility.Hidden)
                TextEditor.Visibility = Visibility.Visible;
            // Places the caret at the end and selects the whole text, so typing straight away
            // replaces the existing content.
            TextEditor.TextArea.Caret.Offset = TextEditor.TextArea.Document.TextLength;
            TextEditor.TextArea.Selection =
                Selection.Create(TextEditor.TextArea, 0, TextEditor.TextArea.Document.TextLength);
            TextEditor.TextArea.Focus();
            // Registers the editor as the inner selection of this element after the focus has
            // moved.
            this.InnerSelect(this, TextEditor);
        }

        /// <summary>
        /// 添加paint
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="paintBrush"></param>
        public void AddPaint(Geometry geometry, Brush paintBrush)
        {
            // Each paint is a filled Path added on top of the earlier ones; GetSaveInfo and the
            // resize handler only work with Path children.
            var path = new Path {Data = geometry, Fill = paintBrush};
            PaintGrid.Children.Add(path);
        }

        /// <summary>
        /// 清除paint
        /// </summary>
        public void ClearPaints()
        {
            // The early return skips the Clear when the grid is already empty.
            if (PaintGrid.Children.Count == 0) return;
            PaintGrid.Children.Clear();
        }

        /// <summary>
        /// 获取存档信息
        /// </summary>
        /// <returns></returns>
        public ShapeSaveInfo GetSaveInfo()
        {
            // The shape builds the base record; text, effects and paints are then added on top of
            // it.
            var shapeInfo = _shape.GetSaveInfo();
            // Text is saved only when the editor exists and its plain text is non-empty; otherwise
            // TextInfo keeps whatever the shape's save info holds.
            if (!string.IsNullOrEmpty(TextEditor?.Text))
                shapeInfo.TextInfo = new TextSaveInfo {RichText = TextEditor.RichText};
            // The effects list is created lazily by whichever effect comes first. Reflection is
            // added before shadow.
            if (ElementEffect.ContainReflection)
            {
                if (shapeInfo.Effects == null)
                    shapeInfo.Effects = new List<EffectSaveInfo>();
                shapeInfo.Effects.Add(ElementEffect.ReflectionInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainShadow)
            {
                if (shapeInfo.Effects == null)
                    shapeInfo.Effects = new List<EffectSaveInfo>();
                shapeInfo.Effects.Add(ElementEffect.ShadowInfo.GetSaveInfo());
            }

            // Each Path is saved as its geometry string, its transform flattened into one matrix
            // and its fill. Children that are not Paths are skipped.
            if (PaintGrid.Children.Count >= 1)
            {
                shapeInfo.Paints = PaintGrid.Children.OfType<Path>().Select(p => new ShapePaintSaveInfo
                {
                    Geometry = p.Data.ToString(),
                    Transform = (Sytazo.Storage.Standard.Matrix) ShapeElementHelper.GetTransformGroup(p.Data.Transform).Value,
                    Fill = (Sytazo.Storage.Standard.Brush) p.Fill
                }).ToList();
            }

            return shapeInfo;
        }

        /// <summary>
        /// 根据存档信息设置对象
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <exception cref="NullReferenceException"></exception>
        public void SetSaveInfo(ShapeSaveInfo saveInfo)
        {
            // Throws when either saveInfo or its Geometry is null.
            if (saveInfo?.Geometry == null) throw new NullReferenceException(nameof(saveInfo.Geometry));
            // Setting Width and Height below raises a bounds change; this flag makes
            // ShapeElement_BoundsChanged skip that first change so the saved key points are not
            // rescaled twice.
            _isCreateFromSaveInfo = true;
            var shapeType = Enum.Parse(typeof(ShapeType), saveInfo.Geometry.GeometryType);
            if (shapeType == null) return;
            var type = (ShapeType) shapeType;
            // Replaces any existing shape with a new one of the saved type. The saved size and
            // shape data are then applied over the defaults.
            InitUiDetail(type);
            Width = saveInfo.Width;
            Height = saveInfo.Height;
            _shape.SetSaveInfo(saveInfo);

            // Scales the restored key points to the saved Width/Height and lays out the text
            // again.
            ChangeShapeFromSize(saveInfo.Width, saveInfo.Height);
            SetShapeTextSaveInfo(saveInfo);
            SetPaint(saveInfo.Paints);
            // The saved background seeds the shadow's transparency before any effects are applied.
            if (saveInfo.Background != null)
                ElementEffect.InitShadowTransparent((Brush) saveInfo.Background); //省略透明度滑动条需将阴影背景色初始化
            if (saveInfo.Effects != null)
            {
                // Existing effects are cleared first, so only the saved reflection and shadow
                // entries remain. Entries of other types are ignored.
                ElementEffect.RemoveEffect();
                foreach (var info in saveInfo.Effects)
                    if (info is ReflectionSaveInfo)
                        ElementEffect.ReflectionInfo = ReflectionInfo.ConvertFromSaveInfo((ReflectionSaveInfo) info);
                    else if (info is ShadowSaveInfo)
                        ElementEffect.ShadowInfo = ShadowInfo.GetShadowInfoFromSaveInfo((ShadowSaveInfo) info);
            }
            else
            {
                // With no saved effects, both shadow and reflection are switched off.
                ElementEffect.ShadowType = ShadowType.None;
                ElementEffect.ReflectionType = ReflectionType.None;
            }

            // Cleared here as well, in case no bounds change happened to consume the flag.
            _isCreateFromSaveInfo = false;
            if (IsEditingNode) RefreshSelectionBox(); // 更新选中框
        }

        /// <summary>
        /// 设置 paint
        /// </summary>
        /// <param name="paints"></param>
        private void SetPaint(IList<ShapePaintSaveInfo> paints)
        {
            // Clears the grid before reading the list, so a null list removes all paints.
            PaintGrid.Children.Clear();
            if (paints == null) return;
            foreach (var paint in paints)
            {
                var pathGeometry = new PathGeometry();
                // Each paint is rebuilt from its geometry string and saved matrix, matching the
                // form written by GetSaveInfo.
                pathGeometry.AddGeometry(Geometry.Parse(paint.Geometry));
                pathGeometry.Transform = new MatrixTransform((Matrix) paint.Transform);
                var path = new Path {Data = pathGeometry, Fill = (Brush) paint.Fill};
                PaintGrid.Children.Add(path);
            }
        }


        /// <summary>
        /// 选中时状态
        /// </summary>
        public void Selected()
        {
            // A transparent background makes the inside of the element hit-testable, where a null
            // background is not. Only shapes with more than two key points get it; lines stay
            // clickable only on their stroke.
            if (_shape.KeyPoints.Count > 2)
                MainGrid.Background = new SolidColorBrush(Colors.Transparent); // 设置网格按钮的背景为透明表示可被选中
            EditShapeAdorner?.ClearValue(); // 选中后形状修饰为空
            // An element faded to zero opacity is made fully opaque when it is selected, so it can
            // be seen again.
            if (Opacity <= 0) Opacity = 1;  // 选中后若透明度为零则设置为1
        }

        /// <summary>
        /// 未选中状态
        /// </summary>
        public void Unselected()
        {
            // Dropping the background makes the interior no longer hit-testable once the element
            // is deselected.
            MainGrid.Background = null;
        }

        /// <summary>
        /// 展示模式下文字不可编辑
        /// 为 mask 提供的不同的文字控制接口
        /// </summary>
        /// <param name="isDisplay"></param>
        /// <param name="isShow"></param>
        public void ShowCover(bool isDisplay, bool isShow)
        {
            // The display flag blocks EditText. isShow=true makes the editor read-only, and that
            // is how losing focus locks the text again.
            _isDisplayMode = isDisplay;
            TextEditor.IsEditable = !isShow;
        }

        /// <summary>
        /// 修改对齐方式
        /// </summary>
        /// <param name="value"></param>
        public void RefreshTextVerticalAlignment(TextVerticalAlignment value)
        {
            // Any value other than Top or Bottom maps to Center.
            var vertical = VerticalAlignment.Center;
            switch (value)
            {
                case TextVerticalAlignment.Top:
                    vertical = VerticalAlignment.Top;
                    break;
                case TextVerticalAlignment.Bottom:
                    vertical = VerticalAlignment.Bottom;
                    break;
            }

            TextEditor.VerticalAlignment = vertical;
            // A top-aligned flag drops the shape's text margin; every other case uses the margin
            // supplied by the shape.
            if (vertical == VerticalAlignment.Top && ShapeType == ShapeType.Flag)
                TextEditor.Margin = new Thickness(0, 0, 0, 0);
            else
                TextEditor.Margin = _shape.TextLocationInfo.Margin;
        }

        /// <summary>
        /// 设置倒影
        /// </summary>
        /// <param name="reflectionInfo"></param>
        public override void SetReflection(ReflectionInfo reflectionInfo)
        {
            // The bounds are measured with a pen of the current stroke thickness, so the
            // reflection is placed below the stroked outline and not below the bare geometry.
            var bound = ElementEffect.GetRotatedBoundGeometry() // 线宽不一致会导致设置倒影后会导致元素位置重叠
                .GetRenderBounds(new Pen(_shape.Stroke, StrokeThickness));
            ElementEffect.SetReflection(reflectionInfo, bound, _shape.GetRenderBounds());
        }

        /// <summary>
        /// 设置阴影
        /// </summary>
        /// <param name="shadowInfo"></param>
        public override void SetShadow(ShadowInfo shadowInfo)
        {
            // The shadow gets the rotation, stroke thickness and shape opacity so that it matches
            // the rendered outline.
            ElementEffect.SetShadow(BoundGeometry, shadowInfo, Rotation, _shape.StrokeThickness, _shape.ShapeOpacity);
        }

        /// <summary>
        /// 设置擦除
        /// </summary>
        /// <param name="erasedGeometry">被擦出的几何图形</param>
        /// <param name="sizeChanged">大小是否改变</param>
        /// <param name="scale">缩放比例</param>
        public override void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Non-erasable elements ignore erasing. The clip is created from the shape the first
            // time it is needed.
            if (!IsErasable) return;
            if (ClipGeometry == null)
                ClipGeometry = ShapeElementHelper.GetClipGeometry(Shape);
            if (sizeChanged && scale != null)
            {
                // On resize the new scale is multiplied into the clip's existing diagonal terms.
                // For example, M11 = 2 with ScaleX 1.5 gives 3. Offsets and skew terms are not
                // kept in this step.
                var transform = ClipGeometry.Transform as MatrixTransform;
                transform = transform == null
                    ? new MatrixTransform(new Matrix(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0))
                    : new MatrixTransform(transform.Matrix.M11 * scale.ScaleX, 0, 0,
                        transform.Matrix.M22 * scale.ScaleY, 0, 0);
                ClipGeometry.Transform = transform;
                if (ShapeType.IsLine())
                {
                    var oldShapeBound =
                        ClipGeometry.GetRenderBounds(new Pen(System.Windows.Media.Brushes.Transparent, 1));
                    var newShapeBound = Shape.GetRenderBounds();
                    // For lines the current render bounds are widened: moved out by one stroke
                    // thickness on the left and top, and grown by five thicknesses in width and
                    // height.
                    newShapeBound = new Rect(new Point(newShapeBound.X - Shape.StrokeThickness,newShapeBound.Y - Shape.StrokeThickness),new Size(newShapeBound.Width + 5 * Shape.StrokeThickness,newShapeBound.Height + 5 * Shape.StrokeThickness));
                    var x = Math.Min(newShapeBound.X, oldShapeBound.X);
                    var y = Math.Min(newShapeBound.Y, oldShapeBound.Y);
                    var width = Math.Max(newShapeBound.Width, oldShapeBound.Width);
                    var height = Math.Max(newShapeBound.Height, oldShapeBound.Height);
                    // The clip is stretched so that it covers the larger of the old and new
                    // extents, taking the absolute value of the smaller origin into account, and
                    // it is shifted to that origin.
                    transform = new MatrixTransform(transform.Matrix.M11 * ((width + Math.Abs(x)) / oldShapeBound.Width), 0, 0,
                        transform.Matrix.M22 * ((height + Math.Abs(y)) / oldShapeBound.Height), x, y);
                    ClipGeometry.Transform = transform;
                }
            }
            else
            {
                // Without a resize, the erased geometry is subtracted from the current clip. Each
                // stroke removes more of the element.
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Exclude,
                    null);
            }
        }

        /// <summary>
        /// 幻灯片存在该元素才能进行刷新选中框，需替换为以下方式
        /// 刷新选中框
        /// </summary>
        public void RefreshSelectionBox()
        {
            // Reselecting only makes sense when the element belongs to a slide; without one,
            // nothing happens.
            var slide = OwnerSlide;
            if (slide == null) return;
            slide.Reselect(this);
        }

        /// <summary>
        /// 设置对称信息
        /// </summary>
        public void SetSymmetry()
        {
            // Mirroring changes the geometry, so the text box is repositioned afterwards.
            Shape.SetSymmetry();
            SetTextLocationFromShape();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            MouseDown += ShapeElement_MouseDown;
            MouseMove += ShapeElement_MouseMove;
            // -1 is the value meaning that no node is being edited, and EndEditNode checks for it.
            EditNodeIndex = -1;
            Loaded += (sender, args) =>
            {
                // The editor exists only after AddTextElement. Its vertical alignment is applied
                // again once layout is available.
                if (TextEditor != null)
                    RefreshTextVerticalAlignment(TextEditor.TextVerticalAlignment); //刷新文字垂直位置
            };


            Rotated += (s, e) =>
            {
                // While a transform runs, effects stay removed; TransformCompleted reapplies them.
                if (!_isTransforming) ElementEffect?.SetEffect();
                // 反射和阴影需要重新设置
            };
        }

        /// <summary>
        /// 添加编辑节点
        /// </summary>
        private void AddShapeAdorner()
        {
            // The adorner layer exists only once the element is in a visual tree. Without one,
            // nothing is added and a later call can try again. Only one adorner is ever created.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (EditShapeAdorner != null || layer == null) return;
            EditShapeAdorner = new ShapeAdorner(this, false);
            // The adorner is set not to be hit-testable, so clicks on the shape still reach the
            // element.
            EditShapeAdorner.IsHitTestVisible = false;
            layer.Add(EditShapeAdorner);
        }

        /// <summary>
        /// ShapeElement_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_Loaded(object sender, RoutedEventArgs e)
        {
            // The origin is taken from the untranslated slide points. The key points themselves
            // are translated into ContainerGrid coordinates.
            var oriPoint = ShapeElementHelper.InitLocationFromPoints(_initPoints);
            var points = _initPoints
                .Select(point => OwnerSlide.TranslatePoint(point, ContainerGrid)).ToList();
            _shape.KeyPoints = new PointCollection(points);
            SetSizeFromShape();
            Location = new Point(oriPoint.X + _shape.OffsetXy.X, oriPoint.Y + _shape.OffsetXy.Y);
            // 形状显示文字的对齐方式需再一次刷新
            SetTextLocationFromShape();
            // When the element is already on the slide, it starts in node-editing mode and is
            // added to the current selection.
            if (OwnerSlide.Contains(this))
            {
                IsEditingNode = true;
                OwnerSlide.AppendSelect(this);
            }

            // Unsubscribes itself, so the conversion runs only on the first Loaded.
            Loaded -= ShapeElement_Loaded;
        }

        /// <summary>
        /// 设置文字存档信息
        /// </summary>
        /// <param name="saveInfo"></param>
        private void SetShapeTextSaveInfo(ShapeSaveInfo saveInfo)
        {
            // Without saved text the editor keeps its defaults and the layout is left as it is.
            if (saveInfo.TextInfo == null) return;
            SetTextLocationFromShape();
            //存档时兼容旧版行距
            saveInfo.TextInfo.RichText.TextLines.ForEach(x =>
            {
                // Saved line spacings are mapped with a 0.001 tolerance: 0 becomes 1, 3 becomes 4
                // and 6 becomes 8; other values are kept.
                if (Math.Abs(x.LineSpacing - 0.0) < 0.001) x.LineSpacing = 1.0;
                if (Math.Abs(x.LineSpacing - 3.0) < 0.001) x.LineSpacing = 4.0;
                if (Math.Abs(x.LineSpacing - 6.0) < 0.001) x.LineSpacing = 8.0;
            });
            TextEditor.RichText = saveInfo.TextInfo.RichText;
        }

        /// <summary>
        /// 添加文本元素
        /// </summary>
        private void AddTextElement()
        {
            // Idempotent. Both the save-info path and the constructors can reach this, and only
            // one editor is ever created.
            if (TextEditor != null) return;
            const FunctionDefinitions functionDefinitions = (FunctionDefinitions) 17;
            TextEditor = new TextEditor();
            AddHandler(TextView.OnTextVerticalAlignmentChangedEvent,
                new Sytazo.Windows.TextEditor.Utils.ValueChangedRoutedEventHandler<TextVerticalAlignment>(OnTextEditorVerticalAlignChanged));
            // Defaults are white text at TextFontSize, centred in both directions.
            // SetTextReferenceInfo may override the brush, font and size afterwards.
            TextEditor.PropertyManager.DefaultRunProperty.ForegroundBrush = System.Windows.Media.Brushes.White;
            TextEditor.PropertyManager.DefaultRunProperty.FontSize = TextFontSize;
            TextEditor.FunctionDefinitions = functionDefinitions;
            TextEditor.TextVerticalAlignment = TextVerticalAlignment.Center;
            TextEditor.TextHorizontalAlignment = TextAlignment.Center;
            TextEditor.TextArea.GotFocus += TextArea_GotFocus;
            // Leaving the editor clears the selection, ends the editing flag and, for shapes with
            // text, makes the editor read-only again through ShowCover.
            TextEditor.TextArea.LostFocus += (sender, e) =>
            {
                TextEditor.TextArea.ClearSelection();
                if (_isEditingText)
                    _isEditingText = false;
                if (_shape.IsContainText)
                    ShowCover(isDisplay: false, isShow: true);
            };
            TextEditor.Style = (Style) Resources["InitTextStyle"];
            TextEditor.RenderFontSize = TextFontSize;
            TextEditor.RenderFontFamily = new FontFamily("微软雅黑");
            // Layout comes from the shape before the editor is added to TextGrid, which requires
            // _shape to exist already.
            SetTextLocationFromShape();
            TextGrid.Children.Add(TextEditor);
            // Starts read-only; EditText or a key press enables it.
            TextEditor.IsEditable = false;
            SetTextReferenceInfo();
        }

        /// <summary>
        /// 文字垂直对齐方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextEditorVerticalAlignChanged(object sender,
            Sytazo.Windows.TextEditor.Utils.ValueChangedRoutedEventArgs<TextVerticalAlignment> e)
        {
            // Forwards alignment changes raised inside the editor to the same layout logic that
            // the Loaded handler uses.
            RefreshTextVerticalAlignment(e.NewValue);
        }

        /// <summary>
        /// 设置文本位置
        /// </summary>
        private void SetTextLocationFromShape()
        {
            // Requires TextEditor to be non-null. Both the editor and its grid take the width that
            // the shape reserves for text.
            TextEditor.Width = _shape.TextLocationInfo.Width;
            if (TextEditor.VerticalAlignment == VerticalAlignment.Top && ShapeType == ShapeType.Flag)
                TextEditor.Margin = new Thickness(0, 0, 0, 0);
            else
                TextEditor.Margin = _shape.TextLocationInfo.Margin;
            //设置适应形状大小的画布size
            TextGrid.Width = _shape.TextLocationInfo.Width;
            // ContainerMargin places the text grid over the region of the shape that holds text.
            TextGrid.Margin = _shape.TextLocationInfo.ContainerMargin;
        }

        /// <summary>
        /// 文本输入框获得焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextArea_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the text marks the element as being edited and makes it the only selected
            // element on the slide.
            _isEditingText = true;
            OwnerSlide.ClearAndSelect(this);
        }

        /// <summary>
        /// 绘制一个形状
        /// </summary>
        /// <param name="shapeType"></param>
        private void InitUiDetail(ShapeType shapeType)
        {
            // Creates the shape before ShapeType is set, because the property writes through
            // _shape.
            CreateShapes(shapeType);
            ShapeType = shapeType;
            SetSizeFromShape();

            AddTextElement();
        }

        /// <summary>
        /// 设置元素大小和关键点一致（2个关键点操作节点长度会导致整个元素变大）
        /// </summary>
        public void SetSizeFromShape()
        {
            // A degenerate geometry falls back to the shape's stored Size. For example, a line
            // from (0,0) to (100,0) has bounds height 0, so _shape.Size is used in place of the
            // empty bounds.
            var shapeGeometry = _shape.GetBaseGeometry();
            if (shapeGeometry == null || shapeGeometry.Bounds.Height < 0.0001 || shapeGeometry.Bounds.Width < 0.0001)
            {
                Width = _shape.Size.Width;
                Height = _shape.Size.Height;
            }
            else
            {
                Width = shapeGeometry.Bounds.Width;
                Height = shapeGeometry.Bounds.Height;
            }
        }

        /// <summary>
        /// 绘制形状对象
        /// </summary>
        /// <param name="shapeType"></param>
        private void CreateShapes(ShapeType shapeType)
        {
            // Any earlier shape is removed from ContainerGrid, so the element only ever shows the
            // current _shape.
            _shape = ShapesFactory.CreateShapeInstance(shapeType);
            ContainerGrid.Children.Clear();
            ContainerGrid.Children.Add(_shape);
            SetReferenceInfo();
        }

        /// <summary>
        /// 形状对象的设置
        /// </summary>
        private void SetReferenceInfo()
        {
            // A stored fill is always applied. Stroke settings are copied only for closed shapes
            // and only when a line type is set, and a thickness of 0.001 or less is ignored.
            if (ShapeReferenceInfo.Fill != null)
                _shape.Fill = ShapeReferenceInfo.Fill;
            if (ShapeReferenceInfo.LineType != 0 && _shape.IsClosed)
            {
                if (ShapeReferenceInfo.StrokeThickness > 0.001)
                    _shape.StrokeThickness = ShapeReferenceInfo.StrokeThickness;
                _shape.DashStyle = ShapeReferenceInfo.LineType;
                if (ShapeReferenceInfo.Stroke != null)
                    _shape.Stroke = ShapeReferenceInfo.Stroke;
            }
        }

        /// <summary>
        /// 形状文字的设置
        /// </summary>
        private void SetTextReferenceInfo()
        {
            // 如果向上同步文字信息后，线段打开时textbox 的 横坐标有点偏差，所以放故在虚线设置之前同步西形状文字信息
            if (ShapeReferenceInfo.FontForeground != null)
                TextEditor.RenderForegroundBrush = ShapeReferenceInfo.FontForeground;
            // An empty family name or a font size below 1 keeps the defaults set in
            // AddTextElement.
            if (!string.IsNullOrEmpty(ShapeReferenceInfo.FontFamily))
                TextEditor.RenderFontFamily = new FontFamily(ShapeReferenceInfo.FontFamily);
            if (ShapeReferenceInfo.FontSize >= 1) TextEditor.RenderFontSize = ShapeReferenceInfo.FontSize;
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any modifier key leaves the press to other handlers.
            if (Keyboard.Modifiers != ModifierKeys.None) return;
            var point = e.GetPosition(MainGrid);
            // 当前选中且已经编辑节点的白板软件：点击以及添加节点
            if (ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), point, StrokeThickness)
                && SlideSelectionExtensions.GetIsSelected(this))
                if (ShapeType == ShapeType.FreeLine || ShapeType == ShapeType.FreeShape)
                {
                    // A press on the stroke of a selected free line or free shape that is already
                    // in node mode inserts a point after the preceding node. Otherwise the first
                    // such press only enters node mode.
                    if (IsEditingNode)
                    {
                        var index = ShapeElementHelper.GetPreIndex(this, point);
                        this.DoOperation(element => { BezierHelper.AddPointToGeometry(element, index, point); });
                        return;
                    }

                    IsEditingNode = true;
                    RefreshSelectionBox();
                    return;
                }

            // Reached for shapes that are not free, for presses off the stroke, and for elements
            // that are not selected.
            OnDeviceDown(e.GetPosition(this), e.Timestamp, e.LeftButton == MouseButtonState.Pressed);
        }

        /// <summary>
        /// 下落事件转换
        /// </summary>
        /// <param name="point"></param>
        /// <param name="timeSpan"></param>
        /// <param name="isLeftOrStylus"></param>
        private void OnDeviceDown(Point point, int timeSpan, bool isLeftOrStylus)
        {
            // Only the left button or a stylus can start a double-click, which opens text editing.
            if (isLeftOrStylus && ShapeElementHelper.IsDoubleClick(point, timeSpan, Id))
            {
                EditText();
            }
            else
            {
                Focus();
                //节点编辑状态下显示虚线框，退出节点编辑状态
                if (!IsEditingNode || Shape.KeyPoints.Count == 2) return;
                IsEditingNode = false;
                var slide = OwnerSlide;
                if (slide == null) return;
                if (!slide.Contains(this)) return;
                RefreshSelectionBox();
            }
        }

        /// <summary>
        ///     鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_MouseMove(object sender, MouseEventArgs e)
        {
            // Locked groups return early and keep whatever cursor is currently set.
            if (ElementGroupExtensions.TopGroupElement(this).GetIsLocked()) return;

            if (ShapeType == ShapeType.FreeLine || ShapeType == ShapeType.FreeShape)
            {
                Point point = e.GetPosition(MainGrid);
                if (ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), point, StrokeThickness))
                {
                    if (IsEditingNode && SlideSelectionExtensions.GetIsSelected(this))
                    {
                        // Cursors are loaded from resources on first use and cached. The add-node
                        // cursor shows only while node editing a selected element; otherwise the
                        // hover cursor is used.
                        if (_addCursor == null)
                            _addCursor = ShapeElementHelper.GetCursorFromPath(
                                "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/AddNode.cur");
                        Cursor = _addCursor;
                    }
                    else
                    {
                        if (_hoverCursor == null)
                            _hoverCursor = ShapeElementHelper.GetCursorFromPath(
                                "pack://application:,,,/Sytazo.Paint;component/Resources/Cursor/DrawFreeCur.cur");
                        Cursor = _hoverCursor;
                    }

                    return;
                }
            }
            // Off the stroke, or for shapes that are not free, the cursor falls back to its
            // inherited value.
            ClearValue(CursorProperty);
        }

        /// <summary>
        /// 失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShapeElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus ends node editing.
            if (!IsEditingNode) return;
            IsEditingNode = false;
        }

        /// <summary>
        /// ShapeElement的尺寸改变
        /// </summary>
        private void ShapeElement_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            //根据存档的尺寸对元素的大小进行设置时，会触发BoundsChanged方法，且此时的Width和Height是Shape的默认值  
            if (_isCreateFromSaveInfo)
            {
                // Consumes the one bounds change caused by SetSaveInfo setting Width/Height, and
                // resets the flag.
                _isCreateFromSaveInfo = false;
                return;
            }

            // With a shape present, sizes that CheckSizeChanged treats as unchanged are ignored.
            if (_shape != null && !CheckSizeChanged()) return;
            ChangeShapeFromSize(Width, Height);

            //修改paint大小并设置相对位置
            if (PaintGrid.Children.Count < 1) return;
            // Paints scale by the ratio of new to old bounds. For example, 100×50 to 200×50 gives
            // (2,1). The scale is appended after any existing transform, so repeated resizes stack
            // up in nested groups.
            var scaleTransform = new ScaleTransform(e.NewValue.Width / e.OldValue.Width,
                e.NewValue.Height / e.OldValue.Height);
            foreach (var path in PaintGrid.Children.OfType<Path>())
            {
                var transformGroup = new TransformGroup();
                if (path.Data.Transform != null)
                    transformGroup.Children.Add(path.Data.Transform);
                transformGroup.Children.Add(scaleTransform);
                path.Data.Transform = transformGroup;
            }
        }

        /// <summary>
        /// 检查大小是否改变
        /// </summary>
        /// <returns></returns>
        private bool CheckSizeChanged()
        {
            // Despite the variable's name, true means the element size differs from the shape size
            // by 0.001 or more in either direction.
            var noChanged = !(Math.Abs(Width - _shape.Size.Width) < 0.001) || !(Math.Abs(Height - _shape.Size.Height) < 0.001);
            // For two-point shapes, a width equal to the stroke thickness (or, in the next test, a
            // height equal to it) with the other side matching counts as unchanged. For example,
            // stroke 4, shape size 4×120 and element 10×120 gives false.
            if (KeyPoints.Count == 2 && noChanged) // keyPoints 数量为2时，调整为类似四边形的形状，拖动节点时宽高变化交替变化
                noChanged = !(Math.Abs(StrokeThickness - _shape.Size.Width) < 0.01) ||
                            !(Math.Abs(Height - _shape.Size.Height) < 0.01);
            if (KeyPoints.Count == 2 && noChanged) // keyPoints 数量为2时，调整为类似四边形的形状，拖动节点时宽高变化交替变化
                noChanged = !(Math.Abs(StrokeThickness - _shape.Size.Height) < 0.01) ||
                            !(Math.Abs(Width - _shape.Size.Width) < 0.01);
            return noChanged;
        }

        /// <summary>
        /// 根据放置设置形状
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void ChangeShapeFromSize(double width, double height)
        {
            // CircleBubble takes the new size directly and rebuilds its points. Other shapes scale
            // every key point by the new size divided by the old one.
            if (_shape == null) return;
            if (ShapeType == ShapeType.CircleBubble)
            {
                var circleBubble = (CircleBubbleShape) _shape;
                circleBubble.CircleWidth = width;
                circleBubble.CircleHeight = height;
                _shape.RefreshKeyPoints();
            }
            else
            {
                // For example, a shape of size 100×50 resized to 200×50 has scaleOfWidth 0.5, so
                // the point (40,20) becomes (80,20).
                var scaleOfWidth = _shape.Size.Width / width;
                var scaleOfHeight = _shape.Size.Height / height;
                var oriKeyPoints = _shape.KeyPoints.Select(point =>
                    new Point(point.X / scaleOfWidth, point.Y / scaleOfHeight)).ToList();
                _shape.KeyPoints = new PointCollection(oriKeyPoints);
            }

            if (TextEditor != null)
                SetTextLocationFromShape();
            // While a transform runs, effects are left removed and are restored in
            // TransformCompleted.
            if (!_isTransforming) ElementEffect?.SetEffect();
        }

        /// <summary>
        /// 按键行为处理：文字编辑相关工作
        /// </summary>
        /// <param name="e"></param>
        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            //不处理快捷键
            if ((Keyboard.Modifiers != ModifierKeys.Shift && Keyboard.Modifiers != ModifierKeys.None) ||
                !ValidKeys.Contains(e.Key)) return;
            // Only unmodified or Shift-modified keys found in ValidKeys are handled. The first
            // such key on a read-only editor starts editing and moves the focus to it.
            if (!TextEditor.IsEditable)
            {
                EditText();
                TextEditor.TextArea.Focus();
                // An IME key is swallowed here and flagged, so that the matching release can
                // replay it into the editor that now has the focus.
                if (e.Key == Key.ImeProcessed)
                {
                    _isImeProcessed = true;
                    e.Handled = true;
                }
            }
        }

        public void OnKeyPress(KeyEventArgs e)
        {
        }

        public void OnKeyRelease(KeyEventArgs e)
        {
        }

        public void OnPreviewKeyRelease(KeyEventArgs e)
        {
            // Replays the swallowed key as a simulated press and release, then clears the flag so
            // it happens only once.
            if (_isImeProcessed)
            {
                _isImeProcessed = false;
                e.Handled = true;
                SimulatedKeyboard.KeyDown(e.Key);
                SimulatedKeyboard.KeyUp(e.Key);
            }
        }

        /// <summary>
        /// 左右键变化对应集合切换时该元素不需要左右键进行处理。
        /// 替换为TextEditor是否IsEditAble
        /// </summary>
        /// <returns></returns>
        public List<TextEditor> GetActiveTextEditors()
        {
            // Always a single-item list holding this element's editor.
            return new List<TextEditor> {TextEditor};
        }

        /// <summary>
        /// 展示模式下且文本可编辑时，需获取当前文本的对齐方式以及状态，调整对齐按钮的状态
        /// </summary>
        public bool DisplayEditable { get; }

        /// <summary>
        ///  撤销幻灯片删除时，恢复当前幻灯片下文本元素的的状态
        /// </summary>
        /// <returns></returns>
        public List<TextEditor> GetContainsTextEditors()
        {
            // Same single editor as GetActiveTextEditors.
            return new List<TextEditor> {TextEditor};
        }

        public PermittedTransforms PermittedTransform
        {
            get
            {
                // Erasable elements allow free transforms. Two-point shapes allow only the edge
                // and corner scale handles plus translation. All other shapes use
                // FreeRenderTransform.
                if (IsErasable)
                    return PermittedTransforms.FreeTransform;
                if (KeyPoints.Count == 2)
                    return PermittedTransforms.TopLeftConerScale | PermittedTransforms.TopRightConerScale |
                           PermittedTransforms.BottomRightCornerScale
                           | PermittedTransforms.BottomLeftCornerScale | PermittedTransforms.LeftCenterScale |
                           PermittedTransforms.TopCenterScale |
                           PermittedTransforms.RightCenterScale | PermittedTransforms.BottomCenterScale |
                           PermittedTransforms.Translate;
                return PermittedTransforms.FreeRenderTransform;
            }
        }

        public Rect GetAlignmentBounds()
        {
            // Line and arrow types align on their stroked geometry moved to the element's
            // top-left, so the stroke width and arrow heads count. Other types use their
            // transformed bounds.
            if (ShapeType == ShapeType.Line ||
                ShapeType == ShapeType.LineArrowEnd || ShapeType == ShapeType.LineArrowStartEnd ||
                ShapeType == ShapeType.ArrowEnd || ShapeType == ShapeType.ArrowStartEnd ||
                ShapeType == ShapeType.ArrowSwallow)
            {
                var bound = BoundGeometry.GetRenderBounds(new Pen(_shape.Stroke, StrokeThickness));
                // Subtracting the origin only turns the top-left point into a Vector for Offset.
                bound.Offset(Bounds.TopLeft - new Point(0, 0));
                return bound;
            }

            return this.TransformedBounds();
        }

        /// <summary>
        /// 形状开始变换
        /// </summary>
        /// <param name="args"></param>
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // Sets the flag that stops the Rotated and resize handlers from reapplying effects.
            // Rotation, scaling, manual and manipulate transforms remove the effects; translations
            // keep them.
            _isTransforming = true;
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() ||
                args.PrimaryBehavior == TransformBehavior.Manual || args.PrimaryBehavior == TransformBehavior.Manipulate)
                ElementEffect?.RemoveEffect();
        }

        /// <summary>
        /// 形状变换中
        /// </summary>
        /// <param name="args"></param>
        public void TransformDelta(TransformRoutedEventArgs args)
        {
        }

        /// <summary>
        /// 形状变换完成
        /// </summary>
        /// <param name="args"></param>
        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            // Clears the flag and reapplies effects for the same behaviours that removed them at
            // the start.
            _isTransforming = false;
            if (args.PrimaryBehavior.IsRotation() || args.PrimaryBehavior.IsScaling() ||
                args.PrimaryBehavior == TransformBehavior.Manual ||
                args.PrimaryBehavior == TransformBehavior.Manipulate)
                ElementEffect?.SetEffect();
        }

        #endregion

        /// <summary>
        /// Exposes the same object as Shape under the name that IShapeBase uses.
        /// </summary>
        public ShapeBase ShapeBase => Shape;
    }
}
