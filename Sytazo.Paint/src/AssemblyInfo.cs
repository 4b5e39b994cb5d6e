using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Sytazo.Paint.Tests")]
