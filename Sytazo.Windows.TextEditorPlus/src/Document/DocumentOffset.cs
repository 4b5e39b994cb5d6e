/*
 * Wraps an integer text offset in an immutable reference type that refuses values below -1, with
 * -1 kept as one shared default instance. Implicit conversions run both ways, so plain ints and
 * offsets mix freely, and each int-to-offset conversion allocates a new instance and re-runs the
 * range check. Ordering and equality operators are overloaded for every pairing of offset and int.
 * A null operand makes them false, except that two nulls count as equal and satisfy >= and <=.
 */
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 文档 Offset 值 因为Offset值可能会很大 可设置的值大于 int Max和小于 Int Min值 所以使用这个类型的偏移量
    /// </summary>
    public class DocumentOffset : IEquatable<DocumentOffset>,IEquatable<int>
    {
        /// <summary>
        /// Set only in the constructor, so an instance never changes and can be shared, as the
        /// default instance is.
        /// </summary>
        private readonly int _offset;
        /// <summary>
        /// 在构造函数中 必须声明传进来的 值 最小值小于 -1 则报错
        /// </summary>
        /// <param name="offset"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public DocumentOffset(int offset)
        {
            // While the static default is itself being built, DefaultDocumentOffset is still null,
            // so the lifted comparison against a null int? is false and -1 passes. After that the
            // lower bound is -1, so for example -2 throws, while -1 or 0 pass.
            if (offset < DefaultDocumentOffset?.Offset)
            {
                throw new ArgumentOutOfRangeException("文档的偏移量最小值不能小于 -1 默认值");
            }

            _offset = offset;
        }


        /// <summary>
        /// 默认的文档偏移量 值为 -1
        ///
        /// 如果要得到其INT值 可以使用隐式转换
        /// <code>int offsetInt = someDocumentOffset</code>
        /// </summary>
        public static readonly DocumentOffset DefaultDocumentOffset = new DocumentOffset(-1);


        /// <summary>
        /// 得到整数情况下的偏移量值 实现偏移量隐式转换 类似于类型强转
        ///
        /// </summary>
        public int Offset => _offset;

        /// <summary>
        /// 强制类型转换
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static implicit operator int(DocumentOffset offset) => offset.Offset;

        /// <summary>
        /// Each conversion from int builds a new instance through the constructor, so converting -5
        /// throws. Two conversions of the same int give distinct objects that still compare equal
        /// through Equals and ==.
        /// </summary>
        public static implicit operator DocumentOffset(int offset) => new DocumentOffset(offset);

        #region 其它类型比较 正确支持空值 因为 Equal 重写了 且文档偏移量永远大于等于 -1 所以可以 前面的优先级高

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator >(int a, DocumentOffset? b)
        {
            // A null offset has no order against an int, so every ordering operator with a null
            // offset side returns false.
            if (b is null)
            {
                return false;
            }

            return a > b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator >(DocumentOffset? a, DocumentOffset? b)
        {
            if (a is null || b is null)
            {
                return false;
            }

            return a.Offset > b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator >=(int a, DocumentOffset? b)
        {
            if (b is null)
            {
                return false;
            }

            return a >= b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator >=(DocumentOffset? a, DocumentOffset? b)
        {
            // Two nulls count as equal here, so >= and <= return true for them, while > and <
            // return false.
            if (a is null && b is null)
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            return a.Offset >= b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator <(int a, DocumentOffset? b)
        {
            if (b is null)
            {
                return false;
            }

            return a < b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator <(DocumentOffset? a, DocumentOffset? b)
        {
            if (a is null || b is null)
            {
                return false;
            }

            return a.Offset < b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator <=(int a, DocumentOffset? b)
        {
            if (b is null)
            {
                return false;
            }

            return a <= b.Offset;
        }

        //由于空对象可以使用int 所以使用int排放在前
        public static bool operator <=(DocumentOffset? a, DocumentOffset? b)
        {
            if (a is null && b is null)
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            return a.Offset <= b.Offset;
        }

        //由于int不会为NULL 允许 int 
        public static bool operator >(DocumentOffset? a, int b)
        {
            if (a is null)
            {
                return false;
            }
            return a.Offset > b;
        }
        //由于int不会为NULL 允许 int 
        public static bool operator >=(DocumentOffset? b, int a)
        {
            if (b is null)
            {
                return false;
            }
            return b.Offset >= a;
        }
        //由于int不会为NULL 允许 int 
        public static bool operator <(DocumentOffset? b, int a)
        {
            if (b is null)
            {
                return false;
            }
            return b.Offset < a;
        }

        //由于int不会为NULL 允许 int 
        public static bool operator <=(DocumentOffset? b, int a)
        {
            if (b is null)
            {
                return false;
            }
            return b.Offset <= a;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }

            // obj is typed object, so this == is a reference check that short-cuts the same
            // instance before the type test.
            if (obj == this)
            {
                return true;
            }

            if (obj is DocumentOffset offset)
            {
                return this.Offset.Equals(offset.Offset);
            }

            return false;
        }


        public bool Equals(DocumentOffset? other)
        {
            if (other is not null)
            {
                // Equality depends only on the wrapped int, so two separate instances holding 3
                // are equal.
                return this.Offset.Equals(other.Offset);
            }

            return false;
        }

        public bool Equals(int other)
        {
            return this.Offset.Equals(other);
        }

        public static bool operator ==(DocumentOffset? b, DocumentOffset? a)
        {
            // Also covers both sides being null, which are equal; if exactly one side is null, the
            // next check returns false.
            if (ReferenceEquals(b, a))
            {
                return true;
            }

            if (b is null || a is null)
            {
                return false;
            }

            return b.Equals(a);
        }

        public static bool operator ==(DocumentOffset? b, int a)
        {
            if (b is null)
            {
                return false;
            }

            return b.Equals(a);
        }

        /// <summary>
        /// Negating == means a null offset is unequal to every int, for example null != 0 is true.
        /// </summary>
        public static bool operator !=(DocumentOffset? b, int a) => !(b == a);

        public static bool operator ==(int a, DocumentOffset? b)
        {
            if (b is null)
            {
                return false;
            }

            return b.Equals(a);
        }

        public static bool operator !=(int a, DocumentOffset? b) => !(b == a);
        public static bool operator !=(DocumentOffset? b, DocumentOffset? a) => !(b == a);

        /// <summary>
        /// The hash is the offset itself, so instances that Equals treats as equal always hash
        /// alike.
        /// </summary>
        public override int GetHashCode() => Offset;

        #endregion
    }
}
