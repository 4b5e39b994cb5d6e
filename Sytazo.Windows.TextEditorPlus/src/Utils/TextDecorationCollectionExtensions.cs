/*
 * Maps WPF text decorations to storage decoration collections and back through the names
 * "Underline", "Strikethrough", "Baseline" and "OverLine". Each collection is turned into a
 * comma-joined name string, which the storage collection parses with TryDecode. Decorations are
 * recognised by comparison against the InnerTextContext instances.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    internal static class TextDecorationCollectionExtensions
    {
        internal static Sytazo.Storage.Standard.TextDecorationCollection ToStorageTextDecorationCollection(
            this System.Windows.TextDecorationCollection textDecorationCollection)
        {
            if (textDecorationCollection.Count == 0)
            {
                return new Sytazo.Storage.Standard.TextDecorationCollection();
            }

            if (textDecorationCollection.Count == 1)
            {
                var text = ConvertToStorageText(textDecorationCollection[0]);
                var temp = new Sytazo.Storage.Standard.TextDecorationCollection();
                temp.TryDecode(text);
                return temp;
            }

            var textList = new List<string>(textDecorationCollection.Count);

            // Underline and Strikethrough are placed first, in that order. The remaining items
            // follow in collection order, with names already present skipped.
            if (Converter.Contains(textDecorationCollection, InnerTextContext.Underline))
            {
                textList.Add("Underline");
            }

            if (Converter.Contains(textDecorationCollection, InnerTextContext.Strikethrough))
            {
                textList.Add("Strikethrough");
            }

            foreach (var item in textDecorationCollection)
            {
                var text = ConvertToStorageText(item);
                // Unrecognised decorations map to an empty name, which is added at most once.
                if (!textList.Contains(text))
                {
                    textList.Add(text);
                }
            }

            var decoration = new Sytazo.Storage.Standard.TextDecorationCollection();
            decoration.TryDecode(string.Join(",", textList));
            return decoration;
        }

        private static string ConvertToStorageText(TextDecoration textDecoration)
        {
            if (Converter.AreEquals(InnerTextContext.Underline, textDecoration))
            {
                return "Underline";
            }

            if (Converter.AreEquals(InnerTextContext.Strikethrough, textDecoration))
            {
                return "Strikethrough";
            }

            if (Converter.AreEquals(InnerTextContext.Baseline, textDecoration))
            {
                return "Baseline";
            }

            if (Converter.AreEquals(InnerTextContext.OverLine, textDecoration))
            {
                return "OverLine";
            }

            return string.Empty;
        }

        public static TextDecoration ConvertFromStorageText(string text)
        {
            if (string.Equals(text, "Underline")) { return InnerTextContext.Underline; }

            if (string.Equals(text, "Strikethrough")) { return InnerTextContext.Strikethrough; }

            if (string.Equals(text, "Baseline")) { return InnerTextContext.Baseline; }

            if (string.Equals(text, "OverLine")) { return InnerTextContext.OverLine; }

            // TextDecoration is a class, so unknown names return null.
            return default(TextDecoration);
        }
    }
}
