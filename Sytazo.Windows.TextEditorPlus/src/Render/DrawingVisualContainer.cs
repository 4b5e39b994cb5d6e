/*
 * Hosts a list of DrawingVisuals as the visual children of a UIElement and can copy them into a
 * new container. AddChild both records a visual and registers it with AddVisualChild, and the
 * count and index overrides expose that same list to WPF layout and rendering.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace Sytazo.Windows.TextEditorPlus.Render
{
	/// <summary>
	/// <see cref="DrawingVisual"/>集合容器
	/// </summary>
	public class DrawingVisualContainer : UIElement
	{
		/// <summary>
		/// 向该容器添加一个visual children
		/// </summary>
		/// <param name="visual"></param>
		public void AddChild(DrawingVisual visual)
		{
			if (visual == null) throw new ArgumentNullException(nameof(visual));

			_visuals.Add(visual);
			AddVisualChild(visual);
		}

		/// <summary>
		/// 向该容器添加集合中visual children
		/// </summary>
		/// <param name="visuals"></param>
		public void AddChildren(List<DrawingVisual> visuals)
		{
			if (visuals == null) throw new ArgumentNullException(nameof(visuals));

			visuals.ForEach(AddChild);
		}

		protected override int VisualChildrenCount => _visuals.Count;

		protected override Visual GetVisualChild(int index)
		{
			return _visuals[index];
		}

		/// <summary>
		/// Both point and geometry hit tests return null, so the container is never reported as
		/// hit.
		/// </summary>
		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
		{
			return null;
		}

		protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
		{
			return null;
		}

		//DrawingVisual-DrawingGroup引用相等警告
		//方案，使用StreamGeometry+StreamGeometryContext代替
		//可以共享geometry，但每个visual需重绘一个item
		//避免存储DrawingVisual->Brush->Drawing这条链，避免内存逃逸
		internal DrawingVisualContainer Clone()
		{
			var container = new DrawingVisualContainer();
			foreach (var drawingVisual in this._visuals)
			{
				// Each clone child replays the source visual's drawing content in a new
				// DrawingVisual, so transforms and opacity set on the clone's container leave the
				// source untouched.
				var originGroup = VisualTreeHelper.GetDrawing(drawingVisual);
				var cloneVisual = new DrawingVisual();
				var ctx = cloneVisual.RenderOpen();

				ctx.DrawDrawing(originGroup);
				ctx.Close();

				container.AddChild(cloneVisual);
			}
			return container;
		}

		/// <summary>
		/// List order is child order: index 0 is drawn first and later children paint on top.
		/// </summary>
		private readonly List<DrawingVisual> _visuals = new List<DrawingVisual>();
	}
}
