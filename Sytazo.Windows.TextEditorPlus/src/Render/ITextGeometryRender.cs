/*
 * Builds geometry for one character object or for a whole string, using a run's formatting, and
 * returns a TextGeometryRenderResult either way.
 */
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render
{
    /// <summary>
    /// 文本几何呈现
    /// </summary>
    internal interface ITextGeometryRender
    {
        TextGeometryRenderResult BuildCharGeometry(RunProperty runProperty, ICharObject textChar);
        TextGeometryRenderResult BuildTextGeometry(RunProperty runProperty, string text);
    }
}
