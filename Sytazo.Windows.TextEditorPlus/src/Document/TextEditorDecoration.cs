/*
 * Base class for a text decoration drawn at a fixed place on the text line. BuildDecoration
 * records the bounds and hands drawing to the subclass's OnBuildDecoration. HandleMouseMove then
 * passes pointer positions to Hover with those last recorded bounds, and does nothing until a
 * build has happened. Equality and hashing use instance identity unless a subclass overrides
 * Equals.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public abstract class TextEditorDecoration : IEquatable<TextEditorDecoration>
    {
        private readonly TextDecorationLocation _textDecorationLocation;

        /// <summary>
        /// Null until the first BuildDecoration. Each later build overwrites it, so Hover always
        /// gets the bounds of the most recent drawing.
        /// </summary>
        private Rect? _bounds;

        protected TextEditorDecoration(TextDecorationLocation textDecorationLocation)
        {
            this._textDecorationLocation = textDecorationLocation;
        }

        public TextDecorationLocation TextDecorationLocation
        {
            get { return this._textDecorationLocation; }
        }

        public Drawing BuildDecoration(Rect bounds, Brush foreground)
        {
            this._bounds = bounds;
            return this.OnBuildDecoration(bounds, foreground);
        }

        public void HandleMouseMove(Point position)
        {
            if (!this._bounds.HasValue)
            {
                return;
            }

            this.Hover(position, this._bounds.Value);
        }

        public abstract Drawing OnBuildDecoration(Rect bounds, Brush foreground);

        protected virtual void Hover(Point position, Rect decorationBounds)
        {
        }

        public virtual bool Equals(TextEditorDecoration other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            // Identity only: two separately created decorations of the same type are unequal
            // unless a subclass overrides this.
            return ReferenceEquals(this, other);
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
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((TextEditorDecoration) obj);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }
    }
}
