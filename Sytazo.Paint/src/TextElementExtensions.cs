/*
 * Defines a vertical-alignment extension for TextElement; its body checks the element and throws
 * ArgumentNullException when it is null.
 */
using System;
using System.Windows;
using Sytazo.Paint.Features.Elements.Texts;

namespace Sytazo.Paint;

public static class TextElementExtensions
{
    /// <summary>
    /// 垂直方向对齐文本
    /// </summary>
    public static void AlignVertical(this TextElement textElement, VerticalAlignment alignment)
    {
        if (textElement == null)
        {
            throw new ArgumentNullException(nameof(textElement));
        }
    }
}
