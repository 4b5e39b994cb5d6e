/*
 * Wraps a font choice that is either a name typed by the user or a ready WPF FontFamily, and works
 * out the family used for drawing. When only a name is given, GetRenderingFontFamily asks
 * TextContext.FontNameManager for a fallback name once, builds a FontFamily from it and caches it.
 * When a FontFamily is given, UserFontName is empty and that family is used directly. Equality and
 * hashing compare by name when a non-blank name exists, and otherwise by the rendering family's
 * Source and BaseUri.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Api
{
    public class FontName : IEquatable<FontName>
    {
        /// <summary>
        /// Set by the FontFamily constructor, or filled in by the first GetRenderingFontFamily call
        /// for name-based instances.
        /// </summary>
        private FontFamily _renderingFontFamily;

        public FontName(string userFontName)
        {
            this.UserFontName = userFontName ?? throw new ArgumentNullException(nameof(userFontName));
        }

        public FontName(FontFamily fontFamily)
        {
            this._renderingFontFamily = fontFamily ?? throw new ArgumentNullException(nameof(fontFamily));
            // An empty name marks this instance as family-based, so HasUserFont is false and
            // equality falls back to the family.
            this.UserFontName = "";
        }

        public string UserFontName { get; }

        /// <summary>
        /// Checks the name as given, not the fallback family that is actually drawn.
        /// </summary>
        public bool IsUserFontInstalled => TextContext.CheckFontFamilyInstalled(this.UserFontName);
        /// <summary>
        /// Whitespace-only names count as having no user font.
        /// </summary>
        public bool HasUserFont => !string.IsNullOrWhiteSpace(this.UserFontName);

        public FontFamily GetRenderingFontFamily()
        {
            var renderingFontFamily = this._renderingFontFamily;
            if (renderingFontFamily != null)
            {
                return renderingFontFamily;
            }

            // The fallback manager's result, not UserFontName itself, builds the family; caching
            // it means later calls skip the lookup.
            var newFontFamily = new FontFamily(TextContext.FontNameManager.GetFallbackFontName(this.UserFontName));
            this._renderingFontFamily = newFontFamily;
            return newFontFamily;
        }

        public override string ToString()
        {
            var name = this.UserFontName;
            // Family-based instances print their family rather than an empty string.
            return string.IsNullOrWhiteSpace(name) ? this.GetRenderingFontFamily().ToString() : name;
        }

        public override bool Equals(object obj) => this.Equals(obj as FontName);

        public bool Equals(FontName other)
        {
            // With a non-blank name, equal names are enough. Without one, the two families must
            // share both Source and BaseUri.
            return other != null
                   && this.UserFontName == other.UserFontName
                   && (this.HasUserFont
                       || (this.GetRenderingFontFamily().Source == other.GetRenderingFontFamily().Source
                           && this.GetRenderingFontFamily().BaseUri == other.GetRenderingFontFamily().BaseUri));
        }

        /// <summary>
        /// Mirrors Equals: named fonts hash by name only, so two equal instances always produce the
        /// same hash.
        /// </summary>
        public override int GetHashCode() => this.HasUserFont
            ? HashCode.Combine(this.UserFontName)
            : HashCode.Combine(this.GetRenderingFontFamily().Source, this.UserFontName);

        /// <summary>
        /// The default comparer handles null on either side before calling Equals.
        /// </summary>
        public static bool operator ==(FontName left, FontName right) =>
            EqualityComparer<FontName>.Default.Equals(left, right);

        public static bool operator !=(FontName left, FontName right) => !(left == right);
    }
}
