/*
 * Turns a pen stroke into a vector shape when the writer pauses on it. While the first device
 * draws, move positions are collected. If the pointer stays within the touch tolerance for over
 * half a second, the points minus the trailing pause are sent in display coordinates to
 * InkRecognizerHelper. Recognized triangles, rectangles, rhombuses, polygons and ellipses, or
 * failing those a straight line from CurveRecognizer, become ShapeElements added to the slide with
 * an undo entry. A second device going down, or input completing, breaks the gesture, and a
 * per-device map records whether each stroke became a shape or ink.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.IO;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;
using Windows.UI.Input.Inking.Analysis;

namespace Sytazo.Paint.Inks.InkRecognizerWinRT;

[SupportedOSPlatform("windows10.0.15063.0")]
public class FastCreateShapeInkRecognizerMode : SoftPenInputFromBoardWritingMode
{
    /// <summary>
    /// Gesture state for the first device to go down; it is reset to default when input completes,
    /// so the next down starts a new gesture.
    /// </summary>
    private struct RecordInfo
    {
        /// <summary>
        /// 设备 id
        /// </summary>
        public int? Id { get; init;  }
        /// <summary>
        /// Set by Break when another device joins or input ends; moves then stop collecting points
        /// and can no longer trigger recognition.
        /// </summary>
        public bool IsBreak { get; set; }
        /// <summary>
        /// Set when the pause fires, so Recognize runs at most once until info is reset.
        /// </summary>
        public bool IsRecognized { get; set; }
        /// <summary>
        /// Anchor for the stillness test; a move beyond tolerance replaces it and restarts the
        /// stopwatch.
        /// </summary>
        public Point LastPoint { get; set; }
        /// <summary>
        /// Counts consecutive moves within tolerance of LastPoint; Recognize drops that many
        /// trailing positions.
        /// </summary>
        public int StopCount { get; set; }
    }

    private readonly List<Point> pointList = new();
    private readonly Stopwatch stopwatch = new();
    /// <summary>
    /// A squared tolerance in display units, so comparisons need no square root.
    /// </summary>
    private double distanceToKeep = 10;
    private RecordInfo info;

    // id: element
    private readonly Dictionary<int, Element> _recognizeElementMap = new();

    protected override void OnSwitchOn()
    {
        // Example: a touch tolerance of 10 stores 100; missing settings also fall back to 10.
        double touchSensitivity = CurrentSlide.GetSettings<ThresholdBoardSettings>()?.HitTestTolerance?.Touch ?? 10;
        distanceToKeep = touchSensitivity * touchSensitivity;
        base.OnSwitchOn();
    }

    protected override void OnSwitchOff()
    {
        pointList.Clear();
        pointList.TrimExcess();
        base.OnSwitchOff();
    }

    protected override void OnDeviceDown(ModeInputEventArgs e)
    {
        // Clears any earlier result for this device, so its new stroke can again become a shape or
        // ink.
        _recognizeElementMap[e.Id] = null;

        // Only the first device down is tracked; a different device arriving while one is tracked
        // abandons the gesture.
        if (info.Id == null)
        {
            info = new RecordInfo
            {
                Id = e.Id,
                LastPoint = e.Position
            };
            stopwatch.Restart();
        }
        else if (info.Id != e.Id)
        {
            Break();
        }

        base.OnDeviceDown(e);
    }

    protected override void OnDeviceMove(ModeInputEventArgs e)
    {
        RecordInfo recordInfo = info;

        if (!recordInfo.IsBreak && !recordInfo.IsRecognized)
        {
            // Example: with a tolerance of 10 (stored as 100) and a scale of 2, a 4-unit content
            // move gives 16 · 4 = 64, which is below 100 and counts as still.
            double scale = GetBoard().ContentScale;

            // Only squared distance is compared, so it is multiplied by the squared scale.
            if ((e.Position - info.LastPoint).LengthSquared * scale * scale < distanceToKeep)
            {
                // Fires on the first still move once more than half a second has passed since the
                // last move beyond tolerance.
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(0.5))
                {
                    info.IsRecognized = true;
                    Recognize(e.Id);
                }

                info.StopCount++;
            }
            else
            {
                stopwatch.Restart();
                info.LastPoint = e.Position;
                info.StopCount = 0;
            }

            // Still moves are stored too; StopCount lets Recognize leave them out.
            pointList.Add(e.Position);
        }

        base.OnDeviceMove(e);
    }

    /// <summary>
    /// As an async void method, this runs synchronously up to the await, so the point snapshot is
    /// taken before the triggering move is appended. The rest runs later and may find the device's
    /// map entry already filled.
    /// </summary>
    private async void Recognize(int id)
    {
        var board = GetBoard();
        var scale = board.ContentScale;
        var offsetX = board.ContentOffset.X;
        var offsetY = board.ContentOffset.Y;

        // Uses the board's scale and offset captured at the call; ToContentPoint is the inverse
        // mapping, apart from the rounding.
        Point ToDisplayPoint(Point p) => new(
            Math.Round(p.X * scale + offsetX),
            Math.Round(p.Y * scale + offsetY));
        Point ToContentPoint(Point p) => new((p.X - offsetX) / scale, (p.Y - offsetY) / scale);

        // Example: 120 stored points with a StopCount of 15 sends the first 105, leaving out the
        // pause.
        var points = pointList.Take(pointList.Count - info.StopCount)
            .Select(ToDisplayPoint).ToList();
        var contexts = await InkRecognizerHelper.RecognizeAsync(points);

        if (contexts == null || contexts.Count == 0)
        {
            TryRecognizeCurveLine();
            return;
        }

        bool hasCreatedShape = false;
        // Keeps only the first shape for this device; later contexts, or a result arriving after
        // AsInk has stored ink, are ignored. It also dims the live stroke to half opacity until
        // the pen goes up.
        void AddShape(ShapeElement shapeElement)
        {
            if (_recognizeElementMap[id] != null)
            {
                return;
            }

            InkCanvas.Opacity = 0.5;
            _recognizeElementMap[id] = shapeElement;
            hasCreatedShape = true;
            CurrentSlide.Add(shapeElement);
            GetBoard().UndoRedoProvider.Insert(new AddElementsOperation(CurrentSlide, shapeElement));
        }

        foreach (var context in contexts)
        {
            // Shadows the field: these are the context's vertices in content coordinates.
            var pointList = context.Point.Select(ToContentPoint).ToList();
            var rect = context.BoundingRect;
            var boundingRect = new Rect(ToContentPoint(new Point(rect.Left, rect.Top)),
                ToContentPoint(new Point(rect.Right, rect.Bottom)));

            // Builds a shape of the given type from the context's vertices; the analyzer's
            // bounding box is applied to it on Loaded.
            void AddShapeWithType(ShapeType shapeType)
            {
                var shapeElement = new ShapeElement(shapeType, pointList, new BezierInfos(), true)
                {
                    IsErasable = true
                };
                InitShapeBaseProperties(shapeElement.Shape);

                void OnShapeElementLoaded(object sender, RoutedEventArgs args)
                {
                    shapeElement.Loaded -= OnShapeElementLoaded;
                    shapeElement.Bounds = boundingRect;
                }

                shapeElement.Loaded += OnShapeElementLoaded;
                AddShape(shapeElement);
            }

            Log.Info($"[{nameof(FastCreateShapeInkRecognizerMode)}][{nameof(Recognize)}] {context.InkAnalysisDrawingKind}");

            switch (context.InkAnalysisDrawingKind)
            {
                case InkAnalysisDrawingKind.Triangle:
                case InkAnalysisDrawingKind.IsoscelesTriangle:
                case InkAnalysisDrawingKind.EquilateralTriangle:
                case InkAnalysisDrawingKind.RightTriangle:
                    // Each case accepts only the vertex count it expects; otherwise the context is
                    // skipped.
                    if (pointList.Count == 3)
                    {
                        AddShapeWithType(ShapeType.Triangle);
                    }
                    break;

                case InkAnalysisDrawingKind.Rectangle:
                    if (pointList.Count == 4)
                    {
                        AddShapeWithType(ShapeType.Rectangle);
                    }
                    break;

                case InkAnalysisDrawingKind.Circle:
                case InkAnalysisDrawingKind.Ellipse:
                    // An ellipse comes back as four points. Their mean is taken as the centre and
                    // must lie inside the bounding box.
                    if (pointList.Count == 4)
                    {
                        double diagonal = Math.Sqrt(Math.Pow(boundingRect.Width, 2) + Math.Pow(boundingRect.Height, 2));
                        Point average = pointList
                            .Aggregate((sum, point) => new Point(sum.X + point.X, sum.Y + point.Y));
                        average = new Point(average.X / 4,
                            average.Y / 4);

                        if (boundingRect.Contains(average))
                        {
                            // The radii are the distances of the first two points from the centre,
                            // capped at the box diagonal; the rotation is the first point's angle
                            // from the x axis, in degrees.
                            var radiusX = Math.Min((pointList[0] - average).Length, diagonal);
                            var radiusY = Math.Min((pointList[1] - average).Length, diagonal);
                            var rotation = Vector.AngleBetween(pointList[0] - average, new Vector(1, 0));

                            // Folds the angle into −90..90, since an ellipse looks the same turned
                            // by 180; e.g. 150 becomes −30.
                            if (rotation > 90d) rotation -= 180d;
                            if (rotation < -90d) rotation += 180d;

                            // Builds an axis-aligned ellipse from the radii; the rotation, and the
                            // centring within the bounding box, are applied on Loaded.
                            var newPointList = new List<Point>
                            {
                                average + new Vector(radiusX, 0),
                                average + new Vector(0, radiusY),
                                average - new Vector(radiusX, 0),
                                average - new Vector(0, radiusY)
                            };
                            var shapeElement = new ShapeElement(ShapeType.Circle, newPointList, new BezierInfos(), true)
                            {
                                IsErasable = true
                            };
                            InitShapeBaseProperties(shapeElement.Shape);

                            void OnShapeElementLoaded(object sender, RoutedEventArgs args)
                            {
                                shapeElement.Loaded -= OnShapeElementLoaded;
                                shapeElement.Rotation = -rotation;
                                shapeElement.Location = new Point(boundingRect.X + (boundingRect.Width - shapeElement.Width) / 2,
                                    boundingRect.Y + (boundingRect.Height - shapeElement.Height) / 2);
                            }

                            shapeElement.Loaded += OnShapeElementLoaded;
                            AddShape(shapeElement);
                        }
                    }
                    break;

                case InkAnalysisDrawingKind.Square:
                case InkAnalysisDrawingKind.Diamond:
                case InkAnalysisDrawingKind.Parallelogram:
                    if (pointList.Count == 4)
                    {
                        AddShapeWithType(ShapeType.Rhomboid);
                    }
                    break;

                // Any of these kinds with four or more vertices becomes a general polygon.
                case InkAnalysisDrawingKind.Quadrilateral:
                case InkAnalysisDrawingKind.Trapezoid:
                case InkAnalysisDrawingKind.Pentagon:
                case InkAnalysisDrawingKind.Hexagon:
                    if (pointList.Count >= 4)
                    {
                        AddShapeWithType(ShapeType.Polygon);
                    }
                    break;
            }
        }

        // Also covers contexts whose kind or vertex count matched no case.
        if (!hasCreatedShape)
        {
            TryRecognizeCurveLine();
        }

        void TryRecognizeCurveLine()
        {
            // Skips when a shape or ink is already recorded for the device. The points are the
            // same display-coordinate ones sent to the analyzer, so CurveRecognizer's thresholds
            // apply in display pixels and its result is mapped back to content coordinates.
            if (_recognizeElementMap[id] != null ||
                !CurveRecognizer.TryRecognizeLine(points, out var line))
            {
                return;
            }

            var linePoints = new List<Point>
            {
                ToContentPoint(line.Start),
                ToContentPoint(line.End)
            };
            var shapeElement = new ShapeElement(ShapeType.Line, linePoints, new BezierInfos(), false)
            {
                IsErasable = true
            };
            InitShapeBaseProperties(shapeElement.Shape);

            void OnShapeElementLoaded(object sender, RoutedEventArgs args)
            {
                shapeElement.Loaded -= OnShapeElementLoaded;
                // Places the element at the top-left corner of the box spanned by the two
                // endpoints.
                shapeElement.Location = new Point(Math.Min(linePoints[0].X, linePoints[1].X),
                    Math.Min(linePoints[0].Y, linePoints[1].Y));
            }

            shapeElement.Loaded += OnShapeElementLoaded;
            InkCanvas.Opacity = 0.5;
            _recognizeElementMap[id] = shapeElement;
            CurrentSlide.Add(shapeElement);
            board.UndoRedoProvider.Insert(
                new AddElementsOperation(CurrentSlide, shapeElement));
        }
    }

    protected override void OnDeviceUp(ModeInputEventArgs e)
    {
        RecordInfo recordInfo = info;

        // LostCapture is called only when the gesture isn't broken and has been recognized;
        // opacity is restored on every up.
        if (!recordInfo.IsBreak)
        {
            if (recordInfo.IsRecognized)
            {
                InkCanvas.LostCapture();
            }
        }

        InkCanvas.Opacity = 1;
        base.OnDeviceUp(e);
    }

    protected override Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        // base.AsInk always runs first. Storing the ink here makes a recognition result that
        // arrives later skip adding a shape.
        var ink = base.AsInk(synchronizer);

        // 识别成功的笔画不再 Ink 化
        if (_recognizeElementMap[synchronizer.StylusDeviceId] != null)
        {
            return null;
        }

        _recognizeElementMap[synchronizer.StylusDeviceId] = ink;
        return ink;
    }

    protected override void OnInputCompleted(ModeInputEventArgs e)
    {
        Break();
        // Clearing Id lets the next device down start a fresh gesture.
        info = default;
        base.OnInputCompleted(e);
    }

    private void Break()
    {
        info.IsBreak = true;

        // Capacity is released only after long strokes of over 300 points; shorter ones keep the
        // buffer for reuse.
        bool shouldTrim = pointList.Count > 300;
        pointList.Clear();

        if (shouldTrim)
        {
            pointList.TrimExcess();
        }
    }

    /// <summary>
    /// Gives recognized shapes the ink's appearance: a transparent fill with the ink's color and
    /// thickness. Subclasses can override this.
    /// </summary>
    protected virtual void InitShapeBaseProperties(ShapeBase shapeBase)
    {
        shapeBase.Fill = Brushes.Transparent;
        shapeBase.Stroke = new SolidColorBrush(InkBoardSettings.InkColor);
        shapeBase.StrokeThickness = InkBoardSettings.InkThickness;
    }
}
