/*
 * Routes multitouch manipulation events from a board to the gestures allowed in the board's
 * current mode. At manipulation start the active gestures are asked to recognize the touches. Once
 * the touches move past a small threshold, the first gesture that recognizes is triggered and
 * started. Each triggered gesture then gets every delta and is finished when the manipulation
 * ends. A started manipulation with no later delta, or one that never started, is delivered as a
 * tap to tap-aware gestures. While a manipulation runs, a marker image follows each finger on the
 * board's adorner layer.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using Sytazo.Windows;
using Sytazo.Windows.Controls;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Sytazo.Paint.Gestures
{
    internal class GestureController : MultitouchEventsHandler
    {
        private Board _board;

        private readonly List<Gesture> _gestures;
        /// <summary>
        /// Snapshot of the registered gestures whose AllowedModes contain the exact type of the
        /// board's mode, in ascending Frequency order; UpdateActiveGestures rebuilds it.
        /// </summary>
        private IEnumerable<Gesture> _activeGestures;

        /// <summary>
        /// Side length of the touch marker image, also used to centre the marker on the touch
        /// point.
        /// </summary>
        private const double TouchPointWidth = 48;

        /// <summary>
        /// Minimum travel from the first touch point before any gesture can be triggered.
        /// </summary>
        private const double MoveDistance = 5;

        /// <summary>
        /// True while the manipulation still counts as a tap. Start and finish reset it, and the
        /// first delta of a started manipulation clears it.
        /// </summary>
        private bool _isManipulationIdentity;
        /// <summary>
        /// Makes the preview pass run once per manipulation, on its first delta.
        /// </summary>
        private bool _isGestureRecognizingStarted;
        public bool IsMultitouchEventStarted { get; set; }

        public GestureController()
        {
            _gestures = new List<Gesture>();
        }

        public void AttachTo(Board board)
        {
            // A controller serves one board; a second AttachTo throws.
            Ensure.That(_board == null).OtherwiseThrow(new InvalidOperationException("此 GestureController 已经附着在一个 Board 实例上，不可重复附着。"));

            _board = board;
            _gestures.ForEach(gesture => gesture.InnerBoard = board);
            _board.ModeChanged += (sender, args) => UpdateActiveGestures();
            UpdateActiveGestures();

            // Touch events are hooked only once the board raises Loaded.
            board.Loaded += (o, args) => RegisterMultitouchEvents(_board.EventSource);
        }

        /// <summary>
        /// Latest event args of the manipulation in progress, null between manipulations; a mode
        /// change uses them to finish the running manipulation.
        /// </summary>
        private MultitouchEventArgs _lastMultitouchEventArgs;

        private void UpdateActiveGestures()
        {
            // A mode change during a manipulation finishes the current gestures first, so the old
            // set still gets OnGestureFinished before it is replaced.
            if (_lastMultitouchEventArgs != null)
            {
               MultitouchManipulationFinishHandler(null, _lastMultitouchEventArgs); 
            }

            _activeGestures = _gestures.Where(gesture => gesture.AllowedModes != null && gesture.AllowedModes.Contains(_board.Mode.GetType()));
            // ToArray fixes the list. Register rebuilds it after attaching, but Unregister only
            // changes _gestures, so a removed gesture stays active until the next rebuild.
            _activeGestures = _activeGestures.OrderBy(gesture => gesture.Frequency).ToArray();
        }

        public void Register(Gesture gesture)
        {
            // InnerBoard is set by AttachTo if Register is called before it. A gesture registered
            // after attaching becomes active immediately.
            gesture.InnerBoard = _board;
            _gestures.Add(gesture);
            // Sort uses Gesture.CompareTo, which keeps the registry in descending Frequency.
            _gestures.Sort();
            if (_board != null)
            {
                UpdateActiveGestures();
            }
        }

        public void Unregister(Gesture gesture)
        {
            _gestures.Remove(gesture);
        }

        protected override void TouchCapturedHandler(object sender, DeviceEventArgs e)
        {

        }

        protected override void TouchMovedHandler(object sender, DeviceEventArgs e)
        {

        }

        protected override void TouchRealeasedHandler(object sender, DeviceEventArgs e)
        {
            if (!_activeGestures.Any())
            {
                return;
            }
            RemoveTouchPoint(e.DeviceId);
        }

        protected override void AllDevicesReleasedHandler(object sender, DeviceEventArgs e)
        {
            if (!_activeGestures.Any())
            {
                return;
            }
            ClearAllTouchPoint();
        }

        protected override void MultitouchManipulationStartedHandler(object sender, MultitouchEventArgs e)
        {
            _isManipulationIdentity = true;
            IsMultitouchEventStarted = false;
            _lastMultitouchEventArgs = e;

            if (!_activeGestures.Any())
            {
                return;
            }

            // All stops at the first gesture that recognizes, so later gestures are not asked
            // here. If none recognizes, no markers appear and deltas attempt no triggering.
            if (_activeGestures.All(x => !x.OnGestureRecognizing(e)))
            {
                return;
            }

            // With fewer than three touches and a selection present, the controller starts
            // nothing. For example, a one- or two-finger drag over selected elements starts
            // nothing, while three or more fingers still start.
            if (e.MultiTouchCount < 3 && _board.CurrentSlide.GetSelectedElements().Any())
            {
                return;
            }

            IsMultitouchEventStarted = true;
            TranslateTouchPoint(e);
        }

        protected override void MultitouchManipulationDeltaHandler(object sender, MultitouchEventArgs e)
        {
            _lastMultitouchEventArgs = e;
            if (!_activeGestures.Any())
            {
                return;
            }

            if (!_isGestureRecognizingStarted)
            {
                _activeGestures.ForEach(x => x.OnPreviewGestureRecognizing(e));
                _isGestureRecognizingStarted = true;
            }

            if (IsMultitouchEventStarted)
            {
                _isManipulationIdentity = false;
                TranslateTouchPoint(e);

                // Only one gesture is triggered per manipulation: after the threshold, gestures
                // are tried in ascending Frequency order and the first to recognize wins.
                var isGestureTriggered = _activeGestures.Any(gesture => gesture.IsGestureTriggered);
                if (!isGestureTriggered && e.IsMoveDistanceFromFirstPoint(MoveDistance))
                {
                    // 在获得真正的 Move 后再判断是否能识别替换手势。
                    foreach (var gesture in _activeGestures)
                    {
                        if (gesture.OnGestureRecognizing(e))
                        {
                            gesture.IsGestureTriggered = true;
                            gesture.OnGestureStarted(e);
                            break;
                        }
                    }
                }
            }

            foreach (var gesture in _activeGestures.Where(gesture => gesture.IsGestureTriggered))
            {
                gesture.OnGestureDelta(e);
            }
        }

        protected override void MultitouchManipulationFinishHandler(object sender, MultitouchEventArgs e)
        {
            // Cleared first, which marks that no manipulation is in progress for
            // UpdateActiveGestures.
            _lastMultitouchEventArgs = null;
            if (!_activeGestures.Any())
            {
                return;
            }
            ClearAllTouchPoint();

            foreach (var gesture in _activeGestures.Where(gesture => gesture.IsGestureTriggered))
            {
                gesture.OnGestureFinished(e);
                gesture.IsGestureTriggered = false;
            }

            // Still true when no delta ran after start, or when start never began the
            // manipulation; in either case every active ITapGesture gets OnTap.
            if (_isManipulationIdentity)
            {
                foreach (ITapGesture tapGesture in _activeGestures.OfType<ITapGesture>())
                {
                    tapGesture.OnTap(e);
                }
            }
            IsMultitouchEventStarted = false;
            _isManipulationIdentity = true;
            _isGestureRecognizingStarted = false;
        }

        /// <summary>
        /// This dictionary belongs to each controller instance, matching the markers added to its
        /// board's own layer.
        /// </summary>
        private readonly Dictionary<int, ContentAdorner> TouchPointAdornerList = new Dictionary<int, ContentAdorner>();

        /// <summary>
        /// Builds one marker per current device, keyed by device id. The board needs an adorner
        /// layer, because GetAdornerLayer returns null when none is found.
        /// </summary>
        protected void InitTouchPoint(MultitouchEventArgs devices)
        {
            ClearAllTouchPoint();
            var layer = AdornerLayer.GetAdornerLayer(_board);
            foreach (var device in devices.DeviceEventArgCollection)
            {
                Image image = CreateTouchPointImage();
                ContentAdorner adorner = new ContentAdorner(_board)
                {
                    Content = image,
                };
                layer.Add(adorner);

                TouchPointAdornerList.Add(device.DeviceId, adorner);
            }
        }

        protected void TranslateTouchPoint(MultitouchEventArgs devices)
        {
            // A change in finger count rebuilds every marker rather than adding or removing single
            // ones.
            if (devices.DeviceEventArgCollection.Count != TouchPointAdornerList.Count)
            {
                InitTouchPoint(devices);
            }
            foreach (var device in devices.DeviceEventArgCollection)
            {
                if (TouchPointAdornerList.ContainsKey(device.DeviceId))
                {
                    var adorner = TouchPointAdornerList[device.DeviceId];
                    // The offset of half the marker size centres the image on the touch; a touch
                    // at (100,80) gives a translation of (76,56).
                    SlideVector offset = device.Position - new SlidePoint(TouchPointWidth / 2, TouchPointWidth / 2);
                    var transform = new System.Windows.Media.TranslateTransform(offset.X, offset.Y);
                    Image image = adorner.Content as Image;
                    if (image != null)
                    {
                        image.RenderTransform = transform;
                    }
                }
            }
        }

        protected void RemoveTouchPoint(int id)
        {
            if (TouchPointAdornerList.ContainsKey(id))
            {
                var controlAdorner = TouchPointAdornerList[id];
                var layer = AdornerLayer.GetAdornerLayer(_board);
                layer.Remove(controlAdorner);

                TouchPointAdornerList.Remove(id);
            }
        }

        protected void ClearAllTouchPoint()
        {
            var layer = AdornerLayer.GetAdornerLayer(_board);
            TouchPointAdornerList.Values.ForEach(layer.Remove);
            TouchPointAdornerList.Clear();
        }

        private static Image CreateTouchPointImage()
        {
            // The marker is not hit-test visible, so it takes no touches meant for the board. The
            // image is loaded from a resource in this assembly.
            return new Image
            {
                Width = TouchPointWidth,
                Height = TouchPointWidth,
                Stretch = System.Windows.Media.Stretch.Uniform,
                IsHitTestVisible = false,
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Sytazo.Paint.Core;component/Gestures/Resources/TouchPoint.png", UriKind.Absolute)),
            };
        }
    }
}
