using System.Runtime.CompilerServices;

// AccountCache is internal: the tests and the example reach it.
[assembly: InternalsVisibleTo("Sytazo.WebService.Tests")]
[assembly: InternalsVisibleTo("Sytazo.Net.Examples")]
