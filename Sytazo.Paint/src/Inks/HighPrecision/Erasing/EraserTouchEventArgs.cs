/*
 * An immutable value describing one eraser touch: device id, position, size, rotation and the
 * slide's scale factors. It derives a Point, Size and Rect from those fields. It compares by value
 * across all eight fields, with a hash that combines the same fields.
 */
using System;
using System.Windows;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public readonly struct EraserTouchEventArgs : IEquatable<EraserTouchEventArgs>
    {
        public EraserTouchEventArgs(int id, double x, double y, double width, double height, double rotation, double scaleX, double scaleY)
        {
            Id = id;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Rotation = rotation;
            // The constructor's scaleX and scaleY arguments are stored as the slide scale
            // properties.
            SlideScaleX = scaleX;
            SlideScaleY = scaleY;
        }

        public int Id { get; }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }

        public double Rotation { get; }

        /// <summary>
        /// 缩放比
        /// </summary>
        public double SlideScaleX { get; }

        /// <summary>
        /// 缩放比
        /// </summary>
        public double SlideScaleY { get; }

        public Point Position => new(X, Y);

        public Size Size => new(Width, Height);

        /// <summary>
        /// X and Y are used as the rectangle's top-left corner. WPF's Rect constructor throws for a
        /// negative Width or Height.
        /// </summary>
        public Rect Rect => new(X, Y, Width, Height);

        public bool Equals(EraserTouchEventArgs other)
        {
            // Each double is compared with Equals rather than ==. Two NaN values therefore count
            // as equal, which keeps equality consistent with GetHashCode.
            return Id == other.Id
                   && X.Equals(other.X)
                   && Y.Equals(other.Y)
                   && Width.Equals(other.Width)
                   && Height.Equals(other.Height)
                   && Rotation.Equals(other.Rotation)
                   && SlideScaleX.Equals(other.SlideScaleX)
                   && SlideScaleY.Equals(other.SlideScaleY);
        }

        public override bool Equals(object? obj)
        {
            return obj is EraserTouchEventArgs other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Multiply-by-397 then XOR, field by field in declaration order, so equal instances
            // produce equal hashes.
            return ((((((Id * 397 ^ X.GetHashCode()) * 397 ^ Y.GetHashCode()) * 397 ^ Width.GetHashCode()) * 397 ^
                      Height.GetHashCode()) * 397 ^ Rotation.GetHashCode()) * 397 ^ SlideScaleX.GetHashCode()) * 397 ^
                   SlideScaleY.GetHashCode();
        }
    }
}
