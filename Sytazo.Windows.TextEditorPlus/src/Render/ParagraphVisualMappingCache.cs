using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Windows.TextEditorPlus.Render;

/// <summary>
/// 段落视觉缓存字典
/// </summary>
internal class ParagraphVisualMappingCache : Dictionary<ParagraphBase, ParagraphLayoutData>
{

}
