/*
 * Keeps a glyph's geometry together with its size, glyph data, dirty flag and a saved transform
 * matrix. HorizontalBounds is read once from the geometry given to the constructor and does not
 * follow later changes to Geometry. RecoverOriginalMatrix reapplies whatever SetOriginalMatrix
 * last stored to the current Geometry.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils;

class CharGeometryInfo
{
    /// <summary>
    /// 当前的渲染图像数据
    /// </summary>
    internal Geometry Geometry { get; set; }

    /// <summary>
    /// 横向边界
    /// </summary>
    internal Rect HorizontalBounds { get; }

    /// <summary>
    /// 字形大小
    /// </summary>
    internal Size Size { get; set; }

    /// <summary>
    /// 字形数据
    /// </summary>
    internal TextCharGlyphData Data { get; set; }

    /// <summary>
    /// 是否拥有脏数据
    /// </summary>
    internal bool IsDirty { get; set; }

    /// <summary>
    /// 字符的原始变换矩阵
    /// </summary>
    internal Matrix OriginalMatrix { get; private set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    internal CharGeometryInfo(Geometry geometry, Size size, TextCharGlyphData data)
    {
        Geometry = geometry;
        Size = size;
        // Read from the constructor's geometry; assigning a new Geometry later leaves this value
        // as it was.
        HorizontalBounds = Geometry.Bounds;
        Data = data;
    }

    internal void SetOriginalMatrix(Matrix matrix)
    {
        this.OriginalMatrix = matrix;
    }

    internal void RecoverOriginalMatrix()
    {
        // Before SetOriginalMatrix is called, OriginalMatrix is the default WPF Matrix, which is
        // the identity.
        GeometryTransformHelper.SetMatrixTransform(this.Geometry, this.OriginalMatrix);
    }

    /// <summary>
    /// Conditional("DEBUG") removes calls to this method from builds without the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    public void SetDebugTextChar(Document.ICharObject charObject)
    {
        
    }
}
