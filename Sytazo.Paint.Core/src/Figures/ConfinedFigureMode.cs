/*
 * Before the base mode handles a move or a release, the pointer position is adjusted relative to
 * the drag's start point using the ratio of the figure's current bounds. Events from a device that
 * has no builder are skipped and never reach the base handler.
 */
namespace Sytazo.Paint.Figures
{
    /// <summary>
    /// 线性拖拽创建的绘制模式
    /// </summary>
    /// <typeparam name="TFigure">图形类型。只允许传入继承自<see cref="FigureBase"/>类型的参数。</typeparam>
    public class ConfinedFigureMode<TFigure> : FigureMode<TFigure> where TFigure : FigureBase, new()
    {
        /// <summary>
        /// 当绘制过程中设备移动时的回调函数。
        /// </summary>
        /// <param name="e">触发该事件的设备事件参数信息</param>
        protected override void OnDeviceMove(DeviceEventArgs e)
        {
            if (!FigureBuilders.ContainsKey(e.DeviceId))
                return;

            // The adjustment has to come first, because the base handler reads e.Position and so
            // receives the confined point.
            ConfinePosition(e);

            base.OnDeviceMove(e);
        }

        /// <summary>
        /// 当绘制过程中设备抬起时的回调函数。
        /// </summary>
        /// <param name="e">触发该事件的设备事件参数信息</param>
        protected override void OnDeviceUp(DeviceEventArgs e)
        {
            if (!FigureBuilders.ContainsKey(e.DeviceId))
                return;

            ConfinePosition(e);

            base.OnDeviceUp(e);
        }

        private void ConfinePosition(DeviceEventArgs e)
        {
            var fb = FigureBuilders[e.DeviceId];
            if (fb == null || !fb.StartPoint.HasValue)
                return;

            var sp = fb.StartPoint.Value;
            var ep = e.Position;

            var bounds = fb.Figure.GetCustomizedBounds(EventSource);

            // The ratio is height over width of the current bounds, and ep is changed in place
            // through ref.
            FigurePointHelper.ConfineSquareBounds(sp, ref ep, bounds.Height/bounds.Width);

            e.Position = ep;
        }
    }
}
