/*
 * Marks a class or interface with one ElementThumbnailLevel, fixed by the constructor and read
 * back through Level.
 */
using System;

namespace Sytazo.Paint
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class ElementThumbnailAttribute : Attribute
    {
        public ElementThumbnailAttribute(ElementThumbnailLevel level) => Level = level;
        public ElementThumbnailLevel Level { get; private set; }
    }
}
