using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.Net.Tests")]
[assembly: InternalsVisibleTo("Sytazo.Net.Examples")]
