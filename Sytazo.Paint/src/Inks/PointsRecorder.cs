/*
 * Accumulates stylus points per stroke id, creating an entry on first use that stamps its creation
 * time from the wall clock and refreshes a finish time on each append. Callers read back a copied
 * point collection or the creation time by id, and discard entries singly or all together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint.Inks;

/// <summary>
/// 笔画的数据坐标点。
/// </summary>
internal class PointsRecorder
{
    private readonly Dictionary<int, StrokePointsRecorder> _strokePointsRecorderDictionary = new();

    internal void RecordPoints(int id, IEnumerable<StylusPoint> points)
    {
        if (!_strokePointsRecorderDictionary.ContainsKey(id))
        {
            _strokePointsRecorderDictionary[id] = new StrokePointsRecorder();
        }

        // Appends rather than replaces, so repeated calls with one id extend the same stroke.
        _strokePointsRecorderDictionary[id].StrokePoints.AddRange(points);
        _strokePointsRecorderDictionary[id].FinishedTime = DateTime.Now;
    }

    internal StylusPointCollection GetRecordedPoints(int id)
    {
        // Throws KeyNotFoundException for an id never recorded or already removed. Each point is
        // rebuilt from X, Y and pressure only, so its other description properties are not carried
        // over.
        return new StylusPointCollection(_strokePointsRecorderDictionary[id].StrokePoints.Select(p =>
            new StylusPoint(p.X, p.Y, p.PressureFactor)));
    }

    internal DateTime GetStrokeCreationTime(int id)
    {
        return _strokePointsRecorderDictionary[id].CreationTime;
    }

    internal void Remove(int id)
    {
        if (_strokePointsRecorderDictionary.ContainsKey(id))
        {
            _strokePointsRecorderDictionary.Remove(id);
        }
    }

    internal void Clear()
    {
        _strokePointsRecorderDictionary.Clear();
    }

    private class StrokePointsRecorder
    {
        private readonly DateTime _creationTime;
        private DateTime _finishedTime;
        private readonly List<StylusPoint> _strokePoints;

        public StrokePointsRecorder()
        {
            _creationTime = DateTime.Now;
            _strokePoints = new List<StylusPoint>();
        }

        public DateTime CreationTime => _creationTime;

        public DateTime FinishedTime
        {
            get => _finishedTime;
            set => _finishedTime = value;
        }

        public List<StylusPoint> StrokePoints => _strokePoints;
    }
}
