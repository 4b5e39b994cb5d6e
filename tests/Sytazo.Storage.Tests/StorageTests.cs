/*
 * Exercises the compound document storage through the test models: a full save and open, XML and
 * JSON save-info text, unknown nodes and element types kept across a round trip, delta saves, AES
 * content, the errors for non-documents, and the text forms of links and brushes. Each test builds
 * its own storage, parsers and paths through Documents.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Sytazo.Storage.Encryption;
using Xunit;

namespace Sytazo.Storage.Tests
{
    public class StorageTests
    {
        [Fact]
        public void SavedDocumentOpensToAnEqualModel()
        {
            var path = Documents.NewPath();
            var model = Documents.Model();
            Documents.Storage().SaveAs(model, path);

            var opened = Documents.Storage().Open(path);

            Assert.Equal(Documents.Describe(model), Documents.Describe(opened));
            Assert.Equal("1.0", opened.Document.DocumentVersion);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveInfoGoesToTextAndBack(bool json)
        {
            var manager = Documents.Manager();
            // Both parsers are used through the base type, so the same Deparse and Parse calls
            // cover XML and JSON.
            CompoundDocumentSaveInfoParser parser = json
                ? new JsonCompoundDocumentSaveInfoParser(manager)
                : new XmlCompoundDocumentSaveInfoParser(manager);
            var board = Documents.Model().Board;

            var text = parser.Deparse(board);
            var back = (BoardInfo)parser.Parse(text);

            Assert.Contains(json ? "\"Title\"" : "<Title>", text);
            Assert.Equal(board.Title, back.Title);
            Assert.Equal(board.Width, back.Width);
            Assert.Equal(board.Tool, back.Tool);
            Assert.Equal(board.Tags, back.Tags);
            // Owner is a nested save info with a nullable enum, here Tool.Text, which must survive
            // the round trip.
            Assert.Equal(board.Owner.Kind, back.Owner.Kind);
        }

        [Fact]
        public void UnknownNodeSurvivesARoundTrip()
        {
            var parser = new XmlCompoundDocumentSaveInfoParser(Documents.Manager());
            // An element the slide contract does not declare is spliced in before Index to stand
            // for a member of a newer program.
            var text = parser.Deparse(Documents.Model().Slides[0])
                .Replace("<Index>", "<FutureShape><Sides>7</Sides></FutureShape><Index>");

            var slide = (SlideInfo)parser.Parse(text);
            var saved = parser.Deparse(slide);

            Assert.Equal("FutureShape", slide.UnknownProperties.Single().Name);
            Assert.Contains("<FutureShape>", saved);
            Assert.Contains("<Sides>7</Sides>", saved);
        }

        [Fact]
        public void UnknownElementFallsBackAndIsWrittenBack()
        {
            var newer = new XmlCompoundDocumentSaveInfoParser(Documents.Manager());
            var text = newer.Deparse(new SlideInfo
            {
                Id = "s", Elements = new[] { new ElementInfo { Id = "1" }, new NewerShapeInfo { Id = "2", Sides = 7 } }
            });
            // This manager has no NewerShapeInfo, as an older program would lack it; only the
            // fallback type can take the unknown element.
            var olderManager = new SaveInfoManager();
            foreach (var type in new[] { typeof(SlideInfo), typeof(ElementInfo), typeof(FallbackElementInfo) })
                olderManager.TryRegisterType(type);
            var older = new XmlCompoundDocumentSaveInfoParser(olderManager);
            // The newer parser's metadata is loaded before parsing; the test expects element 2 to
            // come back as FallbackElementInfo holding the name TestNewerShape.
            older.LoadMetadata(newer.GetMetadata());

            var slide = (SlideInfo)older.Parse(text);
            // Metadata is reset before writing, yet the written text still has Sides and the
            // metadata afterwards holds exactly one TestNewerShape entry, taken from the fallback
            // element.
            older.ResetMetadataManager();
            var saved = older.Deparse(slide);

            var fallback = Assert.IsType<FallbackElementInfo>(slide.Elements[1]);
            Assert.True(fallback.IsFallbackSaveInfo);
            Assert.Equal(("2", "TestNewerShape"), (fallback.Id, fallback.SaveInfoMetadataName));
            Assert.Contains("<Sides>7</Sides>", saved);
            Assert.Single(older.GetMetadata(), m => m.Name == "TestNewerShape");
        }

        [Fact]
        public void DeltaSaveWritesOnlyTheChangedEntries()
        {
            var path = Documents.NewPath();
            var state = new DocumentStateManager<TestDocumentModel>();
            var adapter = new TestFileAdapter();
            var storage = Documents.Storage(state: state, adapter: adapter);
            // SupportsDelta must be on before SaveDelta; the adapter records which zip entries
            // that save writes.
            storage.SupportsDelta = true;
            var onDisk = Documents.Model();
            onDisk.Board.Title = "kept from the file";
            storage.SaveAs(onDisk, path);
            // After the full save the file becomes the base document, and a fresh model, whose
            // title is Lesson 3, becomes the state's base model.
            storage.UpdateBaseDocument();
            state.UpdateBaseModel(Documents.Model());

            // Only the difference from the base model is applied to the saved document, so the
            // board title that differs between file and base model stays as the file has it.
            var changed = Documents.Model();
            changed.Slides[1].Notes[0].Text = "changed";
            storage.SaveDelta(changed);

            var opened = Documents.Storage().Open(path);
            // Only slide b changed; second in the list, it is named Slide_1 from Slide_{0}, so it
            // is the one entry written.
            Assert.Equal(new[] { "Slides/Slide_1.xml" }, adapter.DeltaWritten);
            Assert.Equal("changed", opened.Slides.Single(s => s.Id == "b").Notes[0].Text);
            Assert.Equal("kept from the file", opened.Board.Title);
        }

        [Fact]
        public void AesDocumentOpensOnlyWithItsKey()
        {
            var path = Documents.NewPath();
            var save = new FileContentParserManager();
            // SetContentSaveParser picks the parser saving uses; opening gets its parser through
            // LoadFileContentParser on a separate manager.
            save.SetContentSaveParser(new AesFileContentParser("key-1"));
            var model = Documents.Model();
            Documents.Storage(save).SaveAs(model, path);

            var open = new FileContentParserManager();
            open.LoadFileContentParser(new AesFileContentParser("key-1"));
            var opened = Documents.Storage(open).Open(path);

            Assert.Equal(Documents.Describe(model), Documents.Describe(opened));
            // The Board.xml entry read straight from the zip must not show the board title in
            // plain text.
            Assert.DoesNotContain("Lesson 3", ReadEntry(path, "Board.xml"));
            var wrongKey = new FileContentParserManager();
            wrongKey.LoadFileContentParser(new AesFileContentParser("key-2"));
            // A parser with another key fails as FileContentParseException, while a storage with
            // no content parser gives NotSupportedFileContentParserException.
            Assert.Throws<FileContentParseException>(() => Documents.Storage(wrongKey).Open(path));
            Assert.Throws<NotSupportedFileContentParserException>(() => Documents.Storage().Open(path));
        }

        [Fact]
        public void OpeningWhatIsNotADocumentReportsTheDefinedErrors()
        {
            var text = Documents.NewPath();
            File.WriteAllText(text, "just text");
            // A plain text file is not a zip and is reported as BadDocumentException.
            Assert.Throws<BadDocumentException>(() => Documents.Storage().Open(text));

            var otherVersion = Documents.NewPath();
            // This zip holds only a version entry, at the adapter's VersionPath, reading 9.9; only
            // version 1.0 has a parser, so opening gives UnknowDocumentVersionException.
            using (var zip = ZipFile.Open(otherVersion, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("version").Open()))
                writer.Write("9.9");
            Assert.Throws<UnknowDocumentVersionException>(() => Documents.Storage().Open(otherVersion));
        }

        [Fact]
        public void ModelWithoutItsOwnAttributeIsNamedAfterItsType()
        {
            Assert.Equal("Audio", new AudioStorageInfo().GetStorageInfoMemberName());
        }

        [Fact]
        public void ActionLinksGoToTextAndBack()
        {
            var file = new Standard.FileLink();
            // The path holds an ampersand, an equals sign, spaces and a percent sign, which must
            // survive Deparse and Parse unchanged.
            file.Parse(new Standard.FileLink(@"C:\docs\Q&A=1 100%.txt").Deparse());
            var http = new Standard.HttpLink();
            http.Parse(new Standard.HttpLink().Deparse());

            Assert.Equal(@"C:\docs\Q&A=1 100%.txt", file.FilePath);
            Assert.Null(http.Url);
        }

        [Fact]
        public void BrushOpacityComesBackOnACommaCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes 0.5 as 0,5, so the values only come back equal if the brush text does
            // not depend on the current culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var back = new Standard.RadialGradientBrush();
                back.Parse(new Standard.RadialGradientBrush { Center = new Standard.Point(), GradientOrigin = new Standard.Point(), Opacity = 0.5, RadiusX = 1.5, RadiusY = 2.5 }.Deparse());
                var linear = new Standard.LinearGradientBrush();
                linear.Parse(new Standard.LinearGradientBrush { StartPoint = new Standard.Point(), EndPoint = new Standard.Point(), Opacity = 0.25 }.Deparse());

                Assert.Equal((0.5, 1.5, 2.5, 0.25), (back.Opacity, back.RadiusX, back.RadiusY, linear.Opacity));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        private static string ReadEntry(string zipPath, string name)
        {
            using var zip = ZipFile.OpenRead(zipPath);
            using var reader = new StreamReader(zip.GetEntry(name).Open());
            return reader.ReadToEnd();
        }
    }
}
