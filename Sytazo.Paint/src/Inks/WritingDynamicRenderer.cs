/*
 * Turns raw stylus input on the stylus plug-in thread into writing sessions that a shared
 * WritingMode coordinates. Each session is a WritingContext bound to one device id and to this
 * renderer. Starting, continuing, completing and canceling are reported to WritingMode, which also
 * filters the points and does the drawing. Per-device last-seen timestamps drop input that was
 * already handled. A per-device waiting flag stops a move from starting writing after a canceled
 * start. Points are mapped into board space with TransformFromBoard for filtering and collection,
 * then mapped back into the input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Input.StylusPlugIns;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 输入动态渲染器
    /// </summary>
    internal class WritingDynamicRenderer : System.Windows.Input.StylusPlugIns.DynamicRenderer
    {
        public WritingDynamicRenderer(WritingMode writingMode)
        {
            _writingMode = writingMode;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        public void Reset()
        {
            WritingContext = null;
            // RaiseWritingCanceled switches this off, and only Reset turns it back on. While it is
            // false, down and move start nothing.
            _enableWriting = true;
        }

        /// <summary>
        /// 获取或设置当前的书写上下文
        /// </summary>
        public WritingContext WritingContext
        {
            get => _writingContext;
            private set => _writingContext = value;
        }

        /// <summary>
        /// 从图片空间到画板空间的变换
        /// </summary>
        internal Matrix TransformFromBoard
        {
            get => _transformFromBoard;
            set => _transformFromBoard = value;
        }

        /// <summary>
        /// 笔刺入
        /// </summary>
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            // The check runs against every device's timestamp, not just this one. Example: if
            // device 1 was last seen at 500, a down from device 2 at 400 is dropped.
            if (HasAlreadySeen(rawStylusInput.Timestamp))
            {
                return;
            }

            // Only device id 0 sets this flag, and OnDraw reads it to decide whether to consume
            // WritingMode.ShouldIgnoreOnce.
            _isStylusOnDown = rawStylusInput.StylusDeviceId == 0;

            // A session that belongs to another device makes this renderer ignore the down.
            if (WritingContext != null)
            {
                if (WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
                {
                    return;
                }
            }

            var context = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            // A context for this device that this renderer already owns is stale once a new down
            // arrives, so it is cleared and a fresh session starts below.
            if (context != null && context.WritingDynamicRenderer == this)
            {
                Reset();
                context = null;
            }

            // The context is owned by a different renderer, so this one must not touch it.
            if (context != null && context.WritingDynamicRenderer != this)
            {
                return;
            }

            if (context == null)
            {
                if (WritingContext == null)
                {
                    if (_enableWriting)
                    {
                        // A real down re-arms the device: its waiting flag is cleared so later
                        // moves may start writing again.
                        UpdateLastSeenTimestamp(rawStylusInput);
                        SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, false);

                        StartWriting(rawStylusInput);
                    }
                }
            }
        }

        /// <summary>
        /// 笔移动
        /// </summary>
        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            if (HasAlreadySeen(rawStylusInput.Timestamp))
            {
                return;
            }

            if (WritingContext != null)
            {
                if (WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
                {
                    return;
                }
            }

            var context = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            if (context != null && context.WritingDynamicRenderer != this)
            {
                return;
            }

            if (context == null)
            {
                if (WritingContext == null)
                {
                    if (_enableWriting)
                    {
                        // The nested lock in HasAlreadySeenStrict re-enters the same monitor on
                        // this thread, so the check and StartWriting run under one lock.
                        lock (_deviceFrameTimes)
                        {
                            // A move only starts writing if this device was not seen within the
                            // last 1000 timestamp units. Example: last seen 5000; a move at 5800
                            // checks 4800 <= 5000 and returns; a move at 6200 checks 5200 > 5000
                            // and may start.
                            var now = rawStylusInput.Timestamp - 1000;
                            var hasAlreadySeen = HasAlreadySeenStrict(now, rawStylusInput.StylusDeviceId);
                            if (hasAlreadySeen)
                            {
                                return;
                            }

                            if (!IsWaitingForDownToActivate(rawStylusInput.StylusDeviceId) && Enabled)
                            {
                                StartWriting(rawStylusInput);
                            }
                        }
                    }
                }
            }
            else if (context?.WritingDynamicRenderer == this)
            {
                if (_enableWriting)
                {
                    context.LatestStylusInput = rawStylusInput;
                    context.LatestTimestamp = rawStylusInput.Timestamp;

                    // CollectPoints runs before base.OnStylusMove because it replaces the input's
                    // points, so the base renderer works on the filtered points.
                    CollectPoints(rawStylusInput, context);

                    base.OnStylusMove(rawStylusInput);
                    UpdateLastSeenTimestamp(rawStylusInput);

                    _writingMode.OnWritingContinued(rawStylusInput, context);
                }
            }
        }

        /// <summary>
        /// 笔抬起
        /// </summary>
        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            // This runs before any ownership check, so an up from any device advances its
            // timestamp.
            UpdateLastSeenTimestamp(rawStylusInput);
            if (WritingContext != null)
            {
                if (WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
                {
                    // The base still handles the up, so its own per-stroke state ends even for a
                    // foreign device.
                    base.OnStylusUp(rawStylusInput);
                    return;
                }
            }

            var context = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId, false);
            if (context?.WritingDynamicRenderer == this)
            {
                context.LatestStylusInput = rawStylusInput;
                context.LatestTimestamp = rawStylusInput.Timestamp;
                context.IsDynamicUpTriggered = true;

                CollectPoints(rawStylusInput, context);

                // The context is passed as callback data, so OnStylusUpProcessed later receives it
                // and can reset or cancel the session.
                if (!_enableWriting || !context.IsProcessedByUI)
                {
                    rawStylusInput.NotifyWhenProcessed(context);
                }

                _writingMode.OnWritingCompleting(rawStylusInput, context);
            }

            base.OnStylusUp(rawStylusInput);
        }

        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            // StartWriting passes the device id to NotifyWhenProcessed. A start made from a down
            // reports here, and a start made from a move reports in OnStylusMoveProcessed.
            base.OnStylusDownProcessed(callbackData, targetVerified);
            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        protected override void OnStylusMoveProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusMoveProcessed(callbackData, targetVerified);
            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        protected override void OnStylusUpProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusUpProcessed(callbackData, targetVerified);

            // The as-cast skips callback data that is not a WritingContext, such as data queued by
            // the base class.
            var context = callbackData as WritingContext;
            if (context == null)
            {
                return;
            }

            if (!_enableWriting)
            {
                Reset();
                return;
            }

            // If the UI never took over the session, the up completes it as a cancel and this
            // renderer is freed.
            if (!context.IsProcessedByUI)
            {
                Reset();
                _writingMode.OnWritingCanceled(context.DeviceId, null);
            }
        }

        private void RaiseWritingCanceled(object callbackData)
        {
            // Only a boxed device id is acted on. Because _enableWriting is then set false,
            // repeated unverified notifications cancel only once until Reset.
            var deviceId = callbackData as int?;
            if (deviceId != null && _enableWriting)
            {
                _enableWriting = false;
                _writingMode.OnWritingCanceled(deviceId.Value, null);
            }
        }

        private void StartWriting(RawStylusInput rawStylusInput)
        {
            var newContext = new WritingContext(rawStylusInput, this);
            // The context is published before OnWritingStarting, so WritingMode and OnDraw can
            // already see it.
            WritingContext = newContext;

            newContext.LatestStylusInput = rawStylusInput;
            newContext.LatestTimestamp = rawStylusInput.Timestamp;

            _writingMode.OnWritingStarting(rawStylusInput, newContext);

            // When the start is canceled, the device is flagged as waiting for a down. Without
            // that, every later move would retry StartWriting.
            if (newContext.IsCanceled)
            {
                WritingContext = null;
                _writingMode.OnWritingCanceled(rawStylusInput.StylusDeviceId, null);
                SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, true);
                return;
            }

            // This notification is delivered only for accepted sessions, and it is how an
            // unverified target cancels the stroke.
            rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);

            CollectPoints(rawStylusInput, newContext);

            // The base down is raised here rather than in OnStylusDown, so base rendering begins
            // only for accepted sessions, including sessions started by a move.
            base.OnStylusDown(rawStylusInput);

            _writingMode.OnWritingStarted(rawStylusInput, newContext);
        }

        private void UpdateLastSeenTimestamp(RawStylusInput rawStylusInput)
        {
            lock (_deviceFrameTimes)
            {
                // Only a newer timestamp is stored, so out-of-order input never lowers the value.
                if (!_deviceFrameTimes.TryGetValue(rawStylusInput.StylusDeviceId, out var foundTimestamp) ||
                    foundTimestamp < rawStylusInput.Timestamp)
                {
                    _deviceFrameTimes[rawStylusInput.StylusDeviceId] = rawStylusInput.Timestamp;
                }
            }
        }

        private bool HasAlreadySeen(int timestamp)
        {
            lock (_deviceFrameTimes)
            {
                return _deviceFrameTimes.Values.Any(x => x >= timestamp);
            }
        }

        private bool HasAlreadySeenStrict(int timestamp, int id)
        {
            lock (_deviceFrameTimes)
            {
                // A device that has never been seen counts as not seen.
                if (!_deviceFrameTimes.ContainsKey(id))
                {
                    return false;
                }

                return _deviceFrameTimes[id] >= timestamp;
            }
        }

        protected override void OnDraw(
            DrawingContext drawingContext,
            StylusPointCollection stylusPoints,
            Geometry geometry,
            Brush fillBrush)
        {
            // The flag is consumed by one draw, and only while the latest down came from device 0.
            if (_isStylusOnDown && _writingMode.ShouldIgnoreOnce)
            {
                _writingMode.ShouldIgnoreOnce = false;
                return;
            }

            // The base OnDraw is not called, so WritingMode's drawing fully replaces the default
            // rendering.
            if (WritingContext?.WritingDynamicRenderer == this && WritingContext != null)
            {
                _writingMode.OnDynamicRenderering(WritingContext, drawingContext, stylusPoints, geometry, fillBrush);
            }
        }

        /// <summary>
        /// StylusPoint is a struct, so each changed copy must be written back into the collection.
        /// </summary>
        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                var point = p.ToPoint();
                point = matrix.Transform(point);

                p.X = point.X;
                p.Y = point.Y;
                points[i] = p;
            }
        }

        private void CollectPoints(RawStylusInput rawStylusInput, WritingContext context)
        {
            // The clone keeps the input's own points unchanged until SetStylusPoints. Filtering
            // happens in board space.
            var points = rawStylusInput.GetStylusPoints().Clone();
            TransformPoints(points, TransformFromBoard);
            var filterStylusPoints = _writingMode.FilterStylusPoints(points, context);
            // If the filter returns null or nothing, the input keeps its original points and
            // nothing is collected.
            if (filterStylusPoints != null && filterStylusPoints.Any())
            {
                var matrix = TransformFromBoard;
                // TransformFromBoard must be invertible, because Matrix.Invert throws otherwise.
                matrix.Invert();

                var pointsEnd = filterStylusPoints.Clone();
                TransformPoints(pointsEnd, matrix);
                // The filtered points are written back in element space so the base renderer draws
                // them. The context keeps the board-space copy.
                rawStylusInput.SetStylusPoints(pointsEnd);

                context.CollectedStylusPoints.AddRange(filterStylusPoints);
            }
        }

        internal bool IsWaitingForDownToActivate(int deviceId)
        {
            lock (_isWaitingForDownToActivate)
            {
                // A device with no entry is not waiting.
                if (!_isWaitingForDownToActivate.ContainsKey(deviceId))
                {
                    return false;
                }

                return _isWaitingForDownToActivate[deviceId];
            }
        }

        internal void SetIsWaitingForDownToActivate(int deviceId, bool value)
        {
            lock (_isWaitingForDownToActivate)
            {
                _isWaitingForDownToActivate[deviceId] = value;
            }
        }

        private WritingContext _writingContext;
        private Matrix _transformFromBoard;
        private bool _isStylusOnDown;
        private readonly WritingMode _writingMode;
        /// <summary>
        /// Maps each device id to the greatest timestamp seen for it. The dictionary also serves as
        /// the lock guarding it.
        /// </summary>
        private readonly Dictionary<int, int> _deviceFrameTimes = new Dictionary<int, int>();
        private bool _enableWriting = true;
        /// <summary>
        /// Maps a device id to whether a canceled start requires a fresh down before a move may
        /// begin writing.
        /// </summary>
        private readonly Dictionary<int, bool> _isWaitingForDownToActivate = new Dictionary<int, bool>();
    }
}
