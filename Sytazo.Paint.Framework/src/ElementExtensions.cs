using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.GeometryMath;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 给原来的 Element 添加一些额外的扩展方法
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// 对指定元素引发内部选中事件
        /// </summary>
        /// <typeparam name="T">选择的元素类型</typeparam>
        /// <param name="element">引发事件和被选中的元素</param>
        /// <param name="parent">被选中元素的父级</param>
        /// <param name="selectedItems">被选中的元素</param>
        public static void InnerSelect<T>(this Element element, object parent, params T[] selectedItems)
        {
            element.RaiseEvent(new RoutedInnerCollectionChangedEventArgs<object>(Slide.InnerSelectionChangedEvent,
                    element, parent, selectedItems.Select(item => (object) item).ToList()));
        }

        /// <summary>
        /// 获取可视化原点
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="rotation"></param>
        /// <param name="logicalOrigin"></param>
        /// <returns></returns>
        public static Point GetVisualOriginPoint(Rect bounds, double rotation, Point logicalOrigin)
        {
            // The half-size point is the rotation pivot, so the logical origin turns about the
            // element's centre in pixel space before being scaled back to 0..1 units.
            var mod = new Point(bounds.Width / 2, bounds.Height / 2);

            // Scaling by Width and Height first keeps the rotation in real pixels; rotating the
            // normalised point would skew it on non-square bounds.
            var vector =
                new Point(logicalOrigin.X * bounds.Width, logicalOrigin.Y * bounds.Height).Rotate( mod, rotation);
            // Zero width or height divides by zero and yields NaN or infinity here.
            return new Point(vector.X / bounds.Width, vector.Y / bounds.Height);
        }

        /// <summary>
        /// 获取变换后的原点
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="rotation"></param>
        /// <param name="visualOrigin"></param>
        /// <returns></returns>
        public static Point GetLogicalOriginPoint(Rect bounds, double rotation, Point visualOrigin)
        {
            var mod = new Point(bounds.Width / 2, bounds.Height / 2);

            // This undoes GetVisualOriginPoint: shift to centre-relative, rotate by the negated
            // angle, shift back. For 100x50 bounds and visual origin (0.5, 0.5), m is (0,0), so
            // the result stays (0.5, 0.5) for any angle.
            var m = new Point(bounds.Width * visualOrigin.X, bounds.Height * visualOrigin.Y) - mod;
            var logicalOrigin = m.GetRotateVector(-rotation) + mod;

            // Zero width or height divides by zero here as well.
            return new Point(logicalOrigin.X / bounds.Width, logicalOrigin.Y / bounds.Height);
        }

        /// <summary>
        /// 沿指定点通过设置 Location Rotation 属性的方式旋转<paramref name="element"/>
        /// </summary>
        /// <param name="element">要旋转的Element</param>
        /// <param name="angle">要旋转的角度</param>
        /// <param name="originInSlide">指定旋转点在演示文稿里的坐标</param>
        /// <remarks>会改变 Bounds</remarks>
        public static void RotateAt(this Element element, double angle, Point originInSlide)
        {
            var oldBounds = element.Bounds;

            var center = oldBounds.Center();

            // v is how far the centre moves when it orbits originInSlide by angle; the sign is
            // negated because the helper's rotation direction is opposite to the Rotation
            // property's. Around the centre itself v is zero, so only Rotation changes.
            var v = (center - originInSlide).Rotate(-angle) + originInSlide - center;
            
            // Location is set from the bounds captured before Rotation changes, because writing
            // Rotation can alter Bounds.
            element.Location = oldBounds.Location + v;
            element.Rotation += angle;
        }

        /// <summary>
        /// 元素局部逻辑坐标 `以（0，0）为原点，以（1 ，1）为原点坐标的坐标系` 转换为元素所在的演示文稿上逻辑坐标
        /// </summary>
        /// <param name="element">具备 Bounds 信息的元素</param>
        /// <param name="visualOrigin">局部逻辑坐标 `以（0，0）为原点，以（1 ，1）为原点坐标的坐标系`</param>
        /// <returns></returns>
        /// <remarks>
        ///     会忽略 <see cref="UIElement.RenderTransform">RenderTransform</see> 和 <see cref="FrameworkElement.Margin">Margin</see>
        /// </remarks>
        public static Point OriginToSlide(this Element element, Point visualOrigin)
        {
            var bounds = element.Bounds;
            // Uses Location plus unrotated Width and Height, so the result is in slide units
            // before rotation is applied.
            return new Point(element.Location.X + bounds.Width * visualOrigin.X, element.Location.Y + bounds.Height * visualOrigin.Y);
        }

        /// <summary>
        /// 沿 <see cref="Element.LogicalOriginPoint">LogicalOriginPoint</see> 指定点通过设置 Location Rotation 属性的方式旋转<paramref name="element"/>
        /// </summary>
        /// <param name="element">要旋转的Element</param>
        /// <param name="angle">要旋转的角度</param>
        /// <remarks>会改变 Bounds</remarks>
        public static void RotateAtOrigin(this Element element, double angle)
        {
            // LogicalOriginPoint is stored unrotated; it is mapped through the current Rotation
            // first so the pivot lands where the origin is drawn.
            var origin = GetVisualOriginPoint(element.Bounds, element.Rotation, element.LogicalOriginPoint);
            var originInSlide = element.OriginToSlide(origin);

            element.RotateAt(angle, originInSlide);
        }

        /// <summary>
        /// 获取 <paramref name="element"/> 的 Counterpart
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        /// <remarks>
        ///     每次调用都会对这个 Element 进行一次序列化与反序列化。
        ///     注意性能
        /// </remarks>
        [Pure, CanBeNull]
        public static T GetCounterpart<T>(this T element) where T : Element
        {
            var counterpart = element.GetCounterpartWithoutOffset();

            var slide = Slide.GetSlide(element);

            if (slide != null && counterpart != null)
            {
                // The source's on-slide position comes from the live visual tree, because the copy
                // has not been laid out yet.
                var pointInSlide = element.TranslatePoint(default, slide); // 获取元素所在位置
                var transform = counterpart.RenderTransform.Value; // 获取他的 RenderTransform 来修正位置
                // The copy's RenderTransform offset is subtracted so applying it again does not
                // move the copy twice.
                var translation = pointInSlide - new Point(transform .OffsetX, transform .OffsetY); // 获取偏移量

                //设置新的位置
                var bounds = counterpart.Bounds;
                // Bounds is a struct, so it is offset on a local copy and written back; offsetting
                // the property's value in place would be lost.
                bounds.Offset(translation);
                counterpart.Bounds = bounds;
            }

            // With no slide, the copy keeps its serialised position unchanged.
            return counterpart;
        }

        /// <summary>
        /// 弱化表达语义的 [GetCounterpart]，代替表达意思为出白话意思：获取这个元素的副本
        /// </summary>
        /// <param name="element"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <remarks>
        ///     相当于重新序列化和反序列化一下
        /// </remarks>
        [Pure, CanBeNull]
        public static T GetCounterpartWithoutOffset<T>(this T element) where T : Element
        {
            // 重新序列化一下，和复制没有区别
            var counterpart = element.GetElementSaveInfo()?.Clone().ToElement();

            if (counterpart == null)
            {
                return null;
            }

            // The clone comes from the save info, which may yield a different runtime type; if it
            // is not a T, this cast throws.
            return (T) counterpart;
        }
    }
}
