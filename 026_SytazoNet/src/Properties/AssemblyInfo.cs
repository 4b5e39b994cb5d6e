using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.Net.Tests")]
