/*
 * Routes the board's mouse and stylus input to the current Mode. It keeps that mode switched on
 * only while it is current, once the board has loaded, and outside slide changes. Handlers are
 * added to the board's event source on every Loaded and removed on Unloaded. SwitchOn and
 * SwitchOff do nothing until the first Loaded, which also switches on the initial mode. Each input
 * becomes a device event that carries a slide-space point, and a stylus drag past a set distance
 * marks IsModeEventStarted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sytazo.Paint
{
    internal class ModeController
    {
        private readonly Board _board;
        private Mode _currentMode;
        private readonly BoardState _boardState;

        /// <summary>
        /// Holds the starting point of a stylus that goes down while no other is recorded, keyed by
        /// stylus device id. It has at most one entry.
        /// </summary>
        private readonly Dictionary<int, Point> firstPointDictionary = new Dictionary<int, Point>();

        /// <summary>
        /// How far the recorded stylus must travel from its start, measured in the source element's
        /// coordinates, before IsModeEventStarted is set.
        /// </summary>
        private const double MinMoveDistance = 20d;

        public ModeController(Board board)
        {

            _board = board;
            // The board has not loaded yet, so the mode is only stored here. The first Loaded
            // handler switches it on.
            CurrentMode = NoneMode.Instance;

            //press all mouseEvent handler interface element into list.
            var eventHandlers = new List<Tuple<RoutedEvent, Delegate>>
                  {
                      new Tuple<RoutedEvent, Delegate>(
                          UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseDown)),
                      new Tuple<RoutedEvent, Delegate>(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove)),
                      new Tuple<RoutedEvent, Delegate>(
                          UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseUp)),
                      new Tuple<RoutedEvent, Delegate>(UIElement.StylusDownEvent, new StylusDownEventHandler(OnStylusDown)),
                      new Tuple<RoutedEvent, Delegate>(UIElement.StylusMoveEvent, new StylusEventHandler(OnStylusMove)),
                      new Tuple<RoutedEvent, Delegate>(UIElement.StylusUpEvent, new StylusEventHandler(OnStylusUp))
                  };

            //execute these method when board unLoaded or Loaded
            board.Loaded += (sender, args) =>
                {
                    foreach (var handler in eventHandlers)
                    {
                        board.EventSource.AddHandler(handler.Item1, handler.Item2);
                    }
                    // Only the first load switches the mode on. Later reloads re-add the handlers
                    // but leave the mode state alone.
                    if (!_initialized)
                    {
                        CurrentMode.SwitchOn();
                    }
                    _initialized = true;
                };
            board.Unloaded += (sender, args) =>
                {
                    foreach (var handler in eventHandlers)
                    {
                        board.EventSource.RemoveHandler(handler.Item1, handler.Item2);
                    }
                };

            _boardState = board.State;
            board.CurrentSlideChanging += (sender, args) =>
                {
                    // The mode gets the change notice first and is then switched off while the old
                    // slide is still current. After the change, it is notified and switched on
                    // against the new slide.
                    CurrentMode.RaiseSlideChanging(args.OldValue, args.NewValue);
                    SwitchOff();
                };
            board.CurrentSlideChanged += (sender, args) =>
                {
                    CurrentMode.RaiseSlideChanged(args.OldValue, args.NewValue);
                    SwitchOn();
                };
        }

        private bool _initialized;
    
        public void SwitchOn()
        {
            if (_initialized)
            {
                CurrentMode.SwitchOn();
            }
        }

        public void SwitchOff()
        {
            if (_initialized)
            {
                CurrentMode.SwitchOff();
            }
        }

        public Mode CurrentMode
        {
            get
            {
                return _currentMode;
            }
            set
            {
                // Assigning the same instance does nothing, so the mode is not switched off and on
                // again.
                if (_currentMode != null && ReferenceEquals(_currentMode, value))
                {
                    return;
                }

                if (_currentMode != null)
                {
                    SwitchOff();
                }

                _currentMode = value;
                SwitchOn();
            }
        }

        public bool IsModeEventStarted { get; set; }

        //the next three methods devide the mousedeviceEventArgs and stylusdeviceEventArgs into discrete eventHandlers.
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice and are skipped. This
            // way each pen or touch contact reaches the mode once, through the stylus handlers.
            if (e.StylusDevice != null || !CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceDown(GetMouseDeviceEventArgs(e));
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null || !CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceMove(GetMouseDeviceEventArgs(e));
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null || !CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceUp(GetMouseDeviceEventArgs(e));
        }

        private void OnStylusDown(object sender, StylusDownEventArgs e)
        {
            if (!CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceDown(GetTouchDeviceEventArgs(e));

            // Only a contact made while none is recorded is tracked. Fingers added during a
            // gesture are not.
            if (firstPointDictionary.Count == 0)
            {
                firstPointDictionary.Add(e.StylusDevice.Id, e.GetPosition((IInputElement)e.Source));
            }
        }

        private void OnStylusMove(object sender, StylusEventArgs e)
        {
            if (!CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceMove(GetTouchDeviceEventArgs(e));

            // Detection runs only when the board allows mode events, none has started yet, and the
            // stylus is the recorded one.
            if (!_board.IsModeEventEnable || IsModeEventStarted)
            {
                return;
            }

            if (firstPointDictionary.Count == 0)
            {
                return;
            }
            if (!firstPointDictionary.ContainsKey(e.StylusDevice.Id))
            {
                return;
            }

            var subtract = e.GetPosition((IInputElement)e.Source) - firstPointDictionary[e.StylusDevice.Id];

            // Example: a start at (0, 0) and a point at (12, 16) give a length of 20, which is not
            // over the limit. A point at (15, 20) gives 25 and starts the mode event.
            if (subtract.Length <= MinMoveDistance)
            {
                return;
            }

            IsModeEventStarted = true;
        }

        private void OnStylusUp(object sender, StylusEventArgs e)
        {
            if (!CurrentMode.IsEnable)
            {
                return;
            }
            CurrentMode.DeviceUp(GetTouchDeviceEventArgs(e));

            // Only lifting the recorded stylus resets IsModeEventStarted and clears the start
            // point.
            if (!firstPointDictionary.ContainsKey(e.StylusDevice.Id))
            {
                return;
            }

            IsModeEventStarted = false;

            if (firstPointDictionary.ContainsKey(e.StylusDevice.Id))
            {
                firstPointDictionary.Clear();
            }
        }

        //make MouseEventArgs or TouchEventArgs into DeviceEventArgs with a suitable "EventSource" which
        //is a inputElement like "slide","textElement",etc.
        private DeviceEventArgs GetMouseDeviceEventArgs(MouseEventArgs e)
        {
            // Mouse input gets int.MinValue as its device id, while stylus input uses its
            // StylusDevice.Id.
            return new MouseDeviceEventArgs(GetSlidePointByInputElement((IInputElement)e.Source, e.GetPosition((IInputElement)e.Source)), e, int.MinValue);
        }

        private DeviceEventArgs GetTouchDeviceEventArgs(StylusEventArgs e)
        {
            return new TouchDeviceEventArgs(GetSlidePointByInputElement((IInputElement)e.Source, e.GetPosition((IInputElement)e.Source)), e, e.StylusDevice.Id);
        }

        private SlidePoint GetSlidePointByInputElement(IInputElement source, Point sourcePoint)
        {
            // A point relative to a ContentPresenter source is only cast, as if it were already in
            // slide coordinates. A point from any other source is converted through the board
            // state.
            if (source is ContentPresenter)
            {
                return (SlidePoint)sourcePoint;
            }
            return sourcePoint.ToSlidePoint(_boardState);
        }
    }
}
