/*
 * Keeps the stylus points of each stroke, keyed by an integer id, together with when the stroke
 * was first and last recorded. Callers add batches with RecordPoints and read them back as a fresh
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 记录笔划相关的采样点的工具类。
    /// </summary>
    internal class PointsRecorder
    {
        private readonly Dictionary<int, StrokePointsRecorder> _strokes = new Dictionary<int, StrokePointsRecorder>();

        internal void RecordPoints(int id, IEnumerable<StylusPoint> points)
        {
            if (!_strokes.ContainsKey(id))
                _strokes[id] = new StrokePointsRecorder();

            // The first batch for an id creates its recorder, which fixes CreationTime. Each later
            // batch appends its points and moves FinishedTime forward.
            _strokes[id].StrokePoints.AddRange(points);
            _strokes[id].FinishedTime = DateTime.Now;
        }

        /// <summary>
        /// Rebuilds each point from X, Y and PressureFactor only. An id that was never recorded
        /// makes the dictionary indexer throw KeyNotFoundException, and GetStrokeCreationTime does
        /// the same.
        /// </summary>
        internal StylusPointCollection GetRecordedPoints(int id)
        {
            return new StylusPointCollection(
                _strokes[id].StrokePoints.Select(p => new StylusPoint(p.X, p.Y, p.PressureFactor)));
        }

        internal DateTime GetStrokeCreationTime(int id)
        {
            return _strokes[id].CreationTime;
        }

        internal void Remove(int id)
        {
            if (_strokes.ContainsKey(id))
                _strokes.Remove(id);
        }

        internal void Clear()
        {
            _strokes.Clear();
        }
    }

    internal class StrokePointsRecorder
    {
        /// <summary>
        /// 生成时间。
        /// </summary>
        public DateTime CreationTime { get; }

        public DateTime FinishedTime { get; set; }

        public List<StylusPoint> StrokePoints { get; }

        public StrokePointsRecorder()
        {
            CreationTime = DateTime.Now;
            StrokePoints = new List<StylusPoint>();
        }
    }
}
