/*
 * Draws selection feedback on an adorner over a board's render source: either a rectangle from a
 * fixed start point or a freehand polyline. Start clears any trace and records the start point
 * without showing anything. SetRectEnd and AddTracePoint(s) attach the adorner on first use
 * through Prepare and then draw. Clear resets the drawing and detaches the adorner. The slide
 * constructor converts slide points into board coordinates, while the board constructor passes
 * points through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 选择工具绘制轨迹和范围的轨迹呈现器
	/// </summary>
	public class SelectionTraceRenderer
	{
		[CanBeNull]
		private readonly AdornerLayer adornerLayer;

		[NotNull]
		private readonly TraceAdorner traceAdorner;

		[NotNull]
		private readonly Func<Point, Point> convertor;

		/// <summary>
		/// Held in converted coordinates; it anchors the rectangle in SetRectEnd.
		/// </summary>
		private Point pointStart;

		private bool hasLayouted;

		/// <summary>
		/// 初始化 <see cref="SelectionTraceRenderer"/> 类型的新实例
		/// </summary>
		public SelectionTraceRenderer([NotNull] Board board)
		{
			if (board is null)
				throw new ArgumentNullException(nameof(board));

			convertor = point => point;

			var element = Board.GetRenderSource(board);
			traceAdorner = new TraceAdorner(element, board.GetSettings<SelectionStyleSettings>());
			adornerLayer = AdornerLayer.GetAdornerLayer(element);
		}

		/// <summary>
		/// 初始化 <see cref="SelectionTraceRenderer"/> 类型的新实例
		/// </summary>
		public SelectionTraceRenderer([NotNull] Slide slide)
		{
			if (slide is null)
				throw new ArgumentNullException(nameof(slide));

			// The cast throws if the parent is not a Board; a null parent stays null and is looked
			// up again on each conversion until one is found.
			var board = (Board) slide.Parent;
			convertor = slidePoint =>
			{
				if (board is null)
					board = (Board) slide.Parent;
				// Until the slide has a board parent, points are passed through unchanged.
				return board is null ? slidePoint : slide.TranslatePoint(slidePoint, board);
			};

			var element = Board.GetRenderSource(slide);
			traceAdorner = new TraceAdorner(element, slide.GetSettings<SelectionStyleSettings>());
			adornerLayer = AdornerLayer.GetAdornerLayer(element);
		}

		/// <summary>
		/// 在指定点重绘追踪
		/// </summary>
		/// <param name="point">轨迹新的屏幕坐标</param>
		public void Start(Point point)
		{
			this.Clear();

			// The start point becomes the first path node, but it is not shown until Prepare
			// attaches the adorner on the next call.
			pointStart = convertor(point);
			traceAdorner.AppendPathNode(pointStart);
		}


		/// <summary>
		/// 在指定点重绘范围矩形
		/// </summary>
		/// <param name="point">矩形可变顶点的屏幕坐标</param>
		public void SetRectEnd(Point point)
		{
			Prepare();

			var pointEnd = convertor(point);
			// Rect normalizes the corners: start (10,10) and end (4,20) give X=4, Y=10, width 6,
			// height 10.
			var rect = new Rect(pointStart, pointEnd);
			traceAdorner.RenderRect(rect);
		}

		/// <summary>
		/// 在指定点添加轨迹
		/// </summary>
		/// <param name="point">轨迹新的屏幕坐标</param>
		public void AddTracePoint(Point point)
		{
			Prepare();

			var pointEnd = convertor(point);
			traceAdorner.AppendPathNode(pointEnd);
		}

		/// <summary>
		/// 在指定点添加轨迹
		/// </summary>
		/// <param name="points">轨迹新的屏幕坐标的序列</param>
		public void AddTracePoints(IEnumerable<Point> points)
		{
			Prepare();

			// Each point is converted as the adorner enumerates the sequence.
			traceAdorner.AppendPathNode(points.Select(x => convertor(x)));
		}

		/// <summary>
		/// 清理并强制清理追踪呈现器
		/// </summary>
		public void Clear()
		{
			// The trace is reset even when the adorner is not attached, so a start point that no
			// move followed does not stay in the next gesture's path. hasLayouted tracks
			// attachment, so Clear and Prepare add or remove the adorner at most once.
			traceAdorner.Clear();
			if (!hasLayouted)
				return;

			hasLayouted = false;

			adornerLayer?.Remove(traceAdorner);
		}

		private void Prepare()
		{
			if (hasLayouted)
				return;

			hasLayouted = true;
			// With no adorner layer nothing is displayed, but the flag still changes, so Clear and
			// Prepare stay paired.
			adornerLayer?.Add(traceAdorner);
		}

		private class TraceAdorner : Adorner
		{
			private Rect                       rectBand;
			private readonly PolyLineGeometryBuilder geometryBuilder = new PolyLineGeometryBuilder(false);

			private readonly SelectionStyleSettings settings;

			public TraceAdorner([NotNull] UIElement adornedElement, SelectionStyleSettings settings)
				: base(adornedElement)
			{
				this.settings = settings;
			}

			protected override void OnRender(DrawingContext dc)
			{
				if (!rectBand.IsEmpty)
				{
					// The rectangle and the path are never both present, because each setter
					// empties the other.
					dc.DrawSnappedRectangle(settings.RectFill, settings.RectPen, rectBand);
				}

				if (!geometryBuilder.IsEmpty)
				{
					dc.DrawGeometry(null, settings.PathPen, geometryBuilder.Geometry);
				}
			}

			public void RenderRect(Rect rect)
			{
				rectBand = rect;
				geometryBuilder.Reset();
				InvalidateVisual();
			}

			public void AppendPathNode(params Point[] points)
			{
				// The cast binds the call to the IEnumerable overload; without it the call would
				// resolve to this params method again.
				AppendPathNode((IEnumerable<Point>) points);
			}

			public void AppendPathNode(IEnumerable<Point> points)
			{
				// Adding path nodes discards any rectangle, so switching from rectangle to trace
				// shows only the path.
				rectBand = Rect.Empty;
				foreach (var pathPoint in points)
				{
					geometryBuilder.Add(pathPoint);
				}

				InvalidateVisual();
			}

			public void Clear()
			{
				rectBand = Rect.Empty;
				geometryBuilder.Reset();
				InvalidateVisual();
			}
		}
	}
}
