using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.Windows.TextEditorPlus.Tests")]
