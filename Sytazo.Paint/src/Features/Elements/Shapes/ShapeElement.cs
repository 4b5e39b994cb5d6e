/*
 * A WPF element that hosts one ShapeBase inside a private grid, an optional PaintTextEditor in a
 * second grid that is added lazily and kept last, and any fill paths as direct children between
 * them. Size flows both ways: shape changes push their size onto the element through
 * SetSizeFromShape, and element resizes come back through BoundsChanged into ChangeShapeFromSize,
 * which rescales the key points. GetSaveInfo and SetSaveInfo round-trip the shape, text, effects
 * and fill paths. Mouse and focus handlers switch node-editing mode, which owns a ShapeAdorner,
 * and transform callbacks drop effects while a transform runs and restore them afterwards. Init
 * must run before anything else, because it creates the shape grid and the text style that every
 * later step uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.ComponentModel;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Paint.Framework.Input;
using Sytazo.Storage;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Windows.TextEditorPlus;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Paint.Features.Elements.Geometry3D;
using EffectSaveInfo = Sytazo.Paint.Framework.EffectSaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 对各种形状的面板基本上都是通过操作变换实现的，达到统一管理
    /// </summary>
    public class ShapeElement : Element, ISavable<ShapeSaveInfo>, ISelectionSensitive, ITransformSensitive, IMask, ISelectionKeyboardSensitive, IAlignmentSelfAspectRatio, ICustomPaintTextEditor, IPermittedTransform, IShapeBase, IAlignmentBounds, IElementSaveInfo, ILineSensitive
    {
        /// <summary>
        /// Only read by InitUiDetail when a ShapeType.UnKnown shape is restored; the
        /// ICustomShapeBuilder constructor replaces it before any SetSaveInfo call can use it.
        /// </summary>
        private ICustomShapeBuilder _customShapeBuilder = new EmptyCustomShapeBuilder();
        /// <summary>
        /// Default font size, multiplied by PoundToPx in AddTextElement: 22 × 1.333333333 ≈ 29.33
        /// device-independent pixels.
        /// </summary>
        public readonly static int TextTypeSize = 22;

        /// <summary>
        /// Set only by AddShapeAdorner and cleared by RemoveAdorner, so it is non-null exactly
        /// while an adorner is attached in node-editing mode.
        /// </summary>
        public ShapeAdorner EditShapeAdorner;

        private IElementSaveInfoProvider _elementSaveInfoProvider;
        /// <summary>
        /// Built in InitializeComponent and assigned to the editor in AddTextElement, so the style
        /// must exist before any text editor is created.
        /// </summary>
        private Style _initTextStyle;
        /// <summary>
        /// Null after the parameterless constructor until SetSaveInfo creates a shape; every member
        /// that reads it directly needs a shape to exist first.
        /// </summary>
        private ShapeBase _shapeBase;
        /// <summary>
        /// Becomes true when the text area gets focus and false again in SetEditorNoneditable.
        /// </summary>
        private bool _isEditText;
        /// <summary>
        /// Points handed to the creating constructor; ArrangeOverride applies them on the first
        /// layout pass and then clears the field.
        /// </summary>
        private List<Point> _animationList;
        /// <summary>
        /// True only while SetSaveInfo runs, so the first BoundsChanged raised by restoring Width
        /// and Height does not rescale the freshly loaded key points.
        /// </summary>
        private bool _isInitElement;
        private bool _editingNode;
        /// <summary>
        /// Both cursors are created on first use in the mouse-move handler and reused afterwards.
        /// </summary>
        private Cursor _addNodeCur;
        private Cursor _hoverCur;
        /// <summary>
        /// Recorded in slide coordinates on mouse down; mouse up compares against it to tell a
        /// click from a drag.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// Set by mouse up when the pointer moved more than 5 pixels, and reset at the end of the
        /// same handler.
        /// </summary>
        private bool _isDrag;
        /// <summary>
        /// Set when a preview key press swallowed an IME key, so the matching release can replay it
        /// into the text area.
        /// </summary>
        private bool _imeProcessedKeyPressed;
        /// <summary>
        /// True between TransformStarted and TransformCompleted; while set, rotation and size
        /// changes skip SetEffect because TransformCompleted reapplies effects once.
        /// </summary>
        private bool _isTransforming;
        /// <summary>
        /// Always the first child; AddPath relies on that, so the Children list is never empty.
        /// </summary>
        private Grid _shapeGrid;
        /// <summary>
        /// Created only by TryAddTextEditorIntoVisualTree; a non-null value means the editor is
        /// already in the visual tree.
        /// </summary>
        private Grid _textGrid;

        /// <summary>
        /// Looked up on every access and may be null when the element is not on a slide;
        /// RefreshSelectionBox and OnDeviceDown check for that.
        /// </summary>
        public Slide OwnerSlide => Slide.GetSlide(this);

        /// <summary>
        /// The element keeps no type of its own; reading or writing it goes straight to the current
        /// shape.
        /// </summary>
        public ShapeType ShapeType 
        {
            get => _shapeBase.ShapeType;
            set => _shapeBase.ShapeType = value;
        }

        public ShapeBase Shape => _shapeBase;

        public PointCollection KeyPoints 
        {
            get => _shapeBase.KeyPoints;
            // Assigning points resizes the element right away through SetSizeFromShape, so the
            // shape stays the source of the element's size.
            set
            {   
                _shapeBase.KeyPoints = value;
                SetSizeFromShape();
            }
        }

        private int _nodeIndex;
        /// <summary>
        /// -1 means no node is being edited; Init starts it there and EndEditNode resets it to -1.
        /// </summary>
        public int EditNodeIndex
        {
            get => _nodeIndex;
            set => _nodeIndex = value;
        }


        public ArrowType StartArrow
        {
            get => _shapeBase.StartArrow; 
            // An arrow can change the shape's size, so the element is resized and the slide's
            // selection boxes are redrawn after the change.
            set
            {
                _shapeBase.StartArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();
            }
        }


        public ArrowType EndArrow
        {
            get => _shapeBase.EndArrow;
            // Same sequence as StartArrow: update the shape, resize the element from it, refresh
            // the slide's selection boxes.
            set
            {
                _shapeBase.EndArrow = value;
                SetSizeFromShape();
                OwnerSlide.RefreshSelectionBoxes();

            }
        }

        private PaintTextEditor _textEditor;

        /// <summary>
        /// Assigned once by AddTextElement; later calls keep the existing editor.
        /// </summary>
        public PaintTextEditor TextEditor
        {
            get => _textEditor;
            private set => _textEditor = value;
        }

        /// <summary>
        /// Node handles show for line shapes, for two-point shapes, and for any shape while node
        /// editing is on.
        /// </summary>
        public bool IsShowEditNode =>
            (_shapeBase is LineShape) || (IsEditingNode) || (_shapeBase.KeyPoints.Count == 2);

        public bool IsEditText => _isEditText;

        /// <summary>
        /// Declares the stroke thickness to the context, then picks the render geometry for
        /// line-based shapes and the base geometry for everything else.
        /// </summary>
        public override Geometry DefineOutline(IOutlineDefinetionContext context)
        {
            context.DefineLineThickness(Shape.StrokeThickness);

            Geometry baseGeometry;
            if (Shape is LineShapeBase line)
            {
                baseGeometry = line.GetRenderGeometry();
            }
            else
            {
                baseGeometry = _shapeBase.GetBaseGeometry();
            }

            // Only plain lines and open custom shapes are widened by their stroke; closed shapes
            // return the base geometry as it is.
            if (ShapeType == ShapeType.Line ||
                    (Shape is ICustomShape &&
                     !Shape.IsClosed))
            {
                // A zero thickness or a transparent stroke draws nothing, so the geometry is
                // returned without widening.
                if (Shape.StrokeThickness != 0.0 &&
                    !Brushes.Transparent.Equals(Shape.Stroke))
                {
                    return context.IncludeLineThickness(
                        baseGeometry,
                        Shape.StrokeThickness);
                }
            }
            return baseGeometry;
        }

        public BezierInfos BezierInfo
        {
            // Only free lines and free shapes carry Bézier data; every other type gets a new empty
            // instance on each call, so changes made to it are not kept.
            get
            {
                if (ShapeType == ShapeType.FreeLine)
                {
                    return ((FreeLineShape)_shapeBase).BezierInfos;
                }
                else if (ShapeType == ShapeType.FreeShape)
                {
                    return ((FreeShape)_shapeBase).LegacyBezierInfos;
                }
                else
                {
                    return new BezierInfos();
                }
            }
        }

        public List<bool> ShapeNodeIsBalance
        {
            // Non-line shapes get a new empty list, so callers can enumerate without a null check.
            get
            {
                if (_shapeBase is LineShapeBase line)
                {
                    return line.ShapeNodeIsBalance;
                }
                else
                {
                    return new List<bool>(0);
                }
            }
        }


        /// <summary>
        /// Multiplies a point size into device-independent pixels, four thirds of the input.
        /// </summary>
        public const double PoundToPx = 1.333333333;

        public Size? SelfAspectRatio
        {
            // Null for any shape type that is not listed in AspectRatios, which means that type
            // can be resized freely.
            get
            {
                if (AspectRatios.TryGetValue(ShapeType, out Size aspectRatio))
                {
                    return aspectRatio;
                }

                return null;
            }
        }

        /// <summary>
        /// Registered as inherited, so setting it on an ancestor reaches every shape below;
        /// EditText refuses to start editing while it is true.
        /// </summary>
        public static readonly DependencyProperty IsDisplayingProperty = DependencyProperty.RegisterAttached(
            nameof(IsDisplaying),
            typeof(bool),
            typeof(ShapeElement),
            new FrameworkPropertyMetadata(false,FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// 定义 <see cref="ShapeType"/> 与 <see cref="Size"/> 的集合。
        /// </summary>
        /// <remarks>
        /// 只声明始终等比例的属性。
        /// 比如：<br/>
        /// 矩形为 <code>new Size(1,1)</code>，表示形状的 宽高 始终等比例，输入 1（或输入 2，输入 3 等等，即为 Size 的与形状等比例的倍率，即为 2:2、3:3 等）<br/>
        /// 圆的长宽比例同上。<br/>
        /// 箭头等无法等比例绘制的矢量图的形状，就无需添加记录。
        /// </remarks>
        private static readonly Dictionary<ShapeType, Size> AspectRatios = new Dictionary<ShapeType, Size>
        {
            {ShapeType.Rectangle, new Size(1, 1)},
            {ShapeType.Circle, new Size(1, 1)},
            {ShapeType.RoundRectangle, new Size(1, 1)},
        };
        /// <summary>
        /// Both flags are fixed at true and exposed through IsSupportPropertyFeedback and
        /// IsContextMenuExtendable.
        /// </summary>
        private readonly bool
            _isSupportPropertyFeedback = true,
            _isContextMenuExtendable = true;

        /// <summary>
        /// Creates no shape; SetSaveInfo must follow before members that read the shape are used.
        /// </summary>
        public ShapeElement()
        {
            Init();
        }

        /// <summary>
        /// Builds a shape of the given type, sizes the element from it and creates the text editor.
        /// </summary>
        public ShapeElement(ShapeType shapeType)
        {
            Init();
            InitUiDetail(shapeType);
        }

        /// <summary>
        /// Constructor for a shape being drawn: the points are stored and applied on the first
        /// layout pass, and the Loaded handler then places the text and selects the element.
        /// </summary>
        public ShapeElement(ShapeType shapeType, List<Point> slidePoints, BezierInfos bezierInfos, bool isClosed) 
        {
            Init();
            // SetReferenceInfo runs inside this call, before IsClosed is set below, so it sees the
            // shape's initial IsClosed value.
            CreateShapesAndAddToGrid(shapeType);
            ShapeType = shapeType;
            _shapeBase.IsClosed = isClosed;
            // The Bézier data goes to the property that matches the shape class; other types
            // ignore it.
            if (ShapeType == ShapeType.FreeLine)
            {
                ((FreeLineShape)_shapeBase).BezierInfos = bezierInfos;
            }
            else if(ShapeType == ShapeType.FreeShape)
            {
                ((FreeShape)_shapeBase).LegacyBezierInfos = bezierInfos;
            }

            _animationList = slidePoints;

            AddTextElement();

            // A one-shot handler that unsubscribes itself when it runs.
            Loaded += ShapeElement_LoadedForCreating;
        }

        /// <summary>
        /// Free-line constructor that applies the points at once instead of waiting for layout, and
        /// places the element at the shape's offset.
        /// </summary>
        public ShapeElement(List<Point> animationList, BezierInfos bezierInfos)
        {
            Init();
            CreateShapesAndAddToGrid(ShapeType.FreeLine);
            ShapeType = ShapeType.FreeLine;
            _shapeBase.IsClosed = false;
            ((FreeLineShape)_shapeBase).BezierInfos = bezierInfos;
            _shapeBase.KeyPoints = new PointCollection(animationList);
            SetSizeFromShape();
            Location = new Point(_shapeBase.OffsetXy.X, _shapeBase.OffsetXy.Y);

            AddTextElement();
        }

        /// <summary>
        /// 通过 <see cref="ICustomShapeBuilder"/> 构造一个自定义形状的元素。
        /// </summary>
        /// <param name="customShapeBuilder">ICustomShapeBuilder 的实例</param>
        public ShapeElement(ICustomShapeBuilder customShapeBuilder) : this()
        {
            // Runs after this(), so Init has already finished; the builder is used only by a later
            // SetSaveInfo, and null is rejected with ArgumentNullException.
            _customShapeBuilder = customShapeBuilder ??
                                  throw new ArgumentNullException(
                                      nameof(customShapeBuilder),
                                      $"必须传入非空的 {nameof(ICustomShapeBuilder)} 实例");
        }
        /// <summary>
        /// 结束编辑后重绘形状。
        /// </summary>
        /// <param name="middle">编辑结束后形状的中心点。</param>
        public void EndEditNode(Point middle)
        {
            // -1 means no node edit is in progress, so there is nothing to redraw.
            if (EditNodeIndex == -1) 
            {
                return;
            }

            // The shape must know which node was edited before RefreshKeyPoints recomputes its
            // points.
            _shapeBase.EditIndex = EditNodeIndex;
            _shapeBase.RefreshKeyPoints(); 
            SetSizeFromShape();
            // Centres the resized element on the given point; e.g. middle (200,150) with a new
            // size of 80×40 puts Location at (160,130).
            Location = new Point(middle.X - Width / 2, middle.Y - Height / 2);

            EditNodeIndex = -1;
            SetTextLocationFromShape();
            // The editor may not grow wider than the shape's new size.
            TextEditor.MaxWidth = _shapeBase.Size.Width;

        }

        public void DrawPreviewShape(int index, Point point)
        {
            _shapeBase.DrawPreviewGeometry(index,point);
            // Only triangles, right triangles and flags reposition their text while a preview node
            // is dragged; other types wait for EndEditNode.
            if (ShapeType == ShapeType.Triangle 
                ||ShapeType == ShapeType.RightTriangle 
                || ShapeType == ShapeType.Flag)
            {
                SetTextLocationFromShape();
            }
        }

        /// <summary>
        /// 编辑文本。
        /// </summary>
        public void EditText()
        {
            // Shapes without text and shapes in displaying mode never enter text editing.
            if (!_shapeBase.IsContainText || IsDisplaying)
            {
                return;
            }

            // The editor's feature set can switch text editing off entirely.
            if (!TextEditor.CurrentFeature.HasFeature(Sytazo.Windows.TextEditorPlus.Document.Features.EditText))
            {
                return;
            }

            // The first edit makes the editor hit-testable and editable and puts it into the
            // visual tree if it is not there yet.
            if (!TextEditor.IsEditable)
            {
                TextEditor.IsHitTestVisible = true;
                TextEditor.IsEditable = true;
                TryAddTextEditorIntoVisualTree();
            }

            if (TextEditor.Visibility == Visibility.Hidden)
            {
                TextEditor.Visibility = Visibility.Visible;
            }

            // Selecting everything before focusing means typing replaces the existing text; the
            // focus also raises TextArea_GotFocus, which marks text editing and selects this
            // element.
            TextEditor.SelectAll();
            TextEditor.Focus();

            this.InnerSelect(this, TextEditor);
        }

        /// <summary>
        /// Wraps the editor in a new grid appended as the last child, which AddPath needs so fill
        /// paths stay beneath the text.
        /// </summary>
        private void TryAddTextEditorIntoVisualTree()
        {
            if (_textGrid != null)
            {
                return;
            }

            _textGrid = new Grid();
            _textGrid.Children.Add(TextEditor);
            Children.Add(_textGrid);
            SetTextLocationFromShape();
        }

        /// <summary>
        /// Adds a filled path above the shape and below the text; GetSaveInfo stores it as a paint.
        /// </summary>
        public void AddPaint(Geometry geometry, Brush paintBrush)
        {
            var path = new Path
            {
                Data = geometry,
                Fill = paintBrush
            };

            AddPath(path);
        }

        /// <summary>
        /// Removes every fill path but keeps the shape and text grids.
        /// </summary>
        public void ClearPaints()
        {
            ClearPaths();
        }

        public void RefreshBoundsWhenCotrolPointSetted()
        {
            // 变更形状边界后重设 Location，使 Element 替代的基准线位置不发生改变。
            if (ShapeType == ShapeType.Fan || ShapeType == ShapeType.Moon)
            {
                // The geometry bounds are measured before the points are refreshed, so the old
                // centre is the anchor for the new Location.
                var geometryBounds = Shape.GetBaseGeometry().Bounds;

                Shape.RefreshPointsByGeometryBounds();

                // Detached so the Width and Height assignments below do not go through
                // ChangeShapeFromSize and rescale the points a second time.
                BoundsChanged -= ShapeElement_BoundsChanged;

                var newCenter = _shapeGrid.TranslatePoint(geometryBounds.Center(), this);

                // Shifts the element by the anchor minus half the new size; e.g. an anchor at
                // (60,50) in element space and a new size of 100×80 move Location by (10,10).
                Location += new Vector(
                    newCenter.X - Shape.Size.Width / 2,
                    newCenter.Y - Shape.Size.Height / 2);
                Width = _shapeBase.Size.Width;
                Height = _shapeBase.Size.Height;
                ElementEffect?.RefreshEffect();

                // Reattached so ordinary resizes rescale the shape again.
                BoundsChanged += ShapeElement_BoundsChanged;
            }
        }

        public IElementSaveInfoProvider ElementSaveInfoProvider { get => _elementSaveInfoProvider; private set => _elementSaveInfoProvider = value; }

        /// <summary>
        /// Starts from the shape's own save data and adds text, effects and fill paths on top of
        /// it.
        /// </summary>
        public ShapeSaveInfo GetSaveInfo()
        {
            var baseShapeSaveInfo = _shapeBase.GetSaveInfo();

            // Text is saved only when the editor holds some, so empty text leaves TextInfo unset.
            if (!string.IsNullOrEmpty(TextEditor?.Text))
            {
                baseShapeSaveInfo.TextInfo = new TextSaveInfo
                {
                    RichText = TextEditor.GetRichText()
                };
            }

            // Effects are appended in the order reflection, shadow, glow; the list is created on
            // first use, so it stays as the shape left it when no effect exists.
            if (ElementEffect.ContainReflection)
            {
                if (baseShapeSaveInfo.Effects == null)
                {
                    baseShapeSaveInfo.Effects = new List<EffectSaveInfo>();
                }
                baseShapeSaveInfo.Effects.Add
                    (ElementEffect.ReflectionInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainShadow)
            {
                if (baseShapeSaveInfo.Effects == null)
                {
                    baseShapeSaveInfo.Effects = new List<EffectSaveInfo>();
                }
                baseShapeSaveInfo.Effects.Add(
                    ElementEffect.ShadowInfo.GetSaveInfo());
            }

            if (ElementEffect.ContainGlowInfo)
            {
                if (baseShapeSaveInfo.Effects == null)
                {
                    baseShapeSaveInfo.Effects = new List<EffectSaveInfo>();
                }
                baseShapeSaveInfo.Effects.Add(
                    ElementEffect.GlowInfo.GetSaveInfo());
            }

            // Each direct Path child becomes a paint with its geometry written in invariant
            // culture, its transform flattened to one matrix, and its fill.
            var paints = Children.OfType<Path>()
                .Select(p => new ShapePaintSaveInfo
                {
                    Geometry = p.Data.ToString(CultureInfo.InvariantCulture),
                    Transform = ShapeElementHelper.GetTransformGroup(p.Data.Transform).Value,
                    Fill = p.Fill
                })
                .ToList();

            // Paints stays unset when there are no fill paths, rather than holding an empty list.
            if (paints.Count >= 1)
            {
                baseShapeSaveInfo.Paints = paints;
            }

            return baseShapeSaveInfo;
        }

        /// <summary>
        /// 由存储信息恢复元素
        /// </summary>
        public void SetSaveInfo(ShapeSaveInfo saveInfo)
        {
            // A missing saveInfo or missing geometry throws before any state changes.
            if (saveInfo?.Geometry == null)
            {
                throw new ArgumentNullException("ShapeSaveInfo.Geometry");
            }
            // Stops the first BoundsChanged, raised by the Width and Height assignments below,
            // from rescaling the shape.
            _isInitElement = true;

            // If parsing fails, shapeType keeps its default value and InitUiDetail works with that
            // value.
            Enum.TryParse(saveInfo.Geometry.GeometryType, out ShapeType shapeType);
            InitUiDetail(shapeType, saveInfo);
            Width = saveInfo.Width;
            Height = saveInfo.Height;

            // The shape's own data is applied after the element size, and ChangeShapeFromSize then
            // scales the key points from the shape's size to the saved size.
            _shapeBase.SetSaveInfo(saveInfo);

            ChangeShapeFromSize(saveInfo.Width, saveInfo.Height);

            SetShapeTextSaveInfo(saveInfo);

            SetPaint(saveInfo.Paints);

            if (saveInfo.Background != null)
            {
                ElementEffect.InitShadowTransparent(saveInfo.Background);
            }

            // Existing effects are removed before the saved ones are applied, so the element keeps
            // only what was saved.
            if (saveInfo.Effects != null)
            {
                ElementEffect.RemoveEffect();

                // Only the first glow entry is used, while for reflection and shadow the loop lets
                // a later entry replace an earlier one.
                var glowSaveInfo = saveInfo.Effects
                    .OfType<GlowSaveInfo>()
                    .FirstOrDefault();
                if (glowSaveInfo != null)
                {
                    ElementEffect.GlowInfo =
                        GlowInfo.GetGlowInfoFromSaveInfo(glowSaveInfo);
                }

                foreach (var effectSaveInfo in saveInfo.Effects)
                {
                    if (effectSaveInfo is ReflectionSaveInfo reflectionSaveInfo)
                    {
                        ElementEffect.ReflectionInfo =
                            ReflectionInfo.ConvertFromSaveInfo(reflectionSaveInfo);
                    }
                    else if (effectSaveInfo is ShadowSaveInfo shadowSaveInfo)
                    {
                        ElementEffect.ShadowInfo =
                            ShadowInfo.GetShadowInfoFromSaveInfo(shadowSaveInfo);
                    }
                }
            }
            else
            {
                // Without saved effects, shadow and reflection are switched off; glow is left
                // unchanged.
                ElementEffect.ShadowType = ShadowType.None;
                ElementEffect.ReflectionType = ReflectionType.None;
            }

            // Cleared here as well, in case no BoundsChanged was raised to consume the flag.
            _isInitElement = false;

            // A restored element that is already in node-editing mode needs its selection box
            // redrawn for the new geometry.
            if (IsEditingNode)
            {
                RefreshSelectionBox();
            }
        }

        /// <summary>
        /// Fallback for unknown types: the shape is built from the saved path string at the saved
        /// size.
        /// </summary>
        private void CreateUnKnownShapeAndAddToGrid(string path, Size shapeSize)
        {
            _shapeBase = new ShapeFromStream(path, shapeSize);
            AddShapeToGrid();
        }

        private bool TryCreateCustomShapeAndAddToGrid(ShapeSaveInfo shapeSaveInfo)
        {
            // A null builder or a null result both count as failure.
            var customShape = _customShapeBuilder?.Build(shapeSaveInfo);
            if (customShape == null)
            {
                // Debug builds throw with the save data attached in Data; otherwise the method
                // returns false and InitUiDetail tries the saved path instead.
                if (DebuggingProperties.IsDebug)
                {
                    var exception = new InvalidOperationException(
                        $"注入的 {nameof(ICustomShapeBuilder)} 无法使用 {nameof(shapeSaveInfo)} 创建 {nameof(ShapeBase)}，形状元素无法正常解析")
                    {
                        Data =
                        {
                            {nameof(ShapeSaveInfo), shapeSaveInfo}
                        }
                    };
                    throw exception;
                }

                return false;
            }

            // Only the ShapeBase of the built custom shape is kept and placed in the grid.
            _shapeBase = customShape.ShapeBase;
            AddShapeToGrid();
            return true;
        }

        /// <summary>
        /// Mirror of the paint section of GetSaveInfo: all current paths are cleared, then each
        /// saved paint is rebuilt in saved order.
        /// </summary>
        private void SetPaint(IList<ShapePaintSaveInfo> paints)
        {
            ClearPaths();
            if (paints == null)
            {
                return;
            }

            foreach (var paint in paints)
            {
                // The parsed geometry is wrapped in a PathGeometry so the saved matrix can be set
                // as its transform.
                var geometry = new PathGeometry();
                geometry.AddGeometry(Geometry.Parse(paint.Geometry));
                geometry.Transform = new MatrixTransform(paint.Transform);
                var path = new Path
                {
                    Data = geometry,
                    Fill = paint.Fill
                };
                AddPath(path);
            }
        }


        /// <summary>
        /// A shape's text grid is kept as the last child so it draws above any added fill paths;
        /// a new path is inserted just before it when it is last, otherwise appended at the end.
        /// </summary>
        private void AddPath(Path path)
        {
            // 判断是否存在文本并插入正确位置

            if (Children[Children.Count - 1] is PaintTextEditor || Children[Children.Count - 1] == _textGrid)
            {
                // E.g. Children [shape grid, text grid] becomes [shape grid, path, text grid]; a
                // later path is inserted before the text grid again.
                Children.Insert(Children.Count - 1, path);
            }
            else
            {
                Children.Insert(Children.Count, path);
            }

        }

        private void ClearPaths()
        {
            // The index is decremented after each removal so the child that moves into slot i is
            // also checked.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is Path)
                {
                    Children.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Selected()
        {
            // Shapes with more than two key points get a transparent background so clicks anywhere
            // on the element hit it; two-point shapes keep a null background.
            if (_shapeBase.KeyPoints.Count > 2)
            {
                // 没有背景时无法点击到元素
                Background = Brushes.Transparent;
            }

            EditShapeAdorner?.ClearValue();

        }

        public void Unselected()
        {
            // Clearing the background makes the empty area of the element ignore hits again, and
            // text editing is closed.
            Background = null;
            SetEditorNoneditable();
        }

        /// <summary>
        /// Closes text editing: the selection is cleared, hit testing stops, and text-bearing
        /// shapes are made non-editable through ShowCover.
        /// </summary>
        private void SetEditorNoneditable()
        {
            TextEditor.ClearSelection();
            TextEditor.IsHitTestVisible = false;
            if (_isEditText)
            {
                _isEditText = false;
            }

            if (_shapeBase.IsContainText)
            {
                ShowCover(true);
            }
        }

        /// <summary>
        /// true means the text is shown but cannot be edited.
        /// </summary>
        public void ShowCover(bool isShow)
        {
            TextEditor.IsEditable = !isShow;
        }

        public void RefreshTextVerticalAlignment(VerticalAlignment value)
        {
            // Top and Bottom pass through; Center, Stretch and any other value become Center.
            var target = VerticalAlignment.Center;
            switch (value)
            {
                case VerticalAlignment.Top:
                    target = VerticalAlignment.Top;
                    break;
                case VerticalAlignment.Bottom:
                    target = VerticalAlignment.Bottom;
                    break;
            }

            TextEditor.VerticalAlignment = target;

            // A top-aligned flag has its margin removed, matching the rule in
            // SetTextLocationFromShape; every other case uses the shape's text margin.
            if (target == VerticalAlignment.Top && ShapeType == ShapeType.Flag)
            {
                TextEditor.Margin = new Thickness();
            }
            else
            {
                TextEditor.Margin = _shapeBase.TextLocationInfo.Margin;
            }

        }

        public override void SetReflection(ReflectionInfo reflectionInfo)
        {
            // The reflection outline comes from the rotated bounds widened by a pen using the
            // shape's stroke and thickness.
            var outlineGeometry =
                ElementEffect.GetRotatedBoundGeometry()
                .GetRenderBounds(new Pen(_shapeBase.Stroke, Shape.StrokeThickness));

            ElementEffect.SetReflection(
                reflectionInfo,
                outlineGeometry,
                _shapeBase.GetRenderBounds());
        }

        public override void SetShadow(ShadowInfo shadowInfo)
        {
            // The shape may draw its own shadow visual; when it returns null, the element falls
            // back to a shadow built from RigidGeometryDefinition.
            var context = new CustomShadowContext(
                shadowInfo,
                ElementEffect,
                Rotation,
                _shapeBase.StrokeThickness,
                _shapeBase.ShapeOpacity);

            var drawingVisual = _shapeBase.GetShadowDrawingVisual(context);

            if (drawingVisual != null)
            {
                ElementEffect.SetShadow(drawingVisual, shadowInfo);
            }
            else
            {
                ElementEffect.SetShadow(
                    RigidGeometryDefinition,
                    shadowInfo,
                    Rotation,
                    _shapeBase.StrokeThickness,
                    _shapeBase.ShapeOpacity);
            }
        }

        public override void SetErasedClip(Geometry erasedGeometry, bool sizeChanged, ScaleTransform scale = null)
        {
            // Non-erasable elements ignore erasing; the clip starts from the shape's own clip
            // geometry the first time.
            if (!IsErasable) return;
            if (ClipGeometry == null)
            {
                ClipGeometry = ShapeElementHelper.GetClipGeometry(Shape);
            }

            // Two modes: a resize with a scale rescales the clip transform, and any other call,
            // including a resize without a scale, subtracts the erased geometry.
            if (sizeChanged && scale != null)
            {
                //自适应控制点并设置擦除几何图形
                var matrix = ClipGeometry.Transform as MatrixTransform;

                // Only the scale terms are kept; e.g. an existing M11 of 2 and ScaleX 0.5 give a
                // new M11 of 1, with no offset.
                matrix = matrix == null ?
                    new MatrixTransform(new Matrix(scale.ScaleX, 0, 0, scale.ScaleY, 0, 0)) :
                    new MatrixTransform(matrix.Matrix.M11 * scale.ScaleX, 0, 0, matrix.Matrix.M22 * scale.ScaleY, 0, 0);

                ClipGeometry.Transform = matrix;
                //引入笔刷，计算边界。含有笔刷的形状需求是实时计算边框，但一般的都是设有填充色的，所以默认一般的会使用最外边框避免频繁计算。
                //含有笔刷的图形如果使用最外边框的话，矢量真实线条大小与最外边框计算大小总会相差一个常量(stroke/2), 这里减去这个常量重新计算边框，避免边框过大。
                if (ShapeElementHelper.IsLine(ShapeType))
                {
                    var strokeStart = ClipGeometry.GetRenderBounds(
                        new Pen(Brushes.Transparent, 1));

                    var rect = Shape.GetRenderBounds();
                    // The stroke rectangle starts one thickness up and left and is five
                    // thicknesses larger; e.g. rect (0,0,100,4) with stroke 2 gives
                    // (-2,-2,110,14).
                    var strokeEnd = new Rect(new Point(rect.X - Shape.StrokeThickness, rect.Y - Shape.StrokeThickness),
                        new Size(rect.Width + 5 * Shape.StrokeThickness, rect.Height + 5 * Shape.StrokeThickness));

                    var x = Math.Min(strokeEnd.X, strokeStart.X);
                    var y = Math.Min(strokeEnd.Y, strokeStart.Y);
                    var width = Math.Max(strokeEnd.Width, strokeStart.Width);
                    var height = Math.Max(strokeEnd.Height, strokeStart.Height);
                    // Continuing the example with strokeStart (0,0,100,10): x = y = -2, width 110
                    // and height 14 give X scale (110+2)/100 = 1.12, Y scale (14+2)/10 = 1.6 and
                    // an offset of (-2,-2).
                    matrix = new MatrixTransform(matrix.Matrix.M11 * ((width + Math.Abs(x)) / strokeStart.Width), 0, 0, matrix.Matrix.M22 * ((height+Math.Abs(y))/ strokeStart.Height), x, y);
                    ClipGeometry.Transform = matrix;
                }
            }
            else
            {
                // Each erase removes the erased area from the current clip, so successive erases
                // add up.
                ClipGeometry = Geometry.Combine(ClipGeometry, erasedGeometry, GeometryCombineMode.Exclude, null);
            }
        }

        public void RefreshSelectionBox()
        {
            // Nothing to refresh when the element is not on a slide.
            var slide = OwnerSlide;
            if (slide == null)
            {
                return;
            }

            // An element held directly by the slide is reselected; otherwise the
            // RefreshNodeSelectionBox event lets subscribers redraw the box.
            if (slide.Contains(this))
            {
                slide.Reselect(this);
            }
            else
            {
                OnRefreshNodeSelectionBox();
            }
        }

        public void SetSymmetry()
        {
            // After the shape is made symmetric, the text position and effects follow its new
            // geometry.
            _shapeBase.SetSymmetry();
            SetTextLocationFromShape();
            ElementEffect?.RefreshEffect();
        }

        public bool IsEditingNode
        {
            get => _editingNode;
            // Turning editing on adds the adorner and turning it off removes it; the flag is
            // stored even when no adorner could be attached.
            set
            {
                _editingNode = value;
                if (value)
                {
                    //选中线段，形状时进入编辑状态 
                    AddShapeAdorner();
                }
                else
                {
                    RemoveAdorner();
                }
            }
        }

        public bool IsDisplaying
        {
            // Reads the inherited attached value, so it reflects ancestors as well as this
            // element.
            get => (bool)GetValue(IsDisplayingProperty);
            set => SetValue(IsDisplayingProperty, value);
        }

        /// <summary>
        /// 初始化控件。
        /// </summary>
        private void Init()
        {
            // Must come first: it creates the shape grid and the initial text style that every
            // later step uses.
            InitializeComponent();

            MouseDown += ShapeElement_MouseDown;
            MouseMove += ShapeElement_MouseMove;
            MouseUp += ShapeElement_MouseUp;

            // No node is being edited at the start.
            _nodeIndex = -1;

            // Each load reapplies the editor's vertical alignment and margin, which depend on the
            // shape.
            Loaded += (sender, args) =>
            {
                if (TextEditor != null)
                {
                    RefreshTextVerticalAlignment(TextEditor.TextVerticalAlignment);
                }
            };

            // Unloading removes the edit adorner from the adorner layer.
            Unloaded += ShapeElement_UnLoaded;

            //处理旋转时调整反射效果
            Rotated += (s, e) =>
            {
                // During a transform the effect is reapplied once by TransformCompleted instead of
                // on every rotation step.
                if(!_isTransforming)
                {
                    ElementEffect?.SetEffect();
                }
            };

            ElementSaveInfoProvider = this.GetElementSaveInfoProvider<ShapeSaveInfo>();
        }

        /// <summary>
        /// 创建形状容器及文本编辑器的初始样式。
        /// </summary>
        private void InitializeComponent()
        {
            FocusVisualStyle = null;
            Focusable = true;
            LostFocus += ShapeElement_OnLostFocus;
            BoundsChanged += ShapeElement_BoundsChanged;

            _initTextStyle = new Style(typeof(PaintTextEditor));
            _initTextStyle.Setters.Add(new Setter(FrameworkElement.FocusVisualStyleProperty, null));
            _initTextStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            _initTextStyle.Setters.Add(new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center));
            _initTextStyle.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 20.0));
            _initTextStyle.Setters.Add(new Setter(PaintTextEditor.SizeToContentProperty, SizeToContent.Height));
            _initTextStyle.Setters.Add(new Setter(PaintTextEditor.ForegroundProperty, Brushes.White));

            _shapeGrid = new Grid();
            Children.Add(_shapeGrid);
        }

        /// <summary>
        /// 添加形状修改adorner。
        /// </summary>
        private void AddShapeAdorner()
        {
            // No adorner is created when there is no adorner layer yet or one already exists, so
            // repeated calls are harmless.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null || EditShapeAdorner != null)
            {
                return;
            }

            // The adorner is not hit-testable, so mouse input keeps reaching the element beneath
            // it.
            EditShapeAdorner = new ShapeAdorner(this, false);
            EditShapeAdorner.IsHitTestVisible = false;
            layer.Add(EditShapeAdorner);
        }

        /// <summary>
        /// 移除画布形状的adorner。
        /// </summary>
        private void RemoveAdorner()
        {
            if (EditShapeAdorner == null)
            {
                return;
            }

            // The adorner is removed from the layer only if that layer still holds it; the field
            // is cleared in every case.
            var layer = AdornerLayer.GetAdornerLayer(this);
            var adorners = layer?.GetAdorners(this);
            if (adorners != null && adorners.Contains(EditShapeAdorner))
            {
                layer?.Remove(EditShapeAdorner);
            }

            EditShapeAdorner = null;
        }

        /// <summary>
        /// 首次布局时应用创建时传入的点集。
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Points given at creation are applied once on the first arrange and then dropped, so
            // later layout passes do not reset them.
            if (_animationList != null && _animationList.Any())
            {
                _shapeBase.KeyPoints = new PointCollection(_animationList);
                SetSizeFromShape();
                Location = new Point(_shapeBase.OffsetXy.X, _shapeBase.OffsetXy.Y);
                _animationList = null;
            }

            return base.ArrangeOverride(finalSize);
        }

        private void ShapeElement_LoadedForCreating(object sender, RoutedEventArgs e)
        {
            // Runs only on the first load after creation.
            Loaded -= ShapeElement_LoadedForCreating;
            SetTextLocationFromShape();

            // A new shape on a slide goes straight into node editing and is added to the
            // selection.
            if (OwnerSlide.Contains(this))
            {
                IsEditingNode = true;
                OwnerSlide.AppendSelect(this);
            }
        }

        //2019.3.7v2.8新增需求——设置文本
        private void SetShapeTextSaveInfo(ShapeSaveInfo saveInfo)
        {
            // Nothing changes when the save data has no text.
            if (saveInfo.TextInfo != null)
            {
                SetTextLocationFromShape();

                // 兼容老数据的行距值
                saveInfo.TextInfo.RichText.Paragraphs.ForEach(x =>
                {
                    // Old line-spacing values are remapped within 0.001: 0 becomes 1, 3 becomes 4
                    // and 6 becomes 8; a mapped value is not remapped again.
                    if (Math.Abs(x.LineSpacing - 0.0) < 0.001)
                    {
                        x.LineSpacing = 1.0;
                    }
                    if (Math.Abs(x.LineSpacing - 3.0) < 0.001)
                    {
                        x.LineSpacing = 4.0;
                    }
                    if (Math.Abs(x.LineSpacing - 6.0) < 0.001)
                    {
                        x.LineSpacing = 8.0;
                    }
                });

                var iRichTextSaveInfo = saveInfo.TextInfo.RichText;

                //2021.07.12 兼容幻灯片对齐方式写死高度情况（与notebook透明形状文本对齐保存方式统一）
                if (iRichTextSaveInfo != null)
                {
                    // Horizontal text sizes to its height; other arrangements only replace a
                    // Manual setting with Width.
                    if (iRichTextSaveInfo.ArrangingType == ArrangingType.Horizontal)
                    {
                        iRichTextSaveInfo.SizeToContent = SizeToContent.Height;
                    }
                    else if (iRichTextSaveInfo.SizeToContent == SizeToContent.Manual)
                    {
                        iRichTextSaveInfo.SizeToContent = SizeToContent.Width;
                    }
                }

                TextEditor.SetRichText(saveInfo.TextInfo.RichText, true);

                // The editor joins the visual tree only when the restored text is not empty; empty
                // text stays hidden until EditText.
                if (!string.IsNullOrEmpty(saveInfo.TextInfo.RichText.Text))
                {
                    TryAddTextEditorIntoVisualTree();
                }

            }
        }

        private void AddTextElement()
        {
            // Creates the editor only once; any later call leaves it unchanged.
            if (TextEditor != null) return;

            TextEditor = new PaintTextEditor(false);
            TextEditor.TextVerticalAlignmentChanged += TextEditorOnOnTextVerticalAlignmentChanged;
            TextEditor.IsExtCharEditSupported = true;
            TextEditor.DefaultRunProperty.Foreground = Brushes.White;
            // The default run and the editor both get 22 × 1.333333333 ≈ 29.33, which
            // SetTextReferenceInfo may override below.
            TextEditor.DefaultRunProperty.FontSize = TextTypeSize * PoundToPx;
            TextEditor.TextVerticalAlignment = VerticalAlignment.Center;
            TextEditor.TextHorizontalAlignment = TextAlignment.Center;
            TextEditor.TextArea.GotFocus += TextArea_GotFocus;
            TextEditor.Style = _initTextStyle;

            TextEditor.FontSize = TextTypeSize * PoundToPx;
            TextEditor.FontName = new FontName("微软雅黑");
            // The editor starts read-only and ignores hits until EditText enables it, and it is
            // not yet in the visual tree.
            TextEditor.IsEditable = false;
            TextEditor.IsHitTestVisible = false;

            SetTextReferenceInfo();

            TextEditor.CurrentFeature.Exclusive(
                Sytazo.Windows.TextEditorPlus.Document.Features.HyperlinkMouseHot,
                Sytazo.Windows.TextEditorPlus.Document.Features.DragText);

            // Reads the shape, so a shape must exist before the editor is created; shapes without
            // text collapse their editor.
            if (!_shapeBase.IsContainText)
            {
                TextEditor.Visibility = Visibility.Collapsed;
            }
        }

        private void TextEditorOnOnTextVerticalAlignmentChanged(object o, ValueChangedRoutedEventArgs<VerticalAlignment> e)
        {
            RefreshTextVerticalAlignment(e.NewValue);
        }

        private void SetTextLocationFromShape()
        {
            // The shape decides where its text goes and how wide it may be.
            var textLocationInfo = _shapeBase.TextLocationInfo;

            TextEditor.Width = textLocationInfo.Width;
            // A top-aligned flag whose text location was not customised has no margin, the same
            // rule RefreshTextVerticalAlignment applies.
            if (!Shape.TextLocationInfo.IsTextLocationCustomize
                && TextEditor.VerticalAlignment == VerticalAlignment.Top
                && ShapeType == ShapeType.Flag)
            {
                TextEditor.Margin = new Thickness();
            }
            else
            {
                TextEditor.Margin = textLocationInfo.Margin;
            }

            // Once the text grid exists, it takes the full width and container margin, and the
            // editor shrinks by its margins; e.g. width 100 with margins 10 and 15 gives 75, and
            // width 20 with 15 and 15 gives 0.
            if (_textGrid != null)
            {
                _textGrid.Width = textLocationInfo.Width;
                _textGrid.Margin = textLocationInfo.ContainerMargin;
                var paddingWidthLeft = textLocationInfo.Width - textLocationInfo.Margin.Left - textLocationInfo.Margin.Right;
                TextEditor.Width = Math.Max(paddingWidthLeft, 0);
            }
        }

        /// <summary>
        /// 获得焦点时允许操作文字,当前键盘编辑元素指向。
        /// </summary>
        private void TextArea_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus in the text area marks text editing and replaces the slide selection with this
            // element.
            _isEditText = true;
            OwnerSlide.ClearAndSelect(this);
            // TextFocus is raised only while the rotation handle is visible.
            if (RotationCenter.IsVisible)
            {
                TextFocus?.Invoke(this, EventArgs.Empty);
            }
        }

        #region 初始化ui细节

        /// <summary>
        /// 主要通过ShapeType实例化形状添加到Grid。
        /// </summary>
        private void InitUiDetail(ShapeType shapeType, ShapeSaveInfo saveInfo = null)
        {
            // Unknown shapes try the injected builder first, then a saved path string, and throw
            // when neither works.
            if (shapeType == ShapeType.UnKnown)
            {
                //若注入的 ICustomShapeBuilder 可以根据 ShapeSaveInfo 构建一个自定义形状
                //或者 通过 ShapeSaveInfo 获取到的 Path 字符串不为空
                //则进行下一步形状构建
                if (!_customShapeBuilder.IsCustomShape(saveInfo) ||
                    !TryCreateCustomShapeAndAddToGrid(saveInfo))
                {
                    if (!string.IsNullOrEmpty(saveInfo?.Path))
                    {
                        CreateUnKnownShapeAndAddToGrid(saveInfo.Path, new Size(saveInfo.Width, saveInfo.Height));
                    }
                    else
                    {
                        throw new ArgumentException(
                            $@"对于未知类型的形状，必须传入非空的绘制路径信息path 或者 通过构造函数注入 {nameof(ICustomShapeBuilder)} 才能初始化！");
                    }
                }
            }
            else
            {
                CreateShapesAndAddToGrid(shapeType);
            }
            // Applied after creation because the setter writes to the new shape.
            ShapeType = shapeType;
            SetSizeFromShape();

            AddTextElement();
        }

        /// <summary>
        /// Copies the shape's size onto the element; the opposite direction is ChangeShapeFromSize.
        /// </summary>
        public void SetSizeFromShape()
        {
            Width = _shapeBase.Size.Width;
            Height = _shapeBase.Size.Height;
        }

        private void CreateShapesAndAddToGrid(ShapeType shapeType)
        {
            // Any known type comes from the factory.
            _shapeBase = ShapesFactory.CreateShapeInstance(shapeType);
            AddShapeToGrid();
        }

        private void AddShapeToGrid()
        {
            // The grid holds one shape at a time; the old one is dropped before the new one is
            // added.
            _shapeGrid.Children.Clear();
            _shapeGrid.Children.Add(_shapeBase);
            SetReferenceInfo();
        }

        #endregion

        #region 参考线

        private void SetReferenceInfo()
        {
            // Default styling: a reference fill is always applied, and stroke settings only reach
            // closed shapes.
            if (ShapeReferenceInfo.Fill != null)
            {
                _shapeBase.Fill = ShapeReferenceInfo.Fill;
            }

            if (ShapeReferenceInfo.LineType != LineType.None && _shapeBase.IsClosed)
            {
                // A thickness of 0.001 or less in the reference is ignored, so the shape keeps its
                // own.
                if (ShapeReferenceInfo.StrokeThickness > 0.001)
                {
                    _shapeBase.StrokeThickness = ShapeReferenceInfo.StrokeThickness;
                }

                _shapeBase.DashStyle = ShapeReferenceInfo.LineType;
                if (ShapeReferenceInfo.Stroke != null)
                {
                    _shapeBase.Stroke = ShapeReferenceInfo.Stroke;
                }
            }

            // The same as above, but for the reference dash style, which sets DashStyleType.
            if (ShapeReferenceInfo.DashStyle!= DashStyleType.None && _shapeBase.IsClosed)
            {
                if (ShapeReferenceInfo.StrokeThickness > 0.001)
                {
                    _shapeBase.StrokeThickness = ShapeReferenceInfo.StrokeThickness;
                }
                _shapeBase.DashStyleType = ShapeReferenceInfo.DashStyle;
                if (ShapeReferenceInfo.Stroke != null)
                {
                    _shapeBase.Stroke = ShapeReferenceInfo.Stroke;
                }
            }
        }

        /// <summary>
        /// 设置文本的颜色字体大小参考线
        /// </summary>
        private void SetTextReferenceInfo()
        {
            // Null reference values leave the editor's defaults from AddTextElement unchanged.
            if (ShapeReferenceInfo.FontForeground != null)
            {
                TextEditor.Foreground = ShapeReferenceInfo.FontForeground;
            }

            FontName fontName = ShapeReferenceInfo.FontName;
            if (fontName != null)
            {
                TextEditor.FontName = fontName;
            }

            // Reference sizes below 1 are treated as unset.
            if (ShapeReferenceInfo.FontSize >= 1.0)
            {
                TextEditor.FontSize = ShapeReferenceInfo.FontSize;
            }
        }

        #endregion

        #region 交互事件

        private void ShapeElement_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any modifier key, not only Ctrl, skips the element's own mouse handling.
            if (Keyboard.Modifiers != ModifierKeys.None)
            {
                //如果按下Ctrl多选，不进入选中操作
                return;
            }

            // Hit testing uses shape-grid coordinates, while the drag origin is stored in slide
            // coordinates.
            var point = e.GetPosition(_shapeGrid);
            _startPosition = e.GetPosition(OwnerSlide);
            if (IsPointOnFreeLine(point))
            {
                // The click that turns node editing on is remembered, so the matching mouse up
                // does not also add a node.
                _isClickOnSelectedElement = IsEditingNode == false;
                if (!IsEditingNode)
                {
                    IsEditingNode = true;
                    RefreshSelectionBox();
                }
            }
            else
            {
                OnDeviceDown(e.GetPosition(this), e.Timestamp, e.LeftButton == MouseButtonState.Pressed);
            }
        }

        /// <summary>
        /// A left-button double-click opens text editing and ends the handling there.
        /// </summary>
        private void OnDeviceDown(Point point, int timeSpan, bool isLeftOrStylus)
        {
            if (isLeftOrStylus && ShapeElementHelper.IsDoubleClick(point, timeSpan, Id))
            {
                EditText();
                return;
            }

            // An active text selection closes text editing before the element takes focus.
            if (TextEditor.Selection.Length > 0)
            {
                SetEditorNoneditable();
            }

            Focus();

            //已经进入编辑状态又点击鼠标，还原
            if (!IsEditingNode || Shape.KeyPoints.Count == 2)
            {
                return;
            }

            IsEditingNode = false;
            var slide = OwnerSlide;
            if (slide == null)
            {
                return;
            }

            if (slide.Contains(this))
            {
                RefreshSelectionBox();
            }

        }

        private void ShapeElement_MouseMove(object sender, MouseEventArgs e)
        {
            // Locked elements, or elements inside a locked group, keep their cursor unchanged.
            if (this.TopGroupElement().GetIsLocked())
            {
                return;
            }
            // Only free lines, and free shapes with points, change the cursor when the pointer is
            // over their stroke.
            if (ShapeType == ShapeType.FreeLine || (
                ShapeType == ShapeType.FreeShape
                && KeyPoints.Count > 0))
            {
                if (ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), e.GetPosition(_shapeGrid), Shape.StrokeThickness))
                {
                    // Over a selected shape in node editing the cursor shows that a node can be
                    // added; otherwise it shows the hover cursor.
                    if (IsEditingNode && this.GetIsSelected())
                    {
                        if (_addNodeCur == null)
                        {
                            _addNodeCur = ShapeElementHelper.GetCursorFromPath(ShapeCurInfo.AddNodeCur);
                        }

                        Cursor = _addNodeCur;
                    }
                    else
                    {
                        if (_hoverCur == null)
                        {
                            _hoverCur = ShapeElementHelper.GetCursorFromPath(ShapeCurInfo.HoverCur);
                        }

                        Cursor = _hoverCur;
                    }
                }
                else
                {
                    //当元素不是选中状态，且鼠标不在元素上恢复默认光标样式
                    ClearValue(CursorProperty);
                }
            }
            else
            {
                //不以鼠标是否按下为条件，注册鼠标移动事件，在无选中状态的形状元素上移动鼠标时光标恢复默认样式
                ClearValue(CursorProperty);
            }
        }

        private void ShapeElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var endPoint = e.GetPosition(_shapeGrid);
            var m = e.GetPosition(OwnerSlide) - _startPosition;
            // Movement over 5 pixels counts as a drag; e.g. (3,4) has length 5 and is still a
            // click, while (4,4) has length about 5.66 and is a drag.
            if (m.Length > 5)
            {
                _isDrag = true;
            }

            // A node is added only for a click on the stroke of a shape already in node editing,
            // not for a drag or for the click that started editing.
            if (IsPointOnFreeLine(endPoint)
                && IsEditingNode
                && !_isDrag
                && !_isClickOnSelectedElement)
            {

                var lineCap = PenLineCap.Round;

                // A round-capped pen, with the shape's join or Round, is used to find the segment
                // that precedes the click point.
                var pen = new Pen
                {
                    StartLineCap = lineCap,
                    EndLineCap = lineCap,
                    LineJoin = Shape.LineJoin ?? PenLineJoin.Round
                };

                var preIndex = ShapeElementHelper.GetPreIndex(this, endPoint, pen);
                // The new point is inserted after preIndex through
                // OperationExtensions.DoOperation.
                OperationExtensions.DoOperation(this, ee => BezierHelper.AddPointToGeometry(this, preIndex, endPoint));
            }

            _isDrag = false;
        }


        private bool IsPointOnFreeLine(Point point)
        {
            // A point counts only when the element is selected and the point lies on its base
            // geometry within the stroke thickness.
            bool HitTest() => 
                this.GetIsSelected() && ShapeElementHelper.CheckPointOnGeometry(Shape.GetBaseGeometry(), point, Shape.StrokeThickness);

            if (ShapeType == ShapeType.FreeLine)
            {
                return HitTest();
            }
            else if (ShapeType == ShapeType.FreeShape
               && Shape is FreeShape)
            {
                var shape = Shape as FreeShape;
                // Free shapes with more than one segment never count as hit here.
                if (shape.HasMultipleSegments)
                {
                    return false;
                }
                return HitTest();
            }

            return false;
        }

        /// <summary>
        /// 判断是否为水平或垂直的直线。
        /// </summary>
        private bool IsHorizontalOrVerticalLine(out Orientation orientation)
        {
            // Requires exactly two key points and throws otherwise.
            if (KeyPoints.Count != 2)
            {
                throw new InvalidOperationException("该方法只用于判断线段是否水平，别调错咯！");
            }

            orientation = Orientation.Horizontal;

            Vector baseDirectionVector = new Vector(1, 0);
            Vector currentDirectionVector = KeyPoints[1] - KeyPoints[0];
            // The C# remainder keeps the sign, so the angle is shifted into 0 to 360 and -90
            // matches 270.
            double angle = ((Vector.AngleBetween(baseDirectionVector, currentDirectionVector) + Rotation) % 360 + 360) % 360;

            // Within 0.5°: e.g. points (0,0)→(0,10) give 90° and are vertical, and a 0° line
            // rotated by 90 is vertical too.
            if (Nearly.Equals(angle, 90, 0.5) || Nearly.Equals(angle, 270, 0.5))
            {
                orientation = Orientation.Vertical;
                return true;
            }

            // 360 is also accepted because an angle such as 359.6 lies within the tolerance of a
            // full turn.
            if (Nearly.Equals(angle, 0.0, 0.5) || Nearly.Equals(angle, 180, 0.5) || Nearly.Equals(angle, 360, 0.5))
            {
                orientation = Orientation.Horizontal;
                return true;
            }
            return false;
        }

        private void ShapeElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus leaves node editing, which also removes the adorner.
            if (!IsEditingNode)
            {
                return;
            }

            IsEditingNode = false;
        }

        #endregion

        #region 尺寸

        private void ShapeElement_BoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // Skips the first change raised while SetSaveInfo restores the size.
            if (_isInitElement)
            {
                _isInitElement = false;
                return;
            }

            // Changes that CheckSizeChanged does not count as resizes leave the shape and paths
            // untouched.
            if (_shapeBase != null && !CheckSizeChanged())
            {
                return;
            }

            ChangeShapeFromSize(Width, Height);

            //老图的刷子矢量图片设置
            if (Children.OfType<Path>().Count() < 1)
            {
                return;
            }

            //path 是否做缩放和位移
            //可以处理变换，至于其他的无法解决
            var scaleOfSize =
                new ScaleTransform(e.NewValue.Width / e.OldValue.Width, e.NewValue.Height / e.OldValue.Height);
            foreach (var path in Children.OfType<Path>())
            {
                // 如果 path 中已经包含 Transform，则将矩阵缩放变换与之对应的 Transform 进行合并
                // 否则保存矢量图形原本的变换矩阵是旋转矩阵而非 Scale 矩阵，导致图形变形。
                var group = new TransformGroup();
                // An existing transform comes first in the group, so the new scale is applied
                // after it.
                if (path.Data.Transform != null)
                {
                    group.Children.Add(path.Data.Transform);
                }
                group.Children.Add(scaleOfSize);
                path.Data.Transform = group;
            }
        }

        /// <summary>
        /// Compares the element size with the shape size within 0.001, with extra rules for
        /// two-point shapes.
        /// </summary>
        private bool CheckSizeChanged()
        {
            bool sizeChanged =
                !(Math.Abs(Width - _shapeBase.Size.Width) < 0.001)
                || !(Math.Abs(Height - _shapeBase.Size.Height) < 0.001);
            // For two-point shapes, a change is ignored when the thin side of the shape equals the
            // stroke thickness and the other side matches; e.g. shape 100×2, stroke 2, element
            // 100×5 gives false.
            if (KeyPoints.Count == 2 && sizeChanged)
            {
                sizeChanged = !(Math.Abs(Shape.StrokeThickness - _shapeBase.Size.Width) < 0.01) || !(Math.Abs(Height - _shapeBase.Size.Height) < 0.01);
                if (sizeChanged)
                {
                    sizeChanged = !(Math.Abs(Shape.StrokeThickness - _shapeBase.Size.Height) < 0.01) || !(Math.Abs(Width - _shapeBase.Size.Width) < 0.01);
                }
            }
            return sizeChanged;
        }

        private void ChangeShapeFromSize(double width, double height)
        {
            if (_shapeBase == null)
            {
                return;
            }

            // Circle bubbles take the new size as circle dimensions directly and recompute their
            // points.
            if (ShapeType == ShapeType.CircleBubble)
            {
                var circleBubbleShape = (CircleBubbleShape)_shapeBase;
                circleBubbleShape.CircleWidth = width;
                circleBubbleShape.CircleHeight = height;
                _shapeBase.RefreshKeyPoints();
            }
            else
            {
                // Ratios of old size to new size; e.g. 100×50 to 200×100 gives 0.5 and 0.5, so a
                // point at (10,20) moves to (20,40).
                double scaleOfWidth = _shapeBase.Size.Width / width;
                double scaleOfHeight = _shapeBase.Size.Height / height;
                if (Shape is FanShape fanShape)
                {
                    // The helper sizes of fans and moons are divided by the same ratios, so they
                    // scale with the outline.
                    fanShape.EllipseSize =
                        new Size(fanShape.EllipseSize.Width / scaleOfWidth, fanShape.EllipseSize.Height / scaleOfHeight);
                }
                else if (Shape is MoonShape moonShape)
                {
                    moonShape.CenterCircleSize =
                        new Size(moonShape.CenterCircleSize.Width / scaleOfWidth,
                            moonShape.CenterCircleSize.Height / scaleOfHeight);
                    moonShape.InvisibleCircleSize =
                        new Size(moonShape.InvisibleCircleSize.Width / scaleOfWidth,
                            moonShape.InvisibleCircleSize.Height / scaleOfHeight);
                }
                else if (Shape is ShapeFromStream shapeFromStream)
                {
                    if (ShapeType == ShapeType.UnKnown)
                    {
                        shapeFromStream.SizeForUnkownShape = new Size(width, height); 
                    }
                    // Stream shapes get new over old as factors, and unknown types also get the
                    // absolute new size.
                    shapeFromStream.RefreshSize(1 / scaleOfWidth, 1 / scaleOfHeight);
                }
                else if (Shape is ICustomShape customShape)
                {
                    // Custom shapes and non-editable free shapes get the absolute size instead of
                    // ratios.
                    customShape.RefreshSize(new Size(width, height));
                }
                else if (Shape is FreeShape shape && !shape.IsEditSupport)
                {
                    shape.RefreshSize(width, height);
                }

                // Every shape except circle bubbles also has its key points rescaled.
                var newKeyPoints = _shapeBase.KeyPoints.Select(
                    point => new Point(
                        point.X / scaleOfWidth,
                        point.Y / scaleOfHeight)).ToList();
                
                // 覆盖 KeyPoints 的赋值，防止刷新图形，却没有刷新控制点的 bug
                _shapeBase.KeyPoints = new PointCollection(newKeyPoints);
            }

            // The text then follows the new geometry, and effects are redrawn unless a transform
            // is in progress.
            if (TextEditor != null)
            {
                SetTextLocationFromShape();
            }

            if (!_isTransforming)
            {
                ElementEffect?.SetEffect();
            }
        }

        #endregion

        #region 增加键盘操作文字

        public void OnPreviewKeyPress(KeyEventArgs e)
        {
            // Only unmodified or Shift-modified keys from ValidKeys can start text editing.
            if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.None)
            {
                if (ValidKeys.Contains(e.Key))
                {
                    // Only the first key opens the editor and moves focus to its text area; once
                    // it is editable, later keys go to it directly.
                    if (!TextEditor.IsEditable)
                    {
                        EditText();
                        //键盘事件必须设置焦点，并且焦点不能跟其他元素冲突，否则会响应其他元素的按键事件
                        TextEditor.TextArea.Focus();
                        // An IME-processed key is swallowed here and replayed from
                        // OnPreviewKeyRelease.
                        if (e.Key == Key.ImeProcessed)
                        {
                            //如果是输入法处理的按键，则要阻止，并在按键释放时重新模拟该按键
                            _imeProcessedKeyPressed = true;
                            e.Handled = true;
                        }
                    }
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
            // Replays the key that was swallowed on press as a simulated key down and key up, now
            // that the text area has focus.
            if (_imeProcessedKeyPressed)
            {
                _imeProcessedKeyPressed = false;
                e.Handled = true;
                //重新模拟被拦截的按键，交由文本编辑区域处理
                SimulatedKeyboard.KeyDown(e.Key);
                SimulatedKeyboard.KeyUp(e.Key);
            }
        }

        public IReadOnlyList<PaintTextEditor> GetContainsTextEditors()
        {
            // The element has at most one editor, so the list always holds exactly one entry.
            return new List<PaintTextEditor>() { TextEditor };
        }


        public IReadOnlyList<PaintTextEditor> GetSelectedTextEditors()
        {
            var list = new List<PaintTextEditor>();
            // Empty when the element is not selected.
            if (this.GetIsSelected())
            {
                list.Add(TextEditor);
            }

            return list;
        }

        public bool IsSupportPropertyFeedback => _isSupportPropertyFeedback;

        public bool IsContextMenuExtendable => _isContextMenuExtendable;

        public int StarCount
        {
            get
            {
                // Non-star shapes report 0 and ignore assignments.
                if (Shape is StarShape starShape)
                {
                    return starShape.StarCount;
                }

                return 0;
            }
            set
            {
                if (Shape is StarShape starShape)
                {
                    starShape.StarCount = value;
                    // After the point count changes, the geometry is rescaled to the current
                    // element size.
                    ChangeShapeFromSize(Width, Height);
                }
            }
        }

        #endregion

        /// <summary>
        /// Render translation is never allowed here; erasable shapes, fans and two-point shapes also lose
        /// rotation, and all other shapes lose render scaling.
        /// </summary>
        public PermittedTransforms PermittedTransform
        {
            get
            {
                // Erasable shapes and fans lose translation and rotation.
                if (IsErasable
                    || ShapeType == ShapeType.Fan)
                {
                    return 
                        PermittedTransforms.FreeRenderTransform 
                            & ~PermittedTransforms.TranslateTransform
                            & ~PermittedTransforms.Rotate;
                }

                // Two-point shapes get the same limits as erasable shapes.
                if (KeyPoints.Count == 2)
                {
                    return PermittedTransforms.FreeRenderTransform 
                           & ~PermittedTransforms.TranslateTransform 
                           & ~PermittedTransforms.Rotate;
                }

                // All other shapes lose translation and render scaling.
                return PermittedTransforms.FreeRenderTransform & ~PermittedTransforms.TranslateTransform & ~PermittedTransforms.ScaleTransform;
            }
        }

        public Rect GetAlignmentBounds()
        {
            // Only arrow lines are special-cased, and IsHorizontalOrVerticalLine throws unless
            // they have exactly two key points.
            if (ShapeType == ShapeType.LineArrowEnd || ShapeType == ShapeType.LineArrowStartEnd)
            {
                if (IsHorizontalOrVerticalLine(out Orientation orientation))
                {
                    var bounds = this.TransformedBounds();
                    // An axis-aligned arrow collapses to a 0.1-thick band through its centre; e.g.
                    // bounds (10,20,100,12) horizontal give (10,26,100,0.1).
                    if (orientation != Orientation.Horizontal)
                    {
                        // 表示箭头的垂直直线，超细直线
                        return new Rect(
                            new Point(bounds.Left + bounds.Width / 2, bounds.Top),
                            new Size(0.1, bounds.Height));
                    }
                    else
                    {
                        // 表示箭头的水平直线，超细直线
                        return new Rect(
                            new Point(bounds.Left, bounds.Top + bounds.Height / 2),
                            new Size(bounds.Width, 0.1));
                    }
                }
            }

            // Every other shape aligns by its transformed bounds.
            return this.TransformedBounds();
        }

        public void TransformStarted(TransformRoutedEventArgs args)
        {
            // Rotation, scaling, manipulation and manual transforms drop effects for their
            // duration; pure translation keeps them.
            _isTransforming = true;
            if (args.PrimaryBehavior.IsRotation()
                || args.PrimaryBehavior.IsScaling()
                || args.PrimaryBehavior == TransformBehavior.Manipulate
                || args.PrimaryBehavior == TransformBehavior.Manual)
            {
                ElementEffect?.RemoveEffect();
            }
        }

        public void TransformDelta(TransformRoutedEventArgs args)
        {
            
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            // Restores effects for the same behaviours TransformStarted removed them for.
            _isTransforming = false;
            if (args.PrimaryBehavior.IsRotation()
                || args.PrimaryBehavior.IsScaling()
                || args.PrimaryBehavior == TransformBehavior.Manipulate
                || args.PrimaryBehavior == TransformBehavior.Manual)
            {
                ElementEffect?.SetEffect();
            }

            // After a move, the stored origin point is recomputed in slide coordinates so it
            // follows the element.
            if (args.PrimaryBehavior.IsTranslation())
            {

                // Element 的 OriginPoint 属性代表几何中心，需要给形状进行偏移变换，也就是变换 Element 的时候也要变换 OriginPoint 属性。
                var originPointStart = Framework.ShapeElementHelper.GetOriginPoint(this);
                OriginPointAtSlideCoordinate = TranslatePoint(originPointStart, OwnerSlide);
            }

            // An editor that was editable before the transform gets keyboard focus back.
            if (TextEditor.IsEditable)
            {
                TextEditor.TextArea.Focus();
            }
        }

        /// <summary>
        /// Another name for Shape.
        /// </summary>
        public ShapeBase ShapeBase => Shape;

        /// <summary>
        /// True when the latest mouse down on the stroke of a free line or free shape turned node
        /// editing on.
        /// </summary>
        private bool _isClickOnSelectedElement;
        /// <summary>
        /// Only the adorner is removed; the IsEditingNode flag keeps its value.
        /// </summary>
        private void ShapeElement_UnLoaded(object s, RoutedEventArgs e)
        {
            RemoveAdorner();
        }

        /// <summary>
        /// Raised by RefreshSelectionBox when the slide does not hold this element directly.
        /// </summary>
        public event EventHandler RefreshNodeSelectionBox;

        private void OnRefreshNodeSelectionBox()
        {
            RefreshNodeSelectionBox?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler TextFocus;

        /// <summary>
        /// Returning null disables layout clipping, so the shape and text still draw outside the
        /// layout slot.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }

        #region 添加直线判断
        /// <summary>
        /// 是否是直线的线元素。
        /// </summary>
        public bool IsLine()
        {
            // Only LineShape counts here, not other LineShapeBase types.
            return _shapeBase is LineShape;
        }
        /// <summary>
        /// 直线起始点的原始坐标是否在线上。TRUE 表示在线上，FALSE 表示不在线上。
        /// 策略说明：起始点在线上表示，依据直线进行的各种变换操作时，对象受变换影响产生变形；否则只发生线性变换，
        /// 若起始点不在线上，对象包含的信域仍然以当前直线的方向进行绘制
        /// </summary>
        public bool IsOriginPointOnLine()
        {
            // The tolerance is twice the stroke thickness, converted to float.
            LinePoints points = GetLinePoints();
            return MathHelper.IsPointOnLine(points.StartPoint, points.EndPoint, points.OriginPoint, (float)_shapeBase.StrokeThickness * 2);
        }

        /// <summary>
        /// 直线起始点原始坐标与当前线段的比值
        /// </summary>
        public double GetOriginScale()
        {
            // Distance from start to origin over the line length; e.g. start (0,0), end (100,0),
            // origin (25,0) give 0.25, and a zero-length line gives an infinite or NaN result.
            LinePoints points = GetLinePoints();
            return (points.OriginPoint - points.StartPoint).Length / (points.EndPoint - points.StartPoint).Length;
        }

        /// <summary>
        /// 由给定的比例计算原始起始点的实际坐标
        /// </summary>
        public Point GetOriginPoint(double scale)
        {
            // The inverse of GetOriginScale on the key points; e.g. scale 0.25 between (0,0) and
            // (100,40) gives (25,10).
            Point start = KeyPoints[0];
            Point end = KeyPoints[1];
            return Vector.Multiply(end - start, scale) + start;
        }

        /// <summary>
        /// 直线起始点的原始坐标在幻灯片中的坐标
        /// </summary>
        public Point OriginPointAtSlideCoordinate { get; set; }

        /// <summary>
        /// 当前直线中保存的做相似变换的比例值。初始为 1/2。
        /// </summary>
        public double LineOriginPointScaleOfLength { get; set; } = 0.5;
        /// <summary>
        /// 当前的原始坐标是否处于线上
        /// </summary>
        public bool IsCurrentOriginPointOnLine { get; set; } = true;
        /// <summary>
        /// 获取直线方向向量的 3 个关键点（原始起始点，当前可见起始点，可见结束点）
        /// </summary>
        private LinePoints GetLinePoints()
        {

            // The key points are translated from shape space into element space so all three
            // points share one coordinate system.
            Point origin = Framework.ShapeElementHelper.GetOriginPoint(this);

            Point start = Shape.TranslatePoint(KeyPoints[0], this);
            Point end = Shape.TranslatePoint(KeyPoints[1], this);

            return new LinePoints(origin, start, end);
        }
        #endregion
    }
}
