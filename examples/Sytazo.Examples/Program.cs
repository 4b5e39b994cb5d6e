using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Examples
{
    /// <summary>
    /// Runs one job of a library part on the user's input: Sytazo.Examples.exe &lt;command&gt; [arguments].
    /// </summary>
    internal static class Program
    {
        private static readonly Dictionary<string, (string Usage, Func<string[], int> Run)> Commands =
            new Dictionary<string, (string, Func<string[], int>)>
            {
                ["systeminfo"] = ("systeminfo [drive]: memory, OS, disk space, network bytes and CPU figures (001)", SystemInfoExample.Run),
                ["core"] = ("core hash <file> | core config <file> <key> [value] | core undo <word>... [-u N] [-r N]: hashes, configuration and undo/redo (023)", CoreExample.Run),
                ["windows"] = ("windows drag <mouse,touch,stylus tolerances> <mouse|touch|stylus> <x,y>... | windows split m11 m12 m21 m22 dx dy width height: tap or drag by device tolerance, transform split (010)", WindowsExample.Run),
                ["briviro"] = ("briviro <server-url> <event-id> [value]: posts an event through the analytics server at that address, e.g. stubs/Briviro.AnalyticsServer (012)", BriviroExample.Run),
                ["storage"] = ("storage save <file> <title> [note]... [-k key] | storage add <file> <note> [-k key] | storage open <file> [-k key] | storage text <xml|json> <title> [note]...: save, delta-save, open a note document (AES with -k), save info as text (005)", StorageExample.Run),
                ["log"] = ("log <folder> <debug|info|warn|error> <message>: configure file logging in a folder, write one entry, list the log files (009)", LogExample.Run),
                ["pipe"] = ("pipe <picture file> [port]: start the pipe hub, connect a whiteboard and a companion, route an InsertPicture (013, 016, 025)", PipeExample.Run),
            };

        private static int Main(string[] args)
        {
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out var command))
            {
                Console.WriteLine("usage: Sytazo.Examples <command> [arguments]");
                foreach (var c in Commands.Values) Console.WriteLine("  " + c.Usage);
                return 2;
            }
            return command.Run(args.Skip(1).ToArray());
        }
    }
}
