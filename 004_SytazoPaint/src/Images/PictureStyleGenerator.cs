using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sytazo.Windows;

namespace Sytazo.Paint.Images
{
    internal static class PictureStyleGenerator
    {
        internal static void Update(Picture picture, Panel styleFrameHost, PictureStyleType pictureStyleType)
        {
            picture.ElementEffect.ClearEffect();
            styleFrameHost.Children.Clear();
            switch (pictureStyleType)
            {
                case PictureStyleType.None:
                    break;
                case PictureStyleType.ShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame0", new Thickness(29), new Thickness(-22), new Thickness(0), new Thickness(0));
                    break;
                case PictureStyleType.Reflection:
                    picture.ElementEffect.ReflectionType = ReflectionType.Reflection0Pt;
                    break;
                case PictureStyleType.FrameShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame1", new Thickness(29), new Thickness(-28), new Thickness(8), new Thickness(-8));
                    break;
                case PictureStyleType.FrameShadowBottom:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame2", new Thickness(29), new Thickness(-11, -16, -11, -20), new Thickness(8), new Thickness(-8));
                    break;
                case PictureStyleType.FrameInnerShadowAround:
                    CreatePictureFrame(picture, styleFrameHost, "Image.Picture.PictureFrame3", new Thickness(29), new Thickness(-22), new Thickness(8), new Thickness(-8));
                    break;
                default:
                    break;
            }
        }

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
            rectangle.Fill = FillImageExtension.CreateAttachedBrush(rectangle, source, imageThickness, null);
            styleFrameHost.Children.Add(border);
            styleFrameHost.Children.Add(rectangle);
        }
    }
}
