/*
 * Class-level attribute whose internal ModeFilters array is set to an empty array by its only
 * constructor.
 */
using System;

namespace Sytazo.Paint
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SuppressModeInputFilterAttribute : Attribute
    {
        internal readonly Type[] ModeFilters;

        public SuppressModeInputFilterAttribute()
        {
            ModeFilters = new Type[] { };
        }
    }
}
