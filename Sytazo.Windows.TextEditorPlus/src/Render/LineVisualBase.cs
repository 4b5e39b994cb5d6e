/*
 * Renders one laid-out line of text as a UIElement. Its children are the effect views, one
 * DrawingVisual holding the plain text, underlines and decorations, and extension views that take
 * no hit tests. The constructor fixes the child list once. ArrangeCore then places the effect and
 * extension views at their bounds, swapping width and height for views that rotate in
 * non-horizontal layouts. Dispose detaches the children and drops the drawing references, after
 * which arranging throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render
{
	/// <summary>
	/// 一行渲染
	/// </summary>
	internal sealed class LineVisualBase : UIElement, IDisposable
	{

		#region 构造器和相关

		static LineVisualBase()
		{
			// Every instance of this type defaults to no hit testing and to snapping to device
			// pixels.
			IsHitTestVisibleProperty.OverrideMetadata(typeof(LineVisualBase), new UIPropertyMetadata(false));
			SnapsToDevicePixelsProperty.OverrideMetadata(typeof(LineVisualBase), new PropertyMetadata(true));
		}

		private readonly List<Visual> _visual = new List<Visual>();
		/// <summary>
		/// Holds arrange rectangles with width and height swapped, only for extension views that
		/// rotate under a non-horizontal arrangement.
		/// </summary>
		private readonly Dictionary<ExtensionCharVisual, Rect> _needArrangeVisuals = new Dictionary<ExtensionCharVisual, Rect>();
		internal LineVisualBase(LineRenderData lineRenderData, ArrangingType arrangingType)
		{
			LineRenderData = lineRenderData;
			var allNoHitTestVisual = lineRenderData.CharVisuals.OfType<ExtensionCharVisual>()
												.Where(visual => !visual.IsHitTestVisible).ToList();

			_underlinesCharVisual = lineRenderData.Underlines;

			// Children are added in draw order: effect views first, then the text visual, then
			// extension views, so later ones paint over earlier ones.
			lineRenderData.EffectCharVisuals.ForEach(x =>
			{
				AddVisualChild(x.CharView);
				_visual.Add(x.CharView);
			});

			var textDrawingVisual = CreateTextVisual();

			AddVisualChild(textDrawingVisual);
			_visual.Add(textDrawingVisual);

			if (allNoHitTestVisual.Any())
			{

				allNoHitTestVisual.ForEach(x =>
				{
					//不能用DrawingVisual，会造成渲染之后的visualtree和传入的树不一致
					//必须要是UIElement  test case:连续的形状+括号 --- 涉及到更改配对符号的渲染
					//必须要保证传入的x=chart.View是UIElement的（即保证original一致）

					var lineBase = (VisualTreeHelper.GetParent(x.View) as LineVisualBase);
					// A Visual can have only one parent and AddVisualChild throws otherwise.
					// Clearing the old line removes all of that line's children, not only this
					// view.
					lineBase?.Clear();//把顶级的PARENT REF CLEAR掉->否则会虚指针

					AddVisualChild(x.View);
					_visual.Add(x.View);

					if (x.IsNeedRotationUnderVertical && (arrangingType != ArrangingType.Horizontal))
					{
						// Example: bounds at (5,10) sized 20x8 become an arrange rectangle at
						// (5,10) sized 8x20.
						var transRect = new Rect(x.Bounds.Location, new Size(x.Bounds.Height, x.Bounds.Width));
						_needArrangeVisuals.Add(x, transRect);
					}
				});


			}
		}

		~LineVisualBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// 清除所有视觉子元素
		/// </summary>
		internal void Clear()
		{
			_visual.ForEach(RemoveVisualChild);
			_visual.Clear();
		}

		private readonly List<UnderlineRenderData> _underlinesCharVisual;

		internal LineRenderData LineRenderData { get; }

		internal double Width { get; set; }


		internal double Height { get; set; }

		internal double StartArrangeOffset { get; set; }

		protected override int VisualChildrenCount => _visual.Count;

		private DrawingGroup _drawingGroup;
		//绘制行渲染
		private DrawingVisual CreateTextVisual()
		{
			// Geometry fills come first, then glyph runs, underlines and decorations, each drawn
			// over the previous one.
			var drawingGroup = new DrawingGroup();
			_drawingGroup = drawingGroup;

			var drawingContext = drawingGroup.Open();
			var optGeometry = OptimizeGeometry();

			foreach (var (geometry, brush) in optGeometry)
			{
				drawingContext.DrawGeometry(brush, null, geometry);
			}

			DrawGlyphRun(drawingContext);
			DrawUnderline(drawingContext);

			DrawTextEditorDecoration(drawingContext);

			drawingContext.Close();


			var drawingVisual = new DrawingVisual();
			// The DrawingBrush wraps the same group that is drawn into the visual.
			using (var dc = drawingVisual.RenderOpen())
			{
				DrawingBrush = new DrawingBrush(drawingGroup);
				dc.DrawDrawing(drawingGroup);
			}
			return drawingVisual;
		}

		private DrawingBrush DrawingBrush;

		private void DrawGlyphRun(DrawingContext drawingContext)
		{
			if (LineRenderData.CharVisuals.Count == 0) { return; }

			drawingContext.DrawingTextCharVisuals(
				LineRenderData
					.CharVisuals
					.OfType<TextCharVisual>(),
				null);
		}

		private void DrawTextEditorDecoration(DrawingContext drawingContext)
		{
			foreach (var item in this.LineRenderData.AttachedDecorationDataList)
			{
				var decoration = item.TextEditorDecoration;
				var bounds = item.Bounds;
				var foreground = item.Foreground;
				var innerVisual = decoration.BuildDecoration(bounds, foreground);
				drawingContext.DrawDrawing(innerVisual);
			}
		}

		private void DrawUnderline(DrawingContext drawingContext)
		{
			// These bounds are used as they stand, with no offset from the first character's top
			// as in GetUnderlinePoint. The line runs along the vertical middle of the bounds, and
			// the pen is as thick as the bounds are high.
			foreach (var underline in _underlinesCharVisual)
			{
				var u = underline.UnderlineBounds;
				var offset = u.Height / 2;
				Point left = new Point(u.Left, u.Y + offset), right = new Point(u.Right, u.Y + offset);
				drawingContext.DrawLine(
					new Pen(underline.Foreground, u.Height) { DashStyle = underline.DashStyle }, left, right);
			}
		}

		//测试用：添加行渲染每一个文本的边框
		private void AddTextCharBorder(DrawingContext drawingContext)
		{
			var brush = new SolidColorBrush(Color.FromArgb(0x10, 0xff, 0, 0));
			foreach (var charIndexes in LineRenderData.SamePropIndexes)
			{
				foreach (var charIndex in charIndexes)
				{
					drawingContext.DrawRectangle(null, new Pen(brush, 1), LineRenderData.CharVisuals[charIndex].Bounds);
				}
			}
		}

		/// <summary>
		/// For each group of same-property character indexes, merges the outlines of characters
		/// without glyph data into one Nonzero GeometryGroup painted with the foreground of the
		/// last character added. Example: for groups [[0,1,2],[3]], where 0 and 1 have geometry and
		/// 2 and 3 have glyph data, the result is one pair holding two geometries, and the second
		/// group is skipped.
		/// </summary>
		private List<(Geometry geometry, Brush brush)> OptimizeGeometry()
		{
			var list = new List<(Geometry geometry, Brush brush)>();
			var temp = new List<Geometry>();
			foreach (var charIndexes in LineRenderData.SamePropIndexes)
			{
				// The buffer is reused across groups. GeometryCollection copies its items, so
				// clearing the buffer does not affect groups already added.
				temp.Clear();
				Brush brush = null;
				foreach (var charIndex in charIndexes)
				{
					if (LineRenderData.CharVisuals[charIndex] is TextCharVisual charVisual)
					{
						var textGeometry = charVisual.TextGeometry;
						if (charVisual.GlyphData == null && !textGeometry.IsEmpty()) //可以添加
						{
							temp.Add(textGeometry);
							brush = charVisual.Foreground;
						}
					}
				}

				if (temp.Count > 0 && brush != null)
				{
					var geometryGroup = new GeometryGroup()
					{
						FillRule = FillRule.Nonzero,
						Children = new GeometryCollection(temp)
					};

					list.Add((geometryGroup, brush));
				}
			}
			return list;
		}

		/// <summary>
		/// Extension views with a stored swapped rectangle are arranged in it. Other extension
		/// views and all effect views use their own bounds.
		/// </summary>
		protected override void ArrangeCore(Rect finalRect)
		{
			if (_disposed)
			{
				throw new ObjectDisposedException(nameof(LineVisualBase), "行渲染已经被释放，不能再使用");
			}

			base.ArrangeCore(finalRect);

			var noHitTestVisual = LineRenderData.CharVisuals.OfType<ExtensionCharVisual>()
												.Where(visual => !visual.IsHitTestVisible);
			foreach (var charVisual in noHitTestVisual)
			{
				if (charVisual.IsNeedRotationUnderVertical && _needArrangeVisuals.Any())
				{
					charVisual.View.Arrange(_needArrangeVisuals[charVisual]);
				}
				else
				{
					charVisual.View.Arrange(charVisual.Bounds);
				}
			}

			foreach (var item in LineRenderData.EffectCharVisuals)
			{
				item.CharView.Arrange(item.Bounds);
			}
		}

		/// <summary>
		/// Nothing is drawn here, because all content comes from the child visuals.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
		}

		protected override Visual GetVisualChild(int index)
		{
			return _visual[index];
		}

		protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
		{
			return null;
		}

		protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
		{
			return null;
		}

		private bool _disposed;

		public bool IsDisposed => _disposed;

		/// <summary>
		/// 释放内部所有资源
		/// </summary>
		private void Dispose(bool disposing)
		{
			// A second call does nothing. From the finalizer disposing is false, so the children
			// stay attached and the drawing group keeps its children. Both paths clear the lists,
			// mark the instance dead and disposed, and drop the drawing references.
			if (!_disposed)
			{
				if (disposing)
				{
					//释放托管状态（托管对象）
					_drawingGroup.Children.Clear();
					Clear();
				}
				//将大型字段设置为空

				_underlinesCharVisual.Clear();
				_needArrangeVisuals.Clear();
				// IsAlive is set false in both the dispose and finalize paths.
				IsAlive = false;
				_disposed = true;
				DrawingBrush = null;
				_drawingGroup = null;
			}
		}

		/// <summary>
		/// 释放内部所有资源
		/// </summary>
		public void Dispose()
		{
			//不要更改此代码。请将清理代码放入上面的Dispose（Boolean）中。
			Dispose(true);
			// Suppressing finalization keeps the finalizer from running the cleanup a second time.
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// This class only sets it, to false, on disposal.
		/// </summary>
		internal bool IsAlive { get; set; }
	}
}
