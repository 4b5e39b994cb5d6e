/*
 * Hosts a text editor control as a slide element that can be moved, resized and saved.
 * Manipulation deltas enter through Transform, which moves the element by changing its
 * RenderTransform offset and, for scaling, changes Width and multiplies every font size by the
 * same ratio. An overlay rectangle blocks input until IntoEdit hides it, and QuitEdit shows it
 * again. Editor events are hooked on each Loaded and unhooked on each Unloaded; they report the
 * caret, apply a pending static run format after a mouse selection and cap the text length at
 * MaxTxtLength. Saving stores the text as RTF together with the offset and width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Sytazo.Algorithm;
using Sytazo.Algorithm.MathLibrary;
using Sytazo.Mathematics;
using Sytazo.Paint.Figures;
using Sytazo.Windows.Controls;
using Sytazo.Windows.Storage;
using Sytazo.Windows.TextEditor.Editing;
using Sytazo.Windows.TextEditor.Editing.SetFormatCommands;
using Sytazo.Windows.TextEditor.Storage;
using LineSegment = Sytazo.Algorithm.LineSegment;

namespace Sytazo.Paint.Texts
{
    /// <summary>
    /// RichTextEditor.xaml 的交互逻辑
    /// </summary>
    [SavableTypeExport("RichText", "RichTextEditor", "RichTextElement")]
    [Transform(PermittedTransforms.LeftCenterScale | PermittedTransforms.RightCenterScale | PermittedTransforms.Translate | PermittedTransforms.NoFlippingFlag)]
    public partial class RichTextEditor : UserControl, IText, IElement, IExtensible<IElement>, ISavable, IUnsnapshotable, ICustomBoundsElement, ICustomHitTestElement, ICustomHitTestBoundsElement, INotifyWhileTransform, ISelectedAloneNotifiable, ITransformForManipulation
    {
        /// <summary>
        ///     是否已被Loaded过
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="RichTextEditor"/> class.
        /// 构造函数
        /// </summary>
        public RichTextEditor()
            : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RichTextEditor"/> class.
        /// 构造函数
        /// </summary>
        /// <param name="fontFamily">字体名称</param>
        /// <param name="fontSize">字体大小</param>
        public RichTextEditor(string fontFamily, double fontSize)
            : this(fontFamily, fontSize, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RichTextEditor"/> class.
        /// 构造函数
        /// </summary>
        /// <param name="fontFamily">字体名称</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="enterEdit">是否直接进入编辑状态</param>
        public RichTextEditor(string fontFamily, double fontSize, bool enterEdit)
            : this(enterEdit)
        {
            // A negative size keeps the editor's default size, and a null or empty family keeps
            // its default family; both are set after the chained constructor has built the
            // component.
            if (fontSize >= 0)
            {
                TextEditor.FontSize = fontSize;
            }

            if (!string.IsNullOrEmpty(fontFamily))
            {
                TextEditor.FontFamily = new FontFamily(fontFamily);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RichTextEditor"/> class.
        /// 构造函数
        /// </summary>
        /// <param name="enterEdit">是否直接进入编辑</param>
        public RichTextEditor(bool enterEdit)
        {
            this.InitializeComponent();

            this.Extensions = new ExtensionCollection<IElement>(this);
            // Loaded can fire more than once, for example when the element is removed and added
            // again, so the handlers are attached here and detached in Unloaded to keep one
            // subscription at a time. The _isLoaded flag lets enterEdit act only on the first
            // load.
            this.Loaded += (s, e) =>
            {
                if (enterEdit && !_isLoaded)
                {
                    this.IntoEdit();
                }

                _isLoaded = true;

                TextEditor.TextArea.Caret.PositionChanged += this.Caret_PositionChanged;
                TextEditor.TextArea.PreviewMouseLeftButtonUp += this.TextArea_PreviewMouseLeftButtonUp;
                TextEditor.TextArea.TextView.VisualLinesChanged += TextView_VisualLinesChanged;

                TextEditor.TextArea.TextInputing += TextArea_TextInputing;

                // Shows or hides the empty-text effect for the text that is present when the
                // element loads.
                this.ChangeEffect();
            };

            this.Unloaded += (s, e) =>
            {
                TextEditor.TextArea.Caret.PositionChanged -= this.Caret_PositionChanged;
                TextEditor.TextArea.PreviewMouseLeftButtonUp -= this.TextArea_PreviewMouseLeftButtonUp;
                TextEditor.TextArea.TextView.VisualLinesChanged -= TextView_VisualLinesChanged;
                TextEditor.TextArea.TextInputing -= TextArea_TextInputing;
            };
        }

        /// <summary>
        /// 初始化时，是否按照指定的大小进行初始化
        /// </summary>
        public bool NeedSetDefaultFormat { get; set; }

        /// <summary>
        /// 当前是否是编辑状态
        /// </summary>
        public bool IsEditable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is transforming.
        /// </summary>
        internal bool IsTransforming { get; private set; }

        /// <summary>
        /// 进入编辑
        /// </summary>
        public void IntoEdit()
        {
            // The cover rectangle sits over the text area; collapsing it lets mouse and keyboard
            // input reach the editor.
            this.CoverRectangle.Visibility = System.Windows.Visibility.Collapsed;

            this.IsEditable = true;

            TextEditor.TextArea.Focusable = true;
            TextEditor.TextArea.Focus();

            // Places the caret where the mouse is, taken relative to this control, so a click that
            // starts editing puts the caret under the pointer.
            this.TextEditor.TextArea.SetCaretOffsetToMousePosition(Mouse.GetPosition(this));
        }

        /// <summary>
        /// 结束编辑
        /// </summary>
        public void QuitEdit()
        {
            // Clears the selection before focus moves to the cover, so no highlighted range stays
            // visible while the element is not being edited.
            TextEditor.TextArea.ClearSelection();
            TextEditor.TextArea.Focusable = false;

            this.CoverRectangle.Visibility = System.Windows.Visibility.Visible;

            this.IsEditable = false;
            this.CoverRectangle.Focus();
        }

        /// <summary>
        /// Gets or sets 纯文本
        /// </summary>
        public string PlainText
        {
            get
            {
                return TextEditor.Text;
            }

            set
            {
                TextEditor.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets 富文本
        /// </summary>
        public string RichText
        {
            get
            {
                // The editor keeps its content as a RichTextInfo; reading this property turns it
                // into a FlowDocument and then into an RTF string, and setting it runs the reverse
                // path.
                return TextEditor.RichText.ToFlowDocument().ToRtf();
            }

            set
            {
                TextEditor.RichText = RichTextEditorExtension.ConvertRtfToFlowDocument(value).ToRichTextInfo();
            }
        }

        /// <summary>
        /// 控制在播放动画的时候不对文本框进行更改，通过回放的方式手动改变
        /// </summary>
        public bool IsSpeeching { get; set; }

        /// <summary>
        /// 显式实现的变换方法
        /// </summary>
        /// <param name="delta">The given transform delta.</param>
        void ITransformForManipulation.Transform(TransformDelta delta)
        {
            this.Transform(delta);
        }

        /// <summary>
        /// 步骤核心方法
        /// </summary>
        /// <param name="delta">The given transform delta.</param>
        public virtual void Transform(TransformDelta delta)
        {
            // Only Scale.X of the delta is used below, so a non-uniform delta resizes by its
            // horizontal factor only. Operations that are not listed leave the element unchanged.
            switch (delta.TransformOperation)
            {
                case TransformOperation.UniformOperation:
                case TransformOperation.NonUniformOperation:
                    {
                        // Move runs first so that Scale reads the already translated offset as the
                        // top-left corner that it pulls toward or away from the delta center.
                        this.Move(delta);
                        this.Scale(delta);
                    }

                    break;
                case TransformOperation.Translation:
                    {
                        this.Move(delta);
                    }

                    break;
                case TransformOperation.LeftCenterScale:
                    {
                        // Only Width changes and the offset stays, so the left edge stays where it
                        // is while the right edge follows the scale.
                        this.Width = this.Width * delta.Scale.X;
                    }

                    break;
                case TransformOperation.RightCenterScale:
                    {
                        // Shifting by the lost width keeps the right edge fixed: width 200 at
                        // scale 0.5 becomes 100, diff is 100, and the offset moves 100 to the
                        // right.
                        double lastWidth = this.Width;
                        this.Width = this.Width * delta.Scale.X;
                        var diff = lastWidth - this.Width;
                        var matrix = this.RenderTransform.Value;
                        matrix.Translate(diff, 0);
                        this.RenderTransform = new MatrixTransform(matrix);
                    }

                    break;
            }
        }

        private void Scale(TransformDelta delta)
        {
            double lastWidth = this.Width;
            double currentWidth = lastWidth * delta.Scale.X;

            // Changes under 0.001 pixels are ignored, which also avoids rescaling fonts when
            // Scale.X is 1.
            if (Math.Abs(lastWidth - currentWidth) < 0.001)
            {
                return;
            }

            // ScaleText can clamp the new width to MinWidth, but the offset below is still
            // computed from the requested scale factor.
            this.ScaleText(currentWidth);

            double left = this.RenderTransform.Value.OffsetX;
            double top = this.RenderTransform.Value.OffsetY;
            Point origin = delta.Center;
            Point topleft = new Point(left, top);

            // The top-left corner is moved along the line from the scale center through it, to the
            // point at radius distance times Scale.X from the center. Example: center (0,0),
            // corner (10,0), scale 2 gives radius 20 and candidates (20,0) and (-20,0); (20,0)
            // lies beyond the corner, so it becomes the new offset.
            double currentRadius = (origin - topleft).Length;
            double radius = currentRadius * delta.Scale.X;
            bool isScaleup = radius > currentRadius;
            var groups = LineAndCircle(new LineSegment(origin, topleft), origin, radius);
            // Every real direction takes the same branch; for Direction.None the offset is left as
            // it was.
            Direction direction = DirectionCompute.JudgeDirection(origin, topleft);
            switch (direction)
            {
                case Direction.Top:
                case Direction.Left:
                case Direction.Right:
                case Direction.Bottom:
                case Direction.TopLeft:
                case Direction.TopRight:
                case Direction.BottomLeft:
                case Direction.BottomRight:
                    foreach (var point in groups)
                    {
                        // When scaling up, the new corner must lie beyond the old one, away from
                        // the center; when scaling down it must lie between the center and the old
                        // corner. This picks one of the two circle intersections.
                        if (isScaleup && IsExtendPoint(origin, topleft, point))
                        {
                            left = point.X;
                            top = point.Y;
                        }

                        if (!isScaleup && IsMiddlePoint(origin, topleft, point))
                        {
                            left = point.X;
                            top = point.Y;
                        }
                    }

                    break;
                case Direction.None:
                    break;
            }

            // Only OffsetX and OffsetY are replaced, so any other part of the existing matrix is
            // kept.
            var matrix = this.RenderTransform.Value;
            matrix.OffsetX = left;
            matrix.OffsetY = top;

            this.RenderTransform = new MatrixTransform(matrix);
        }

        private void Move(TransformDelta delta)
        {
            Matrix matrix = this.RenderTransform.Value;
            // Adds the delta translation to the current offset; the element's size is not touched.
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            this.RenderTransform = new MatrixTransform(matrix);
        }

        /// <summary>
        /// 是否是中间点
        /// </summary>
        /// <param name="p1">线段点1</param>
        /// <param name="p2">线段点2</param>
        /// <param name="p">判断是否是中间点的点</param>
        /// <returns>返回是否是中间点</returns>
        private static bool IsMiddlePoint(Point p1, Point p2, Point p)
        {
            double lengthToP1 = (p1 - p).Length;
            double lengthToP2 = (p2 - p).Length;
            double length = (p1 - p2).Length;
            // True when p lies on the segment p1-p2, which is when its distances to both ends add
            // up to the segment length, within a tolerance of 0.001.
            return Math.Abs(lengthToP1 + lengthToP2 - length) < 0.001;
        }

        /// <summary>
        /// 是否是延长线点
        /// </summary>
        /// <param name="p1">线段点1</param>
        /// <param name="p2">线段点2</param>
        /// <param name="p">判断是否是延长点的点</param>
        /// <returns>返回是否是延长点</returns>
        private static bool IsExtendPoint(Point p1, Point p2, Point p)
        {
            double lengthToP1 = (p1 - p).Length;
            double lengthToP2 = (p2 - p).Length;
            double length = (p1 - p2).Length;
            // True when p lies on the extension past p2, which is when the distance from p1 to p
            // equals the segment length plus the distance from p2 to p.
            return Math.Abs(lengthToP2 + length - lengthToP1) < 0.001;
        }

        /// <summary>
        /// 直线和圆形
        /// </summary>
        /// <param name="line">直线段</param>
        /// <param name="center">圆心</param>
        /// <param name="radius">半径</param>
        /// <returns>返回直线和圆的交点</returns>
        private static IEnumerable<Point> LineAndCircle(LineSegment line, Point center, double radius)
        {
            // 无效性判断
            double a = line.LineExpression()[0];
            // The coefficients a, b and c describe the line as a*x + b*y + c = 0 and come from the
            // segment's LineExpression.
            double b = line.LineExpression()[1];
            double c = line.LineExpression()[2];

            // When a and b are both near zero the expression does not describe a line, and the
            // method returns null instead of points.
            if (Math.Abs(a - 0) < 1e-05 && Math.Abs(b - 0) < 1e-05)
            {
                return null;
            }

            // x相等，转换求解纵坐标
            if (Math.Abs(a - 0) < 1e-05 && Math.Abs(b - 0) > 1e-05)
            {
                // With a near zero the line is b*y + c = 0, so y is fixed and x = center.X ±
                // sqrt(radius² − (y − center.Y)²).
                double y = -c / b;
                double x1 = center.X + Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(y - center.Y, 2));
                double x2 = center.X - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(y - center.Y, 2));
                return new[] { new Point(x1, y), new Point(x2, y) };
            }

            // y相等，转换求解横坐标
            if (Math.Abs(b - 0) < 1e-05 && Math.Abs(a - 0) > 1e-05)
            {
                // With b near zero the line is a*x + c = 0, so x is fixed and y is solved from the
                // circle in the same way.
                double x = -c / a;
                double y1 = center.Y + Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x - center.X, 2));
                double y2 = center.Y - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(x - center.X, 2));
                return new[] { new Point(x, y1), new Point(x, y2) };
            }

            // In the general case y = (−c − a*x)/b is substituted into (x − cx)² + (y − cy)² = r²,
            // which gives the quadratic A*x² + B*x + C = 0 with these coefficients.
            double A = 1 + (a * a / (b * b));
            double B = (2 * a * c / (b * b)) + (2 * a * center.Y / b) - (2 * center.X);
            double C = (c * c / (b * b)) + (2 * c * center.Y / b) - (radius * radius) + (center.X * center.X) +
                       (center.Y * center.Y);

            double[] xs = FormulaCompute.QuadraticsSolute(A, B, C);
            // Each root x from the quadratic is mapped back to its y through the line equation.
            Point point1 = new Point(xs[0], (-c - (a * xs[0])) / b);
            Point point2 = new Point(xs[1], (-c - (a * xs[1])) / b);
            return new[] { point1, point2 };
        }

        /// <summary>
        /// Determines whether the transform operation is snapshotable
        /// </summary>
        /// <param name="transformOperation">transformOperation of transform</param>
        /// <returns>boolean value indicate the truth of snapshotable</returns>
        public virtual bool IsSnapshortable(TransformOperation transformOperation)
        {
            // Returns false for every operation, so no transform of this element is snapshotable.
            return false;
        }

        /// <summary>
        /// 获取保存时使用的值
        /// </summary>
        /// <param name="relativeTo">获得包围盒相对的元素</param>
        /// <returns>包围盒信息</returns>
        public virtual SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            // The relativeTo argument is not read; the bounds are the RenderTransform offset
            // together with the control's actual size.
            return new SlideRect(
                    this.RenderTransform.Value.OffsetX,
                    this.RenderTransform.Value.OffsetY,
                    this.ActualWidth,
                    this.ActualHeight);
        }

        /// <summary>
        /// 获取检查Hit的点
        /// </summary>
        /// <param name="relativeTo">获取Hit到的点,相对某一个元素</param>
        /// <returns>Hit到的点集合</returns>
        public virtual IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            // Takes the text editor's own rectangle, converts both corners into relativeTo's
            // coordinates and returns interpolated points on that rectangle for hit testing.
            var rect = new Rect(new Point(), new Size(this.TextEditor.ActualWidth, this.TextEditor.ActualHeight));
            var slideRect = new SlideRect((SlidePoint)this.TranslatePoint(rect.TopLeft, relativeTo), (SlidePoint)this.TranslatePoint(rect.BottomRight, relativeTo));
            return PointInterpolation.GetInterpolatedPoints(slideRect, 10);
        }

        /// <summary>
        /// 计算出包围盒
        /// </summary>
        /// <param name="relativeTo">获得包围盒相对的元素</param>
        /// <returns>返回目标包围盒</returns>
        public SlideRect GetCustomizedHitTestBounds(IInputElement relativeTo)
        {
            // With no text it falls back to the layout bounds. Otherwise it returns the union of
            // the hit test points, and relativeTo has to be a UIElement because it is cast to one.
            if (this.TextEditor.Text.Length < 1)
            {
                return this.GetCustomizedBounds(relativeTo);
            }

            return (SlideRect)Geometry2D.UnionRect(this.GetCustomizedHitTestPoints((UIElement)relativeTo).Select(x => (Point)x));
        }

        /// <summary>
        /// 变换开始事件
        /// </summary>
        public event Action OnTextTransformStarted;

        /// <summary>
        /// 文本域取消选择事件
        /// </summary>
        public event Action OnTextUnselectedAlone;

        /// <summary>
        /// 当所有转换开始时的回调
        /// </summary>
        public void OnTransformStarted()
        {
            // IsTransforming stays true until OnTransformCompleted, OnSelectedAlone or
            // OnUnselectedAlone sets it back to false.
            this.IsTransforming = true;
            this.OnTextTransformStarted?.Invoke();
        }

        /// <summary>
        /// 当所有转换完成时的回调
        /// </summary>
        public void OnTransformCompleted()
        {
            this.IsTransforming = false;
        }

        /// <summary>
        /// 改变外观
        /// </summary>
        private void ChangeEffect()
        {
            // Trim means text made only of whitespace still counts as empty, so the effect
            // rectangle stays visible for it.
            this.EffectRectangle.Visibility = TextEditor.Text.Trim().Length < 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 重绘文字时更改外观
        /// </summary>
        /// <param name="sender">事件发送的对象</param>
        /// <param name="e">事件参数</param>
        private void TextView_VisualLinesChanged(object sender, EventArgs e)
        {
            this.ChangeEffect();
        }

        /// <summary>
        /// 所有字体大小设定
        /// </summary>
        /// <param name="newWidth">新的宽度</param>
        public void ScaleText(double newWidth)
        {
            double oldWidth = this.Width;
            // The width is clamped to MinWidth before MinWidth is set to 30, so the first call
            // clamps against the earlier MinWidth and later calls clamp against 30.
            this.Width = newWidth > this.MinWidth ? newWidth : this.MinWidth;
            this.MinWidth = 30;
            double ratio = this.Width / oldWidth;
            // A near-zero ratio would shrink every font to nothing, so the old width is restored
            // and the fonts are left as they are.
            if (Math.Abs(ratio) < 0.0001)
            {
                this.Width = oldWidth;
                return;
            }

            // Every stored run and the current typing property get the same ratio, so the text
            // grows or shrinks in step with the width. Example: width 200 to 300 gives ratio 1.5,
            // and 12pt text becomes 18pt.
            foreach (TextRunProperty runProperty in TextEditor.TextArea.TextView.RunPropertyManager.Properties)
            {
                runProperty.FontSize *= ratio;
            }

            TextEditor.TextArea.TextView.RunPropertyManager.CurrentProperty.FontSize *= ratio;
        }

        /// <summary>
        /// 当单独转换的元素被选择上的时候所做的操作
        /// </summary>
        public void OnSelectedAlone()
        {
            this.IsTransforming = false;
        }

        /// <summary>
        /// 当单独转换的元素失去选中的时候所做的操作
        /// </summary>
        public void OnUnselectedAlone()
        {
            this.IsTransforming = false;
            // Losing the lone selection also ends editing, and subscribers are told after the
            // cover is back in place.
            this.QuitEdit();

            this.OnTextUnselectedAlone?.Invoke();
        }

        /// <summary>
        /// 获取存储时的序列化对象
        /// </summary>
        /// <returns>序列化对象</returns>
        public virtual SaveInfo GetObjectData()
        {
            // Text is stored as RTF under "Text", along with the offset, the width and an HTML
            // rendering. SetObjectData reads back everything except the HTML.
            var info = SaveInfoFactory.New(this);
            info.SaveExtensions(Extensions);
            info.SetString("Text", this.RichText);
            info.SetDouble("X", this.RenderTransform.Value.OffsetX);
            info.SetDouble("Y", this.RenderTransform.Value.OffsetY);
            info.SetDouble("Width", this.Width);
            info.SetString("RichText_HTML", MarkupConverter.RtfToHtmlConverter.ConvertDocumentToHtml(TextEditor.RichText.ToFlowDocument()));
            return info;
        }

        /// <summary>
        /// 存储数据时使用
        /// </summary>
        /// <param name="info">序列化信息</param>
        public virtual void SetObjectData(SaveInfo info)
        {
            info.LoadExtensions(Extensions);
            // A new matrix is built that holds only the saved offsets, so any earlier
            // RenderTransform is replaced. Missing keys default to 0.
            this.RenderTransform = new MatrixTransform(new Matrix() { OffsetX = info.GetDouble("X", 0), OffsetY = info.GetDouble("Y", 0) });
            this.Width = info.GetDouble("Width", 0);
            // Undo and redo are turned off while the saved text is loaded, so loading creates no
            // undo step; they are turned back on straight afterwards.
            TextEditor.TextArea.TextChangeUndoRedoService.UndoRedoEnable = false;
            this.RichText = info.GetString("Text", string.Empty);
            TextEditor.TextArea.TextChangeUndoRedoService.UndoRedoEnable = true;
        }

        /// <summary>
        /// Gets 可扩展的元素集合
        /// </summary>
        public ExtensionCollection<IElement> Extensions { get; }

        /// <summary>
        /// 字体格式，用于更正RichTextEditor创建的时候要改变格式的操作
        /// </summary>
        public static TextRunProperty RunProperty { get; set; }

        #region CaretPositionChangedEvent

        public static readonly RoutedEvent CaretPositionChangedEvent = EventManager.RegisterRoutedEvent("CaretPositionChangedEvent", RoutingStrategy.Bubble, typeof(RoutedEvent), typeof(RichTextEditor));

        public event RoutedEventHandler CaretPositionChanged
        {
            add => AddHandler(CaretPositionChangedEvent, value);
            remove => RemoveHandler(CaretPositionChangedEvent, value);
        }

        #endregion CaretPositionChangedEvent

        #region 鼠标左键抬起事件

        /// <summary>
        /// 鼠标左键抬起事件
        /// </summary>
        /// <param name="sender">OJ表达的翻译</param>
        /// <param name="e">OJ表达的翻译</param>
        private void TextArea_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // RunProperty is static and shared by every editor. A pending format is applied once,
            // to the first non-empty selection made with a mouse release, and is then cleared.
            if (RunProperty == null)
            {
                return;
            }

            if (Equals(TextEditor.TextArea.Selection, TextEditor.TextArea.EmptySelection))
            {
                return;
            }

            SetRunRangeFormatCommand.Execute(RunProperty, TextEditor.TextArea);

            RunProperty = null;
        }

        #endregion 鼠标左键抬起事件

        #region 光标位置改变

        /// <summary>
        /// 光标位置改变事件
        /// </summary>
        /// <param name="sender">OJ表达的翻译</param>
        /// <param name="e">OJ表达的翻译</param>
        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            // The Clone results of the current run and line properties are passed on, rather than
            // the manager's current property objects.
            var runProperty = TextEditor.TextArea.TextView.RunPropertyManager.CurrentProperty.Clone();
            var lineProperty = TextEditor.TextArea.TextView.LinePropertyManager.CurrentProperty.Clone();

            this.RaiseCaretPositionChangedEvent(runProperty, lineProperty);
        }

        /// <summary>
        /// 激发光标位置改变事件
        /// </summary>
        /// <param name="runProperty">当前字位特性</param>
        /// <param name="lineProperty">当前行特性</param>
        public void RaiseCaretPositionChangedEvent(TextRunProperty runProperty, TextLineProperty lineProperty)
        {
            this.RaiseEvent(new CaretPositionChangedEventArgs(CaretPositionChangedEvent, runProperty, lineProperty));
        }

        #endregion 光标位置改变

        #region 当文本域尝试添加字符的时候

        /// <summary>
        /// 添加字符的时候
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="args">参数</param>
        private void TextArea_TextInputing(object sender, TextArea.TextInputingEventArgs args)
        {
            // Empty input needs no check and is let through unchanged.
            if (string.IsNullOrEmpty(args.InputText))
            {
                return;
            }

            var oldTextLength = this.PlainText.Length;
            var inputTextLength = args.InputText.Length;
            var selectionLength = args.SelectionLength;
            // The length after input is the old length plus the input length minus the selected
            // text it replaces. Example: limit 1000, old 998, input 5, selection 0 gives 1003, so
            // the input is cut at index 2 and only its first 2 characters go in.
            if (oldTextLength + inputTextLength - selectionLength > MaxTxtLength)
            {
                this.RaiseEvent(new RoutedEventArgs(LengthOutOfMaxLengthEvent, this));
                // Math.Max keeps the cut index from going below 0 when the text is already at or
                // over the limit, in which case all of the input is dropped.
                args.InputText = args.InputText.Remove(Math.Max(0, MaxTxtLength - oldTextLength + selectionLength));
            }
        }

        /// <summary>
        /// Gets or sets 文本最大值
        /// </summary>
        public static int MaxTxtLength = 1000;

        public event RoutedEventHandler LengthOutOfMaxLength
        {
            add => AddHandler(LengthOutOfMaxLengthEvent, value);
            remove => RemoveHandler(LengthOutOfMaxLengthEvent, value);
        }

        /// <summary>
        /// 超出最大值的事件
        /// </summary>
        public static readonly RoutedEvent LengthOutOfMaxLengthEvent = EventManager.RegisterRoutedEvent("LengthOutOfMaxLengthEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RichTextEditor));

        #endregion 当文本域尝试添加字符的时候
    }
}
