/*
 * A board mode that turns touch manipulation into either moving, scaling and rotating one element
 * or panning and zooming the whole board view. Switching on enables manipulation on the slide's
 * render source and hooks its starting and delta events; switching off unhooks them and restores
 * the earlier local value. The first delta of a session builds a ManipulationInfo, and each delta
 * records per-finger trace points; that first delta also decides once whether a single touched
 * element or the slide is manipulated. Slide zoom starts only after ScaleGestureTester judges the
 * traces a pinch, and the result is then clamped and snapped. When input ends, a delayed
 * DispatcherTask closes the session unless the device moves again; closing pushes an undo entry
 * and raises completion events.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Documents;
using Sytazo.Mathematics;
using Sytazo.Paint.Operations;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint
{
    public class ManipulationGestureMode : Mode, IModeSwitching
    {
        /// <summary>
        /// Per-session state; null means no session is open. It is created on the first delta and
        /// set back to null by CompleteManipulationSession, and IsManipulating is derived from it.
        /// </summary>
        private ManipulationInfo _context;

        /// <summary>
        /// Restarted when input completes, stopped on device move or switch-off, so a session
        /// closes only after input has paused long enough for the task to fire.
        /// </summary>
        private readonly DispatcherTask _completeSessionTask;

        /// <summary>
        /// Local value of IsManipulationEnabled read at switch-on, or null when none was set
        /// locally, so switch-off can restore it or clear it instead of leaving true behind.
        /// </summary>
        private bool? _oldIsManipulationEnabled;

        // 事件	
        public event EventHandler ManipulationCompleted;

        // 构造函数	
        public ManipulationGestureMode()
        {
            IsTouchCursorVisible = false;
            _completeSessionTask = new DispatcherTask(30, OnCompleteManipulationSession);
        }

        // 切换	
        public void OnSwitchingFrom(ModeSwitchingArgs args)
        {
            // Set in both switching directions, so swapping into or out of this gesture mode keeps
            // the other mode's selection.
            args.SuppressSourceModeUnselect = true;
        }

        public void OnSwitchingTo(ModeSwitchingArgs args)
        {
            args.SuppressSourceModeUnselect = true;
        }

        protected override void OnSwitchOn()
        {
            var renderSource = Board.GetRenderSource(CurrentSlide);

            // ReadLocalValue returns UnsetValue when only a styled or default value applies;
            // telling the two cases apart lets switch-off call ClearValue and bring that value
            // back.
            var oldValue = renderSource.ReadLocalValue(UIElement.IsManipulationEnabledProperty);
            _oldIsManipulationEnabled = null;
            if (oldValue != DependencyProperty.UnsetValue)
            {
                _oldIsManipulationEnabled = (bool) oldValue;
            }
            renderSource.IsManipulationEnabled = true;
            renderSource.ManipulationStarting += OnManipulationStarting;
            renderSource.ManipulationDelta += OnManipulationDelta;
        }

        protected override void OnSwitchOff()
        {
            // Stopped first so the delayed completion cannot fire after the mode is off. A
            // still-open session is closed below directly, and that path does not raise
            // ManipulationCompleted.
            _completeSessionTask.Stop();

            var renderSource = Board.GetRenderSource(CurrentSlide);
            renderSource.ManipulationStarting -= OnManipulationStarting;
            renderSource.ManipulationDelta -= OnManipulationDelta;
            if (_oldIsManipulationEnabled != null)
            {
                renderSource.IsManipulationEnabled = _oldIsManipulationEnabled.Value;
            }
            else
            {
                renderSource.ClearValue(UIElement.IsManipulationEnabledProperty);
            }

            if (IsManipulating)
            {
                CompleteManipulationSession();
            }
        }

        // 操作	
        public bool IsManipulating => _context != null;

        public ManipulationGestureSettings Settings => GetBoard().Settings<ManipulationGestureSettings>();

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // While a session is still open, for example after a finger is lifted and put down
            // before the task fires, single touch is always allowed so the gesture carries on; a
            // fresh gesture follows the setting.
            if (IsManipulating)
            {
                e.IsSingleTouchEnabled = true;
            }
            else
            {
                e.IsSingleTouchEnabled = Settings.IsSingleTouchEnabled;
            }
            e.Mode = ManipulationModes.All;

            var args = new ManipulateStartRoutedEventArgs(CurrentSlide, CurrentSlide.SelectedElements());
            args.Slide.RaiseEvent(args);
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // A session marked invalid ignores all further deltas until it completes. With no
            // session, _context?.IsValid is null rather than false, so the code goes on and
            // creates one.
            if (_context?.IsValid == false)
            {
                return;
            }

            var board = GetBoard();
            _context = _context ?? new ManipulationInfo();
            // Points are recorded before the type decision and the pinch test, so both see the
            // current delta's positions.
            _context.RecordPoints(e.Manipulators, board);
            // Runs only on a session's first delta, because DecideManipulationType sets the flag
            // before any early return.
            if (!_context.HasDecidedManipulationType)
            {
                DecideManipulationType(board, e.Manipulators);
            }

            if (_context.IsSingleElmentManipulation)
            {
                ManipulateElement(e, board);
                return;
            }

            ManipulateSlide(e, board);
        }

        protected override void OnInputCompleted(ModeInputEventArgs e)
        {
            if (IsManipulating)
            {
                // Restart rather than completing now: OnDeviceMove stops the task, so lifting and
                // touching again quickly continues the same session.
                _completeSessionTask.Restart();
            }

            // Raised on every input completion with an empty element list, whether or not a
            // session is open.
            var args = new ManipulateEndRoutedEventArgs(CurrentSlide, new Element[0]);
            args.CurrentBehavior = args.PrimaryBehavior;
            args.Slide.RaiseEvent(args);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            _completeSessionTask.Stop();
        }

        private void ManipulateElement(ManipulationDeltaEventArgs e, Board board)
        {
            var info = _context.ManipulationElementInfo;
            var permittedTransforms = info.PermittedTransforms;
            var hasScaling = permittedTransforms.HasFlag(PermittedTransforms.CornerScale) || permittedTransforms.HasFlag(PermittedTransforms.ScaleTransform);
            var hasRotation = permittedTransforms.HasFlag(PermittedTransforms.Rotate) || permittedTransforms.HasFlag(PermittedTransforms.RotateTransform);
            // Rotation latches: once the cumulative rotation passes IsRotationBigEnough, it stays
            // enabled for the rest of the session. Until then the rotation delta is zeroed, so a
            // slight twist during a drag does not rotate the element.
            if (!info.HasRotatingStarted)
            {
                info.HasRotatingStarted = SelectionRotateTransformer.IsRotationBigEnough(e.CumulativeManipulation.Rotation);
            }
            if (!info.HasRotatingStarted)
            {
                hasRotation = false;
            }
            // Translation always passes through. A disabled rotation becomes 0, scale (1,1) and
            // expansion (0,0), which are the neutral values and leave the element unchanged in
            // those respects.
            var delta = new ManipulationDelta(
                e.DeltaManipulation.Translation,
                hasRotation
                    ? e.DeltaManipulation.Rotation
                    : 0, 
                hasScaling
                     ? e.DeltaManipulation.Scale
                     : new Vector(1, 1),
                hasScaling
                    ? e.DeltaManipulation.Expansion
                    : new Vector(0, 0));
            var element = info.Element;
            Transform(board, element, delta, e.ManipulationOrigin);
        }

        private void ManipulateSlide(ManipulationDeltaEventArgs e, Board board)
        {
            // For a uniform scale (s,s) the vector length is s·√2, so dividing gives s; for
            // example (1.1,1.1) yields 1.1. The velocities below are reduced the same way.
            var scale = e.DeltaManipulation.Scale.Length / Math.Sqrt(2);
            if (Settings.IsScalingEnabled && !_context.HasScalingStarted)
            {
                var isScaleGesture = ScaleGestureTester.IsScaleGesture(_context.TracePoints,
                    e.Manipulators.Count(),
                    e.Velocities.ExpansionVelocity.Length / Math.Sqrt(2),
                    e.Velocities.LinearVelocity.Length / Math.Sqrt(2));
                if (isScaleGesture)
                {
                    _context.HasScalingStarted = true;
                    // Only on the delta where the pinch is first detected, the factor is applied
                    // squared, for example 1.05 becomes 1.1025.
                    scale *= scale;
                }
            }

            // Until a pinch is detected, or whenever scaling is disabled, the factor is 1, so the
            // gesture only pans.
            if (!_context.HasScalingStarted)
            {
                scale =  1;
            }
            // Applied even at factor 1, so a view already outside the min–max range, or near a
            // pivot, is pulled onto the limit or pivot.
            scale = ScaleAligning(board, scale, Settings.MinScaleRatio, Settings.MaxScaleRatio, Settings.AutoScaleAliagningThreshold, Settings.AutoScaleAliagningPivots);

            var args = new ManipulatingRoutedEventArgs(board.CurrentSlide, new Element[0]){ RoutedEvent = Transformer.TransformDeltaEvent };
            args.CurrentBehavior = args.PrimaryBehavior;

            // Captured before Transform, so the event can report the offset difference and the
            // scale ratio this delta produced.
            var oldOffset = board.ContentOffset;
            var oldScale = board.ContentScale;
            Transform(board, scale, e.ManipulationOrigin, e.DeltaManipulation.Translation);
            args.BoardDeltaOffset = board.ContentOffset - oldOffset;
            args.BoardDeltaScale = board.ContentScale / oldScale;
            args.Slide.RaiseEvent(args);
        }

        private void DecideManipulationType(Board board, IEnumerable<IManipulator> manipulators)
        {
            _context.HasDecidedManipulationType = true;
            if (Settings.ElementBehaviorOnManipulation != ElementBehaviorOnManipulation.SlideManipulation)
            {
                // Each finger is hit-tested on the slide, and Distinct counts two fingers on the
                // same element once. Element handling applies only when exactly one element is
                // touched; zero or several fall through to slide manipulation.
                var touchElements = manipulators.Select(x => x.GetPosition(board.CurrentSlide))
                    .Select(p => ElementHitTester.HitElement(board.CurrentSlide, p, 0))
                    .Where(x => x != null)
                    .Distinct()
                    .ToArray();
                if (touchElements.Length == 1)
                {
                    if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.ElementManipulation)
                    {
                        var element = touchElements.Single();
                        _context.ManipulationElementInfo = new SingleElementManipulationInfo()
                        {
                            Element = element,
                            PermittedTransforms = element.GetPermittedTransform(),
                            OriginalRotation = element.Rotation
                        };
                        // Begins the element's undo record; CompleteManipulationSession ends it
                        // with EndOperation.
                        if (Settings.IsUndoRedoEnabled)
                        {
                            element.StartOperation();
                        }                        
                        return;
                    }
                    // With the None behaviour, touching one element invalidates the session:
                    // deltas are ignored and no undo entry is pushed.
                    if (Settings.ElementBehaviorOnManipulation == ElementBehaviorOnManipulation.None)
                    {
                        _context.IsValid = false;
                        return;
                    }
                }
            }
            // Baseline for the slide undo entry. It is set only on the slide path, that is for the
            // SlideManipulation setting, for zero or several touched elements, or for any other
            // setting value.
            _context.OldOffset = board.ContentOffset;
            _context.OldScale = board.ContentScale;
        }

        /// <summary>
        /// Rebuilds the current view (ContentScale, then ContentOffset), appends a scale about the
        /// manipulation center and the translation, and takes the new offset from where the origin
        /// lands. Example: scale 1, offset (0,0), factor 2 about (100,100), translation (10,0): the
        /// origin goes to (-100,-100), then to (-90,-100), so the offset becomes (-90,-100) and the
        /// scale 2.
        /// </summary>
        private static void Transform(Board board, double scale, Point center, Vector offset)
        {
            Matrix matrix = new Matrix();
            matrix.Scale(board.ContentScale, board.ContentScale);
            matrix.Translate(board.ContentOffset.X, board.ContentOffset.Y);
            matrix.ScaleAt(scale, scale, center.X, center.Y); 
            matrix.Translate(offset.X, offset.Y);

            var toplLeft = new Rect(new Point(), new Size(1,1));
            toplLeft.Transform(matrix);
            var diff = toplLeft.TopLeft - new Point();
            board.ContentOffset = diff;
            board.ContentScale *= scale;
        }

        private double ScaleAligning(
            Board board,
            double scale,
            double scaleMin,
            double scaleMax,
            double autoScaleAliagningThreshold,
            double[] autoScaleAliagningPivots)
        {
            // Works on the absolute target scale: it clamps to [scaleMin, scaleMax], and only when
            // not clamped snaps to the first pivot that Nearly.Equals accepts with the threshold.
            // It returns the factor relative to the current scale, so with ContentScale 0.98,
            // factor 1 and an accepted pivot of 1.0 it returns 1/0.98 ≈ 1.0204.
            var expectedScale = board.ContentScale * scale;
            if (expectedScale < scaleMin)
            {
                expectedScale = scaleMin;
            }
            else if (expectedScale > scaleMax)
            {
                expectedScale = scaleMax;
            }
            else
            {
                foreach (var pivot in autoScaleAliagningPivots)
                {
                    if (Nearly.Equals(expectedScale, pivot, autoScaleAliagningThreshold))
                    {
                        expectedScale = pivot;
                        break;
                    }
                }
            }
            scale = expectedScale / board.ContentScale;
            return scale;
        }

        /// <summary>
        /// Scales by targetScale about center, then translates by offset. Unlike Transform, it does
        /// not start from the board's current scale and offset.
        /// </summary>
        public static Matrix GetTransformMatrix(
            Board board,
            double targetScale,
            Point center,
            Vector offset,
            double scaleMin,
            double scaleMax)
        {
            var scale = targetScale;
            Matrix matrix = new Matrix();
            matrix.ScaleAt(scale, scale, center.X, center.Y);
            matrix.Translate(offset.X, offset.Y);

            return matrix;
        }

        /// <summary>
        /// Measures the slide-space length of a unit step along the board's x axis and scales the
        /// translation by it; rotation, scale and expansion pass through unchanged. If board points
        /// map to slide points at half the distance, a 10-unit drag becomes 5 slide units. The
        /// center is mapped into slide coordinates.
        /// </summary>
        private static void ConvertToSlideCoordinate(Board board, ref ManipulationDelta delta, ref Point center)
        {
            var zero = new Point(0, 0);
            var zeroOne = new Point(1, 0);
            var oneAxis = board.TranslatePoint(zero, board.CurrentSlide) - board.TranslatePoint(zeroOne, board.CurrentSlide);
            var scale = oneAxis.Length;

            center = board.TranslatePoint(center, board.CurrentSlide);
            delta = new ManipulationDelta(delta.Translation * scale, delta.Rotation, delta.Scale, delta.Expansion);
        }

        private static void Transform(Board board, Element element, ManipulationDelta delta, Point manipulationCenter)
        {
            // Transformer.Transform adjusts the bounds and rotation copies in place, and they are
            // then written back to the element.
            ConvertToSlideCoordinate(board, ref delta, ref manipulationCenter);

            var bounds = element.Bounds;
            var rotation = element.Rotation;
            Transformer.Transform(ref bounds, ref rotation, delta, manipulationCenter);
            element.Bounds = bounds;
            element.Rotation = rotation;
        }

        private void OnCompleteManipulationSession()
        {
            // The session is finished first (undo entry, routed event, context reset), and only
            // then is the CLR event raised.
            CompleteManipulationSession();
            RaiseManipulationCompleted();
        }

        private void RaiseManipulationCompleted()
        {
            ManipulationCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void CompleteManipulationSession()
        {
            // Without a board it returns before resetting _context, so the session stays open.
            var board = GetBoard();
            if (board == null)
            {
                return;
            }

            // 推入撤销	
            if (Settings.IsUndoRedoEnabled && _context.IsValid)
            {
                if (_context.IsSingleElmentManipulation)
                {
                    _context.ManipulationElementInfo.Element.EndOperation();
                }
                else
                {
                    IOperation operation = new ManipulationGestureOperation(board, _context.OldScale, _context.OldOffset, board.ContentScale, board.ContentOffset);
                    board.UndoRedoProvider.Insert(operation);
                }                
            }

            // Raised on the board for every session that reaches this point, including invalid
            // ones.
            board.RaiseEvent(new RoutedEventArgs(ManipulationGestureCompletedEvent));
            
            // 重置上下文	
            _context = null;
        }

        // 触发手势完成	
        public static readonly RoutedEvent ManipulationGestureCompletedEvent = EventManager.RegisterRoutedEvent(
            "ManipulationGestureCompleted",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(ManipulationGestureMode));

        /// <summary>
        /// These Add and Remove helpers let the routed event be subscribed in attached-event style;
        /// the `as` cast makes them do nothing for targets that are not a UIElement.
        /// </summary>
        public static void AddManipulationGestureCompletedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(ManipulationGestureCompletedEvent, handler);
        }

        public static void RemoveManipulationGestureCompletedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(ManipulationGestureCompletedEvent, handler);
        }
    }

    /// <summary>
    /// State for one gesture session: the type decision, the pinch latch, finger traces, the chosen
    /// element and the slide baseline.
    /// </summary>
    internal class ManipulationInfo
    {
        public bool HasDecidedManipulationType { get; set; }

        public bool HasScalingStarted { get; set; }

        /// <summary>
        /// Keyed by manipulator id; each delta appends a timestamped position in board coordinates.
        /// Entries are never trimmed here; GetRecentTracePoints filters by age when testing.
        /// </summary>
        public Dictionary<int, List<TouchPoint>> TracePoints { get; } = new Dictionary<int, List<TouchPoint>>();

        public void RecordPoints(IEnumerable<IManipulator> manipulators, Board board)
        {
            foreach (var manipulator in manipulators)
            {
                if (!TracePoints.ContainsKey(manipulator.Id))
                {
                    TracePoints.Add(manipulator.Id, new List<TouchPoint>());
                }
                TracePoints[manipulator.Id].Add(new TouchPoint(DateTime.Now, manipulator.GetPosition(board)));
            }
        }

        public SingleElementManipulationInfo ManipulationElementInfo { get; set; }

        /// <summary>
        /// Set only when DecideManipulationType chose element handling, so it selects the element
        /// path for the whole session.
        /// </summary>
        public bool IsSingleElmentManipulation => ManipulationElementInfo != null;

        public double OldScale { get; set; }

        public Vector OldOffset { get; set; }

        /// <summary>
        /// Starts true; set to false only for the None behaviour on a single touched element.
        /// </summary>
        public bool IsValid { get; set; } = true;
    }

    /// <summary>
    /// The element chosen at decision time, its permitted transforms read once, and the rotation
    /// latch.
    /// </summary>
    internal class SingleElementManipulationInfo
    {
        public Element Element { get; set; }

        public PermittedTransforms PermittedTransforms { get; set; }

        public double OriginalRotation { get; set; }

        public bool HasRotatingStarted { get; set; }
    }

    /// <summary>
    /// Undo entry for a slide gesture: it holds the view scale and offset before and after, and
    /// Undo and Redo assign them directly.
    /// </summary>
    internal class ManipulationGestureOperation : IOperation
    {
        private readonly Board _board;
        private readonly double _oldScale;
        private readonly Vector _oldOffset;
        private readonly double _newScale;
        private readonly Vector _newOffset;

        public ManipulationGestureOperation(Board board, double oldScale, Vector oldOffset, double newScale, Vector newOffset)
        {
            _board = board;
            _oldScale = oldScale;
            _oldOffset = oldOffset;
            _newScale = newScale;
            _newOffset = newOffset;
        }

        public void Undo()
        {
            _board.ContentScale = _oldScale;
            _board.ContentOffset = _oldOffset;
        }

        public void Redo()
        {
            _board.ContentScale = _newScale;
            _board.ContentOffset = _newOffset;
        }
    }

    internal static class ScaleGestureTester
    {
        /// <summary>
        /// One finger never counts. Two fingers need pinch-shaped traces and a translation velocity
        /// under 0.5. More than two need a translation velocity under 0.1, a scale velocity over
        /// 0.1 and above the translation velocity, and pinch traces. Example: two fingers at
        /// translation velocity 0.3 pass if the traces do.
        /// </summary>
        public static bool IsScaleGesture(Dictionary<int, List<TouchPoint>> tracePoints, int manipulatorCount, double scaleVelocity, double translateVelocity)
        {
            if (manipulatorCount == 2 && IsScalingGestureInternal(tracePoints))
            {
                if (translateVelocity < 0.5)
                {
                    return true;
                }
            }
            if (manipulatorCount > 2)
            {
                if (translateVelocity < 0.1 && scaleVelocity > 0.1 && scaleVelocity > translateVelocity && IsScalingGestureInternal(tracePoints))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses only recent points. Exactly two recent traces need 4 points each and an angle of at
        /// least 90°; any other count needs 6 points and 145°. One passing pair is enough, and
        /// fewer than two traces produce no pairs, so the result is false.
        /// </summary>
        private static bool IsScalingGestureInternal(Dictionary<int, List<TouchPoint>> tracePoints)
        {
            var recentTracePoints = GetRecentTracePoints(tracePoints);
            var pairs = GetEachPair(recentTracePoints.Values.ToArray());
            int angle = 90;
            int minPointCount = 4;
            if (recentTracePoints.Count != 2)
            {
                angle = 145;
                minPointCount = 6;
            }
            var scaleCount = pairs.Count(x => IsTwoPointsScalingGesture(x.Item1, x.Item2, minPointCount, angle));
            return scaleCount > 0;
        }

        /// <summary>
        /// Keeps only points whose Timestamp.IsWithin(500) holds and drops fingers left with none.
        /// </summary>
        private static Dictionary<int, List<TouchPoint>> GetRecentTracePoints(Dictionary<int, List<TouchPoint>> tracePoints)
        {
            Dictionary<int, List<TouchPoint>> newTracePoints = new Dictionary<int, List<TouchPoint>>();
            foreach (var pair in tracePoints)
            {
                var points = pair.Value.Where(x => x.Timestamp.IsWithin(500)).ToList();
                if (points.Any())
                {
                    newTracePoints.Add(pair.Key, points);
                }
            }
            return newTracePoints;
        }

        /// <summary>
        /// Every unordered pair once, n(n-1)/2 in all; for example 3 traces give 3 pairs.
        /// </summary>
        private static IEnumerable<Tuple<List<TouchPoint>, List<TouchPoint>>> GetEachPair(List<TouchPoint>[] source)
        {
            var pairs = new List<Tuple<List<TouchPoint>, List<TouchPoint>>>();
            for (int i = 0; i < source.Length - 1; i++)
            {
                for (int j = i + 1; j < source.Length; j++)
                {
                    pairs.Add(new Tuple<List<TouchPoint>, List<TouchPoint>>(source[i], source[j]));
                }
            }
            return pairs;
        }

        /// <summary>
        /// At least one trace must be straight, both must have minPointCount points, and the
        /// overall directions must be at least `angle` apart; fingers moving in opposite directions
        /// give 180°. AngleBetween is signed, hence Math.Abs.
        /// </summary>
        private static bool IsTwoPointsScalingGesture(List<TouchPoint> trace1, List<TouchPoint> trace2, int minPointCount, double angle)
        {
            if (!(IsLinearTrace(trace1) || IsLinearTrace(trace2)))
            {
                return false;
            }
            if (trace1.Count < minPointCount || trace2.Count < minPointCount)
            {
                return false;
            }

            var vec1 = GetDirectionVector(trace1);
            var vec2 = GetDirectionVector(trace2);
            if (Math.Abs(Vector.AngleBetween(vec1, vec2)) < angle)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every consecutive step must lie within 30° of the trace's overall direction. A one-point
        /// trace has no steps and counts as linear.
        /// </summary>
        private static bool IsLinearTrace(List<TouchPoint> trace)
        {
            var vec = GetDirectionVector(trace);
            for (int i = 0; i < trace.Count - 1; i++)
            {
                var nextVec = trace[i + 1].Position - trace[i].Position;
                if (Math.Abs(Vector.AngleBetween(vec, nextVec)) > 30)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Last position minus first; a one-point trace gives a zero vector.
        /// </summary>
        private static Vector GetDirectionVector(List<TouchPoint> trace)
        {
            return trace.Last().Position - trace.First().Position;
        }
    }

    internal class TouchPoint
    {
        public TouchPoint(DateTime timestamp, Point position)
        {
            Timestamp = timestamp;
            Position = position;
        }

        public DateTime Timestamp { get; set; }

        public Point Position { get; set; }
    }
}
