/*
 * Main takes the first argument as a command word and looks it up in the Commands table. It passes
 * the remaining arguments to that example's Run method and returns Run's result unchanged as the
 * exit code. A missing or unknown command prints the general usage line and every usage text, then
 * returns 2. To add an example, add an entry that pairs a usage text with a function taking the
 * arguments and returning an exit code.
 */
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
        /// <summary>
        /// The table is keyed by command word with the default string comparer, so lookups are
        /// case-sensitive. Each value pairs the usage text printed on an unknown command with the
        /// function that runs the command.
        /// </summary>
        private static readonly Dictionary<string, (string Usage, Func<string[], int> Run)> Commands =
            new Dictionary<string, (string, Func<string[], int>)>
            {
                // For example, "Sytazo.Examples log logs info hi" selects the "log" entry and
                // calls LogExample.Run with ["logs", "info", "hi"].
                ["systeminfo"] = ("systeminfo [drive]: memory, OS, disk space, network bytes and CPU figures (Sytazo.Diagnostics.SystemInfo)", SystemInfoExample.Run),
                ["core"] = ("core hash <file> | core config <file> <key> [value] | core undo <word>... [-u N] [-r N]: hashes, configuration and undo/redo (Sytazo.Core)", CoreExample.Run),
                ["windows"] = ("windows drag <mouse,touch,stylus tolerances> <mouse|touch|stylus> <x,y>... | windows split m11 m12 m21 m22 dx dy width height: tap or drag by device tolerance, transform split (Sytazo.Windows)", WindowsExample.Run),
                ["briviro"] = ("briviro <server-url> <event-id> [value]: posts an event through the analytics server at that address, e.g. stubs/Briviro.AnalyticsServer (Briviro)", BriviroExample.Run),
                ["storage"] = ("storage save <file> <title> [note]... [-k key] | storage add <file> <note> [-k key] | storage open <file> [-k key] | storage text <xml|json> <title> [note]...: save, delta-save, open a note document (AES with -k), save info as text (Sytazo.Storage)", StorageExample.Run),
                ["ipc"] = ("ipc server <port> | ipc client <port> <message>: WCF message bus on net.tcp://localhost:<port>/ipc; the client notifies, broadcasts and requests with the message (Sytazo.IPC)", IpcExample.Run),
                ["mcu"] = ("mcu [model name...]: generation-8 tier of each touch-frame model name, and the USB HID devices present (Sytazo.Mcu)", McuExample.Run),
                ["dordavan"] = ("dordavan filter <filter type> <folder> | dordavan toast <text> | dordavan notify <text> | dordavan explorer <folder>: the files of a folder that a file explorer filter lets through; on Windows, the toasts, the notification contents and the file explorer controls (Sytazo.DordaVan)", DordaVanExample.Run),
                ["licence"] = ("licence [serial]: the activation state, trial time left and feature gate; with a serial, an activation (Sytazo.Platform; the licence SDK stand-in refuses)", LicenceExample.Run),
                ["framework"] = ("framework sort <text>... | framework zorder <id,id,...> <top|bottom|up|down> <id,...>: table column sort order and z-order moves of slide elements (Sytazo.Paint.Framework)", PaintFrameworkExample.Run),
                ["office"] = ("office detect | office pptx <deck.pptx> <temp folder>: Office and WPS detection from the registry; pictures and media of each slide of a PowerPoint package, read without Office (Sytazo.Office, Sytazo.EasiNote.Office)", OfficeExample.Run),
                ["paint"] = ("paint path <path data> | paint link <hyperlink>: a shape's path data read command by command; a hyperlink stored in a document and read back (Sytazo.Paint)", PaintExample.Run),
                ["table"] = ("table <table.xml>: a saved table's grid: row heights, column widths, merged, covered and remarked cells (Sytazo.Paint.Table)", TableExample.Run),
                ["foundation"] = ("foundation modules <folder> | foundation plot <expression of X> <from> <to> <step>: the plug-in modules of a folder in the order the program initializes them, and the plotting keyboard's function of X (Sytazo.Foundation)", FoundationExample.Run),
                ["infrared"] = ("infrared <report file>: touch and button events of the four-sides infrared blackboard's 64-byte reports (hex, one a line), played through the device stand-in when no device is present (Sytazo.Paint.FourSidesInfraredBlackboardSDK)", InfraredBlackboardExample.Run),
                ["funcdraw"] = ("funcdraw <expression of X> [min max interval]: checks a C# expression of X as the math keyboard's OK does and samples it as the coordinate system plots it (y in [-10, 10]; \"-\" is a break) (Sytazo.EasiNote.FunctionDraw)", FunctionDrawExample.Run),
                ["log"] = ("log <folder> <debug|info|warn|error> <message>: configure file logging in a folder, write one entry, list the log files (Sytazo.IO)", LogExample.Run),
                ["pipe"] = ("pipe <picture file> [port]: start the pipe hub, connect a whiteboard and a companion, route an InsertPicture (Sytazo.Pipe, Sytazo.Pipe.Protocol, Sytazo.EasiNote.Pipe)", PipeExample.Run),
            };

        private static int Main(string[] args)
        {
            // An empty argument list and an unknown word take the same path.
            if (args.Length == 0 || !Commands.TryGetValue(args[0], out var command))
            {
                Console.WriteLine("usage: Sytazo.Examples <command> [arguments]");
                // Each usage text is printed on its own line with two spaces in front.
                foreach (var c in Commands.Values) Console.WriteLine("  " + c.Usage);
                return 2;
            }
            // The command word itself is removed, so each Run sees its arguments starting at index
            // 0.
            return command.Run(args.Skip(1).ToArray());
        }
    }
}
