using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.EasiNote.FunctionDraw.Tests")]
