/*
 * A board element that draws a coordinate system and plots functions on it. Four arms, plus two z
 * arms, meet at CenterPoint, and each function expression is turned into Path shapes on
 * RootCanvas. _dictionary maps every expression to its paths, or to null until it has first been
 * drawn. Changes to the reversal flags and units redraw at once, while Gap changes wait on a 500
 * ms timer. Dragging a handle image changes an arm's length and redraws on release, and a board
 * scale changes Gap and the arm lengths about the origin. GetSaveInfo and SetSaveInfo store arm
 * ends relative to CenterPoint and store the functions as one ';'-joined string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Sytazo.EasiNote.Foundation.Services;
using Sytazo.EasiNote.FunctionDraw.Utils_;
using Sytazo.Paint;
using Sytazo.Paint.Features;
using Sytazo.Paint.Framework;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using Sytazo.Linq;
using Sytazo.Storage;

#pragma warning disable 1591

namespace Sytazo.EasiNote.FunctionDraw
{
    [Transform(PermittedTransforms.Translate | PermittedTransforms.Rotate | PermittedTransforms.CornerScale | PermittedTransforms.FixedRatioByDefaultFlag)]
    public partial class MathCoordinateControl : Element, ISelectionSensitive, ITransformedBounds,
                            IAlignmentLineSource, ITransformSensitive, ISavable<MathCoordinateSaveInfo>
    {

        #region Constant

        /// <summary>
        /// VerticalImage_MouseMove adds this to half the canvas height to get the line its drag
        /// limit tests against; the horizontal and z handlers use half the width with no such
        /// offset.
        /// </summary>
        private const double ImageWidth = 48;

        #endregion

        #region Fields

        /// <summary>
        /// The last accepted mouse position in RootCanvas coordinates. It is set on button down and
        /// moved forward after each accepted move, so each move applies only the distance since the
        /// previous one.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// One adorner per arm, each pairing the arm with its handle image. They are created in
        /// CoordinateControl_Loaded and are null until then.
        /// </summary>
        private CoordinateAdorner _leftAdorner;
        private CoordinateAdorner _rightAdorner;
        private CoordinateAdorner _topAdorner;
        private CoordinateAdorner _bottomAdorner;
        private CoordinateAdorner _zBottomAdorner;
        private CoordinateAdorner _zTopAdorner;
        /// <summary>
        /// Created by the first Gap change and reused afterwards; its Tick handler redraws and then
        /// stops it, so each burst of changes gives one redraw.
        /// </summary>
        private DispatcherTimer _waitToReDraw;

        #endregion

        #region Properties

        /// <summary>
        /// When true, UpdateGraph swaps the x range between the arms and negates xGap, so positive
        /// x is drawn toward the left arm.
        /// </summary>
        public bool IsXReversed
        {
            get { return (bool)GetValue(IsXReversedProperty); }
            set { SetValue(IsXReversedProperty, value); }
        }

        public bool IsYReversed
        {
            get { return (bool)GetValue(IsYReversedProperty); }
            set { SetValue(IsYReversedProperty, value); }
        }

        public bool IsZReversed
        {
            get { return (bool)GetValue(IsZReversedProperty); }
            set { SetValue(IsZReversedProperty, value); }
        }

        /// <summary>
        /// In this code it only decides whether GetCustomizedBounds includes the z arm ends;
        /// changing it does not redraw.
        /// </summary>
        public bool IsZVisible
        {
            get { return (bool)GetValue(IsZVisibleProperty); }
            set { SetValue(IsZVisibleProperty, value); }
        }

        /// <summary>
        /// The value of one grid cell along x. The plotted range is the arm length divided by Gap
        /// times XUnit: a right arm of 200, Gap 50 and XUnit 2 give a maximum x of 8.
        /// </summary>
        public double XUnit
        {
            get { return (double)GetValue(XUnitProperty); }
            set { SetValue(XUnitProperty, value); }
        }

        public double YUnit
        {
            get { return (double)GetValue(YUnitProperty); }
            set { SetValue(YUnitProperty, value); }
        }

        public double ZUnit
        {
            get { return (double)GetValue(ZUnitProperty); }
            set { SetValue(ZUnitProperty, value); }
        }

        /// <summary>
        /// Pixels per grid cell, 50 by default. It sets the plotted ranges, the sampling step and
        /// the alignment line spacing.
        /// </summary>
        public double Gap
        {
            get { return (double)GetValue(GapProperty); }
            set { SetValue(GapProperty, value); }
        }

        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }

        /// <summary>
        /// Set by Selected and Unselected, so it is true only while the element is selected.
        /// </summary>
        public bool CanAdjust
        {
            get { return (bool)GetValue(CanAdjustProperty); }
            set { SetValue(CanAdjustProperty, value); }
        }

        #endregion

        /// <summary>
        /// Seven brushes. A graph's colour is its position among the expressions modulo this count,
        /// so the eighth graph is blue again.
        /// </summary>
        private readonly ObservableCollection<Brush> _colorCollections = new ObservableCollection<Brush>();

        #region Dependency Properties

        /// <summary>
        /// The X and Y reversal flags and units all redraw through PropertyChangedCallback. The z
        /// properties and ShowGridLines have no callback, so changing them does not redraw.
        /// </summary>
        public static readonly DependencyProperty IsXReversedProperty = DependencyProperty.Register(
            "IsXReversed",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false, PropertyChangedCallback));

        public static readonly DependencyProperty IsYReversedProperty = DependencyProperty.Register(
            "IsYReversed",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false, PropertyChangedCallback));

        public static readonly DependencyProperty IsZReversedProperty = DependencyProperty.Register(
            "IsZReversed",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsZVisibleProperty = DependencyProperty.Register(
            "IsZVisible",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty XUnitProperty = DependencyProperty.Register(
            "XUnit",
            typeof(double),
            typeof(MathCoordinateControl),
            new PropertyMetadata(1.0, PropertyChangedCallback));

        public static readonly DependencyProperty YUnitProperty = DependencyProperty.Register(
            "YUnit",
            typeof(double),
            typeof(MathCoordinateControl),
            new PropertyMetadata(1.0, PropertyChangedCallback));

        public static readonly DependencyProperty ZUnitProperty = DependencyProperty.Register(
            "ZUnit",
            typeof(double),
            typeof(MathCoordinateControl),
            new PropertyMetadata(1.0));

        /// <summary>
        /// Gap uses its own debounced callback instead of redrawing on every change.
        /// </summary>
        public static readonly DependencyProperty GapProperty = DependencyProperty.Register(
            "Gap",
            typeof(double),
            typeof(MathCoordinateControl),
            new PropertyMetadata(50.0, GapPropertyChanged));

        public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register(
            "ShowGridLines",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty CanAdjustProperty = DependencyProperty.Register(
            "CanAdjust",
            typeof(bool),
            typeof(MathCoordinateControl),
            new PropertyMetadata(false));

        #endregion

        #region Event Handlers

        /// <summary>
        /// Redraws every graph at once on each change, so setting several of these properties in
        /// turn redraws several times.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MathCoordinateControl mathCoordinateControl = dependencyObject as MathCoordinateControl;

            if (mathCoordinateControl == null)
            {
                return;
            }

            mathCoordinateControl.UpdateAllGraph();
        }

        /// <summary>
        /// Restarts the 500 ms timer on every change. A corner drag that changes Gap many times
        /// within half a second redraws once, 500 ms after the last change.
        /// </summary>
        private static void GapPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            MathCoordinateControl mathCoordinateControl = dependencyObject as MathCoordinateControl;

            if (mathCoordinateControl == null)
            {
                return;
            }

            if (mathCoordinateControl._waitToReDraw == null)
            {
                mathCoordinateControl._waitToReDraw = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromMilliseconds(500)
                };
                mathCoordinateControl._waitToReDraw.Tick += (s, ex) =>
                {
                    mathCoordinateControl.UpdateAllGraph();
                    mathCoordinateControl._waitToReDraw.Stop();
                };
            }
            // Stop followed by Start restarts the full interval even when the timer is already
            // running.
            mathCoordinateControl._waitToReDraw.Stop();
            mathCoordinateControl._waitToReDraw.Start();
        }

        /// <summary>
        /// Takes every expression's paths off the canvas, skipping null placeholders, and then
        /// forgets all expressions. Nothing is recorded for undo here.
        /// </summary>
        public void ClearShapes()
        {
            foreach (Path path in _dictionary.Select(pathList => pathList.Value)
                                             .Where(paths => paths != null)
                                             .SelectMany(paths => paths))
            {
                RootCanvas.Children.Remove(path);
            }
            _dictionary.Clear();
        }

        public void ClearShape(string inputExpress)
        {
            // The null-conditional skips a placeholder that has not been drawn yet. The indexer
            // throws KeyNotFoundException if the expression was never added.
            _dictionary[inputExpress]?.ForEach(x => RootCanvas.Children.Remove(x));
            _dictionary.Remove(inputExpress);
        }

        /// <summary>
        /// Records an undoable clear before clearing. The snapshot gives the operation its own list
        /// for each expression, and expressions still holding a null placeholder are left out of
        /// it.
        /// </summary>
        public void ClearShapesSmartly()
        {
            Dictionary<string, List<Path>> temp = new Dictionary<string, List<Path>>();

            foreach (string key in _dictionary.Keys.Where(key => _dictionary[key] != null))
            {
                Path[] arrary = new Path[_dictionary[key].Count];
                _dictionary[key].CopyTo(arrary, 0);

                temp.Add(key, arrary.ToList());
            }

            ClearAllFunGraphOperation clearOperation = new ClearAllFunGraphOperation(this, temp);
            // The operation is inserted while the paths are still on the canvas; ClearShapes then
            // removes them.
            ServiceManager.BoardService.UndoRedo.Insert(clearOperation);

            ClearShapes();


        }

        #endregion

        /// <summary>
        /// The axes' origin. Arm offsets, saved points and the translation of every plotted path
        /// are all measured from this point.
        /// </summary>
        public Point CenterPoint { get { return LeftArrow.StartPoint; } }

        /// <summary>
        /// The colours are filled before any graph can be added. Handle events and adorners wait
        /// for Loaded, because the adorner layer is found through the visual tree.
        /// </summary>
        public MathCoordinateControl()
        {
            InitializeComponent();
            InitColors();
            Loaded += CoordinateControl_Loaded;
        }

        /// <summary>
        /// Removes every Path child of RootCanvas, not only those listed in _dictionary, then
        /// redraws each expression in dictionary order with colours 0, 1, 2 and onward, wrapping
        /// after seven. The loop walks a copy because UpdateGraph writes back into _dictionary.
        /// </summary>
        public void UpdateAllGraph()
        {
            int colorIndex = 0;
            RootCanvas.Children.OfType<Path>().ToList().ForEach(RootCanvas.Children.Remove);
            foreach (KeyValuePair<string, List<Path>> pathList in _dictionary.ToArray())
            {
                UpdateGraph(pathList.Key, (colorIndex++) % _colorCollections.Count);
            }
        }

        /// <summary>
        /// Builds a Calculating for the range the arms show, converts its points into paths scaled
        /// by xGap and yGap, and shifts them onto CenterPoint. A null or empty expression returns
        /// without storing or drawing anything.
        /// </summary>
        private void UpdateGraph(string inputExpress, int colorIndex)
        {
            if (string.IsNullOrEmpty(inputExpress))
            {
                return;
            }
            Calculating calacuting = new Calculating();
            calacuting.Express = inputExpress;
            // The step is 0.5 divided by Gap and does not depend on XUnit; with Gap 50 it is 0.01.
            calacuting.Interval = (0.5) / Gap;
            // With a left arm of 100, a right arm of 150, Gap 50 and XUnit 1, the range is -2 to 3
            // when normal and -3 to 2 when reversed.
            if (IsXReversed)
            {
                calacuting.MinValueX = -RightArrow.Length / Gap * XUnit;
                calacuting.MaxVauleX = LeftArrow.Length / Gap * XUnit;
            }
            else
            {
                calacuting.MaxVauleX = RightArrow.Length / Gap * XUnit;
                calacuting.MinValueX = -LeftArrow.Length / Gap * XUnit;
            }

            // The top arm holds positive y unless the axis is reversed, in which case the bottom
            // arm does.
            if (IsYReversed)
            {
                calacuting.MinValueY = -TopArrow.Length / Gap * YUnit;
                calacuting.MaxValueY = BottomArrow.Length / Gap * YUnit;
            }
            else
            {
                calacuting.MaxValueY = TopArrow.Length / Gap * YUnit;
                calacuting.MinValueY = -BottomArrow.Length / Gap * YUnit;
            }

            IList<MathPoint> points = calacuting.CalculatAction();
            // These are pixels per unit. yGap is negated because canvas y grows downward, and
            // reversing Y cancels that. Gap 50 with YUnit 2 gives a yGap of -25, so y = 1 is drawn
            // 25 pixels above the origin.
            double xGap = Gap / XUnit * (IsXReversed ? -1 : 1);
            double yGap = Gap * -1 / YUnit * (IsYReversed ? -1 : 1);
            List<Path> paths = PointCollectionToPath.PointToPath(points, xGap, yGap);
            foreach (Path path in paths)
            {
                path.StrokeThickness = 1.0;
                path.Stroke = _colorCollections[colorIndex];
                // Each path is shifted by CenterPoint, so the mathematical origin lands where the
                // arms cross.
                path.RenderTransform = new TranslateTransform
                {
                    X = CenterPoint.X,
                    Y = CenterPoint.Y
                };
                RootCanvas.Children.Add(path);
            }
            // This replaces the null placeholder that AddGraph and SetSaveInfo insert.
            _dictionary[inputExpress] = paths;
        }
        /// <summary>
        /// The order of adds is the colour order, so the first graph is drawn in blue.
        /// </summary>
        private void InitColors()
        {
            _colorCollections.Add(Brushes.Blue);
            _colorCollections.Add(Brushes.Crimson);
            _colorCollections.Add(Brushes.DarkMagenta);
            _colorCollections.Add(Brushes.DarkRed);
            _colorCollections.Add(Brushes.DarkTurquoise);
            _colorCollections.Add(Brushes.DeepPink);
            _colorCollections.Add(Brushes.Yellow);
        }

        /// <summary>
        /// Handles an expression entered on the math keyboard and plots it.
        /// </summary>
        private void MathKeyBoardWindowGetInputExpressEvent(string inputExpress)
        {
            AddGraph(inputExpress);
        }

        /// <summary>
        /// Keys are expressions and values are their drawn paths, or null before the first draw.
        /// The key order also sets the saved order and the colour order.
        /// </summary>
        private readonly Dictionary<string, List<Path>> _dictionary = new Dictionary<string, List<Path>>();

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate, so one expression cannot be
        /// plotted twice. The new entry's colour is its position modulo seven.
        /// </summary>
        public void AddGraph(string inputExpress)
        {
            _dictionary.Add(inputExpress, null);
            UpdateGraph(inputExpress, (_dictionary.Count - 1) % _colorCollections.Count);
        }

        /// <summary>
        /// Each handle image gets press, move and release handlers. Left and right images drag
        /// along x, top and bottom along y, and the two z images along the diagonal.
        /// </summary>
        private void CoordinateControl_Loaded(object sender, RoutedEventArgs e)
        {
            LeftImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            LeftImage.MouseMove += HorizontalImage_MouseMove;
            LeftImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            RightImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            RightImage.MouseMove += HorizontalImage_MouseMove;
            RightImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            TopImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            TopImage.MouseMove += VerticalImage_MouseMove;
            TopImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            BottomImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            BottomImage.MouseMove += VerticalImage_MouseMove;
            BottomImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            ZBottomImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            ZBottomImage.MouseMove += ZDirection_MouseMove;
            ZBottomImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            ZTopImage.MouseLeftButtonDown += Zoom_MouseLeftButtonDown;
            ZTopImage.MouseMove += ZDirection_MouseMove;
            ZTopImage.MouseLeftButtonUp += Zoom_MouseLeftButtonUp;

            _leftAdorner = new CoordinateAdorner(LeftArrow, LeftImage);
            _rightAdorner = new CoordinateAdorner(RightArrow, RightImage);
            _topAdorner = new CoordinateAdorner(TopArrow, TopImage);
            _bottomAdorner = new CoordinateAdorner(BottomArrow, BottomImage);
            _zBottomAdorner = new CoordinateAdorner(ZBottomArrow, ZBottomImage);
            _zTopAdorner = new CoordinateAdorner(ZTopArrow, ZTopImage);

            // Takes the adorner layer of this element, then the layer above that layer's parent,
            // then once more. The adorners go into the third layer found, owned by an outer
            // ancestor rather than by this element.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            UIElement topLevelOwner = VisualTreeHelper.GetParent(layer) as UIElement;
            layer = AdornerLayer.GetAdornerLayer(topLevelOwner);
            topLevelOwner = VisualTreeHelper.GetParent(layer) as UIElement;
            layer = AdornerLayer.GetAdornerLayer(topLevelOwner);

            layer.Add(_leftAdorner);
            layer.Add(_rightAdorner);
            layer.Add(_topAdorner);
            layer.Add(_bottomAdorner);
            layer.Add(_zBottomAdorner);
            layer.Add(_zTopAdorner);

            // The handler is declared as null first so the lambda can refer to itself when it
            // unsubscribes. It undoes every adorner and subscription made here, so a later Loaded
            // does not add them twice.
            RoutedEventHandler onUnloaded = null;
            onUnloaded = (o, args) =>
            {
                Unloaded -= onUnloaded;
                layer.Remove(_leftAdorner);
                layer.Remove(_rightAdorner);
                layer.Remove(_topAdorner);
                layer.Remove(_bottomAdorner);
                layer.Remove(_zBottomAdorner);
                layer.Remove(_zTopAdorner);

                LeftImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                LeftImage.MouseMove -= HorizontalImage_MouseMove;
                LeftImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;

                RightImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                RightImage.MouseMove -= HorizontalImage_MouseMove;
                RightImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;

                TopImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                TopImage.MouseMove -= VerticalImage_MouseMove;
                TopImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;

                BottomImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                BottomImage.MouseMove -= VerticalImage_MouseMove;
                BottomImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;

                ZBottomImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                ZBottomImage.MouseMove -= ZDirection_MouseMove;
                ZBottomImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;

                ZTopImage.MouseLeftButtonDown -= Zoom_MouseLeftButtonDown;
                ZTopImage.MouseMove -= ZDirection_MouseMove;
                ZTopImage.MouseLeftButtonUp -= Zoom_MouseLeftButtonUp;
            };
            Unloaded += onUnloaded;

            // Fits the back border to the arm ends once the control is in the tree.
            UpdateBackBorder();
        }

        /// <summary>
        /// Acts only while this image holds the capture taken on button down. The handle's Tag
        /// holds the arm it drags.
        /// </summary>
        private void HorizontalImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement source = (FrameworkElement)sender;
            if (!source.IsMouseCaptured)
            {
                return;
            }
            Point endPoint = e.GetPosition(RootCanvas);
            Arrow arrow = (Arrow)source.Tag;
            Point position = arrow.EndPoint;
            Vector subPosition = endPoint - _startPoint;
            double halfWidth = RootCanvas.Width / 2;
            // Rejects a move that would carry the end onto or across the canvas's vertical
            // midline. With the midline at 300 and the end at 350, a delta of -60 is rejected and
            // a delta of -40 moves the end to 310. A rejected move leaves _startPoint in place, so
            // the distance is measured from the same start next time.
            if ((arrow.EndPoint.X >= halfWidth && arrow.EndPoint.X <= halfWidth - subPosition.X) || (arrow.EndPoint.X <= halfWidth && arrow.EndPoint.X >= halfWidth - subPosition.X))
            {
                return;
            }
            position.X += subPosition.X;
            arrow.EndPoint = position;
            _startPoint = endPoint;
            UpdateBackBorder();
        }

        /// <summary>
        /// The same as the horizontal drag but along y. The limit is half the canvas height plus
        /// ImageWidth.
        /// </summary>
        private void VerticalImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement source = (FrameworkElement)sender;
            if (!source.IsMouseCaptured)
            {
                return;
            }
            Point endPoint = e.GetPosition(RootCanvas);
            Vector subPosition = endPoint - _startPoint;
            Arrow arrow = (Arrow)source.Tag;
            Point position = arrow.EndPoint;
            double halfWidth = RootCanvas.Height / 2 + ImageWidth;
            if ((arrow.EndPoint.Y >= halfWidth && arrow.EndPoint.Y <= halfWidth - subPosition.Y) || (arrow.EndPoint.Y <= halfWidth && arrow.EndPoint.Y >= halfWidth - subPosition.Y))
            {
                return;
            }
            position.Y += subPosition.Y;
            arrow.EndPoint = position;
            _startPoint = endPoint;
            UpdateBackBorder();
        }

        /// <summary>
        /// Only horizontal mouse motion counts. It moves the end along a 45-degree diagonal,
        /// raising X and lowering Y by the same amount, with the same midline check on X.
        /// </summary>
        private void ZDirection_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            FrameworkElement source = (FrameworkElement)sender;
            if (!source.IsMouseCaptured)
            {
                return;
            }
            Point endPoint = e.GetPosition(RootCanvas);
            Vector subPosition = endPoint - _startPoint;
            Arrow arrow = (Arrow)source.Tag;
            Point position = arrow.EndPoint;
            double halfWidth = RootCanvas.Width / 2;
            if ((arrow.EndPoint.X >= halfWidth && arrow.EndPoint.X <= halfWidth - subPosition.X) || (arrow.EndPoint.X <= halfWidth && arrow.EndPoint.X >= halfWidth - subPosition.X))
            {
                return;
            }
            position.X += subPosition.X;
            position.Y -= subPosition.X;
            arrow.EndPoint = position;
            _startPoint = endPoint;
            UpdateBackBorder();
        }

        /// <summary>
        /// The capture keeps moves coming to this image even when the pointer leaves it.
        /// StartOperation is paired with EndOperation on release.
        /// </summary>
        private void Zoom_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(RootCanvas);
            ((IInputElement)sender).CaptureMouse();

            this.StartOperation();
        }

        private void Zoom_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IInputElement element = sender as IInputElement;
            if (element == null)
            {
                return;
            }
            // EndOperation runs only if a press took the capture, so a stray release does not
            // close an operation. The graphs are redrawn after every release because the arm
            // lengths set the plotted ranges.
            if (element.IsMouseCaptured)
            {
                this.EndOperation();
            }
            element.ReleaseMouseCapture();
            UpdateAllGraph();
        }

        /// <summary>
        /// Sizes and places BackBorder on the box around the arm ends, measured in this control's
        /// own coordinates.
        /// </summary>
        private void UpdateBackBorder()
        {
            var slideRect = GetCustomizedBounds(this);
            BackBorder.Width = slideRect.Width;
            BackBorder.Height = slideRect.Height;
            Canvas.SetLeft(BackBorder, slideRect.Left);
            Canvas.SetTop(BackBorder, slideRect.Top);
        }

        /// <summary>
        /// Arm ends are saved relative to CenterPoint. The functions are joined with ';' and
        /// SetSaveInfo splits on the same character, so an expression containing ';' comes back as
        /// several.
        /// </summary>
        public MathCoordinateSaveInfo GetSaveInfo()
        {
            var info = new MathCoordinateSaveInfo();

            // The absolute origin, CenterPoint plus this control's location, is saved.
            // SetSaveInfo subtracts CenterPoint again, so centre (300,300) with location
            // (40,-10) saves (340,290) and restores (40,-10).
            info.RenderTransformX = CenterPoint.X + Location.X;
            info.RenderTransformY = CenterPoint.Y + Location.Y;

            info.LeftPoint = ConvertToSavablePoint(LeftArrow.EndPoint);
            info.RightPoint = ConvertToSavablePoint(RightArrow.EndPoint);
            info.TopPoint = ConvertToSavablePoint(TopArrow.EndPoint);
            info.BottomPoint = ConvertToSavablePoint(BottomArrow.EndPoint);
            info.ZTopPoint = ConvertToSavablePoint(ZTopArrow.EndPoint);
            info.ZBottomPoint = ConvertToSavablePoint(ZBottomArrow.EndPoint);

            info.Functions = string.Join(";", _dictionary.Keys);
            
            info.IsXReversed = IsXReversed;
            info.IsYReversed = IsYReversed;
            info.IsZReversed = IsZReversed;
            info.IsZVisible = IsZVisible;

            info.XUnit = XUnit;
            info.YUnit = YUnit;
            info.ZUnit = ZUnit;

            info.ShowGridLines = ShowGridLines;
            info.Gap = Gap;

            return info;
        }

        /// <summary>
        /// Gives the end's offset from the centre as a point: centre (300,300) and end (450,300)
        /// become (150,0).
        /// </summary>
        private Point ConvertToSavablePoint(Point point)
        {
            return new Point() + (point - CenterPoint);
        }

        /// <summary>
        /// The inverse of ConvertToSavablePoint: it adds the saved offset back to the current
        /// CenterPoint.
        /// </summary>
        private Point ConvertFromSavablePoint(Point point)
        {
            return CenterPoint + (point - new Point());
        }

        /// <summary>
        /// When no render transform was saved, the location becomes (0,0). Setting the reversal
        /// flags and units redraws the old expression set through their callbacks, and setting Gap
        /// schedules one more redraw.
        /// </summary>
        public void SetSaveInfo(MathCoordinateSaveInfo info)
        {
            Location = new Point((info.RenderTransformX ?? CenterPoint.X) - CenterPoint.X,
                                 (info.RenderTransformY ?? CenterPoint.Y) - CenterPoint.Y);

            LeftArrow.EndPoint = ConvertFromSavablePoint(info.LeftPoint);
            RightArrow.EndPoint = ConvertFromSavablePoint(info.RightPoint);
            TopArrow.EndPoint = ConvertFromSavablePoint(info.TopPoint);
            BottomArrow.EndPoint = ConvertFromSavablePoint(info.BottomPoint);
            ZTopArrow.EndPoint = ConvertFromSavablePoint(info.ZTopPoint);
            ZBottomArrow.EndPoint = ConvertFromSavablePoint(info.ZBottomPoint);

            // Empty pieces are dropped and a null string gives no functions. A duplicate name in
            // the saved string makes the Add below throw.
            string[] functions = (info.Functions ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            IsXReversed = info.IsXReversed;
            IsYReversed = info.IsYReversed;
            IsZReversed = info.IsZReversed;
            IsZVisible = info.IsZVisible;

            XUnit = info.XUnit;
            YUnit = info.YUnit;
            ZUnit = info.ZUnit;

            ShowGridLines = info.ShowGridLines;
            Gap = info.Gap;

            // The list is replaced only after the properties are set, so the final UpdateAllGraph
            // draws the restored expressions from their null placeholders.
            _dictionary.Clear();
            functions.ForEach(function => _dictionary.Add(function, null));

            UpdateAllGraph();
        }

        /// <summary>
        /// The board moves and scales an element by setting its bounds: the location moves it, and the change of
        /// width scales the axes and Gap about the origin.
        /// </summary>
        public override Rect Bounds
        {
            get { return base.Bounds; }
            set
            {
                // The fixed-ratio corner scale lets the width ratio stand for both axes: a width
                // going from 400 to 600 gives 1.5.
                var oldBounds = base.Bounds;
                base.Bounds = value;
                ScaleAxes(value.Width / oldBounds.Width);
            }
        }

        /// <summary>
        /// Multiplies each arm end's distance from CenterPoint and keeps its other coordinate. With
        /// the centre x at 300 and the left end at 200, a scale of 1.5 moves the end to 150.
        /// </summary>
        private void ScaleAxes(double scale)
        {
            // Only uniform scale is permitted, so one factor stands for both axes. Changing Gap
            // schedules the debounced redraw.
            Gap = Gap * scale;

            LeftArrow.EndPoint = new Point(CenterPoint.X - (CenterPoint.X - LeftArrow.EndPoint.X) * scale, LeftArrow.EndPoint.Y);
            RightArrow.EndPoint = new Point(CenterPoint.X + (RightArrow.EndPoint.X - CenterPoint.X) * scale, RightArrow.EndPoint.Y);
            TopArrow.EndPoint = new Point(TopArrow.EndPoint.X, CenterPoint.Y - (CenterPoint.Y - TopArrow.EndPoint.Y) * scale);
            BottomArrow.EndPoint = new Point(BottomArrow.EndPoint.X, CenterPoint.Y + (BottomArrow.EndPoint.Y - CenterPoint.Y) * scale);

            // Both z coordinates use the same factor so the ends stay on their diagonal.
            ZTopArrow.EndPoint = new Point(CenterPoint.X + (ZTopArrow.EndPoint.X - CenterPoint.X) * scale, CenterPoint.Y - (CenterPoint.Y - ZTopArrow.EndPoint.Y) * scale);
            ZBottomArrow.EndPoint = new Point(CenterPoint.X - (CenterPoint.X - ZBottomArrow.EndPoint.X) * scale, CenterPoint.Y + (ZBottomArrow.EndPoint.Y - CenterPoint.Y) * scale);

            // The back border is refit only when this element is on the current slide; otherwise
            // it is fitted again on the next drag or load.
            if (ServiceManager.BoardService.CurrentSlide.Contains(this))
            {
                UpdateBackBorder();
            }
        }

        /// <summary>
        /// Arm adjustment is enabled only while this element is selected.
        /// </summary>
        public void Selected()
        {
            CanAdjust = true;
        }

        public void Unselected()
        {
            CanAdjust = false;
        }

        /// <summary>
        /// The element's bounds on its parent are the box around the arm ends, moved to its location.
        /// </summary>
        Rect ITransformedBounds.TransformedBounds
        {
            get
            {
                var bounds = GetCustomizedBounds(this);
                // GetCustomizedBounds works in this control's own coordinates, so the location is
                // added to place the box on the parent.
                bounds.Offset((Vector)Location);
                return bounds;
            }
        }

        /// <summary>
        /// Unions the arm ends in RootCanvas coordinates, adding the z ends only when they are
        /// visible. The first union turns the empty rect into a zero-size rect at that point. The
        /// box is then transformed into relativeTo's coordinates.
        /// </summary>
        public Rect GetCustomizedBounds(IInputElement relativeTo)
        {
            var bounds = Rect.Empty;
            bounds.Union(LeftArrow.EndPoint);
            bounds.Union(RightArrow.EndPoint);
            bounds.Union(TopArrow.EndPoint);
            bounds.Union(BottomArrow.EndPoint);
            if (IsZVisible)
            {
                bounds.Union(ZTopArrow.EndPoint);
                bounds.Union(ZBottomArrow.EndPoint);
            }
            // Forces a layout pass before the canvas has loaded, so the transform below is taken
            // from a laid-out tree.
            if (!RootCanvas.IsLoaded)
            {
                this.UpdateLayout();
            }
            return RootCanvas.TransformToVisual((Visual)relativeTo).TransformBounds(bounds);
        }

        /// <summary>
        /// Returns grid lines spaced Gap apart around the centre in slide coordinates, with counts
        /// truncated to whole cells. A left arm of 100, a right arm of 150 and Gap 50 give four
        /// vertical lines at -100, -50, 0 and +50 from the centre.
        /// </summary>
        public IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner)
        {
            var center = RootCanvas.TranslatePoint(CenterPoint, Slide.GetSlide(this));

            int verticalCount = (int) ((RightArrow.EndPoint - LeftArrow.EndPoint).Length/Gap);
            int horizontalCount = (int) ((BottomArrow.EndPoint - TopArrow.EndPoint).Length/Gap);

            AlignmentLine[] horizontal = new AlignmentLine[horizontalCount];
            AlignmentLine[] vertical = new AlignmentLine[verticalCount];

            double topY = center.Y - (int) (TopArrow.Length/Gap)*Gap;
            double bottomY = center.Y + (int) (BottomArrow.Length/Gap)*Gap;
            double leftX = center.X - (int) (LeftArrow.Length/Gap)*Gap;
            double rightX = center.X + (int) (RightArrow.Length/Gap)*Gap;

            for (int i = 0; i < horizontalCount; i++)
            {
                horizontal[i] = new AlignmentLine(new Point(leftX, topY + i*Gap), new Point(rightX, topY + i*Gap));
            }
            for (int i = 0; i < verticalCount; i++)
            {
                vertical[i] = new AlignmentLine(new Point(leftX + i*Gap, topY), new Point(leftX + i*Gap, bottomY));
            }

            return horizontal.Concat(vertical);
        }

        /// <summary>
        /// Assigns one visibility to all six arm adorners.
        /// </summary>
        private void SetAdornersVisibility(Visibility visibility)
        {
            _leftAdorner.Visibility = visibility;
            _rightAdorner.Visibility = visibility;
            _topAdorner.Visibility = visibility;
            _bottomAdorner.Visibility = visibility;
            _zBottomAdorner.Visibility = visibility;
            _zTopAdorner.Visibility = visibility;
        }

        /// <summary>
        /// Hides the handles while the board moves or scales the element; TransformCompleted shows
        /// them again.
        /// </summary>
        public void TransformStarted(TransformRoutedEventArgs args)
        {
            SetAdornersVisibility(Visibility.Hidden);
        }

        public void TransformCompleted(TransformRoutedEventArgs args)
        {
            SetAdornersVisibility(Visibility.Visible);
        }
    }
}
