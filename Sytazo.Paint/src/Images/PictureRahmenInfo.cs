/*
 * Describes a picture's border as either an image border (ImageRahmenInfo, type values 1 to 99,
 * holding a width index) or a line border (LineRahmenInfo, type values 100 and up, holding a
 * thickness and a brush). CreatePictureRahmenInfo picks the subclass from a type name. The two
 * AreEqual overloads compare infos field by field, and the Brush overload is used inside the
 * line-border comparison. IsLineRahmen and IsImageRahmen report true only when the runtime
 * subclass and the numeric type range agree.
 */
using System;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Images
{
    /// <summary>
    /// 图片边框的信息。
    /// </summary>
    public abstract class PictureRahmenInfo
    {
        /// <summary>
        /// Both subclass constructors set this, but nothing ties its value to the subclass, which
        /// is why the two checks below test both.
        /// </summary>
        public PictureRahmenType PictureRahmenType { get; set; }

        //是否是线条边框
        public bool IsLineRahmen
        {
            get
            {
                PictureRahmenType rahmenType = PictureRahmenType;
                var i = (int) rahmenType;
                // Both conditions are needed: a LineRahmenInfo whose type is below 100 reports
                // false, and so does any ImageRahmenInfo.
                if (this is LineRahmenInfo && i >= 100)
                {
                    return true;
                }

                return false;
            }
        }

        //是否是图像边框
        public bool IsImageRahmen
        {
            get
            {
                PictureRahmenType rahmenType = PictureRahmenType;
                var i = (int) rahmenType;
                // The range is 1..99 inclusive, so a type value of 0, or of 100 and up, gives
                // false even on an ImageRahmenInfo.
                if (this is ImageRahmenInfo && i >= 1 && i <= 99)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 创建图片边框
        /// </summary>
        /// <param name="pictureRahmenType"></param>
        public static PictureRahmenInfo CreatePictureRahmenInfo(string pictureRahmenType)
        {
            // Matching ignores case, so "Foo" and "foo" parse alike; Enum.TryParse also accepts
            // numeric text, whose value then goes through the same range checks.
            if (System.Enum.TryParse(pictureRahmenType, true, out PictureRahmenType rahmenType))
            {
                // Values 1..99 become an image border with width index 0.
                if ((int) rahmenType < 100 && (int) rahmenType > 0)
                {
                    return new ImageRahmenInfo(rahmenType, 0);
                }
                else if ((int) rahmenType >= 100)
                {
                    // Values of 100 and up become a line border of thickness 0 with a white brush.
                    return new LineRahmenInfo(rahmenType, 0, Brushes.White);
                }
            }

            // Reached when parsing fails or the parsed value is 0 or negative, so the caller
            // always gets a non-null info.
            return new ImageRahmenInfo(PictureRahmenType.Empty, 0);
        }

        public static bool AreEqual(object obj, PictureRahmenInfo rahmenInfo)
        {
            // On object operands this is reference equality, so it also covers both arguments
            // being null.
            if (obj == rahmenInfo)
            {
                return true;
            }

            if (obj == null || rahmenInfo == null)
            {
                return false;
            }

            // Both arguments must be the same subclass; a line info compared with an image info
            // falls through to false.
            if (obj is LineRahmenInfo lineinfo && rahmenInfo is LineRahmenInfo rinfo)
            {
                // Brushes go through the Brush overload, so equal colors match even on different
                // brush instances; thickness differences up to 0.00001 are ignored.
                return lineinfo.PictureRahmenType == rinfo.PictureRahmenType
                       && AreEqual(lineinfo.LineRahmenBrush, rinfo.LineRahmenBrush)
                       && Nearly.Equals(lineinfo.LineRahmenThickness, rinfo.LineRahmenThickness, 0.00001);
            }
            else if (obj is ImageRahmenInfo imageRahmenInfo && rahmenInfo is ImageRahmenInfo rimageRahmenInfo)
            {
                return imageRahmenInfo.PictureRahmenType == rimageRahmenInfo.PictureRahmenType
                       && imageRahmenInfo.ImageRahmenWidthIndex == rimageRahmenInfo.ImageRahmenWidthIndex;
            }

            return false;
        }

        public static bool AreEqual(object obj, Brush brush)
        {
            if (obj == brush)
            {
                return true;
            }

            if (obj == null || brush == null)
            {
                return false;
            }

            // Only Color is read, so two separate new SolidColorBrush(Colors.Red) instances
            // compare equal; other brush kinds fall back to brush.Equals.
            if (obj is SolidColorBrush s1 && brush is SolidColorBrush s2)
            {
                return s1.Color == s2.Color;
            }
            else
            {
                return brush.Equals(obj);
            }
        }
    }

    public class LineRahmenInfo : PictureRahmenInfo
    {
        private double _lineRahmenThickness;
        private SolidColorBrush _lineRahmenBrush;

        public double LineRahmenThickness
        {
            get { return _lineRahmenThickness; }
            set { _lineRahmenThickness = value; }
        }

        [NotNull]
        public SolidColorBrush LineRahmenBrush
        {
            get { return _lineRahmenBrush; }
            set { _lineRahmenBrush = value; }
        }

        public LineRahmenInfo(PictureRahmenType rahmenType, double rahmenThickness, SolidColorBrush rahmenBrush)
        {
            PictureRahmenType = rahmenType;
            LineRahmenThickness = rahmenThickness;
            // rahmenBrush must be non-null because its Color is read; a color with alpha 0 is
            // replaced by the shared Brushes.Transparent, so every such border holds that same
            // brush object.
            LineRahmenBrush = rahmenBrush.Color.A == 0
                ? Brushes.Transparent
                : rahmenBrush;
        }
    }

    public class ImageRahmenInfo : PictureRahmenInfo
    {
        private int _imageRahmenWidthIndex;

        public int ImageRahmenWidthIndex
        {
            get { return _imageRahmenWidthIndex; }
            set { _imageRahmenWidthIndex = value; }
        }

        public ImageRahmenInfo(PictureRahmenType rahmenType, int rahmenWidthIndex)
        {
            PictureRahmenType = rahmenType;
            ImageRahmenWidthIndex = rahmenWidthIndex;
        }
    }
}
