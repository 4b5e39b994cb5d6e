/*
 * Lists backdrop kinds. Any use of ElementBounds is a compile error because its Obsolete error
 * flag is set.
 */
using System;

namespace Sytazo.Paint.Framework
{
    public enum ElementBackdropType
    {
        None = 0,
        WholeBoard = 1,

        [Obsolete("暂未实现，预留到这里是为了凸显 WholeBoard 会让整个画板透明的特点，让人知道我们是故意这么设计的。", true)]
        ElementBounds = 2,
    }
}
