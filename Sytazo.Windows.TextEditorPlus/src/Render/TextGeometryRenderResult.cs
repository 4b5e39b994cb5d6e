/*
 * Holds the three results of rendering a text character's geometry: the geometry, its size and the
 * glyph data. Implicit conversions to and from a named tuple let code build or read a result as a
 * tuple, and Deconstruct lets it be split into three variables.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Layout;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Windows.TextEditorPlus.Utils.Glyph;

namespace Sytazo.Windows.TextEditorPlus.Render;

internal readonly struct TextGeometryRenderResult
{
    private readonly Geometry _textGeometry;
    private readonly Size _textGeometrySize;
    private readonly TextCharGlyphData _textCharGlyphData;

    public TextGeometryRenderResult(Geometry textGeometry, Size textGeometrySize, TextCharGlyphData textCharGlyphData)
    {
        _textGeometry = textGeometry;
        _textGeometrySize = textGeometrySize;
        _textCharGlyphData = textCharGlyphData;
    }

    public Geometry TextGeometry => _textGeometry;
    public Size TextGeometrySize => _textGeometrySize;
    public TextCharGlyphData TextCharGlyphData => _textCharGlyphData;
    /// <summary>
    /// This enables `var (geometry, size, glyphData) = result;`, reading through the three
    /// properties.
    /// </summary>
    public void Deconstruct(out Geometry textGeometry, out Size textGeometrySize, out TextCharGlyphData textCharGlyphData) =>
        (textGeometry, textGeometrySize, textCharGlyphData) = (TextGeometry, TextGeometrySize, TextCharGlyphData);

    /// <summary>
    /// This lets a method declared to return this struct return a tuple literal of geometry, size
    /// and glyph data.
    /// </summary>
    public static implicit operator TextGeometryRenderResult((Geometry textGeometry, Size size,
        TextCharGlyphData textCharGlyphData) tuple) => new(tuple.textGeometry, tuple.size, tuple.textCharGlyphData);

    /// <summary>
    /// The reverse conversion copies the three fields into a named tuple.
    /// </summary>
    public static implicit operator (Geometry textGeometry, Size size,
        TextCharGlyphData textCharGlyphData)(TextGeometryRenderResult result) => (result._textGeometry, result._textGeometrySize, result._textCharGlyphData);
}
