/*
 * Adds multi-device tracking to Mode. The ids of pressed devices are kept in press order; the
 * slide canvas captures mouse and stylus on a press when nothing holds capture, and releases both
 * when the last device lifts. Alignment lines are computed on each press, and while AutoAlignment
 * is on, device positions are snapped to them before the hooks run. With
 * ProcessSingleTouchPointOnly set, only the first device in the list reaches the hooks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint {
    public abstract class Mode2 : Mode {
        protected List<int> DownDeviceIDList
        {
            get
            {
                return _downDeviceIDList;
            }
        }

        internal override void DeviceDown(DeviceEventArgs e) {

            // A repeated down for a device already pressed is ignored, so each id appears in the
            // list only once.
            if(DownDeviceIDList.Contains(e.DeviceId)) return;

            if(Mouse.Captured == null && Stylus.Captured == null) {
                CurrentSlide.Canvas.CaptureMouse();
                CurrentSlide.Canvas.CaptureStylus();

            }
            if(!DownDeviceIDList.Contains(e.DeviceId)) {
                DownDeviceIDList.Add(e.DeviceId);
            }

            _currentAlignments = AlignmentGenerator.GetAlignments(CurrentSlide, CurrentSlide.Elements);
            CurrentSlide.Unselect();

            // IsFirstPoint is checked after the id has been added, so the first device pressed
            // passes.
            if (!ProcessSingleTouchPointOnly || IsFirstPoint(e.DeviceId)) {
                OnDeviceDown(AlignDeviceEventArgs(e));
            }
        }

        internal override void DeviceMove(DeviceEventArgs e) {
            if(!DownDeviceIDList.Contains(e.DeviceId) && !ProcessMouseMoveInAir) return;
            // Moves while no device is down get through only when ProcessMouseMoveInAir is set; in
            // single-touch mode such moves are allowed because the list is empty.
            if(!ProcessSingleTouchPointOnly || IsFirstPoint(e.DeviceId) || (ProcessMouseMoveInAir && !DownDeviceIDList.Any())) {
                OnDeviceMove(AlignDeviceEventArgs(e));
            }
        }

        protected bool ProcessMouseMoveInAir { get; set; }

        internal override void DeviceUp(DeviceEventArgs e) {
            if(!DownDeviceIDList.Contains(e.DeviceId)) return;
            // This is evaluated before the id is removed, because removal makes the next device
            // first. Example: devices 3 and then 5 go down; the up of 3 is processed, and after it
            // 5 becomes first.
            bool processUp = !ProcessSingleTouchPointOnly || IsFirstPoint(e.DeviceId); 

            DownDeviceIDList.Remove(e.DeviceId);

            // The alignments are cleared when the last device lifts, so later in-air moves are not
            // snapped.
            if(DownDeviceIDList.Count < 1) {
                _currentAlignments = null;
                CurrentSlide.Canvas.ReleaseMouseCapture();
                CurrentSlide.Canvas.ReleaseStylusCapture();
            }
            if (processUp) {
                OnDeviceUp(AlignDeviceEventArgs(e));
            }
        }

        private DeviceEventArgs AlignDeviceEventArgs(DeviceEventArgs e) {
            if(!AutoAlignment) {
                return e;
            }
            if(_currentAlignments == null) {
                return e;
            }
            // The passed args are changed in place and the same instance is returned.
            e.Position = AlignDevicePointOverride(e.Position , _currentAlignments);
            return e;
        }

        internal bool AutoAlignment {
            get {
                return _autoAlignment;
            } set {
                _autoAlignment = value;
            }
        }

        protected override SlidePoint AlignDevicePointOverride(SlidePoint originPosition, ElementAlignments alignments) {
            return _currentAlignments.AlignPoint(originPosition, State, AlignmentLineType.Boundary);
        }

        protected bool IsFirstPoint(int deviceId) {
            if(!DownDeviceIDList.Any()) {
                return false;
            }
            return DownDeviceIDList[0] == deviceId;
        }

        protected override void OnSwitchOff() {
            base.OnSwitchOff();
            CurrentSlide.Canvas.ReleaseMouseCapture();
            CurrentSlide.Canvas.ReleaseStylusCapture();
            DownDeviceIDList.Clear();
        }

        private readonly List<int> _downDeviceIDList = new List<int>();
        private ElementAlignments _currentAlignments;
        private bool _autoAlignment = true;
    }
}
