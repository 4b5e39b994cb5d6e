/*
 * Soft-pen rendering for stylus input. Each dynamic-render call's geometry and points are pushed
 * into a five-slot FixedQueue stored in WritingContext.Data. Once the queue is full, the normal
 * render gets the geometry read from its head. A separate pen tip is then drawn over the queued
 * points, with pressure tapering across the segments. When the stroke becomes static, the same
 * tapered pressures are copied onto the end of the final points. Mouse input, meaning a device id
 * not above 0, skips all of this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Ink;

using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks
{
    internal class SoftPenWritingMode : WritingMode
    {
        protected internal override void OnWritingStarting(RawStylusInput rawStylusInput, WritingContext context)
        {
            // Reuses a queue that is already present, so a context that carries one is not reset.
            if (context.Data == null)
            {
                context.Data = new FixedQueue<Segment>(5);
            }
        }

        protected internal override void OnDynamicRenderering(WritingContext context, DrawingContext drawingContext,
            StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {
            if (context.DeviceId <= 0)
            {
                base.OnDynamicRenderering(context, drawingContext, stylusPoints, geometry, fillBrush); // 鼠标不走软笔
                return;
            }

            // Recreated here if Data is missing or holds another type.
            var segments = context.Data as FixedQueue<Segment>;

            if (segments == null)
            {
                segments = new FixedQueue<Segment>(5);
                context.Data = segments;
            }

            Geometry lastGeometry = Enqueue(geometry, stylusPoints, segments);
            base.OnDynamicRenderering(context, drawingContext, stylusPoints, lastGeometry, fillBrush);

            DrawingAttributes drawingAttributes = context.WritingDynamicRenderer?.DrawingAttributes;
            if (drawingAttributes != null && segments != null)
            {
                base.OnDynamicRenderering(context, drawingContext, stylusPoints,
                    GetPenTipGeometry(drawingAttributes, segments), fillBrush);
            }
        }

        /// <summary>
        /// Once the queue has reached MaxCount, returns the geometry at its head, read before the
        /// new segment goes in; until then it returns null. The lock is on the queue object and is
        /// shared with GetPenTipGeometry.
        /// </summary>
        private Geometry Enqueue(Geometry geometry, StylusPointCollection stylusPoints, FixedQueue<Segment> segments)
        {
            lock (segments)
            {
                var newSegment = new Segment
                {
                    Geometry = geometry,
                    StylusPointCollection = stylusPoints,
                };

                if (segments.Count == segments.MaxCount)
                {
                    var lastSegment = segments.Peek();
                    segments.Enqueue(newSegment);

                    return lastSegment.Geometry;
                }

                segments.Enqueue(newSegment);
                return null;
            }
        }

        /// <summary>
        /// The tip stroke is built inside the lock because GetPenTipPoints is lazy and is only
        /// enumerated when the StylusPointCollection is constructed.
        /// </summary>
        private Geometry GetPenTipGeometry(DrawingAttributes drawingAttributes, FixedQueue<Segment> segments)
        {
            lock (segments)
            {
                if (!segments.Any())
                {
                    return null;
                }

                var stroke = new Stroke(new StylusPointCollection(GetPenTipPoints(segments)), drawingAttributes);
                return stroke.GetGeometry();
            }
        }

        /// <summary>
        /// Maps segment index i of max to a pressure scale falling from 1 to nearly 0. For max = 5:
        /// i = 0 gives 1, 1 gives 0.75, 2 gives 0.5, 3 gives 0.25, and 4 gives 0, raised to
        /// float.Epsilon to stay positive. A max of 1 or less returns 1, avoiding division by zero.
        /// </summary>
        private float GetPenTipPressure(int i, int max)
        {
            if (max <= 1)
            {
                return 1;
            }

            float result = ((float)max - i - 1) / (max - 1);
            result = Math.Max(float.Epsilon, result);
            result = Math.Min(1, result);
            return result;
        }

        /// <summary>
        /// Index i in SelectMany is the segment's position in the queue's enumeration order, so
        /// every point of one segment gets the same scale.
        /// </summary>
        private IEnumerable<StylusPoint> GetPenTipPoints(FixedQueue<Segment> segments)
        {
            return segments.SelectMany((x, i) =>
                x.StylusPointCollection.Select(
                    p =>
                        new StylusPoint(p.X, p.Y, p.PressureFactor*GetPenTipPressure(i, segments.Count))));
        }

        protected override Element CreateStaticInk(StylusPointCollection points, WritingContext context)
        {
            // 牺牲历史重量
            // 收集所有点（IEnumerable）
            var stylusPoints = GetPenTipPoints(context.Data as FixedQueue<Segment>).Reverse().ToArray();

            // Truncating keeps pos within points.Count.
            if (stylusPoints.Length > points.Count)
            {
                // 数组保留最后的"前points.Count"项
                stylusPoints = stylusPoints.Take(points.Count).ToArray();
            }

            int pos = 1;
            foreach (StylusPoint p in stylusPoints)
            {
                if (points.Count - pos < 0)
                {
                    break;
                }

                // 更改上一段最后"stylusPoints.Length"项
                var stylusPoint = points[points.Count - pos];
                points[points.Count - pos] = new StylusPoint(stylusPoint.X, stylusPoint.Y, p.PressureFactor);

                pos++;
            }

            return base.CreateStaticInk(points, context);
        }

        private struct Segment
        {
#pragma warning disable 169 // suppressed "Field is never used." This field is used in lambda expression
#pragma warning disable 414 // suppressed "Field is assigned but its value is never used." Same as above
            public Geometry Geometry;

            public StylusPointCollection StylusPointCollection;
#pragma warning restore 169
#pragma warning restore 414
        }
    }
}
