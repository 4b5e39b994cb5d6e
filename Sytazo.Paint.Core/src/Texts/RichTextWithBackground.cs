/*
 * Shows rich text on top of an image used as the element's background. The constructor sizes the
 * element and its padding to 0.45 of the image's pixel size. On its first Transform it records the
 * padding as fractions of the current size. Each later Transform keeps the original aspect ratio
 * and rescales the padding. Size, original size, padding and image path are saved and restored
 * through SaveInfo.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Sytazo.Windows.Controls;
using System.Collections.Generic;
using Sytazo.Paint.Figures;
using System.Windows.Controls;
using Sytazo.Windows.Storage;
using System.Windows.Media;

namespace Sytazo.Paint.Texts
{
    [Transform(PermittedTransforms.FixedRatioTransformWidthNeitherRotationNorFlipping)]
    public class RichTextWithBackground : RichTextElement
    {
        #region Fields

        private BitmapImage _backgroundImage;

        //hardcode the image size may be not user friendly. instead set this ratio for a better appearance.
        private const double AdjustRatio = 0.45;

        /// <summary>
        /// These hold the size from construction or load, and they are the reference that Transform
        /// uses for the aspect ratio.
        /// </summary>
        private double _originWidth;
        private double _orignHeight;

        /// <summary>
        /// Padding as a fraction of width or height, captured on the first Transform.
        /// </summary>
        private double _leftRatio;
        private double _topRatio;
        private double _rightRatio;
        private double _bottomRatio;

        /// <summary>
        /// Not saved, so after SetObjectData the first Transform captures the ratios again from the
        /// loaded padding.
        /// </summary>
        private bool _ratioSetted;

        #endregion

        public BitmapImage BackgroundImage 
        {
            get
            {
                return _backgroundImage; 
            } 
            set
            {
                _backgroundImage = value;
                // Setting the image always replaces Background with a new ImageBrush of that
                // image.
                Background = new ImageBrush(value);
            }
        }

        public RichTextWithBackground()
        {
           
        }

        public RichTextWithBackground(BitmapImage backgroundImage, Thickness textPadding, double fontSize)
        {
            BackgroundImage = backgroundImage;
            // For example, a 400×200 pixel image gives a 180×90 element.
            Width = backgroundImage.PixelWidth * AdjustRatio;
            Height = backgroundImage.PixelHeight * AdjustRatio;
            _originWidth = Width;
            _orignHeight = Height;
            Text.Padding = new Thickness(textPadding.Left * AdjustRatio, textPadding.Top * AdjustRatio,
                                         textPadding.Right * AdjustRatio, textPadding.Bottom * AdjustRatio);
            Text.FontSize = fontSize;
        }

        public override SlideRect GetCustomizedBounds(IInputElement relativeTo)
        {
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // The bounds come from the render transform's offset and the explicit Width and
            // Height, not from the measured size.
            return new SlideRect(RenderTransform.Value.OffsetX, RenderTransform.Value.OffsetY, Width, Height);
        }

        public override IEnumerable<SlidePoint> GetCustomizedHitTestPoints(UIElement relativeTo)
        {
            // The rectangle runs between the element's top-left and bottom-right corners,
            // translated into relativeTo's coordinates, and 10 is passed to the interpolation.
            return PointInterpolation.GetInterpolatedPoints(
                       new SlideRect(
                           (SlidePoint)TranslatePoint(new Point(0, 0), relativeTo),
                           (SlidePoint)TranslatePoint(new Point(ActualWidth, ActualHeight), relativeTo)), 10);
        }

        public override void Transform(TransformDelta delta)
        {
            // A NaN height (auto size) is replaced by the rendered height, so the ratios and
            // scaling below have a number to work with.
            if (double.IsNaN(Height))
            {
                Height = ActualHeight;
            }
            if (!_ratioSetted)
            {
                _ratioSetted = true;
                // For example, a left padding of 18 on a width of 180 gives a ratio of 0.1.
                _leftRatio = Text.Padding.Left / Width;
                _topRatio = Text.Padding.Top / Height;
                _rightRatio = Text.Padding.Right / Width;
                _bottomRatio = Text.Padding.Bottom / Height;
            }
            double originWidth = Width;
            base.Transform(delta);
            // Only a change in width rescales the height. With an original size of 180×90, a new
            // width of 360 gives a height of 180.
            if (Math.Abs(originWidth - Width) > 0.001)
            {
                Height = Width / _originWidth * _orignHeight;
            }

            // Padding is rebuilt from the stored ratios on every Transform, so text keeps its
            // place on the image as the element grows or shrinks.
            var paddingLeft = Width*_leftRatio;
            var paddingTop = Height*_topRatio;
            var paddingRight = Width * _rightRatio;
            var paddingBottom = Height*_bottomRatio;
            Text.Padding = new Thickness(paddingLeft, paddingTop, paddingRight, paddingBottom);
        }

        protected override void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            base.OnTextChanged(sender, textChangedEventArgs);
            // Runs after the base handling, so any MaxWidth set there is lifted.
            MaxWidth = double.PositiveInfinity;
        }
        
        public override SaveInfo GetObjectData()
        {
            var saveInfo = base.GetObjectData();

            saveInfo.SetDouble("Height", Height);
            saveInfo.SetDouble("OriginWidth", _originWidth);
            // The key "OrignHeight" must match the one SetObjectData reads.
            saveInfo.SetDouble("OrignHeight", _orignHeight);
            saveInfo.SetThickness("TextPadding", Text.Padding);
            // Only the local file path of the image URI is stored, and SetObjectData reloads the
            // image from that path.
            saveInfo.AddResource("BackgroundImagePath", BackgroundImage.UriSource.LocalPath);
            return saveInfo;
        }

        public override void SetObjectData(SaveInfo info)
        {
            Height = info.GetDouble("Height");
            _originWidth = info.GetDouble("OriginWidth");
            _orignHeight = info.GetDouble("OrignHeight");
            Text.Padding = info.GetThickness("TextPadding");
            BackgroundImage = new BitmapImage(new Uri(info.GetResource("BackgroundImagePath")));
            // The base data is applied last, after this element's own fields.
            base.SetObjectData(info);
        }
    }
}
