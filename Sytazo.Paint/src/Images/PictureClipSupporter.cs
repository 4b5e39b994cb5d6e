/*
 * Extension methods that crop a Picture and convert between its pixel viewbox and saved region
 * shapes. ImageClip maps a clip frame given relative to the picture's displayed bounds into image
 * pixels, then moves the bounds so the kept area stays where it appeared under the picture's
 * rotation. SetViewBoxRectByRegion and ToRegion convert in opposite directions and are used by
 * Picture's load and save.
 */
using System.Windows;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Mathematics.Geometries;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 图片的剪切相关接口
    /// </summary>
    public static class PictureClipSupporter
    {
        /// <summary>
        /// Sizes at or below zero fall back to the element's Width and Height; positive ones pass
        /// through.
        /// </summary>
        public static void Restrict(this Picture picture, double oriWidth, double oriHeight, out double width, out double height)
        {
            width = oriWidth;
            height = oriHeight;
            if (width <= 0)
            {
                width = picture.Width;
            }
            if (height <= 0)
            {
                height = picture.Height;
            }
        }

        /// <summary>
        /// 剪切图片。
        /// </summary>
        public static void ImageClip(this Picture picture, Rect pictureBounds, Rect clipFrameBounds, ClippingShape clippingShape)
        {
            // Ratio of displayed to natural size, e.g. an 800x600 image shown at 400x300 gives
            // 0.5, so a 100-wide clip frame becomes a 200-pixel viewbox.
            double oriWidthRatio = pictureBounds.Width / picture.OriginalSize.Width;
            double oriHeightRatio = pictureBounds.Height / picture.OriginalSize.Height;
            // The Viewbox setter then turns these pixels into the adapter's relative units.
            picture.Viewbox = new Rect(clipFrameBounds.Left / oriWidthRatio, clipFrameBounds.Top / oriHeightRatio, clipFrameBounds.Width / oriWidthRatio, clipFrameBounds.Height / oriHeightRatio);
            
            //计算图片原来的中心坐标
            var center0 = Geometry2D.Center(pictureBounds);

            // The clip frame in absolute coordinates, before the rotation correction.
            var restrictedMask = new Rect(pictureBounds.Left + clipFrameBounds.Left, pictureBounds.Top + clipFrameBounds.Top, clipFrameBounds.Width, clipFrameBounds.Height);

            //计算裁剪框的中心坐标
            var centerN = Geometry2D.Center(restrictedMask);

            //计算图片中心坐标以及图片裁剪框中心坐标的差值
            var delta1 = new Vector(centerN.X - center0.X, center0.Y - centerN.Y);

            //将图片中心指向其裁剪框中心的向量先反向的逆时针旋转picture.Rotation弧度（这对应着“还原”旋转角度），然后再顺时针旋转picture.Rotation弧度
            //（这对应着“叠加”旋转角度）。这两个过程的结果是一个“逆时针旋转了picture.Rotation弧度”的向量。
            //返回的向量则表示“旋转后的向量 - 旋转前的向量”
            var delta2 = Geometry2D.Rotate(delta1, picture.Rotation) - delta1;
            // delta2 comes from a y-up vector (center0.Y minus centerN.Y), so its Y is subtracted
            // from Top to return to screen coordinates; the size stays that of the clip frame.
            picture.Bounds = new Rect(restrictedMask.Left + delta2.X, restrictedMask.Top - delta2.Y,
            restrictedMask.Width, restrictedMask.Height);
            picture.ClippingShape = clippingShape;
            // The effect is refreshed only when one is present.
            if (!picture.ElementEffect.HaveEffect)
            {
                return;
            }
            picture.ElementEffect?.RefreshEffect();
        }

        /// <summary>
        /// 设置ViewBox以及依据ViewBox设置Picture的ClippingShape
        /// </summary>
        public static void SetViewBoxRectByRegion(this Picture picture, Region region)
        {
            // A region that is neither a rectangle nor an ellipse leaves clipping and viewbox
            // unchanged.
            var rect = region as RectangleRegion;
            if (rect != null)
            {
                picture.ClippingShape = ClippingShape.Rectangle;
                double w, h;
                picture.Restrict(rect.Width, rect.Height, out w, out h);
                
                picture.Viewbox = new Rect {Location = new Point(rect.Left, rect.Top), Width = w, Height = h };
            }
            var ellipse = region as EllipseRegion;
            if (ellipse != null)
            {
                picture.ClippingShape = ClippingShape.Ellipse;
                double w, h;
                // Ellipse regions store centre and radii; the box is centre minus radius with
                // diameters as size, e.g. centre (50, 40), radii (30, 20) gives (20, 20, 60, 40).
                picture.Restrict(ellipse.RadiusX * 2.0, ellipse.RadiusY * 2.0, out w, out h);
                picture.Viewbox = new Rect {Location = new Point(ellipse.CenterX - ellipse.RadiusX, ellipse.CenterY - ellipse.RadiusY),Width = w,Height = h };
            }
        }

        /// <summary>
        /// 将Rect转为Region
        /// </summary>
        public static Region ToRegion(this Rect rect, ClippingShape clippingShape)
        {
            switch (clippingShape)
            {
                case ClippingShape.Rectangle:
                    return new RectangleRegion(rect.Left, rect.Top, rect.Width, rect.Height);
                case ClippingShape.Ellipse:
                    // Inscribed ellipse: the rect's centre, with half width and half height as
                    // radii. Others and unknown shapes yield no region.
                    return new EllipseRegion(Geometry2D.Center(rect).X, Geometry2D.Center(rect).Y, rect.Width / 2, rect.Height / 2);
                case ClippingShape.Others:
                    return null;
                default:
                    return null;
            }
        }
    }
}
