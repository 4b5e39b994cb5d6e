/*
 * Declares AlignVertical, an extension on TextElement taking a VerticalAlignment, whose body
 * rejects a null text element by throwing ArgumentNullException.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using Sytazo.Paint.Texts;

namespace Sytazo.Paint
{
    #region TextElementExtensions Class

    public static class TextElementExtensions
    {
        #region Methods

        /// <summary>
        ///     垂直对齐
        /// </summary>
        /// <param name="textElement">文本框</param>
        /// <param name="alignment">对齐方式</param>
        public static void AlignVertical(
            this TextElement textElement,
            VerticalAlignment alignment)
        {
            if (textElement == null)
                throw new ArgumentNullException(nameof(textElement));
        }

        #endregion
    }

    #endregion
}
