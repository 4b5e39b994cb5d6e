using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.EasiNote.FunctionDraw.Tests")]
[assembly: InternalsVisibleTo("Sytazo.Examples")]
