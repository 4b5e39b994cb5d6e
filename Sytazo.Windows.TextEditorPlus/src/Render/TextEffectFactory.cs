/*
 * Builds the effect layers for a run of text characters. GetTextEffectContainers draws a main
 * container holding one DrawingVisual per non-reflection effect in ascending Priority, each from
 * the drawer registered for the args' exact type. When reflection args are present, it adds a
 * mirrored, faded clone of that main container. CreateEffectChar and CreateTextEffectChar wrap
 * those containers in a UIElementContainer. Drawers are single shared instances kept in a static
 * map, so each use resets one with SetDataInfo before it draws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Render
{
	static class TextEffectFactory
	{

		#region WithoutRenderManager

		/// <summary>
		/// 创建文本吸附效果,y轴镜像扩展
		/// </summary>
		/// <param name="textCharVisuals"></param>
		/// <param name="effectArgs"></param>
		/// <param name="baseLine"></param>
		/// <param name="arrangingType"></param>
		/// <returns></returns>
		internal static UIElementContainer CreateTextEffectChar(List<TextCharVisual> textCharVisuals, EffectArgsCollection effectArgs,
															 double baseLine = 0, ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			// Null underline data is enough for FillDrawer, which reads it only for
			// DrawType.Underline.
			return CreateEffectChar(textCharVisuals, effectArgs, DrawType.TextChar, null, baseLine, arrangingType);
		}


		/// <summary>
		/// 创建文本效果,y轴镜像扩展
		/// </summary>
		/// <param name="textCharVisuals">字符视觉元素</param>
		/// <param name="effectArgs">效果参数</param>
		/// <param name="drawType"></param>
		/// <param name="underlineRenderData"></param>
		/// <param name="baseLine"></param>
		/// <param name="arrangingType"></param>
		/// <returns></returns>
		internal static UIElementContainer CreateEffectChar(List<TextCharVisual> textCharVisuals, EffectArgsCollection effectArgs, DrawType drawType,
														 UnderlineRenderData underlineRenderData,
														 double baseLine = 0, ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			var textExtensionContainer = new UIElementContainer(false);
			var textEffectViews = GetTextEffectContainers(textCharVisuals, effectArgs, drawType, underlineRenderData, baseLine, arrangingType);
			textExtensionContainer.AddChildren(textEffectViews);
			return textExtensionContainer;
		}

		internal static List<DrawingVisualContainer> GetTextEffectContainers(List<TextCharVisual> textCharVisuals, EffectArgsCollection effectArgs,
																	   DrawType drawType, UnderlineRenderData underlineRenderData, double baseLine,
																	   ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			var containers = new List<DrawingVisualContainer>();
			// The reflection is cloned from this container, so the container must be fully drawn
			// first. The returned list holds the main container first and the reflection second.
			var mostContainer = CreateEffectContainer(textCharVisuals, effectArgs, drawType, underlineRenderData, baseLine, arrangingType);
			containers.Add(mostContainer);
			if (effectArgs.ContainsType(typeof(ReflectionEffectArgs)))
			{
				var reflectionContainer = CreateReflectionContainer(textCharVisuals, effectArgs, drawType, baseLine, mostContainer,
																 arrangingType);
				containers.Add(reflectionContainer);
			}
			return containers;
		}

		/// <summary>
		/// eg:
		/// baseline=10;keytip char(A=10-(-10))(y=-10->10)
		/// y=10-(y-10)=20-y
		/// </summary>
		/// <returns></returns>
		/// r1=c-(c-y)
		/// r2=c+(y-c)
		private static DrawingVisualContainer CreateReflectionContainer(List<TextCharVisual> textCharVisuals, EffectArgsCollection effectArgs,
																  DrawType drawType, double baseLine, DrawingVisualContainer visualContainer,
																  ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			// The flip is ScaleTransform(1,-1) about CenterY when horizontal and
			// ScaleTransform(-1,1) about CenterX otherwise, so a coordinate v maps to 2*center -
			// v.
			var containerClone = visualContainer.Clone();
			var reflectionEffectArgs = effectArgs.OfType<ReflectionEffectArgs>().First();
			var yScale = arrangingType == ArrangingType.Horizontal ? 1 : -1;
			var yOffset = arrangingType == ArrangingType.Horizontal ? -1 : 1;
			//处理下划线
			if (drawType == DrawType.Underline)
			{
				// Underline drawers place their line relative to the first character's top, or its
				// left when vertical, so the mirror center is moved into that same frame.
				var minTop = arrangingType == ArrangingType.Horizontal
					? textCharVisuals.First().Bounds.Top
					: textCharVisuals.First().Bounds.Left;
				containerClone.RenderTransform = arrangingType == ArrangingType.Horizontal
					? new ScaleTransform(yScale, yOffset)
					{
						CenterY = baseLine - minTop + reflectionEffectArgs.ReflectionDistance
					}
					: new ScaleTransform(yScale, yOffset)
					{
						CenterX = baseLine - minTop - reflectionEffectArgs.ReflectionDistance
					};
			}
			else //其他几种处理
			{
				// Example, horizontal with baseLine 10 and ReflectionDistance 2: the center is 12,
				// so y maps to 24 - y and a glyph top at 4 lands at 20.
				containerClone.RenderTransform = arrangingType == ArrangingType.Horizontal
					? new ScaleTransform(yScale, yOffset)
					{
						CenterY = baseLine + reflectionEffectArgs.ReflectionDistance
					}
					: new ScaleTransform(yScale, yOffset)
					{
						CenterX = baseLine - reflectionEffectArgs.ReflectionDistance
					};
			}

			// The mask runs top to bottom when horizontal and left to right otherwise, in relative
			// units of the container's bounds.
			var opacityMask = new LinearGradientBrush()
			{
				StartPoint = new Point(),
				EndPoint = arrangingType == ArrangingType.Horizontal ? new Point(0, 1) : new Point(1, 0)
			};


			var stopCollection = new GradientStopCollection();
			double startOptical, middleOptical, endOptical;
			if (arrangingType == ArrangingType.Horizontal)
			{
				// Example with ReflectionDepth 0.5: transparent at 0.1, the middle color at 0.5,
				// opaque at 1. With depth 0.2 the stops are 0, 0.4 and 1.
				startOptical = System.Math.Max(0, reflectionEffectArgs.ReflectionDepth - 0.4);
				middleOptical = System.Math.Max(0.4, reflectionEffectArgs.ReflectionDepth);
				endOptical = 1;
			}
			else
			{
				// Example with depth 0.5: transparent at 0.5, the middle color at 0.1, opaque at
				// 0.
				startOptical = System.Math.Max(0.4, reflectionEffectArgs.ReflectionDepth);
				middleOptical = System.Math.Max(0, reflectionEffectArgs.ReflectionDepth - 0.4);
				endOptical = 0;
			}
			stopCollection.Add(new GradientStop(Colors.Transparent, startOptical));
			stopCollection.Add(new GradientStop(BrushCreator.GetOrCreate("#22222222").Color, middleOptical));
			stopCollection.Add(new GradientStop(BrushCreator.GetOrCreate("#ff000000").Color, endOptical));
			opacityMask.GradientStops = stopCollection;
			// Example: ReflectionOpacity 0.5 and Opacity 0.8 give 0.4.
			containerClone.Opacity = reflectionEffectArgs.ReflectionOpacity * reflectionEffectArgs.Opacity;
			containerClone.OpacityMask = opacityMask;
			return containerClone;
		}


		private static DrawingVisualContainer CreateEffectContainer(List<TextCharVisual> textCharVisuals, EffectArgsCollection effectArgs, DrawType drawType, UnderlineRenderData underlineRenderData, double baseLine, ArrangingType arrangingType = ArrangingType.Horizontal)
		{
			var container = new DrawingVisualContainer();
			// Reflection args are drawn as a separate layer and have no drawer entry, so all of
			// them are left out here whatever their priority.
			foreach (var args in effectArgs.OrderBy(x => x.Priority).Where(x => !(x is ReflectionEffectArgs)))
			{
				// The lookup is by exact runtime type, so args whose type has no entry throw.
				var drawer = CreateTextEffectDrawer(args);
				// SetDataInfo replaces the shared drawer's state and gives it a new DrawingVisual.
				// That visual is added to the container right after drawing, before the drawer can
				// be reused.
				drawer.SetDataInfo(args, textCharVisuals, baseLine, underlineRenderData, arrangingType);
				drawer.DrawEffect(drawType);
				container.AddChild(drawer.DrawingVisual);
			}
			//只有text：effectArgs为reflection
			if (effectArgs.Count == 1 && effectArgs.First() is ReflectionEffectArgs)
			{
				// With reflection as the only effect, the loop above drew nothing, so a
				// NormalDrawer supplies the plain text for the reflection to mirror.
				var normalDrawer = new NormalDrawer();
				normalDrawer.SetDataInfo(effectArgs.First(), textCharVisuals, baseLine, underlineRenderData, arrangingType);
				normalDrawer.DrawEffect(drawType);
				container.AddChild(normalDrawer.DrawingVisual);
			}

			return container;
		}

		private readonly static Dictionary<Type, DrawerBase> _drawerCollection;

		static TextEffectFactory()
		{
			#region 初始化类型工厂类

			// One instance per args type, shared by every call. NormalDrawer is not listed and is
			// created directly.
			_drawerCollection = new Dictionary<Type, DrawerBase>
			{
				{ typeof(FrameEffectArgs), new FrameDrawer () },
				{ typeof(PerspectiveEffectArgs), new PerspectiveDrawer () },
				{ typeof(FillEffectArgs), new FillDrawer () },
				{ typeof(HaloEffectArgs), new HaloDrawer () },
				{ typeof(ShadowEffectArgs), new ShadowDrawer() }
			};
			#endregion

		}

		private static DrawerBase CreateTextEffectDrawer(ITextEffectArgs effectArgs)
		{
			// Throws KeyNotFoundException for an unlisted type, including subclasses of listed
			// types.
			return _drawerCollection[effectArgs.GetType()];
		}

		#endregion

	}
}
