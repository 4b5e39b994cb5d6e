using System;
using System.IO;
using System.Linq;
using Sytazo.DordaVan.Explorer;

namespace Sytazo.Examples
{
    /// <summary>
    /// Runs the file explorer's filter job of 017 (Sytazo.DordaVan) that needs no window: which files of a
    /// folder an explorer filter (Image, Media, DisplayAll, ...) lets through, by their extensions.
    /// </summary>
    public static class DordaVanExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 3 || args[0] != "filter" || !Enum.TryParse(args[1], out EasiFilterType type) || !Directory.Exists(args[2]))
            {
                Console.WriteLine("usage: dordavan filter <" + string.Join("|", Enum.GetNames(typeof(EasiFilterType))) + "> <folder>");
                return 2;
            }

            var filter = FileFilterExtension.GetFileFilter(type);
            Console.WriteLine($"{filter.Type}: {string.Join(" ", filter.Patterns)}");
            foreach (var file in Directory.GetFiles(args[2]).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                if (filter.Patterns.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                {
                    Console.WriteLine(Path.GetFileName(file));
                }
            }

            return 0;
        }
    }
}
