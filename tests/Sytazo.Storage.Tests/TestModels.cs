/*
 * Defines the test document: a board and a list of slides, each slide holding notes and elements,
 * mapped to save-info contracts. It also holds the file adapter and the Documents helpers that
 * build managers, storages, paths and a sample model. Documents.Manager loads every contract type
 * in this assembly, NewerShapeInfo included, while a test can register fewer to act as an older
 * program. TestFileAdapter writes the version entry the storage reads on open and records which
 * entries a delta save writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytazo.Storage;
using Sytazo.Storage.AdvancedSaveInfos;
using Sytazo.Storage.Encryption;

namespace Sytazo.Storage.Tests
{
    /// <summary>
    /// Used both as a plain enum member on the board and as a nullable one on notes.
    /// </summary>
    public enum Tool
    {
        Pen,
        Eraser,
        Text
    }

    [SaveInfoContract("TestBoard")]
    public class BoardInfo : SaveInfo
    {
        [SaveInfoMember("Title")] public string Title { get; set; }
        [SaveInfoMember("Width")] public double Width { get; set; }
        [SaveInfoMember("Tool")] public Tool Tool { get; set; }
        [SaveInfoMember("Tags")] public IList<string> Tags { get; set; }
        [SaveInfoMember("Owner")] public NoteInfo Owner { get; set; }
    }

    [SaveInfoContract("TestSlide", UniqueIdentifyMemberName = "Id")]
    public class SlideInfo : AdvancedSaveInfo
    {
        /// <summary>
        /// The constructor sets Metadata with SupportsFallback, so every new slide carries it.
        /// </summary>
        public SlideInfo() => Metadata = new AdvancedSaveInfoMetadata { SupportsFallback = true };

        [SaveInfoMember("Id")] public string Id { get; set; }
        [SaveInfoMember("Index")] public int Index { get; set; }
        [SaveInfoMember("Notes")] public IList<NoteInfo> Notes { get; set; }
        /// <summary>
        /// Marked as a fallback array: an entry of an element type the manager does not know can be
        /// kept through its fallback type instead of being lost.
        /// </summary>
        [SaveInfoMember("Elements", IsFallbackArray = true)] public IList<ElementInfo> Elements { get; set; }
    }

    /// <summary>
    /// FallbackSaveInfoType names the type that stands in for element types a manager cannot
    /// resolve.
    /// </summary>
    [SaveInfoContract("TestElement", FallbackSaveInfoType = typeof(FallbackElementInfo))]
    public class ElementInfo : AdvancedSaveInfo
    {
        public ElementInfo() => Metadata = new AdvancedSaveInfoMetadata { SupportsFallback = true };

        [SaveInfoMember("Id")] public string Id { get; set; }
    }

    [SaveInfoContract("TestFallback", IsFallbackElement = true)]
    public class FallbackElementInfo : ElementInfo
    {
    }

    /// <summary>
    /// An element type of a newer program, unknown to a manager that does not register it.
    /// </summary>
    [SaveInfoContract("TestNewerShape", FallbackSaveInfoType = typeof(FallbackElementInfo))]
    public class NewerShapeInfo : ElementInfo
    {
        [SaveInfoMember("Sides")] public int Sides { get; set; }
    }

    [SaveInfoContract("TestNote")]
    public class NoteInfo : SaveInfo
    {
        [SaveInfoMember("Text")] public string Text { get; set; }
        /// <summary>
        /// Kind is nullable so a note can leave it out; slide a's note leaves it null.
        /// </summary>
        [SaveInfoMember("Kind")] public Tool? Kind { get; set; }
    }

    public class TestDocumentModel : CompoundDocumentStorageModel
    {
        [StorageInfoMember(Name = "Board")] public BoardInfo Board { get; set; }

        /// <summary>
        /// Each slide is stored as its own entry under Slides, named from its list index (Slide_0,
        /// Slide_1, and so on), and NameRegex finds those entries again on open.
        /// </summary>
        [StorageInfoMember(Name = "Slide_{0}", NameRegex = @"Slide_[\d]+", Path = "Slides")]
        public IList<SlideInfo> Slides { get; set; }
    }

    public class AudioStorageInfo : StorageModel
    {
    }

    /// <summary>
    /// The program's part: where the version entry sits in the zip and how it reads. Saving adds
    /// that entry beside the built files.
    /// </summary>
    public class TestFileAdapter : CompoundDocumentFileAdapter
    {
        /// <summary>
        /// The version lives in a zip entry named version, which the version error test also writes
        /// by hand.
        /// </summary>
        protected override string VersionPath => "version";

        protected override bool GetVersion(string text, out string version)
        {
            // Whitespace around the version is trimmed, and text that is empty after trimming is
            // not a version; for example " 1.0\n" reads as 1.0.
            version = text.Trim();
            return version.Length > 0;
        }

        public override void Save(CompoundDocument document, string target)
        {
            // The version text goes to a uniquely named temp file first, as AddFile takes a file
            // path, and it is added before base.Save so it lands in the zip.
            var versionFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".version");
            File.WriteAllText(versionFile, document.Version);
            document.AddFile(versionFile, VersionPath);
            base.Save(document, target);
        }

        /// <summary>
        /// The files of the last delta save that were not in the document before, that is, the
        /// entries it writes into the zip.
        /// </summary>
        public IList<string> DeltaWritten { get; private set; }

        public override void Save(CompoundDocument originDocument, string target, CompoundDocument newDocument)
        {
            // Files the origin document lacks are the entries written; backslashes become slashes,
            // so Slides\Slide_1.xml is reported as Slides/Slide_1.xml.
            DeltaWritten = newDocument.Files.Where(f => !originDocument.IsExist(f))
                .Select(f => f.RelativePath.Replace('\\', '/')).ToList();
            base.Save(originDocument, target, newDocument);
        }
    }

    public static class Documents
    {
        /// <summary>
        /// Created once and reused both as the storage cache path and as the folder of every new
        /// document.
        /// </summary>
        public static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Sytazo.Storage.Tests")).FullName;

        public static SaveInfoManager Manager()
        {
            var manager = new SaveInfoManager();
            manager.Load(typeof(Documents).Assembly);
            return manager;
        }

        public static CompoundDocumentStorage<TestDocumentModel, string> Storage(
            IFileContentParserManager contentParsers = null, DocumentStateManager<TestDocumentModel> state = null,
            TestFileAdapter adapter = null)
        {
            var parsers = new SaveInfoParserManager();
            // Only an xml parser for version 1.0 is registered, so files claiming another version
            // fail to open.
            parsers.AddCurrentParser("xml", "1.0", new XmlCompoundDocumentSaveInfoParser(Manager()));
            // Null content parsers or a null state are passed on as given; a null adapter gets a
            // fresh TestFileAdapter.
            return new CompoundDocumentStorage<TestDocumentModel, string>(parsers, adapter ?? new TestFileAdapter(),
                new CompoundDocumentReferenceManager(), new CompoundDocumentStorageSetting { CachePath = Folder },
                contentParsers, state);
        }

        public static string NewPath() => Path.Combine(Folder, Guid.NewGuid() + ".doc");

        public static TestDocumentModel Model()
        {
            var model = new TestDocumentModel
            {
                Board = new BoardInfo
                {
                    Title = "Lesson 3", Width = 1920.5, Tool = Tool.Eraser, Tags = new List<string> { "maths", "week 2" },
                    Owner = new NoteInfo { Text = "Ms Li", Kind = Tool.Text }
                },
                Slides = new List<SlideInfo>
                {
                    new SlideInfo { Id = "a", Index = 0, Notes = new List<NoteInfo> { new NoteInfo { Text = "x < y & z" } } },
                    new SlideInfo { Id = "b", Index = 1, Notes = new List<NoteInfo> { new NoteInfo { Kind = Tool.Pen } } }
                }
            };
            model.Document.Name = "Lesson";
            model.Document.DocumentVersion = "1.0";
            return model;
        }

        /// <summary>
        /// Every stored value of a model in one line, slides in id order.
        /// </summary>
        public static string Describe(TestDocumentModel model)
        {
            var b = model.Board;
            var text = $"{model.Document.Name}|{b.Title}|{b.Width}|{b.Tool}|{string.Join(",", b.Tags)}|{Describe(b.Owner)}";
            foreach (var slide in model.Slides.OrderBy(s => s.Id))
                text += $"|{slide.Id}:{slide.Index}:{string.Join(";", slide.Notes.Select(Describe))}";
            return text;
        }

        private static string Describe(NoteInfo note) => $"{note.Text}/{note.Kind}";
    }
}
