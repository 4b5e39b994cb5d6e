/*
 * Stores the position, pressure and capture time of one input point. The time is either given
 * directly or derived on first read from the Environment.TickCount taken at construction.
 */
using System;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class StrokePointDetails
    {
        private readonly double _x;
        private readonly double _y;
        private readonly float _pressureFactor;
        /// <summary>
        /// Not readonly, because Time fills it on first read and caches it.
        /// </summary>
        private DateTime _time;
        private readonly int _environmentTickCount;

        public StrokePointDetails(StylusPoint point)
        {
            _x = point.X;
            _y = point.Y;
            _pressureFactor = point.PressureFactor;
            // Milliseconds since system start; Time later turns this into a clock time.
            _environmentTickCount = Environment.TickCount;
        }

        /// <summary>
        /// 内置 StylusPoint 不储存时间，所以用时间反算
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pressureFactor"></param>
        /// <param name="time"></param>
        public StrokePointDetails(double x, double y, float pressureFactor, DateTime time)
        {
            _x = x;
            _y = y;
            this._pressureFactor = pressureFactor;
            this._time = time;
        }
        public double X => _x;
        public double Y => _y;
        public float PressureFactor => _pressureFactor;

        /// <summary>
        /// 此属性在第一次查询时进行计算，第二次可直接返回。
        /// </summary>
        public DateTime Time
        {
            get
            {
                if (_time == default)
                {
                    //计算与设备启动的时间差，然后进行运算，就可以得出大概的时间
                    int tickCount = Environment.TickCount;
                    var now = DateTime.Now;
                    // Integer subtraction gives the elapsed milliseconds, even across the
                    // counter's wraparound. For example, captured at tick 1000 and first read at
                    // tick 1500 gives an offset of 500, so Time is now minus 500 ms.
                    int offset = tickCount - _environmentTickCount;
                    // The result is fixed at the first read, so a clock change after that does not
                    // affect it.
                    _time = now.AddMilliseconds(offset * -1);
                }

                return _time;
            }
        }

        public int EnvironmentTickCount => _environmentTickCount;

        public override string ToString()
        {
            // hh is the 12-hour clock, so morning and afternoon times look the same.
            return $"x={_x:0.00},y={_y:0.00},time={Time:hh:mm:ss}";
        }
    }
}
