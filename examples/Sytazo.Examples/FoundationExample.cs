using System;
using System.Globalization;
using System.Linq;
using Sytazo.EasiNote.Foundation;
using Sytazo.EasiNote.Utils;

namespace Sytazo.Examples
{
    /// <summary>
    /// The shell framework's jobs that run without a screen: the plug-in modules of a folder in the order the
    /// program initializes them, and the function of X that the plotting keyboard compiles (000_Start/Foundation).
    /// </summary>
    public static class FoundationExample
    {
        public static int Run(string[] args)
        {
            if (args.Length == 2 && args[0] == "modules")
            {
                var manager = new ModuleManager(ModuleManager.CreateCatalog(typeof(FoundationExample).Assembly, args[1]));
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
                for (var x = numbers[0]; x <= numbers[1]; x += numbers[2])
                {
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}\t{1}", x, function.Invoke(null, new object[] { x })));
                }
                return 0;
            }
            Console.WriteLine("usage: foundation modules <folder> | foundation plot <expression of X> <from> <to> <step>");
            return 2;
        }
    }
}
