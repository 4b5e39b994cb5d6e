/*
 * Builds a small .pptx zip in a temporary folder with SharpZipLib, unpacks it through
 * ZipFileHelper, and reads the unpacked parts back. OpenXmlAnalysis supplies the version, the
 * slide relationships, the pictures and the media, and reflection reaches PowerPointAnalyser's
 * private media lookup. SlideXml holds three pic shapes: a plain picture, a video and a sound. The
 * last two carry a media click and a link to their media part, while their blip points to a poster
 * image. Each test works in its own GUID folder under the temp path, so tests share no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Sytazo.EasiNote.Office.PowerPointAnalyser;
using Sytazo.Office.OfficeShow.Mode;
using Xunit;

namespace Sytazo.Office.Tests
{
    /// <summary>
    /// The package reader on a small deck built here: a slide with a picture, a video and a sound. The paths are
    /// written the way PowerPointAnalyser writes them, with backslashes (CI runs Mono with MONO_IOMAP=all).
    /// </summary>
    public class PptxPackageTests
    {
        /// <summary>
        /// Placeholders: {0} is the shape id, {1} the name, {2} the children of cNvPr (a click),
        /// {3} the children of nvPr (a media link) and {4} the blip's embed id.
        /// </summary>
        private const string Pic = @"<p:pic><p:nvPicPr><p:cNvPr id=""{0}"" name=""{1}"">{2}</p:cNvPr><p:cNvPicPr/><p:nvPr>{3}</p:nvPr></p:nvPicPr>"
                                   + @"<p:blipFill><a:blip r:embed=""{4}""/></p:blipFill></p:pic>";

        private const string Click = @"<a:hlinkClick r:id="""" action=""ppaction://media""/>";

        private static readonly string SlideXml =
            @"<p:sld xmlns:a=""http://schemas.openxmlformats.org/drawingml/2006/main"" xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"" xmlns:p=""http://schemas.openxmlformats.org/presentationml/2006/main""><p:cSld><p:spTree>"
            + string.Format(Pic, 2, "Picture 1", "", "", "rId2")
            + string.Format(Pic, 3, "Clip", Click, @"<a:videoFile r:link=""rId3""/>", "rId4")
            + string.Format(Pic, 4, "Sound 1", Click, @"<a:audioFile r:link=""rId5""/>", "rId4")
            + "</p:spTree></p:cSld></p:sld>";

        /// <summary>
        /// rId3's target has a percent-encoded space, which the reader is expected to decode. rId4
        /// is the poster image that both media shapes share.
        /// </summary>
        private const string RelsXml =
            @"<Relationships xmlns=""http://schemas.openxmlformats.org/package/2006/relationships"">"
            + @"<Relationship Id=""rId2"" Type=""http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"" Target=""../media/image1.png""/>"
            + @"<Relationship Id=""rId3"" Type=""http://schemas.openxmlformats.org/officeDocument/2006/relationships/video"" Target=""../media/my%20clip.mp4""/>"
            + @"<Relationship Id=""rId4"" Type=""http://schemas.openxmlformats.org/officeDocument/2006/relationships/image"" Target=""../media/image2.png""/>"
            + @"<Relationship Id=""rId5"" Type=""http://schemas.openxmlformats.org/officeDocument/2006/relationships/audio"" Target=""../media/media2.wav""/>"
            + "</Relationships>";

        /// <summary>
        /// A null version leaves the AppVersion element out entirely, to check the fallback for a
        /// missing version.
        /// </summary>
        private static string AppXml(string version)
        {
            return @"<Properties xmlns=""http://schemas.openxmlformats.org/officeDocument/2006/extended-properties""><Application>Microsoft Office PowerPoint</Application>"
                   + (version == null ? "" : "<AppVersion>" + version + "</AppVersion>") + "</Properties>";
        }

        /// <summary>
        /// Entries are written in the given order and under the names exactly as given, including
        /// one that climbs out of the folder. Disposing the ZipOutputStream finishes the archive
        /// before its path is returned.
        /// </summary>
        private static string BuildDeck(string folder, params KeyValuePair<string, string>[] entries)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "deck.pptx");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var entry in entries)
                {
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    byte[] bytes = Encoding.UTF8.GetBytes(entry.Value);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }

            return path;
        }

        private static KeyValuePair<string, string> Entry(string name, string content)
        {
            return new KeyValuePair<string, string>(name, content);
        }

        [Fact]
        public void AnUnpackedDeckGivesItsVersionRelationsPicturesAndMedia()
        {
            string work = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));
            // "../outside.xml" points above the unpack folder, so the asserts below can check that
            // extraction stays inside it.
            string deck = BuildDeck(Path.Combine(work, "in"),
                Entry("[Content_Types].xml", "<Types/>"),
                Entry("docProps/app.xml", AppXml("15.0000")),
                Entry("ppt/slides/slide1.xml", SlideXml),
                Entry("ppt/slides/_rels/slide1.xml.rels", RelsXml),
                Entry("ppt/media/my clip.mp4", "video"),
                Entry("../outside.xml", "<x/>"));
            string temp = Path.Combine(work, "temp");

            // Unpacks into a subfolder of temp named after the deck file without its extension,
            // here temp\deck.
            Assert.True(ZipFileHelper.IsUnpackPptSuccess(deck, temp));

            string root = string.Format("{0}\\{1}", temp, "deck");
            Assert.Equal("video", File.ReadAllText(root + "\\ppt\\media\\my clip.mp4"));
            // An entry that points out of the folder is not written.
            Assert.False(File.Exists(Path.Combine(work, "outside.xml")));
            // Neither the work folder nor the temp folder gains the escaped entry.
            Assert.False(File.Exists(Path.Combine(temp, "outside.xml")));

            // An AppVersion of "15.0000" maps to Ppt2013.
            Assert.Equal(PowerPointVersion.Ppt2013, OpenXmlAnalysis.ReadPowerPointVersion(root + "\\docProps\\app.xml"));

            Dictionary<string, string> rels = OpenXmlAnalysis.ReadSlideRels(root + "\\ppt\\slides\\_rels\\slide1.xml.rels", "/media/");
            // Relationships are keyed by Id. rId3 comes back as "../media/my clip.mp4", so %20 is
            // decoded to a space, and all four entries are kept, image relationships included.
            Assert.Equal("../media/image1.png", rels["rId2"]);
            Assert.Equal("../media/my clip.mp4", rels["rId3"]);
            Assert.Equal(4, rels.Count);

            string slide = root + "\\ppt\\slides\\slide1.xml";
            // Only "Picture 1" counts as a picture, because the other two shapes carry a media
            // click. The key numbers the pictures from 1 and the value is the blip's embed id.
            Assert.Equal(new Dictionary<int, string> { { 1, "rId2" } }, OpenXmlAnalysis.ReadSlidePictures(slide));
            // Each value joins four fields with '*': 1 for the video or 0 for the sound, the media
            // link id, the poster's embed id and the shape name. Keys number the media shapes from
            // 1 in slide order.
            Assert.Equal(new Dictionary<int, string> { { 1, "1*rId3*rId4*Clip" }, { 2, "0*rId5*rId4*Sound 1" } },
                OpenXmlAnalysis.ReadSlideMedias(slide));
        }

        [Fact]
        public void TheDeckImportTakesEachEmbeddedMediaFromItsLinkUnderItsShapeName()
        {
            string work = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));
            string deck = BuildDeck(Path.Combine(work, "in"),
                Entry("ppt/slides/slide1.xml", SlideXml),
                Entry("ppt/slides/_rels/slide1.xml.rels", RelsXml),
                Entry("ppt/media/my clip.mp4", "video"),
                Entry("ppt/media/image2.png", "poster"),
                Entry("ppt/media/media2.wav", "sound"));
            string temp = Path.Combine(work, "temp");
            Assert.True(ZipFileHelper.IsUnpackPptSuccess(deck, temp));

            // The folders the import sets after unpacking (UnZipAndInitPath reads the program's temp folder, which
            // needs WPF), then the media shapes of slide 1 in their order.
            var analyser = new PowerPointAnalyser();
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            string root = string.Format("{0}\\deck\\ppt", temp);
            // The analyser reads these paths from private fields, so they are set to the unpacked
            // ppt folder's media, slides and slide rels folders.
            typeof(PowerPointAnalyser).GetField("_mediaPath", flags).SetValue(analyser, root + "\\media");
            typeof(PowerPointAnalyser).GetField("_slidesPath", flags).SetValue(analyser, root + "\\slides");
            typeof(PowerPointAnalyser).GetField("_slideRelsPath", flags).SetValue(analyser, root + "\\slides\\_rels");
            // The name cache must be an empty dictionary before the first lookup.
            typeof(PowerPointAnalyser).GetField("_mediaOriginalNameCache", flags).SetValue(analyser, new Dictionary<string, string>());
            MethodInfo media = typeof(PowerPointAnalyser).GetMethod("GetEmbeddedMediaFullPath", flags);

            // Both calls pass slide 1, yet the first returns the clip and the second the sound, so
            // the analyser moves through the slide's media across calls.
            string clip = (string)media.Invoke(analyser, new object[] { 1 });
            // The file is named after the shape, "Clip", with the extension of its linked part,
            // and it holds that part's bytes rather than the poster's.
            Assert.Equal("Clip.mp4", Path.GetFileName(clip));
            Assert.Equal("video", File.ReadAllText(clip));
            string sound = (string)media.Invoke(analyser, new object[] { 1 });
            Assert.Equal("Sound 1.wav", Path.GetFileName(sound));
            Assert.Equal("sound", File.ReadAllText(sound));
        }

        [Fact]
        public void APictureWithAHyperlinkIsNoMedia()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string slide = Path.Combine(folder, "slide1.xml");
            // Gives "Picture 1" a click with a real relationship id. The expected media are
            // unchanged, so the picture still does not count as media.
            File.WriteAllText(slide, SlideXml.Replace(@"name=""Picture 1"">", @"name=""Picture 1""><a:hlinkClick r:id=""rId6""/>"));
            Assert.Equal(new Dictionary<int, string> { { 1, "1*rId3*rId4*Clip" }, { 2, "0*rId5*rId4*Sound 1" } },
                OpenXmlAnalysis.ReadSlideMedias(slide));
        }

        [Fact]
        public void AnUnknownOrMissingAppVersionIsTakenFor2010()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string app = Path.Combine(folder, "app.xml");
            File.WriteAllText(app, AppXml("16.0000"));
            // "16.0000" is not a recognised version and falls back to Ppt2010.
            Assert.Equal(PowerPointVersion.Ppt2010, OpenXmlAnalysis.ReadPowerPointVersion(app));
            File.WriteAllText(app, AppXml(null));
            // With no AppVersion element at all, the result is also Ppt2010.
            Assert.Equal(PowerPointVersion.Ppt2010, OpenXmlAnalysis.ReadPowerPointVersion(app));
        }

        [Fact]
        public void ADeckThatCannotBeCopiedIsNotUnpacked()
        {
            string folder = Path.Combine(Path.GetTempPath(), "SytazoOfficeTests", Guid.NewGuid().ToString("N"));
            // A deck path that does not exist gives false rather than an exception.
            Assert.False(ZipFileHelper.IsUnpackPptSuccess(Path.Combine(folder, "missing.pptx"), folder));
        }
    }
}
