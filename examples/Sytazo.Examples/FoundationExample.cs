using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Utils;

namespace Sytazo.Examples
{
    /// <summary>
    /// The shell framework's jobs that run without a screen: the plug-in modules of a folder in the order the
    /// program initializes them, and the function of X that the plotting keyboard compiles (Sytazo.Foundation).
    /// </summary>
    public static class FoundationExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 2 && args[0] == "modules")
            {
                // The start's exe is the program when it is in the folder: its own modules (SelectorsModule) come with it.
                // A folder without it has no program of its own: mscorlib, which holds no parts, stands in.
                var start = Path.Combine(args[1], "Sytazo.Start.exe");
                var program = File.Exists(start) ? Assembly.LoadFrom(start) : typeof(object).Assembly;
                var manager = new ModuleManager(ModuleManager.CreateCatalog(program, args[1]));
                try
                {
                    foreach (var module in manager.GetModules())
                    {
                        var dependsOn = module.Metadata.DependsOnModuleNames ?? new string[0];
                        Console.WriteLine(module.Metadata.ModuleName + (dependsOn.Length > 0 ? " (after " + string.Join(", ", dependsOn) + ")" : ""));
                    }
                }
                catch (InvalidOperationException exception)
                {
                    Console.WriteLine(exception.Message);
                    return 1;
                }
                catch (Exception exception) when (exception is ReflectionTypeLoadException || exception is TypeLoadException)
                {
                    Console.WriteLine(start + " cannot be read here: its types name WPF, which Mono lacks (its modules are listed on Windows)");
                    return 1;
                }
                foreach (var utility in manager.GetUtilities())
                {
                    Console.WriteLine("utility " + utility.Metadata.UtilitiesClass.FullName + " (" + utility.Metadata.Type + ")");
                }
                return 0;
            }
            if (args.Length == 5 && args[0] == "plot")
            {
                var numbers = args.Skip(2).Select(a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                var function = MathCompilerUnit.GetMethod(args[1]);
                if (function == null)
                {
                    Console.WriteLine("not a function of X: " + args[1]);
                    return 1;
                }
                if (!(numbers[2] > 0))
                {
                    Console.WriteLine("the step must be more than 0");
                    return 2;
                }
                // Counted, not summed: adding the step again and again drifts past the end point (0.1 + 0.1 + 0.1 > 0.3).
                var count = (int)Math.Floor((numbers[1] - numbers[0]) / numbers[2] + 1e-9);
                for (var i = 0; i <= count; i++)
                {
                    var x = numbers[0] + i * numbers[2];
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}", x, function.Invoke(null, new object[] { x })));
                }
                return 0;
            }
            Console.WriteLine("usage: foundation modules <folder> | foundation plot <expression of X> <from> <to> <step>");
            return 2;
        }
    }
}
