/*
 * Runs as one of several pooled stylus plug-ins on the stylus input thread, decides for each
 * device which renderer owns a stroke, and reports the stroke's life to WritingMode. A Down or
 * Move that finds no owner creates a WritingContext through StartWriting. Moves feed filtered
 * points into that context, and an Up marks it and asks to be called back once the UI thread has
 * handled the input. The per-device timestamp table and the waiting flags decide whether late or
 * out-of-order events still belong here. The processed callbacks reset the renderer, or raise a
 * cancel when the UI did not claim the stroke.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;

using Sytazo.Paint.Operations;
using Sytazo.Windows;
using Sytazo.Windows.Threading;

using WPFPoint = System.Windows.Point;
using WPFMatrix = System.Windows.Media.Matrix;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 书写模式动态笔迹渲染器。
    /// </summary>
    /// <remarks>
    /// *不要混淆 <see cref="WritingDynamicRenderer"/> 和 <see cref="WritingContext"/>。一个 WritingContext 可以拥有多个渲染器。
    /// </remarks>
    internal class WritingDynamicRenderer : DynamicRenderer
    {
        /// <summary>
        /// The owning mode, consulted for a device's context, point filtering and drawing, and told
        /// when a stroke starts, continues, completes or is canceled.
        /// </summary>
        private readonly WritingMode _writingMode;

        //以下2个参数用于记录最后一次处理的时间戳和设备，以应对StylusDown、StylusMove和StylusUp之间的跨渲染器传递过程的思考。
        //这样写的弊端是，一个设备一旦被切换到本渲染器上，会一直使用下去，直到渲染器被销毁。
        //Stylus框架就没有这种历史清理事件，所以只能这样弄。
        private readonly Dictionary<int, int> _lastProcessedTimestamps = new Dictionary<int, int>();
        /// <summary>
        /// Cleared when a Down or Move callback reports an unverified target. This raises one
        /// cancel and keeps new strokes from starting here until Reset sets it back.
        /// </summary>
        private bool _isValidSession = true;


        //防止Up被瞬间Down清除活动渲染器，导致Up事件无法响应。这在具有滞后性的设备上很常见。
        private readonly Dictionary<int, bool> _isWaitingForDownToActivate = new Dictionary<int, bool>();

        public WritingDynamicRenderer(WritingMode writingMode)
        {
            _writingMode = writingMode;
        }

        /// <summary>
        /// Drops the current context and reopens the session, but keeps the timestamp table and the
        /// waiting flags. It is called on a Down whose device context is still ours, from the Up
        /// callback, and by WritingMode on device up and on switch-off.
        /// </summary>
        public void Reset()
        {
            WritingContext = null;
            _isValidSession = true;
        }

        /// <summary>
        /// 表示正在处理的绘制书写的上下文。
        /// </summary>
        public WritingContext WritingContext { get; private set; }

        /// <summary>
        /// Maps view points to board coordinates by subtracting the content offset and then
        /// dividing by the content scale. WritingMode sets it again whenever the board pans or
        /// zooms.
        /// </summary>
        internal WPFMatrix TransformFromBoard { get; set; }

        #region 渲染时效性判断的时间戳管理

        //1、触发绘制需要满足的条件：当前设备ID与自己正在处理的设备ID没有冲突，且有足够新的时间戳。
        //2、Down的时间差满足之后可以认为设备点已经切换到一块新的Most Recently Updated的渲染器上发生Down事件；
        //   满足这个条件需要移除依附在其他渲染器上的渲染对象。生成静态Ink，将写入的坐标传输过去。
        //   主要依靠时间戳判断，HasAlreadySeen() 方法的作用是判断Down事件是不是发生在旧的渲染器上。
        //3、Down、Move、Up均需要记下自己看到的时间戳和设备，用于判断Down事件是否已经发生在别的渲染其上。
        //   设备变化会发生在Move和Up之后的，所以HasAlreadySeen()方法必须支持前后三种状态的比较，才能保证解决问题。
        //   本方案的弊端就是对电脑时间的依赖：如果电脑时间会自动校准，一旦出现滞后问题判定就不准了。
        //   事件触发架构的滞后In Wacom平台还是挺严重的，所以这个机制很难放弃。。
        //4、解决Down、Move、Up事件次序不确定的思路，目前看不行，只能靠时间差来解决。

        /// <summary>
        /// 下降事件处理器。
        /// </summary>
        /// <remarks>
        /// 触发回调执行的条件：时间戳足够准，当前积累的笔迹对象为空，当前设备和本渲染器上上一次积累的不冲突。
        /// 处理条件：当前设备ID与自己正在处理的设备ID没有冲突，且有足够新的时间戳。
        /// *跨渲染器事件传递依赖打点时间，使用者的电脑时间会对打点时间造成影响。
        /// </remarks>
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            // The check spans all devices, so a timestamp recorded here at or after this one for
            // any device stops the Down.
            if (HasAlreadySeen(rawStylusInput.Timestamp)) return; //已经由更新的渲染器处理过了

            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                return;
            }

            // Off the UI thread the lookup skips contexts whose Up has already been seen, so only
            // a stroke still in progress is found.
            var theAnotherWritingContext = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId);

            if (theAnotherWritingContext != null
                && theAnotherWritingContext.WritingDynamicRenderer == this)
            {
                //当前抬笔的设备已经发生变化，需要进行强制状态恢复，以应对错过Up事件的悲剧。
                Reset();
                theAnotherWritingContext = null;
            }

            if (theAnotherWritingContext != null
                && theAnotherWritingContext.WritingDynamicRenderer != this)
            {
                return;
            }

            if (theAnotherWritingContext == null && WritingContext == null && _isValidSession)
            {
                //此时与Up时一样，没有别的渲染器处理本设备的输入，且当前设备积累的笔划为空。
                //故此时应该执行回调事件以应对Down。（当Down丢失的时候，Move也可以作为决定执行回调与否的依据。
                UpdateLastSeenTimestamp(rawStylusInput);
                // The timestamp is stored first, so any later Down or Move here with an equal or
                // older timestamp is skipped. Clearing the waiting flag lets Moves of this device
                // start strokes again after a canceled start had blocked them.
                SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, false);
                StartWriting(rawStylusInput);
            }
        }

        /// <summary>
        /// 记录最后一次处理的时间戳和设备用于判断跨渲染器操作的时效性。
        /// </summary>
        private void UpdateLastSeenTimestamp(RawStylusInput rawStylusInput)
        {
            lock (_lastProcessedTimestamps)
            {
                // Keeps only the largest timestamp per device. With 500 stored, an input at 480
                // leaves the entry at 500, and one at 520 raises it to 520.
                if (!_lastProcessedTimestamps.TryGetValue(rawStylusInput.StylusDeviceId, out var lastPossibleClosingTime) ||
                    lastPossibleClosingTime < rawStylusInput.Timestamp)
                {
                    _lastProcessedTimestamps[rawStylusInput.StylusDeviceId] = rawStylusInput.Timestamp;
                }
            }
        }

        /// <summary>
        /// 检查触笔时间是否发生在记录的工作时间范围之前，若是则表示本渲染器已无权渲染本笔迹。
        /// </summary>
        private bool HasAlreadySeen(int timestamp)
        {
            lock (_lastProcessedTimestamps)
            {
                // True when the stored timestamp of any device is at or after the given one. With
                // 520 stored for device 3, an input of device 5 at 510 counts as seen.
                return _lastProcessedTimestamps.Values.Any(x => x >= timestamp);
            }
        }

        /// <summary>
        /// 检查触笔时间是否发生在记录的工作时间范围之前，若是则表示本渲染器已无权渲染本笔迹。
        /// </summary>
        private bool HasAlreadySeenStrict(int timestamp, int id)
        {
            lock (_lastProcessedTimestamps)
            {
                // Unlike HasAlreadySeen, only the given device's entry counts, and a device that
                // was never recorded is treated as unseen.
                if (!_lastProcessedTimestamps.ContainsKey(id))
                    return false;
                return _lastProcessedTimestamps[id] >= timestamp;
            }
        }
        #endregion

        /// <summary>
        /// 移动事件处理器。
        /// </summary>
        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            if (HasAlreadySeen(rawStylusInput.Timestamp)) return;//已经由更新的渲染器处理过了

            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                return;
            }

            var theAnotherWritingContext = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId);
            if (theAnotherWritingContext != null && theAnotherWritingContext.WritingDynamicRenderer != this)
            {
                //别人也在写这个设备，让别的渲染器去处理吧！
                return;
            }

            if (theAnotherWritingContext == null && WritingContext == null && _isValidSession)
            {
                //此时与Up时一样，没有别的渲染器处理本设备的输入，且当前设备积累的笔划为空，此时执行回调事件以应对Down。
                //（当Down丢失的时候，Move也可以作为决定执行回调与否的依据。    
                lock (_lastProcessedTimestamps)
                {
                    //此瞬间检查是否漏了Up。有的触控设备Up触笔少，Down和Move很难判断是否消失了带有很强不确定性，先进行此处额外判定。
                    int compareTime = rawStylusInput.Timestamp - 1000;
                    // With 5000 stored for this device, a Move at 5800 compares against 4800 and
                    // is ignored, while one at 6200 compares against 5200 and may start a stroke.
                    // HasAlreadySeenStrict takes the same lock again, which Monitor allows on the
                    // same thread.
                    if (HasAlreadySeenStrict(compareTime, rawStylusInput.StylusDeviceId))
                    {
                        return;
                    }

                    // 只有没有在进行switchdown()时才触发switchdown()事件，确保先触发down事件
                    if (!IsWaitingForDownToActivate(rawStylusInput.StylusDeviceId) && Enabled)
                    {
                        // Enabled is the plug-in flag that WritingMode clears on switch-off, so a
                        // disabled renderer never opens a context from a Move.
                        StartWriting(rawStylusInput);
                    }
                }
            }
            else if (theAnotherWritingContext?.WritingDynamicRenderer == this && _isValidSession)
            {
                //此时发生Move且上下文存在且属于自己，需要累计输入的点。（相当于不存在WinTab系统带来的丢点问题
                theAnotherWritingContext.LatestStylusInput = rawStylusInput;
                theAnotherWritingContext.LatestTimestamp = rawStylusInput.Timestamp;
                // CollectPoints rewrites the raw input's points before base.OnStylusMove, so the
                // base renderer draws the filtered points rather than the device's originals.
                CollectPoints(rawStylusInput, theAnotherWritingContext);

                base.OnStylusMove(rawStylusInput); //按照此时积累在当前渲染器的_attributes渲染一次。没有点就不会渲染。
                // Stored after drawing, so later Down and Move events here at or before this time
                // are skipped.
                UpdateLastSeenTimestamp(rawStylusInput);

                _writingMode.OnWritingContinued(rawStylusInput, theAnotherWritingContext);
            }
            //Else 不是自己的事件，忽略！
        }

        /// <summary>
        /// 抬起事件处理器。不需要处理条件，需要触发事件处理器。触发事件处理器的时候还会修改当前设备号，代表笔划的颜色发生了变化。
        /// </summary>
        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            // Stored before any ownership check, so even an Up meant for another renderer blocks
            // later Down and Move events here with older or equal timestamps.
            UpdateLastSeenTimestamp(rawStylusInput);

            if (WritingContext != null && WritingContext.DeviceId != rawStylusInput.StylusDeviceId)
            {
                return;
            }

            var theAnotherWritingContext = _writingMode.GetWritingContext(rawStylusInput.StylusDeviceId);
            if (theAnotherWritingContext?.WritingDynamicRenderer == this)
            {
                //此时发生Up且上下文存在且属于自己；需要记录Up时的输入笔划，然后转交给UI线程去统一处理状态。（相当于不存在WinTab系统带来的丢点问题
                theAnotherWritingContext.LatestStylusInput = rawStylusInput;
                theAnotherWritingContext.LatestTimestamp = rawStylusInput.Timestamp;
                // This flag hides the context from the non-UI lookup in GetWritingContext, so a
                // following Down of this device is not routed back to this context.
                theAnotherWritingContext.IsDynamicUpTriggered = true;
                CollectPoints(rawStylusInput, theAnotherWritingContext);

                if (!_isValidSession || !theAnotherWritingContext.IsProcessedByUI)
                {
                    // The context becomes the callback data, so OnStylusUpProcessed can check
                    // whether the UI thread claimed it. When the session is valid and the UI
                    // already processed the stroke, no callback is requested.
                    rawStylusInput.NotifyWhenProcessed(theAnotherWritingContext);
                }
                _writingMode.OnWritingCompleting(rawStylusInput, theAnotherWritingContext);

                //按照此时积累在当前渲染器的_attributes渲染一次。注意，此刻把笔划画了后，UI线程还没来清除动态笔划，会导致笔划翻倍的过渡效果。
                base.OnStylusUp(rawStylusInput);
            }
        }

        /// <summary>
        /// StartWriting passes the device id as callback data, which is the form
        /// RaiseWritingCanceled accepts. An unverified target cancels the stroke.
        /// </summary>
        protected override void OnStylusDownProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusDownProcessed(callbackData, targetVerified);
            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        /// <summary>
        /// StartWriting can also run from a Move, and then its device-id callback arrives here, so
        /// it is handled the same way as for Down.
        /// </summary>
        protected override void OnStylusMoveProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusMoveProcessed(callbackData, targetVerified);
            if (!targetVerified)
            {
                RaiseWritingCanceled(callbackData);
            }
        }

        /// <summary>
        /// 当StylusUp被处理的时候会触发此回调。如果WritingContext没有被认领那么认为是无效的。
        /// </summary>
        protected override void OnStylusUpProcessed(object callbackData, bool targetVerified)
        {
            base.OnStylusUpProcessed(callbackData, targetVerified);

            // Only an Up passes a WritingContext, so any other callback data is ignored.
            if (!(callbackData is WritingContext writingContext)) return;

            if (!_isValidSession)
            {
                //之前已经引发取消状态了，此时后续触发回调不需要处理。
                Reset();
                return;
            }
            if (!writingContext.IsProcessedByUI)
            {
                //标志仍然是false，没有被认领，明确已经失效，就继续下一次。
                Reset();
                _writingMode.OnWritingCanceled(writingContext.DeviceId, null);
            }
        }

        /// <summary>
        /// Fires the cancel only once per session, because the flag stays false until Reset and
        /// further unverified callbacks are then silent.
        /// </summary>
        private void RaiseWritingCanceled(object callbackData)
        {
            if (callbackData is int deviceId && _isValidSession)
            {
                //引发取消事件。
                _isValidSession = false;
                _writingMode.OnWritingCanceled(deviceId, null);
            }
        }

        /// <summary>
        /// 当新的设备写入一个渲染器时触发，用于建立设备和渲染器的关系。
        /// </summary>
        private void StartWriting(RawStylusInput rawStylusInput)
        {
            // The context is published before OnWritingStarting, so overrides can already reach it
            // through GetWritingContext.
            var context = new WritingContext(rawStylusInput, this);
            WritingContext = context;
            context.LatestStylusInput = rawStylusInput;
            context.LatestTimestamp = rawStylusInput.Timestamp;

            _writingMode.OnWritingStarting(rawStylusInput, context);

            // A start canceled in OnWritingStarting skips point collection and drawing. It also
            // marks the device as waiting, so Moves do not retry until a Down clears the flag.
            if (context.IsCanceled)
            {
                _writingMode.OnWritingCanceled(rawStylusInput.StylusDeviceId, null);
                SetIsWaitingForDownToActivate(rawStylusInput.StylusDeviceId, true);
                return;
            }

            //约定在UI线程处理完成后调用回调。
            //然后调用的回调会是【OnStylusDownProcessed】，那时候如果标志位被标记为未处理则取消当前动态的显示。
            rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);

            // Points are collected before base.OnStylusDown, so the first drawn points are already
            // filtered and mapped back to view coordinates.
            CollectPoints(rawStylusInput, context);
            base.OnStylusDown(rawStylusInput);

            _writingMode.OnWritingStarted(rawStylusInput, context);
        }


        /// <summary>
        /// 渲染动态笔迹。
        /// </summary>
        protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {
            // Drawing is handed to WritingMode only for a context owned by this renderer.
            // Otherwise nothing is drawn, because base.OnDraw is not called.
            if (WritingContext?.WritingDynamicRenderer == this && WritingContext != null)
            {
                _writingMode.OnDynamicRenderering(WritingContext, drawingContext, stylusPoints, geometry, fillBrush);
            }
        }

        /// <summary>
        /// StylusPoint is a value type, so each point is copied, moved and written back by index.
        /// </summary>
        private void TransformPoints(StylusPointCollection points, WPFMatrix matrix)
        {
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                WPFPoint point = p.ToPoint();
                point = matrix.Transform(point);
                p.X = point.X;
                p.Y = point.Y;
                points[i] = p;
            }
        }

        private void CollectPoints(RawStylusInput rawStylusInput, WritingContext context)
        {
            //渲染的时候会用到 旋转矩阵 和 inkCanvas的缩放矩阵，采集的时候要从视图坐标转为逻辑坐标，故应取缔inkCanvas的缩放布局矩阵。
            //先画布布局转移，再转换旋转矩阵，否则将导致双重平移。异曲同工，不可思议。
            var points = rawStylusInput.GetStylusPoints().Clone();
            // Points are mapped to board coordinates, so the filter and the stored stroke do not
            // depend on pan or zoom. With offset (100, 50) and scale 2, the view point (300, 250)
            // becomes (100, 100).
            TransformPoints(points, TransformFromBoard);

            StylusPointCollection filterPoints = _writingMode.FilterStylusPoints(points, context);
            // A null or empty result leaves the raw input untouched and adds nothing to the
            // context.
            if (filterPoints != null && filterPoints.Any())
            {
                var matrix = TransformFromBoard;
                // The inverse matrix maps a clone of the filtered points back to view coordinates
                // for this renderer's own drawing. The context keeps the board-coordinate points,
                // from which WritingMode builds the static ink.
                matrix.Invert();
                StylusPointCollection clone = filterPoints.Clone();
                TransformPoints(clone, matrix);
                rawStylusInput.SetStylusPoints(clone);

                context.CollectedStylusPoints.AddRange(filterPoints);
            }
        }

        #region Activation 渲染器激活状态

        internal bool IsWaitingForDownToActivate(int deviceId)
        {
            lock (_isWaitingForDownToActivate)
            {
                // A device with no entry counts as not waiting.
                if (!_isWaitingForDownToActivate.ContainsKey(deviceId)) return false;
                return _isWaitingForDownToActivate[deviceId];
            }
        }

        /// <summary>
        /// Set to true on a canceled start and for device ids -1 to 99 when the board's IsEnabled
        /// changes. It is set to false by an accepted Down.
        /// </summary>
        internal void SetIsWaitingForDownToActivate(int deviceId, bool value)
        {
            lock (_isWaitingForDownToActivate)
            {
                _isWaitingForDownToActivate[deviceId] = value;
            }
        }
        #endregion
    }
}
