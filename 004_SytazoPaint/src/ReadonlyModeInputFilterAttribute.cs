/*
 * Class-level marker attribute that carries no data of its own.
 */
using System;

namespace Sytazo.Paint
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ReadonlyModeInputFilterAttribute : Attribute
    {
        public ReadonlyModeInputFilterAttribute()
        { }
    }
}
