using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Images
{
    internal static class PictureStyleGenerator
    {
        /// <summary>
        /// Frames whose shadow does not fall on the picture's own rectangle, with the rule that moves
        /// the rectangle to where the frame is drawn.
        /// </summary>
        internal static readonly Dictionary<PictureRahmenType, IBoundsOffsetController> RahmanShadowOffset = new()
        {
            [PictureRahmenType.RectOverlapFrame] = new RectOverlapFrameReflectionOffset(),
        };

        /// <summary>
        /// Image frames that give their own rigid bounds instead of an outline path.
        /// </summary>
        internal static readonly Dictionary<PictureRahmenType, IImageRahmenRigidBoundsGeometry> RigidBoundsOffset = new();

        /// <summary>
        /// Width of an image frame for each step of its width index.
        /// </summary>
        private const double ImageRahmenWidthStep = 10;

        /// <summary>
        /// Corner radius of the rounded frames, as a share of the shorter side.
        /// </summary>
        private const double RoundRectRadiusRatio = 0.1;

        /// <summary>
        /// A preset replaces the preset visuals, its effects and any frame; Empty and cropping to a
        /// shape keep the effects and leave the image unstyled, so a frame or crop goes on top.
        /// </summary>
        internal static void SetPicturePresetStyle(this Picture picture, PicturePresetStyleType style)
        {
            if (style != PicturePresetStyleType.CroppingWithShape && picture.PictureCropToShapeInfo == null)
            {
                picture.ClearInnerClip();
            }

            switch (style)
            {
                case PicturePresetStyleType.CurveRhombusFrame:
                case PicturePresetStyleType.RoundRectFrame:
                case PicturePresetStyleType.EllipseFrame:
                    picture.RemoveStyleFrameHost();
                    picture.InnerClip(CreateFrameGeometry(style.ToString(), new Size(picture.Width, picture.Height)));
                    break;
                case PicturePresetStyleType.Empty:
                case PicturePresetStyleType.CroppingWithShape:
                    picture.RemoveStyleFrameHost();
                    break;
                default:
                    Update(picture, picture.GetStyleFrameHost(), style);
                    if (picture.GetStyleFrameHost().Children.Count == 0)
                    {
                        picture.RemoveStyleFrameHost();
                    }

                    break;
            }
        }

        /// <summary>
        /// Draws the frame: a line of the frame's brush, thickness and dash along the picture's
        /// outline, or a white band of the image frame's width. Empty and None remove the frame.
        /// </summary>
        internal static void SetPictureRahmenStyle(this Picture picture, PictureRahmenInfo rahmenInfo, bool clearPresetStyle)
        {
            if (rahmenInfo == null || rahmenInfo.PictureRahmenType is PictureRahmenType.Empty or PictureRahmenType.None)
            {
                picture.RemoveStyleFrameHost();
                return;
            }

            if (clearPresetStyle && picture.PicturePresetStyle != PicturePresetStyleType.Empty)
            {
                picture.PicturePresetStyle = PicturePresetStyleType.Empty;
            }

            var size = new Size(picture.Width, picture.Height);
            var description = new PictureOutlineDescription();
            if (rahmenInfo is LineRahmenInfo line)
            {
                description.OutlineGeometry = GetOutlineGeometry(picture, size);
                description.OutlineBrush = line.LineRahmenBrush;
                description.OutlineThickness = line.LineRahmenThickness;
                description.OutlineType = rahmenInfo.PictureRahmenType switch
                {
                    PictureRahmenType.DotDashFrame => LineType.DotDash,
                    PictureRahmenType.LongDashFrame => LineType.LongDash,
                    _ => LineType.Normal,
                };
            }
            else if (rahmenInfo is ImageRahmenInfo image)
            {
                description.OutlineGeometry = rahmenInfo.PictureRahmenType switch
                {
                    PictureRahmenType.RoundRectFrame or PictureRahmenType.EllipseFrame or PictureRahmenType.CurveRhombusFrame =>
                        CreateFrameGeometry(rahmenInfo.PictureRahmenType.ToString(), size),
                    _ => GetOutlineGeometry(picture, size),
                };
                description.OutlineBrush = Brushes.White;
                description.OutlineThickness = image.ImageRahmenWidthIndex * ImageRahmenWidthStep;
                description.OutlineType = LineType.Normal;
            }

            PictureOutlineGenerator.UpdatePictureOutline(picture, description, picture.GetStyleFrameHost());
            picture.ElementEffect?.SetEffect();
        }

        /// <summary>
        /// Clips the image to the shape, draws the shape's outline with the crop's line settings and
        /// lays the shape's darker and lighter parts over the image.
        /// </summary>
        internal static void SetPictureCroppingWithShape(this Picture picture, PictureCropToShapeInfo cropToShapeInfo)
        {
            var size = new Size(picture.Width, picture.Height);
            var clip = cropToShapeInfo.GetClipGeometry(size);
            if (clip == null)
            {
                return;
            }

            picture.InnerCroppingWithShape(clip);
            // The cover and the outline each clear their own host, so they get one each.
            var host = picture.GetStyleFrameHost();
            host.Children.Clear();
            var coverHost = new Grid();
            var outlineHost = new Grid();
            host.Children.Add(coverHost);
            host.Children.Add(outlineHost);
            PictureCroppingShapeAdapter.UpdatePictureCropToShapeCover(cropToShapeInfo, coverHost);
            PictureOutlineGenerator.UpdatePictureOutline(picture, new PictureOutlineDescription
            {
                OutlineGeometry = cropToShapeInfo.GetStrokeGeometry(size) ?? clip,
                OutlineBrush = cropToShapeInfo.Foreground ?? Brushes.Transparent,
                OutlineThickness = cropToShapeInfo.Thickness,
                OutlineType = cropToShapeInfo.ToLineRahmenInfo().PictureRahmenType switch
                {
                    PictureRahmenType.DotDashFrame => LineType.DotDash,
                    PictureRahmenType.LongDashFrame => LineType.LongDash,
                    _ => LineType.Normal,
                },
            }, outlineHost);
            picture.ElementEffect?.SetEffect();
        }

        /// <summary>
        /// The outline that a line frame follows: the clip when the image is clipped, else its
        /// ellipse or rectangle.
        /// </summary>
        private static Geometry GetOutlineGeometry(Picture picture, Size size)
        {
            if (picture.PictureCropToShapeInfo?.GetStrokeGeometry(size) is { } stroke)
            {
                return stroke;
            }

            return picture.ClippingShape == ClippingShape.Ellipse
                ? new EllipseGeometry(new Rect(size))
                : new RectangleGeometry(new Rect(size));
        }

        private static Geometry CreateFrameGeometry(string frameName, Size size)
        {
            switch (frameName)
            {
                case nameof(PictureRahmenType.EllipseFrame):
                    return new EllipseGeometry(new Rect(size));
                case nameof(PictureRahmenType.RoundRectFrame):
                    var adjuster = new FixRoundRectangleGeometryAdjuster(RoundRectRadiusRatio);
                    var roundRect = adjuster.Adjust(new RectangleGeometry(new Rect(size)), new Point(), size);
                    roundRect.SetGeometryAdjuster(adjuster);
                    return roundRect;
                default:
                    // A rhombus whose sides bow inwards towards the centre.
                    var w = size.Width;
                    var h = size.Height;
                    var c = new Point(w / 2, h / 2);
                    var figure = new PathFigure { StartPoint = new Point(w / 2, 0), IsClosed = true };
                    figure.Segments.Add(new QuadraticBezierSegment(c, new Point(w, h / 2), true));
                    figure.Segments.Add(new QuadraticBezierSegment(c, new Point(w / 2, h), true));
                    figure.Segments.Add(new QuadraticBezierSegment(c, new Point(0, h / 2), true));
                    figure.Segments.Add(new QuadraticBezierSegment(c, new Point(w / 2, 0), true));
                    return new PathGeometry(new[] { figure });
            }
        }

        internal static void Update(Picture picture, Panel styleFrameHost, PicturePresetStyleType pictureStyleType)
        {
            picture.ElementEffect.ClearEffect();
            styleFrameHost.Children.Clear();
            switch (pictureStyleType)
            {
                case PicturePresetStyleType.None:
                    break;
                case PicturePresetStyleType.ShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame0", new Thickness(29), new Thickness(-22), new Thickness(0), new Thickness(0));
                    break;
                case PicturePresetStyleType.Reflection:
                    picture.ElementEffect.ReflectionType = ReflectionType.Reflection0Pt;
                    break;
                case PicturePresetStyleType.FrameShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame1", new Thickness(29), new Thickness(-28), new Thickness(8), new Thickness(-8));
                    break;
                case PicturePresetStyleType.FrameShadowBottom:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame2", new Thickness(29), new Thickness(-11, -16, -11, -20), new Thickness(8), new Thickness(-8));
                    break;
                case PicturePresetStyleType.FrameInnerShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame3", new Thickness(29), new Thickness(-22), new Thickness(8), new Thickness(-8));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The frame art is an application resource; without it no frame is drawn.
        /// </summary>
        private static void CreatePictureFrame(Picture picture, Panel styleFrameHost, string image, Thickness imageThickness, Thickness rectangleThickness, Thickness borderThickness, Thickness borderMargin)
        {
            if (!(picture.TryFindResource(image) is BitmapImage source))
            {
                return;
            }
            styleFrameHost.Children.Clear();
            var border = new Border
            {
                Margin = borderMargin,
                BorderBrush = Brushes.White,
                BorderThickness = borderThickness
            };
            var rectangle = new System.Windows.Shapes.Rectangle
            {
                Margin = rectangleThickness
            };
            rectangle.Fill = new ImageBrush(source);
            styleFrameHost.Children.Add(border);
            styleFrameHost.Children.Add(rectangle);
        }
    }
}
