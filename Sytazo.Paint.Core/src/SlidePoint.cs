using System;
using System.Runtime;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Slide-space position. Unlike SlideSize, it accepts any double, including negatives, NaN and
    /// infinities, and it has no Empty value. The struct is mutable.
    /// </summary>
    [Serializable]
    public struct SlidePoint : IFormattable
    {
        #region Public

        #region Public Static Methods

        /// <summary>
        /// Explicit conversion operator
        /// </summary>
        /// <param name="point">The point to be converted</param>
        /// <returns>A point from the specified SlidePoint</returns>
        public static explicit operator Point(SlidePoint point)
        {
            // Both conversions copy X and Y unchanged. They change only the type, not the
            // coordinate space; use ToPoint and ToSlidePoint to apply the board's zoom and pan.
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Explicit conversion operator
        /// </summary>
        /// <param name="point">The point to be converted</param>
        /// <returns>A SlidePoint from the specified Point</returns>
        public static explicit operator SlidePoint(Point point)
        {
            return new SlidePoint(point.X, point.Y);
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///     X - double.  Default value is 0. 
        /// </summary>
        public double X
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _x; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _x = value; }
        }

        /// <summary>
        ///     Y - double.  Default value is 0. 
        /// </summary>
        public double Y
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _y; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _y = value; }
        }
        #endregion

        #region Public Instance Constructors

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="x">double - The value that the constructed point's X value will take</param>
        /// <param name="y">double - The value that the constructed point's Y value will take</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public SlidePoint(double x, double y)
        {
            _x = x;
            _y = y;
        }
        #endregion

        #region Public Operators

        /// <summary>
        /// Explicit conversion to Size.
        /// Note that since Size cannot contain negative values, the absolute values are used.
        /// </summary>
        /// <param name="point">Point - the Point which specifies the Size X and Y values</param>
        /// <returns>
        /// Size - this Point struct as a Size, built from the absolute values.
        /// </returns>
        public static explicit operator Size(SlidePoint point)
        {
            // Size rejects negatives, so the signs are dropped: (-3, 4) becomes 3 by 4. NaN still
            // reaches the Size constructor unchanged.
            return new Size(Math.Abs(point._x), Math.Abs(point._y));
        }

        /// <summary>
        /// Explicit conversion to Vector.
        /// </summary>
        /// <param name="point">Point - the Point which specifies the Vector X and Y values</param>
        /// <returns>
        /// Vector - this Point struct as a Vector.
        /// </returns>
        public static explicit operator SlideVector(SlidePoint point)
        {
            // The components are copied unchanged.
            return new SlideVector(point._x, point._y);
        }

        /// <summary>
        /// Compares two Point instances for exact equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// Furthermore, using this equality operator, Double.NaN is not equal to itself.
        /// </summary>
        /// <param name="point1">The first Point to compare</param>
        /// <param name="point2">The second Point to compare</param>
        /// <returns>
        /// bool - true if the two Point instances are exactly equal, false otherwise
        /// </returns>
        public static bool operator ==(SlidePoint point1, SlidePoint point2)
        {
            // NaN in either coordinate makes the points unequal here, even when a point is
            // compared with itself.
            return point1.X == point2.X &&
                   point1.Y == point2.Y;
        }


        /// <summary>
        /// Compares two Point instances for exact inequality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// </summary>
        /// <param name="point1">The first Point to compare</param>
        /// <param name="point2">The second Point to compare</param>
        /// <returns>
        /// bool - true if the two Point instances are exactly unequal, false otherwise
        /// </returns>
        public static bool operator !=(SlidePoint point1, SlidePoint point2)
        {
            return !(point1 == point2);
        }

        /// <summary>
        /// Offsets a Point by a Vector
        /// </summary>
        /// <param name="point">Base Point</param>
        /// <param name="vector">Vector which offsets the base point</param>
        /// <returns>Offsetted Point</returns>
        public static SlidePoint operator +(SlidePoint point, SlideVector vector)
        {
            // For example, (1, 2) + (3, 4) gives (4, 6).
            return new SlidePoint(point._x + vector.X, point._y + vector.Y);
        }

        /// <summary>
        /// Subtracts a Vector from a Point
        /// </summary>
        /// <param name="point">Base Point</param>
        /// <param name="vector">Vector which offsets the base point</param>
        /// <returns>Offsetted Point in the opposite direction</returns>
        public static SlidePoint operator -(SlidePoint point, SlideVector vector)
        {
            // For example, (5, 7) - (1, 2) gives (4, 5).
            return new SlidePoint(point._x - vector.X, point._y - vector.Y);
        }

        /// <summary>
        /// Subtracts a Point from another Point
        /// </summary>
        /// <param name="point1">Base Point</param>
        /// <param name="point2">Specifies the X and Y values in the translation</param>
        /// <returns>
        /// Vector - The vector between point1 and point2  
        /// </returns>
        public static SlideVector operator -(SlidePoint point1, SlidePoint point2)
        {
            // The result points from point2 to point1: (5, 7) - (2, 3) gives (3, 4).
            return new SlideVector(point1._x - point2._x, point1._y - point2._y);
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Compares two Point instances for object equality.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// </summary>
        /// <param name="point1">The first point to compare</param>
        /// <param name="point2">The second point to compare</param>
        /// <returns>
        /// bool - true if the two Point instances are exactly equal, false otherwise
        /// </returns>
        public static bool Equals(SlidePoint point1, SlidePoint point2)
        {
            // double.Equals treats NaN as equal to NaN, so this can return true where == returns
            // false. GetHashCode stays consistent with this method.
            return point1.X.Equals(point2.X) &&
                   point1.Y.Equals(point2.Y);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Equals - compares this Point with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        ///</summary>
        ///<param name="o">The object to compare to "this"</param>
        ///<returns>
        /// bool - true if the object is an instance of Point and if it's equal to "this".
        ///</returns>
        public override bool Equals(object o)
        {
            return o is SlidePoint && Equals(this, (SlidePoint)o);
        }

        /// <summary>
        /// Equals - compares this Point with the passed in object.  In this equality
        /// double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        ///</summary>
        ///<param name="value">The Point to compare to "this"</param>
        ///<returns>
        /// bool - true if value is equal to "this".
        ///</returns>
        public bool Equals(SlidePoint value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// Returns the HashCode for this Point
        /// </summary>
        /// <returns>
        /// int - the HashCode for this Point
        /// </returns>
        public override int GetHashCode()
        {
            // XOR makes (a, b) and (b, a) hash the same. This is allowed, since only equal points
            // are required to share a hash.
            return X.GetHashCode() ^
                   Y.GetHashCode();
        }
        #endregion

        #region ToString
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override string ToString()
        {
            return ConvertToString(null /* format string */, null /* format provider */);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null /* format string */, provider);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // Formatting goes through WPF Point, so separators and number formats follow the given
            // provider in the same way.
            return ((IFormattable)(new Point(_x, _y))).ToString(format, provider);
        }
        #endregion

        /// <summary>
        /// Offset - update this Point's location by adding offsetX to X, and offsetY to Y
        /// </summary>
        /// <param name="offsetX">The value to add to this Point's X value</param>
        /// <param name="offsetY">The value to add to this Point's Y value</param>
        public void Offset(double offsetX, double offsetY)
        {
            // This mutates the instance itself. When called on a copy of the struct, such as one
            // returned by a property, only the copy moves.
            _x += offsetX;
            _y += offsetY;
        }

        /// <summary>
        /// Offsets a point by a Vector
        /// </summary>
        /// <param name="point">Base Point</param>
        /// <param name="vector">Vector which offsets the base point</param>
        /// <returns>Offsetted Point</returns>
        public static SlidePoint Add(SlidePoint point, SlideVector vector)
        {
            // These give the same results as the matching + and - operators.
            return new SlidePoint(point._x + vector.X, point._y + vector.Y);
        }

        /// <summary>
        /// Subtracts a Vector from a Point
        /// </summary>
        /// <param name="point">Base Point</param>
        /// <param name="vector">Vector which offsets the base point</param>
        /// <returns>Offsetted Point in the opposite direction</returns>
        public static SlidePoint Subtract(SlidePoint point, SlideVector vector)
        {
            return new SlidePoint(point._x - vector.X, point._y - vector.Y);
        }

        /// <summary>
        /// Subtracts a Point from another Point
        /// </summary>
        /// <param name="point1">Base Point</param>
        /// <param name="point2">Specifies the X and Y values in the translation</param>
        /// <returns>
        /// Vector - The vector between point1 and point2  
        /// </returns>
        public static SlideVector Subtract(SlidePoint point1, SlidePoint point2)
        {
            return new SlideVector(point1._x - point2._x, point1._y - point2._y);
        }
        #endregion

        #region Private
        /// <summary>
        /// Field names are part of the binary serialized data of this [Serializable] struct, so
        /// keep both names as they are.
        /// </summary>
        private double _x;
        private double _y;        // Do not rename (binary serialization)
        #endregion
    }

}
