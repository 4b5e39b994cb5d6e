/*
 * Turns a set of inks into a layered list of WPF paths: a main path plus optional shadow and
 * second-shadow paths, each styled from its own PathEffectProperty. The union of the inks' stroke
 * outlines is the shared base. A non-zero widen thickness rebuilds a widened outline from the ink
 * points, offsets shift each layer right or down, and shadows can be cut by the main shape. Create
 * also returns a container rectangle sized from the original bounds, and GetLocationOffset gives
 * the matching position shift from the same settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// Ink阴影绘制
    /// </summary>
    public class ShadowInkPathEffectBuilder : IPathEffectBuilder
    {
        /// <summary>
        /// 实际主绘制对应的效果
        /// </summary>
        public PathEffectProperty MainPathEffectProperty { get; set; }

        /// <summary>
        /// 阴影绘制的效果
        /// </summary>
        public PathEffectProperty ShadowPathEffectProperty { get; set; }

        /// <summary>
        /// 二级阴影绘制的效果
        /// </summary>
        public PathEffectProperty SecondShadowPathEffectProperty { get; set; }

        /// <summary>
        /// 是否应该进行阴影路径裁剪，根据主路径
        /// </summary>
        public bool ShouldClipShadowByMain { get; set; }

        /// <summary>
        /// 是否应该进行二级阴影路径裁剪，根据主路径
        /// </summary>
        public bool ShouldClipSecondShadowByMain { get; set; }

        /// <summary>
        /// 容器偏移量，主要增加的是与主路径的距离属性
        /// </summary>
        public Vector ContainerOffset { get; set; }

        /// <summary>
        /// 扩大大小，主要增加的神目笔刷绘制的效果范围，导致路径会被裁剪
        /// </summary>
        public Size ContainerExpandSize { get; set; }

        /// <summary>
        /// 快速创建效果列表
        /// </summary>
        /// <param name="inks">原始墨迹</param>
        /// <param name="originMainPathBounds">输出的原始堆栈墨迹的大小，主要为了后续动画调整位置刚刚好</param>
        /// <returns></returns>
        public (List<Path> paths, Rect containerRect) Create(IEnumerable<Ink> inks, out Rect? originMainPathBounds)
        {
            // At least one of the three effects must be set, or an ArgumentException is thrown.
            if (ShadowPathEffectProperty is null && MainPathEffectProperty is null && SecondShadowPathEffectProperty is null)
                throw new ArgumentException();

            var pathList = new List<Path>();

            var inksList = inks.ToList();
            // The geometry is null when the list is empty, and that case returns an empty list
            // with Rect.Empty and null bounds.
            var originGeometry = CreateOriginGeometryFromInks(inksList);//获取原始的堆栈墨迹几何数据

            // PathGeometry转为Path
            System.Windows.Shapes.Path originPath = originGeometry == null ? null : new System.Windows.Shapes.Path { Data = originGeometry };

            originMainPathBounds = originGeometry?.Bounds;

            if (originGeometry == null)
                return (pathList, Rect.Empty);

            originPath.Fill = Brushes.Red;
            // mainPath is the same object as originPath. If no main effect is set, it is not added
            // to the list, but its Data is still passed to the shadows as the clip shape.
            var mainPath = originPath;

            if (MainPathEffectProperty != null)//如果设置的主路径，则创建最终主路径
            {
                mainPath.Fill = MainPathEffectProperty.Fill;
                mainPath.Stroke = MainPathEffectProperty.Stroke;
                mainPath.StrokeThickness = MainPathEffectProperty.StrokeThickness;
                mainPath.StrokeDashArray = MainPathEffectProperty.StrokeDashArray;
                mainPath.StrokeDashCap = MainPathEffectProperty.StrokeDashCap;
                mainPath.StrokeDashOffset = MainPathEffectProperty.StrokeDashOffset;


                // The clone shields originGeometry, which the shadows clone again later, from the
                // transform set below when GetFinalPath hands the geometry back unchanged.
                Geometry finalPath = GetFinalPath(inksList, MainPathEffectProperty, mainPath.Data.Clone());




                var offset = MainPathEffectProperty.Offset;

                // Negative offsets are rejected with NotSupportedException, so only right and down
                // shifts are allowed.
                if (offset.X < 0 || offset.Y < 0)
                {
                    throw new NotSupportedException("暂时只支持向右下角的阴影");
                }

                if (offset.X != 0 || offset.Y != 0)
                {
                    // Setting Transform and then unioning with an empty geometry bakes the shift
                    // into the figures. For example, offset (4, 2) moves the shape 4 right and 2
                    // down and leaves an identity transform.
                    finalPath.Transform = new TranslateTransform(offset.X, offset.Y);
                    finalPath = Geometry.Combine(finalPath, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
                }

                mainPath.Data = finalPath;
                pathList.Add(mainPath);
            }

            if (ShadowPathEffectProperty != null)//加入阴影
            {
                // Each shadow is inserted at index 0, so the final order is second shadow, shadow,
                // then main path last.
                pathList.Insert(0, CreateShadowPath(inksList, ShadowPathEffectProperty, originGeometry, mainPath.Data, ShouldClipShadowByMain));
            }

            if (SecondShadowPathEffectProperty != null)//加入二级阴影
            {
                pathList.Insert(0, CreateShadowPath(inksList, SecondShadowPathEffectProperty, originGeometry, mainPath.Data, ShouldClipSecondShadowByMain));
            }

            Rect containerRect;
            // The container starts at (0,0) with the size of the original union, then moves by
            // ContainerOffset and grows by ContainerExpandSize. For example, size 100x40, offset
            // (5,5) and expand (10,10) give a 110x50 rect at (5,5).
            if (originMainPathBounds.HasValue == false)
                containerRect = mainPath.Data.Bounds;
            else
                containerRect = new Rect() { Location = new Point(0, 0), Size = originMainPathBounds.Value.Size };

            containerRect.Location = new Point(containerRect.Location.X + ContainerOffset.X, containerRect.Location.Y + ContainerOffset.Y);
            containerRect.Size = new Size(containerRect.Width + ContainerExpandSize.Width, containerRect.Height + ContainerExpandSize.Height);

            return (pathList, containerRect);
        }
        /// <summary>
        /// 获取相对于原始的偏移（可能因为两个设置的路径效果产生偏移）
        /// </summary>
        public Vector GetLocationOffset()
        {
            // The widen thickness and the offsets come from the first non-null effect, in the
            // order main, shadow, second shadow.
            var mainPathEffectProperty = MainPathEffectProperty;
            var shadowPathEffectProperty = ShadowPathEffectProperty;
            var secondShadowPathEffectProperty = SecondShadowPathEffectProperty;

            var widenStrokeThickness = mainPathEffectProperty?.WidenStrokeThickness
                ?? shadowPathEffectProperty?.WidenStrokeThickness
                ?? secondShadowPathEffectProperty?.WidenStrokeThickness
                ?? 0;

            var x = ContainerOffset.X + widenStrokeThickness / 4;
            // ContainerOffset and a quarter of the widen thickness are added only when a main
            // effect exists; otherwise the shadow's raw offset is used. For example,
            // ContainerOffset (2,2), widen 8 and main offset (3,1) give (3+2+2, 1+2+2) = (7,5).
            var xOffset = mainPathEffectProperty?.Offset.X + x
                ?? shadowPathEffectProperty?.Offset.X
                ?? secondShadowPathEffectProperty?.Offset.X
                ?? 0;

            var y = ContainerOffset.Y + widenStrokeThickness / 4;
            var yOffset = mainPathEffectProperty?.Offset.Y + y
                ?? shadowPathEffectProperty?.Offset.Y
                ?? secondShadowPathEffectProperty?.Offset.Y
                ?? 0;

            return new Vector(xOffset, yOffset);
        }
        /// <summary>
        /// 创建原始路径
        /// </summary>
        /// <param name="inksList"></param>
        private static PathGeometry CreateOriginGeometryFromInks(List<Ink> inksList)
        {
            PathGeometry outputGeometry = null;
            foreach (var ink in inksList)
            {
                // Each ink's InnerStroke outline is unioned in turn, and an empty list leaves the
                // result null.
                var strokeOutline = ink.InnerStroke.GetGeometry();
                if (outputGeometry == null)
                {
                    outputGeometry = PathGeometry.CreateFromGeometry(strokeOutline);
                }
                else
                {
                    outputGeometry = Geometry.Combine(outputGeometry, strokeOutline, GeometryCombineMode.Union, Transform.Identity);
                }
            }

            return outputGeometry;
        }

        /// <summary>
        /// 创建阴影路径
        /// </summary>
        private System.Windows.Shapes.Path CreateShadowPath(IEnumerable<Ink> inks, PathEffectProperty shadowPathEffectProperty, Geometry originGeometry, Geometry mainGeometry, bool clipByMain)
        {
            var offset = shadowPathEffectProperty.Offset;

            // The same right-and-down restriction applies here as for the main path.
            if (offset.X < 0 || offset.Y < 0)
            {
                throw new NotSupportedException("暂时只支持向右下角的阴影");
            }

            // The geometry is cloned so the shift below does not change the shared original
            // geometry.
            var shadowGeometry = originGeometry.Clone();

            Geometry finalPath = GetFinalPath(inks, shadowPathEffectProperty, shadowGeometry);

            if (offset.X != 0 || offset.Y != 0)
            {
                finalPath.Transform = new TranslateTransform(offset.X, offset.Y);
                finalPath = Geometry.Combine(finalPath, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
            }

            if (clipByMain)
            {
                // Exclude removes the part of the shadow covered by the main shape, leaving only
                // what shows beside it.
                finalPath = Geometry.Combine(finalPath, mainGeometry, GeometryCombineMode.Exclude, Transform.Identity);
            }

            var shadowPath = new System.Windows.Shapes.Path { Data = finalPath };

            shadowPath.Fill = shadowPathEffectProperty.Fill;
            shadowPath.Stroke = shadowPathEffectProperty.Stroke;
            shadowPath.StrokeThickness = shadowPathEffectProperty.StrokeThickness;
            // A null dash array is left unset, so the path keeps its own default.
            if (shadowPathEffectProperty.StrokeDashArray != null)
            {
                shadowPath.StrokeDashArray = shadowPathEffectProperty.StrokeDashArray;
            }
            shadowPath.StrokeDashOffset = shadowPathEffectProperty.StrokeDashOffset;
            shadowPath.StrokeDashCap = shadowPathEffectProperty.StrokeDashCap;
            return shadowPath;
        }

        /// <summary>
        /// 获取最终的路径
        /// </summary>
        /// <param name="inks"></param>
        /// <param name="pathEffectProperty"></param>
        /// <param name="geometry"></param>
        /// <returns></returns>
        private static Geometry GetFinalPath(IEnumerable<Ink> inks, PathEffectProperty pathEffectProperty, Geometry geometry)
        {
            // A widen thickness within 0.00001 of zero keeps the given geometry. Otherwise the
            // outline is rebuilt from the ink points at that thickness, with its bounds moved to
            // start at (0,0), and a null rebuild falls back to the given geometry.
            var finalPath = Nearly.Equals(pathEffectProperty.WidenStrokeThickness, 0d, 0.00001) ? geometry : InkGeometryHelper.CreateGeometryFromInks(inks, pathEffectProperty.WidenStrokeThickness, out _);
            if (finalPath is null)
                finalPath = geometry;
            return finalPath;
        }
    }
}
