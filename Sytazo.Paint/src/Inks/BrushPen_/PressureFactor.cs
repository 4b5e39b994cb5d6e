/*
 * Holds one process-wide pressure value. SetPressure clamps a reading into [MinValue, 1], queues
 * it with at most ReservedPressureFacotrCount entries kept, and records the time. Current returns
 * the average of the queue, or Default when it is empty. Both first clear the queue once more than
 * ClearInterval has passed since the last reading. For example, readings of 0.4 and 0.6 within 300
 * ms give 0.5, and 400 ms later Current returns Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Sytazo.Paint.Inks.BrushPen_
{
    public static class PressureFactor
    {
        public static float Default { get; set; } = 0.5f;
        public static float MinValue { get; set; } = 0.01f;
        public static float Current
        {
            get
            {
                UpdatePressureFactorQueue();

                if (_pressureFactorQueue.Count == 0)
                {
                    return Default;
                }
                else
                {
                    return _pressureFactorQueue.Average();
                }
            }
        }

        public static int ReservedPressureFacotrCount { get; set; } = 5;

        public static TimeSpan ClearInterval { get; set; } = TimeSpan.FromMilliseconds(300);

        private static readonly Queue<float> _pressureFactorQueue = new Queue<float>();
        /// <summary>
        /// Starts at DateTime.MinValue, so the first check always clears the queue.
        /// </summary>
        private static DateTime _dateTime;


        public static void SetPressure(float pressureFactor)
        {
            if (pressureFactor > 1)
            {
                pressureFactor = 1;
            }
            if (pressureFactor <= MinValue)
            {
                pressureFactor = MinValue;
            }

            UpdatePressureFactorQueue();

            _pressureFactorQueue.Enqueue(pressureFactor);
            // A loop rather than a single Dequeue, so lowering the count trims several entries at
            // once.
            while (_pressureFactorQueue.Count > ReservedPressureFacotrCount)
            {
                _pressureFactorQueue.Dequeue();
            }

            _dateTime = DateTime.Now;
        }

        private static void UpdatePressureFactorQueue()
        {
            if (DateTime.Now - _dateTime > ClearInterval)
            {
                _pressureFactorQueue.Clear();

            }
        }
    }
}
