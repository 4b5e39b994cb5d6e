/*
 * Filters the pen renderer's input so touches judged to be eraser gestures are not drawn as live
 * ink. On stylus down the eraser gesture check runs on the first point, and only inputs it rejects
 * are tracked by device id and passed to the base. Moves and ups reach the base only for tracked
 * ids, and the up drops the id. The slide is captured once, when the renderer is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 软笔BOARD输入的DynamicRenderer
    /// </summary>
    internal class SoftPenInputFromBoardForMixModeDynamicRenderer : SoftPenInputFromBoardDynamicRenderer
    {
        private readonly HashSet<int> currentSoftPenTouchPointIds = new HashSet<int>();
        private readonly EraserGestureSettings eraserGestureSettings;
        private readonly Slide slide;

        public SoftPenInputFromBoardForMixModeDynamicRenderer(InkCanvas inkCanvas, Board board) : base(inkCanvas)
        {
            eraserGestureSettings = board.GetSettings<EraserGestureSettings>();
            slide = board.CurrentSlide;
        }

        /// <summary>
        ///     当鼠标或绘图笔按下时发生。
        /// </summary>
        /// <param name="rawStylusInput">有关该事件的原始笔输入的信息。</param>
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            var stylusPointCollection = rawStylusInput.GetStylusPoints();
            // An empty collection yields a default point at (0, 0). The gesture check always
            // receives the input as a left-button touch, whatever device produced it.
            var firstPoint = stylusPointCollection.FirstOrDefault();

            // 大拇指不使用橡皮擦模式
            var isHandWriting = eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(
                new DeviceInputEventArgs(
                    rawStylusInput.StylusDeviceId,
                    new Point(firstPoint.X, firstPoint.Y),
                    DeviceType.Touch,
                    DeviceButton.Left,
                    stylusPointCollection,
                    null),
                slide);
            // A null result, as when no gesture delegate is set, counts as pen input.
            if (isHandWriting == null || !isHandWriting.Value)
            {
                currentSoftPenTouchPointIds.Add(rawStylusInput.StylusDeviceId);
                base.OnStylusDown(rawStylusInput);
            }
        }
        
        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            if (currentSoftPenTouchPointIds.Contains(rawStylusInput.StylusDeviceId))
            {
                base.OnStylusMove(rawStylusInput);
            }
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            if (currentSoftPenTouchPointIds.Contains(rawStylusInput.StylusDeviceId))
            {
                base.OnStylusUp(rawStylusInput);
                // Removed after the base call, so the base still sees the up for a tracked id.
                currentSoftPenTouchPointIds.Remove(rawStylusInput.StylusDeviceId);
            }
        }
    }
}
