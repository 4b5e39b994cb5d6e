/*
 * Marks an alignment data class with the presenter type that draws it, and rejects a null type.
 */
using System;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AlignmentPresenterAttribute : Attribute
    {
        internal Type PresenterType { get; }

        public AlignmentPresenterAttribute([NotNull] Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            this.PresenterType = type;
        }
    }
}
