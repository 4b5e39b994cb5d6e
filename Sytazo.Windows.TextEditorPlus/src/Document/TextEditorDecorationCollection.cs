/*
 * A list of decorations attached to a text run and used as an attached run property; it supports
 * element-wise comparison and can copy itself through Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.TextEditorPlus.Document.AttachedProperty;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// Equality compares elements in order using each decoration's Equals. Hashing combines the
    /// hash codes of the elements in order.
    /// </summary>
    public class TextEditorDecorationCollection :
        List<TextEditorDecoration>,
        IEquatable<TextEditorDecorationCollection>,
        IAttachedRunProperty
    {
        public TextEditorDecorationCollection()
        {
        }

        private TextEditorDecorationCollection([NotNull] IEnumerable<TextEditorDecoration> collection) :
            base(collection)
        {
        }

        public bool Equals(TextEditorDecorationCollection other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (this.Count != other.Count)
            {
                return false;
            }
            for (int i = 0; i < this.Count; i++)
            {
                // Each element is compared with its own Equals, which is identity in the base
                // decoration. Two lists therefore match only when they hold the same instances in
                // the same order.
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // This is a type test, not an exact type match, so an instance of a derived collection
            // can equal a plain one.
            return obj is TextEditorDecorationCollection collection && this.Equals(collection);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Worked example: an empty list hashes to 17, and one element with hash h gives
                // 17*31 + h = 527 + h. Null elements count as 0, and overflow wraps instead of
                // throwing.
                int hash = 17;
                foreach (var decoration in this)
                {
                    hash = hash * 31 + (decoration?.GetHashCode() ?? 0);
                }
                return hash;
            }
        }

        public IAttachedRunProperty Clone()
        {
            // The copy is a new list holding the same decoration instances. Adding to or removing
            // from it leaves the original list unchanged, while the decorations themselves stay
            // shared.
            return new TextEditorDecorationCollection(this);
        }
    }
}
