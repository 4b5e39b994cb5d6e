/*
 * Stores a note document made of one board entry and a list of note entries. It can save such a
 * document, open it and add a note through a delta save. It can also print a board entry as XML or
 * JSON text and parse that text back. A "-k key" pair anywhere in the arguments sets an AES
 * content parser for the document's parts. Storage builds each storage object with an XML
 * save-info parser registered for version "1.0", and that version matches what NewModel writes.
 * NoteFileAdapter writes the version entry and reports which entries a delta save writes.
 * StorageException is turned into exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytazo.Storage;
using Sytazo.Storage.Encryption;

namespace Sytazo.Examples
{
    /// <summary>
    /// Sytazo.Storage: save a small note document, add to it with a delta save, open it, and
    /// print a save info as XML or JSON text. "-k key" encrypts or decrypts the parts with AES.
    /// </summary>
    internal static class StorageExample
    {
        private const string Usage =
            "usage: storage save <file> <title> [note]... [-k key] | storage add <file> <note> [-k key] | storage open <file> [-k key] | storage text <xml|json> <title> [note]...";

        public static int Run(string[] args)
        {
            // The key is the word right after the first "-k", and it is null when "-k" is absent
            // or is the last word.
            var key = args.SkipWhile(a => a != "-k").Skip(1).FirstOrDefault();
            // Once a key is found, the arguments are cut at "-k", so anything after the key is
            // dropped. With no key, the arguments stay as they are, including a trailing "-k".
            args = key == null ? args : args.TakeWhile(a => a != "-k").ToArray();
            try
            {
                switch (args.FirstOrDefault())
                {
                    case "save" when args.Length >= 3:
                        // The document is built from the title and any notes after it, and no
                        // state manager is given, since a full save needs no baseline.
                        Storage(key, null).SaveAs(NewModel(args[2], args.Skip(3)), args[1]);
                        Console.WriteLine("saved " + args[1]);
                        return 0;
                    case "add" when args.Length == 3:
                        // The file is opened twice: the first copy becomes the state manager's
                        // base model, and the second is edited. UpdateBaseDocument then records
                        // the document as opened, and only after that is the note added.
                        var state = new DocumentStateManager<NoteDocument>();
                        var storage = Storage(key, state);
                        storage.SupportsDelta = true;
                        state.UpdateBaseModel(storage.Open(args[1]));
                        var model = storage.Open(args[1]);
                        storage.UpdateBaseDocument();
                        // The new note's index is the current count, so a file with notes 0 and 1
                        // gets note 2.
                        model.Notes.Add(new NoteInfo { Index = model.Notes.Count, Text = args[2] });
                        // The delta save runs NoteFileAdapter's three-argument Save, which prints
                        // the entries absent from the original document.
                        storage.SaveDelta(model);
                        return 0;
                    case "open" when args.Length == 2:
                        Print(Storage(key, null).Open(args[1]));
                        return 0;
                    case "text" when args.Length >= 3:
                        var manager = Manager();
                        // Any format word other than "json" selects XML.
                        CompoundDocumentSaveInfoParser parser = args[1] == "json"
                            ? new JsonCompoundDocumentSaveInfoParser(manager)
                            : new XmlCompoundDocumentSaveInfoParser(manager);
                        // Only the board entry is written as text; the notes are built but not
                        // printed.
                        var text = parser.Deparse(NewModel(args[2], args.Skip(3)).Board);
                        Console.WriteLine(text);
                        // Parsing the text back and casting it to BoardInfo shows the title
                        // survives the round trip.
                        Console.WriteLine("read back: " + ((BoardInfo)parser.Parse(text)).Title);
                        return 0;
                    default:
                        Console.WriteLine(Usage);
                        return 2;
                }
            }
            catch (StorageException e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Loading this assembly registers the save-info types declared in it, such as BoardInfo
        /// and NoteInfo.
        /// </summary>
        private static SaveInfoManager Manager()
        {
            var manager = new SaveInfoManager();
            manager.Load(typeof(StorageExample).Assembly);
            return manager;
        }

        /// <summary>
        /// Without a key the content parsers stay at their defaults; with one, every part goes
        /// through AES. The state manager may be null, and only the "add" command passes one.
        /// </summary>
        private static CompoundDocumentStorage<NoteDocument, string> Storage(string key,
            DocumentStateManager<NoteDocument> state)
        {
            var parsers = new SaveInfoParserManager();
            parsers.AddCurrentParser("xml", "1.0", new XmlCompoundDocumentSaveInfoParser(Manager()));
            var contentParsers = new FileContentParserManager();
            if (key != null) contentParsers.SetContentSaveParser(new AesFileContentParser(key));
            return new CompoundDocumentStorage<NoteDocument, string>(parsers, new NoteFileAdapter(),
                new CompoundDocumentReferenceManager(), null, contentParsers, state);
        }

        /// <summary>
        /// Notes are numbered from 0 in the order given. Created uses the sortable "s" format,
        /// yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        private static NoteDocument NewModel(string title, IEnumerable<string> notes)
        {
            var model = new NoteDocument
            {
                Board = new BoardInfo { Title = title, Created = DateTime.Now.ToString("s") },
                Notes = notes.Select((n, i) => new NoteInfo { Index = i, Text = n }).ToList()
            };
            model.Document.Name = title;
            // The document version "1.0" is the version under which the XML parser is registered.
            model.Document.DocumentVersion = "1.0";
            return model;
        }

        private static void Print(NoteDocument model)
        {
            Console.WriteLine($"{model.Board.Title} (created {model.Board.Created})");
            // Notes are printed by index, not in the order they were stored.
            foreach (var note in model.Notes.OrderBy(n => n.Index)) Console.WriteLine($"  {note.Index}: {note.Text}");
        }

        [SaveInfoContract("ExampleBoard")]
        public class BoardInfo : SaveInfo
        {
            [SaveInfoMember("Title")] public string Title { get; set; }
            [SaveInfoMember("Created")] public string Created { get; set; }
        }

        /// <summary>
        /// Index is named as the member that identifies each note.
        /// </summary>
        [SaveInfoContract("ExampleNote", UniqueIdentifyMemberName = "Index")]
        public class NoteInfo : SaveInfo
        {
            [SaveInfoMember("Index")] public int Index { get; set; }
            [SaveInfoMember("Text")] public string Text { get; set; }
        }

        public class NoteDocument : CompoundDocumentStorageModel
        {
            [StorageInfoMember(Name = "Board")] public BoardInfo Board { get; set; }

            /// <summary>
            /// Notes are stored under the "Notes" path with names in the pattern Note_{0}, and on
            /// reading, entry names matching Note_ followed by digits are taken as notes.
            /// </summary>
            [StorageInfoMember(Name = "Note_{0}", NameRegex = @"Note_[\d]+", Path = "Notes")]
            public IList<NoteInfo> Notes { get; set; }
        }

        /// <summary>
        /// The program's part of the file format: a "version" entry holding the parser version.
        /// A delta save reports the entries it writes.
        /// </summary>
        private class NoteFileAdapter : CompoundDocumentFileAdapter
        {
            protected override string VersionPath => "version";

            /// <summary>
            /// The version text is trimmed, and an empty or blank text counts as having no version.
            /// </summary>
            protected override bool GetVersion(string text, out string version)
            {
                version = text.Trim();
                return version.Length > 0;
            }

            /// <summary>
            /// The document's version is written to a temporary file and added as the "version"
            /// entry before the base save writes the package.
            /// </summary>
            public override void Save(CompoundDocument document, string target)
            {
                var versionFile = Path.GetTempFileName();
                File.WriteAllText(versionFile, document.Version);
                document.AddFile(versionFile, VersionPath);
                base.Save(document, target);
            }

            /// <summary>
            /// Each file of the new document that the original does not hold is printed before the
            /// base save.
            /// </summary>
            public override void Save(CompoundDocument originDocument, string target, CompoundDocument newDocument)
            {
                foreach (var file in newDocument.Files.Where(f => !originDocument.IsExist(f)))
                    Console.WriteLine("writes " + file.RelativePath);
                base.Save(originDocument, target, newDocument);
            }
        }
    }
}
