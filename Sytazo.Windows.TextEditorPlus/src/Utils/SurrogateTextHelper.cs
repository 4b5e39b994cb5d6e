/*
 * Splits a run's saved text into character objects, keeping each well-formed surrogate pair as one
 * object. The same run property is added once per object, so the two lists stay index-aligned.
 */
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    internal static class SurrogateTextHelper
    {
        /// <summary>
        /// 把一段文本拆成字符，代理对合成一个字符，每个字符对应一个字符属性
        /// </summary>
        internal static void MergeSurrogateText(List<RunProperty> runProps, List<ICharObject> charObjects,
            RunSaveInfo runSaveInfo, RunProperty prop)
        {
            var text = runSaveInfo.Text ?? string.Empty;
            for (var i = 0; i < text.Length; i++)
            {
                // The i++ inside Substring skips the low surrogate, and a lone surrogate becomes
                // its own object.
                var charText = char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1])
                    ? text.Substring(i++, 2)
                    : text[i].ToString();
                runProps.Add(prop);
                charObjects.Add(new TextChar(charText));
            }
        }
    }
}
