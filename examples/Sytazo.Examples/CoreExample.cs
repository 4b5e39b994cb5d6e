/*
 * Runs one of three console demos picked by the first argument: hashing a file two ways, reading
 * or writing a configuration key, or replaying undo and redo over a list of typed words. Any other
 * first argument, or a wrong number of arguments, prints the usage line and returns 2.
 */
using System;
using System.Linq;
using Sytazo.Configuration;
using Sytazo.Documents;
using Sytazo.Documents._Operations;
using Sytazo.Security;

namespace Sytazo.Examples
{
    /// <summary>
    /// Sytazo.Core: file hashes, a configuration file, and undo/redo of typed words.
    /// </summary>
    internal static class CoreExample
    {
        public static int Run(string[] args)
        {
            // FirstOrDefault gives null for an empty argument list, which matches no case and
            // falls through to the usage line.
            switch (args.FirstOrDefault())
            {
                // The when guards send a known subcommand with the wrong number of arguments to
                // the default usage case.
                case "hash" when args.Length == 2:
                    Console.WriteLine("md5:  " + Md5SecurityUtility.GetMd5HashFromFile(args[1]));
                    Console.WriteLine("sha1: " + Md5SecurityUtility.GetSha1HashFromFile(args[1]));
                    return 0;
                case "config" when args.Length >= 3:
                    var config = new Configurator(args[1]);
                    // With a value given, the key is set and the save is waited for before the key
                    // is read back and printed.
                    if (args.Length > 3)
                    {
                        config.SetString(args[2], args[3]);
                        config.SaveAsync().Wait();
                    }
                    Console.WriteLine(args[2] + " = " + config.GetString(args[2], "(not set)"));
                    return 0;
                case "undo" when args.Length >= 2:
                    return Undo(args.Skip(1).ToArray());
                default:
                    Console.WriteLine("usage: core hash <file> | core config <file> <key> [value] | core undo <word>... [-u N] [-r N]");
                    return 2;
            }
        }

        /// <summary>
        /// Types each word as one operation (the words between "[" and "]" as one transaction),
        /// then undoes and redoes as many steps as -u and -r ask.
        /// </summary>
        private static int Undo(string[] args)
        {
            // The list stands for the typed text; each operation closes over it and changes it
            // when undone or redone.
            var text = new System.Collections.Generic.List<string>();
            var provider = new UndoRedoProvider();
            IUndoRedoTransaction transaction = null;
            for (var i = 0; i < args.Length; i++)
            {
                var step = args[i];
                switch (step)
                {
                    case "[": transaction = provider.BeginTransaction(); break;
                    case "]": transaction?.Commit(); transaction = null; break;
                    // The ++i takes the next argument as the step count, and the loop's own i++
                    // then moves past it.
                    case "-u": provider.Undo(int.Parse(args[++i])); break;
                    case "-r": provider.Redo(int.Parse(args[++i])); break;
                    default:
                        var word = args[i];
                        text.Add(word);
                        // The word is added here directly; the operation holds one delegate that
                        // removes the last word and one that adds this word again, which matches
                        // undoing and redoing steps in reverse order of insertion.
                        provider.Insert(new ActionOperation(() => text.RemoveAt(text.Count - 1), () => text.Add(word)));
                        break;
                }
                // After -u or -r, i points at the count, so the printed step reads for example "-u
                // 2".
                if (step.StartsWith("-")) step += " " + args[i];
                Console.WriteLine($"{step,-8} -> \"{string.Join(" ", text)}\" (can undo: {provider.CanUndo}, can redo: {provider.CanRedo})");
            }
            return 0;
        }
    }
}
