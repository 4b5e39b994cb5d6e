/*
 * Works out the on-screen outline and bounds of one Element from its Bounds, Rotation,
 * RenderTransform and the outline geometry the element defines. GetTransformInfo does the core
 * work: it clones the outline, rotates it about the centre of the element's size, keeps any
 * transform the outline already carries, and appends the render transform. The bounds methods
 * build on that result and can widen it by the stroke thickness reported through
 * OutlineDefinitionContext. DefineOutline fills the context, which is read afterwards, so the same
 * instance must be passed in and then inspected.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework
{
    public sealed class ElementOutline : DispatcherObject
    {
        private readonly Element element;

        /// <summary>
        /// A null element throws here, so no other method needs to check it.
        /// </summary>
        public ElementOutline([NotNull]Element associatedElement)
        {
            this.element = associatedElement ?? throw new ArgumentNullException(nameof(associatedElement));
        }

        #region 挺危险的破冰 API

        /// <summary>
        /// Rotates by Rotation about the centre of the bounds' size, moves to the bounds' position,
        /// then applies the element's Transform. For bounds (10,20,100,50), the rotation centre is
        /// (50,25) before the shift by (10,20).
        /// </summary>
        public Matrix GetVisuallyEquivalentTransformMatrix()
        {
            var bounds = this.element.Bounds;
            var radians = this.element.Rotation;
            var transformMatrix = this.element.Transform;

            Matrix transform = Matrix.Identity;
            transform.RotateAt(radians, bounds.Width / 2, bounds.Height / 2);
            transform.Translate(bounds.X, bounds.Y);

            transform.Append(transformMatrix);
            return transform;
        }

        #endregion

        #region GetTransformInfo 获取变换后的信息

        #region 获取具体信息

        // 方案说明
        // 先通过 将 IElement.DefineOutline 获取的外轮廓进行适当的变换
        // 然后再通过 IElement.TransformedBounds 获取最外接矩形
        internal Geometry GetTransformInfo(OutlineDefinitionContext context = null)
        {
            // A missing context is replaced, so DefineOutline always has one to fill.
            context = context ?? new OutlineDefinitionContext();

            // 避免出现二次计算的问题
            if (this.element is ITransformedBounds transformedBounds)
            {
                return new RectangleGeometry(transformedBounds.TransformedBounds);
            }

            var elementBounds = this.element.Bounds;
            // The rotation centre comes from a rect of the element's size placed at the origin. A
            // 100×50 element therefore rotates about (50,25), whatever its position.
            var oldCenter = Geometry2D.Center(new Rect(elementBounds.Size));
            var newAngle = this.element.Rotation;

            Geometry originGeometry = this.element.DefineOutline(context);
            // When there is no outline, Debug builds throw. Otherwise a 1×1 rectangle at the
            // origin is returned.
            if (originGeometry is null)
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentException($"传入的 {this.element.GetType().FullName} 获取不到外接矩形，此异常仅 Debug 下抛出");
                }

                return new RectangleGeometry(new Rect(default, new Point(1, 1)));
            }

            // Cloned so that setting Transform below leaves the geometry the element returned
            // unchanged.
            var geometry = originGeometry.Clone();

            // Children apply in order: the rotation first, then the outline's own transform, then
            // RenderTransform.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(new RotateTransform
            {
                Angle = newAngle,
                CenterX = oldCenter.X,
                CenterY = oldCenter.Y
            });

            // The outline's own transform is skipped when it is null or Equals Transform.Identity.
            if (!(geometry.Transform is null) &&
                !Equals(geometry.Transform, Transform.Identity))
            {
                transformGroup.Children.Add(geometry.Transform);
            }

            transformGroup.Children.Add(this.element.RenderTransform);

            geometry.Transform = transformGroup;
            return geometry;
        }

        // 方案说明
        // 先通过 将 IElement.DefineOutline 获取的外轮廓进行适当的变换
        // 然后再通过 IElement.TransformedBounds 获取最外接矩形
        internal Geometry GetTransformInfo(OutlineDefinitionContext context, bool includeOutlineThickness)
        {
            // The caller's context is not passed down. A fresh context records whether
            // DefineOutline already included the thickness, while the width added comes from the
            // caller's context.Thickness. When includeOutlineThickness is false, context is not
            // read at all.
            var subContext = new OutlineDefinitionContext();
            if (includeOutlineThickness)
            {
                Geometry geometry = this.GetTransformInfo(subContext);
                return subContext.IsThicknessIncluded
                    ? geometry
                    : subContext.IncludeLineThickness(geometry, context.Thickness);
            }

            return this.GetTransformInfo(subContext);
        }

        #endregion

        #region 常用使用到的功能

        /// <summary>
        /// Returns the stored Bounds and Rotation, ignoring the outline and the render transform.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public (Rect bounds, double rotation) ToBoundsRotation()
        {
            // 保持细节，只转换了 旋转角度
            return (this.element.Bounds, this.element.Rotation);
        }

        // 转换成 Bounds 和 Angle
        // 方案说明
        // 先通过 IElement.DefineOutline 获取原始外接矩形 originBounds
        // 然后通过 IElement.RenderTransformInfo 将原始外接矩形转换为最后变换后存在的外接矩形。
        public (Rect bounds, double angle) ToFinalBoundsRotation()
        {
            // The geometry's transform is removed briefly to read the untransformed outline
            // bounds, then put back.
            var transformedGeometry = this.GetTransformInfo();

            var transform = transformedGeometry.Transform;

            // 先恢复原来 Rect
            transformedGeometry.Transform = null;
            var originRect = transformedGeometry.Bounds;

            // 再恢复到原来
            transformedGeometry.Transform = transform;

            // Splits the combined matrix into scale, angle and translation, using centres derived
            // from the outline size.
            var (scaleVector, angle, transVector) = TransformMatrix.MatrixToGroup(
                transform.Value,
                TransformMatrix.Centers.ScaleAtZeroRotateAtCenter(originRect.Size));

            // 那么只获取缩放部分吧
            // 注：不获取倾斜部分，因为完全没有办法用 Rect 矩形表示

            // 这里是为了获取缩放坐标值
            originRect.Scale(scaleVector.X, scaleVector.Y);
            // Skew is dropped because a Rect cannot hold it. Rect.Scale multiplies position and
            // size, and the translation is then added. For example, a 10×10 rect at (0,0) with
            // scale 2 and translation (5,5) becomes 20×20 at (5,5).
            originRect.Offset(transVector);
            return (originRect, angle);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Rect GetExternalBounds(bool includeOutlineThickness = true)
        {
            // Thickness is added only when it is requested, when DefineOutline did not already
            // include it, and when Nearly.Equals with tolerance 0.125 does not treat it as 0.
            var context = new OutlineDefinitionContext();

            var geometry = this.GetTransformInfo(context);

            // 是否计算线宽
            // 判断有无相应的直接包括线宽模式，并且还得判断线宽是否为 0
            if (includeOutlineThickness &&
                !context.IsThicknessIncluded &&
                !Nearly.Equals(context.Thickness, 0, 0.125))
            {
                return context.IncludeLineThickness(geometry, context.Thickness).Bounds;
            }

            return geometry.Bounds;
        }

        /// <summary>
        /// Only the element's origin is mapped into relativeTo, and the local bounds are then
        /// shifted by that point. Any scale or rotation between the two is therefore not applied to
        /// the size.
        /// </summary>
        public Rect GetExternalBounds(
            [NotNull]UIElement relativeTo,
            bool includeOutlineThickness = true)
        {
            if (relativeTo is null)
            {
                throw new ArgumentNullException(nameof(relativeTo));
            }

            Rect bound = this.GetExternalBounds(includeOutlineThickness);

            Point point = this.element.TranslatePoint(new Point(), relativeTo);

            bound.Offset(point.X, point.Y);

            return bound;
        }

        // 通过 Bounds 再设置其具体变换
        // bounds.Width 和 bounds.Height 不能为 NaN
        public void SetFinalBounds(Rect bounds)
        {
            // Only Bounds is assigned; Rotation and RenderTransform keep their values.
            this.element.Bounds = bounds;
        }

        #endregion

        #endregion
    }
}
