using System;
using System.Runtime;
using System.Windows;

namespace Sytazo.Paint
{
    /// <summary>
    /// Slide-space width and height. A default instance is 0 by 0, not Empty. Empty is the only
    /// value with negative parts, and only the static constructor can build it, because the public
    /// constructor and setters reject negatives.
    /// </summary>
    [Serializable]
    public struct SlideSize : IFormattable
    {
        #region Public

        #region Public Static Methods
        /// <summary>
        /// Explicit conversion operator
        /// </summary>
        /// <param name="size">The size to be converted</param>
        /// <returns>A size from the specified SlideSize</returns>
        public static explicit operator Size(SlideSize size)
        {
            // This uses the exact == operator, which matches Empty because negative infinity
            // equals itself. Size.Empty is returned directly because passing negative infinity to
            // the Size constructor would throw.
            if (size == SlideSize.Empty)
            {
                return Size.Empty;
            }

            return new Size(size.Width, size.Height);
        }

        /// <summary>
        /// Explicit conversion operator
        /// </summary>
        /// <param name="size">The size to be converted</param>
        /// <returns>A SlideSize from the specified Size</returns>
        public static explicit operator SlideSize(Size size)
        {
            // Size.Empty holds negative infinity, which the SlideSize constructor would reject, so
            // it is mapped to SlideSize.Empty here instead.
            if (size == Size.Empty)
            {
                return SlideSize.Empty;
            }

            return new SlideSize(size.Width, size.Height);
        }
        #endregion

        #region Public Static Properties

        /// <summary>
        /// Creates an Empty SlideSize. 
        /// The Width and Height properties will be negative Infinity.
        /// </summary>
        public static SlideSize Empty
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return EmptySize;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// <CodeIntro>
        ///     <Para>Identifies whether a size is Empty or not.</Para>
        /// </CodeIntro>
        /// <Value>
        ///     <Para><Bool>True</Bool> if this size is Empty; <Bool>False</Bool> otherwise.
        ///     </Para>
        /// </Value>
        /// <Remarks>
        ///     <Para>
        ///         A Size is empty if it has Width and Height equal to negative Infinity.
        ///     </Para>
        /// </Remarks>
        /// </summary>
        public bool IsEmpty
        {
            // Checking only the width is enough because negative values enter solely through
            // CreateEmptySize. A 0 by 0 size is not empty.
            get { return _width < 0; }
        }

        /// <summary>
        ///     Width - double.  The default value is 0.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if this size is Empty</exception>
        public double Width
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _width; }
            set
            {
                // Empty must stay whole. Changing one part could leave a value on which IsEmpty
                // and == no longer agree.
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Cannot Modify Empty Size");
                }

                if (value < 0)
                {
                    throw new ArgumentException("Width Cannot Be Negative.");
                }

                _width = value;
            }
        }

        /// <summary>
        ///     Height - double.  The default value is 0.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if this size is Empty</exception>
        public double Height
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _height; }
            set
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Cannot Modify Empty Size");
                }

                if (value < 0)
                {
                    throw new ArgumentException("Height Cannot Be Negative");
                }

                _height = value;
            }
        }
        #endregion

        #region Public Instance Constructors
        /// <summary>
        ///     Constructor which specifies width and height.
        /// </summary>
        /// <exception cref="ArgumentException">Negative width or height</exception>
        /// <param name="width">New Size.Width value</param>
        /// <param name="height">New Size.Height value</param>
        public SlideSize(double width, double height)
        {
            // Zero is allowed. NaN also passes, because any comparison with NaN is false.
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Width And Height Cannot Be Negative");
            }

            _width = width;
            _height = height;
        }
        #endregion

        #region Public Operators

        /// <summary>
        /// Explicit conversion to Vector
        /// </summary>
        /// <param name="size">SlideSize to convert to a Vector</param>
        /// <returns>Vector</returns>
        public static explicit operator Vector(SlideSize size)
        {
            // The raw fields are copied, so Empty converts to (-Infinity, -Infinity) here rather
            // than to anything special.
            return new Vector(size._width, size._height);
        }

        /// <summary>
        /// Explicit conversion to Point
        /// </summary>
        /// <param name="size">SlideSize to convert to a Point</param>
        /// <returns>Point</returns>
        public static explicit operator Point(SlideSize size)
        {
            return new Point(size._width, size._height);
        }

        /// <summary>
        /// Compares two Size instances for exact equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// Furthermore, using this equality operator, Double.NaN is not equal to itself.
        /// </summary>
        /// <returns>
        /// bool - true if the two Size instances are exactly equal, false otherwise
        /// </returns>
        /// <param name="size1">The first Size to compare</param>
        /// <param name="size2">The second Size to compare</param>
        public static bool operator ==(SlideSize size1, SlideSize size2)
        {
            // Reads through the properties. Empty equals Empty here because negative infinity
            // compares equal, while any NaN part makes the sizes unequal.
            return size1.Width == size2.Width &&
                   size1.Height == size2.Height;
        }

        /// <summary>
        /// Compares two Size instances for exact inequality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// </summary>
        /// <returns>
        /// bool - true if the two Size instances are exactly unequal, false otherwise
        /// </returns>
        /// <param name="size1">The first Size to compare</param>
        /// <param name="size2">The second Size to compare</param>
        public static bool operator !=(SlideSize size1, SlideSize size2)
        {
            return !(size1 == size2);
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Compares two Size instances for object equality.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        /// </summary>
        /// <returns>
        /// bool - true if the two Size instances are exactly equal, false otherwise
        ///</returns>
        /// <param name="size1">The first Size to compare</param>
        /// <param name="size2">The second Size to compare</param>
        public static bool Equals(SlideSize size1, SlideSize size2)
        {
            // Any two empty sizes are equal however their parts compare. double.Equals also treats
            // NaN as equal to NaN, so this method can return true where == returns false.
            if (size1.IsEmpty)
            {
                return size2.IsEmpty;
            }

            if (size1.Width.Equals(size2.Width))
            {
                return size1.Height.Equals(size2.Height);
            }

            return false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Equals - compares this SlideSize with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        ///</summary>
        ///<returns>
        /// bool - true if the object is an instance of Size and if it's equal to "this".
        ///</returns>
        ///<param name="o">The object to compare to "this"</param>
        public override bool Equals(object o)
        {
            return o is SlideSize && Equals(this, (SlideSize)o);
        }

        /// <summary>
        /// Equals - compares this SlideSize with the passed in object.  In this equality
        /// Double.NaN is equal to itself, unlike in numeric equality.
        /// Note that double values can acquire error when operated upon, such that
        /// an exact comparison between two values which are logically equal may fail.
        ///</summary>
        ///<returns>
        /// bool - true if the object is an instance of Size and if it's equal to "this".
        ///</returns>
        ///<param name="value">The object to compare to "this"</param>
        public bool Equals(SlideSize value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// Returns the HashCode for this SlideSize
        /// </summary>
        /// <returns>
        /// int - the HashCode for this SlideSize
        /// </returns>
        public override int GetHashCode()
        {
            // All empty sizes share the hash 0, which keeps hashing consistent with Equals. A 0 by
            // 0 size also hashes to 0.
            if (IsEmpty)
            {
                return 0;
            }
            else
            {
                // Perform field-by-field XOR of HashCodes
                return Width.GetHashCode() ^
                       Height.GetHashCode();
            }
        }
        #endregion

        #region ToString

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override string ToString()
        {
            return ConvertToString(null /* format string */, null);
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
            // Formatting is passed to WPF Size, so both types print alike for the same format and
            // provider.
            return ((IFormattable)(IsEmpty ? Size.Empty : new Size(_width, _height))).ToString(format, provider);
        }
        #endregion

        #endregion


        #region Private
        /// <summary>
        /// With [Serializable], field names form part of the binary serialized data, so renaming
        /// either one breaks reading existing streams.
        /// </summary>
        private double _width;
        private double _height;        // Do not rename (binary serialization)

        /// <summary>
        /// Empty is built once, here, because no public path can produce negative parts.
        /// </summary>
        static SlideSize()
        {
            EmptySize = CreateEmptySize();
        }

        private static SlideSize CreateEmptySize()
        {
            // The fields are written directly because the constructor and setters would throw on
            // negative infinity.
            SlideSize s = new SlideSize();
            s._width = Double.NegativeInfinity;
            s._height = Double.NegativeInfinity;
            return s;
        }
        private static readonly SlideSize EmptySize;
        #endregion
    }
}
