/*
 * Shows a list of inks as effect paths from an IPathEffectBuilder while keeping the source inks so
 * the effect can be rebuilt. The paths are placed in a grid that spans from the origin to the
 * container bounds' right and bottom edges, and a Fill-stretched Viewbox scales that grid to the
 * element's Bounds. CreateFromInks positions the element at the builder's origin bounds,
 * ChangeEffect rebuilds from InkList, and GetSaveInfo and SetSaveInfo round-trip paths, inks and
 * container bounds.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks.Storage;
using Sytazo.Storage;
using Sytazo.Windows.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sytazo.Paint.Inks.InkEffectModule
{
	public class VisualEffectInkElement : Element,
		ISavable<VisualEffectInkElementSaveInfo>,
		IElementSaveInfo,
		IPermittedTransform
	{
		/// <summary>
		/// Used when loading: both lists stay null until SetSaveInfo runs.
		/// </summary>
		public VisualEffectInkElement()
		{
			m_ElementSaveInfoProvider = this.GetElementSaveInfoProvider<VisualEffectInkElementSaveInfo>();
			IsErasable = true;
			m_PathList = null;
			m_InkList = null;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="inkList">用来生成此特效笔迹元素的原始笔迹列表</param>
		/// <param name="pathList">特效笔迹的路径集合</param>
		/// <param name="containerBounds">特效笔迹对应容器的范围（与<paramref name="pathList"/>配合用来计算出现位置）</param>
		private VisualEffectInkElement(List<Ink> inkList, List<Path> pathList, Rect containerBounds)
			: this()
		{
			// An empty ink list is rejected because ChangeEffect rebuilds the paths from these
			// inks.
			if (inkList.Count == 0)
			{
				throw new ArgumentException($"传入的 Ink 列表至少需要包含一个元素", nameof(inkList));
			}
			m_InkList = inkList;
			UpdateElementView(pathList, containerBounds);
		}

		private void UpdateElementView(List<Path> pathList, Rect containerBounds)
		{
			if (pathList.Count == 0)
			{
				throw new ArgumentException($"传入的 Path 列表至少需要包含一个元素", nameof(pathList));
			}

			m_PathList = pathList;

			m_ContainerBounds = containerBounds;

			// The grid spans from the origin to the bounds' far edges. For bounds (10, 20, 100,
			// 50) it is 110 by 70, and each path is offset by a 10, 20 margin.
			var mockMainPathBounds = new Size(containerBounds.X + containerBounds.Width, containerBounds.Y + containerBounds.Height);
			var container = new Grid
			{
				Width = mockMainPathBounds.Width,
				Height = mockMainPathBounds.Height
			};
			foreach (var path in pathList)
			{
				// path 的原点移动到 mockRenderRect 的原点，用于适配伸缩
				// 再加上 containerBounds 边界的偏移量，即得到最终位置
				path.Margin = new Thickness(containerBounds.X, containerBounds.Y, 0, 0);
				container.Children.Add(path);
			}

			Children.Clear();
			// Stretch.Fill scales the grid to the element's size, so changing Bounds resizes the
			// paths with it.
			Children.Add(new Viewbox
			{
				Child = container,
				Stretch = Stretch.Fill
			});

			// 重设裁剪区域
			ClipGeometry = new RectangleGeometry(new Rect(mockMainPathBounds));
		}

		public IReadOnlyList<Path> PathList => m_PathList;

		public IReadOnlyList<Ink> InkList => m_InkList;

		public void ChangeEffect(IPathEffectBuilder pathEffectBuilder)
		{
			var (pathList, boundsOfTarget) = pathEffectBuilder.Create(InkList, out _);
			var newElemRect = boundsOfTarget;
			// Location is kept, and the size becomes the new target's right and bottom edges,
			// matching the grid size set in UpdateElementView.
			Bounds = new Rect(Bounds.Location, new Size(newElemRect.Right, newElemRect.Bottom));
			UpdateElementView(pathList, boundsOfTarget);
		}

		/// <summary>
		/// 根据 ink 创建 visualEffectInkElement，原始 ink 信息会保存在 visualEffectInkElement 中
		/// </summary>
		public static VisualEffectInkElement CreateFromInks(IEnumerable<Ink> inkCollection, IPathEffectBuilder pathEffectBuilder)
		{
			// The builder reports the origin bounds; if it produced no paths or no bounds, the
			// result is null.
			var element = Create(inkCollection.ToList(), pathEffectBuilder, out var originPathBounds);
			if (element is null || originPathBounds is not Rect originMainPathBounds)
			{
				return null;
			}
			var mockMainPathBounds = element.m_ContainerBounds;
			var bounds = originMainPathBounds;
			// Position comes from the builder's origin bounds, and size comes from the container's
			// right and bottom edges.
			bounds.Size = new Size(mockMainPathBounds.Right, mockMainPathBounds.Bottom);
			element.Bounds = bounds;
			return element;
		}

		// 根据 笔迹信息 生成 特效笔迹元素
		private static VisualEffectInkElement Create(List<Ink> inkList, IPathEffectBuilder pathEffectBuilder, out Rect? originMainPathBounds)
		{
			var (pathList, boundsOfTarget) = pathEffectBuilder.Create(inkList, out originMainPathBounds);
			if (pathList.Count == 0)
			{
				return null;
			}

			return new VisualEffectInkElement(inkList, pathList, boundsOfTarget);
		}

		public PermittedTransforms PermittedTransform =>
			PermittedTransforms.Translate |
			PermittedTransforms.Rotate |
			PermittedTransforms.RotateTransform |
			PermittedTransforms.FlippingFlag;

		public VisualEffectInkElementSaveInfo GetSaveInfo()
		{
			List<VisualEffectInkPathInfo> pathInfoList = new();
			foreach (var path in m_PathList)
			{
				var info = new VisualEffectInkPathInfo
				{
					Fill = (Sytazo.Storage.Standard.Brush)path.Fill,
					PathData = path.Data,
					Stroke = (Sytazo.Storage.Standard.Brush)path.Stroke,
					StrokeThickness = path.StrokeThickness,
					StrokeDashArray = path.StrokeDashArray?.ToList() ?? new List<double>(),
					StrokeDashOffset = path.StrokeDashOffset,
					StrokeDashCap = path.StrokeDashCap
				};
				pathInfoList.Add(info);
			}
			return new VisualEffectInkElementSaveInfo
			{
				PathList = pathInfoList,
				InkList = m_InkList.Select(ink => (InkSaveInfo)ink.GetElementSaveInfo()).ToList(),
				ContainerBounds = (Sytazo.Storage.Standard.Rect)m_ContainerBounds
			};
		}

		public void SetSaveInfo(VisualEffectInkElementSaveInfo saveInfo)
		{
			List<Path> pathList = new();
			foreach (var info in saveInfo.PathList)
			{
				var path = new Path
				{
					Data = info.PathData,
					Fill = (Brush)info.Fill,
					Stroke = (Brush)info.Stroke,
					StrokeThickness = info.StrokeThickness,
					StrokeDashArray = new DoubleCollection(info.StrokeDashArray),
					StrokeDashOffset = info.StrokeDashOffset,
					StrokeDashCap = info.StrokeDashCap
				};
				pathList.Add(path);
			}
			m_PathList = pathList;
			// Inks are rebuilt from their own save infos; Bounds are not restored by this method.
			m_InkList = saveInfo.InkList.Select(ink => (Ink)ink.ToElement()).ToList();
			UpdateElementView(m_PathList, (Rect)saveInfo.ContainerBounds);
		}

		public IElementSaveInfoProvider ElementSaveInfoProvider => m_ElementSaveInfoProvider;

		/// <summary>
		/// 特效笔迹的路径集合，会从 <see cref="m_InkList"/> 中重新计算
		/// </summary>
		private List<Path> m_PathList;

		/// <summary>
		/// 用来生成此特效笔迹元素的原始笔迹列表
		/// </summary>
		private List<Ink> m_InkList;

		/// <summary>
		/// 特效笔迹的容器范围（保存时会同步保存）
		/// </summary>
		private Rect m_ContainerBounds;

		private readonly IElementSaveInfoProvider m_ElementSaveInfoProvider;
	}
}
