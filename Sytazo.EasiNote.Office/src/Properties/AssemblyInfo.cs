using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.Office.Tests")]
[assembly: InternalsVisibleTo("Sytazo.Examples")]
