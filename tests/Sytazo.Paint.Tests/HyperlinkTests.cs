/*
 * Tests Hyperlink parsing, the HyperlinkProtocols registry and LegacyHyperlinkConverter. A
 * Hyperlink is built from a string and split into protocol and content. The registry maps a
 * protocol name to a HyperlinkProtocol that can create an interaction for a link, and the
 * converter turns links into storage link types and back. The nested classes give the registry
 * protocols defined by the tests themselves.
 */
using System;
using System.Threading.Tasks;
using Sytazo.Storage.Standard;
using Xunit;

namespace Sytazo.Paint.Tests
{
    public class HyperlinkTests
    {
        private sealed class TestProtocol : HyperlinkProtocol
        {
            public TestProtocol(string protocol) : base(protocol)
            {
            }
        }

        private sealed class TestInteraction : HyperlinkInteraction
        {
            /// <summary>
            /// Passes the link to the base class; the CreateInteraction test shows the interaction
            /// casts back to that same Hyperlink.
            /// </summary>
            public TestInteraction(in Hyperlink hyperlink) : base(hyperlink)
            {
            }

            protected override Task ExecuteCoreAsync(HyperlinkExecutionContext context) => Task.FromResult(0);
        }

        private sealed class TypedProtocol : HyperlinkProtocol<TestInteraction>
        {
            public TypedProtocol(string protocol) : base(protocol)
            {
            }

            /// <summary>
            /// Creates a TestInteraction for each link, which is what link.CreateInteraction should
            /// return once this protocol is registered.
            /// </summary>
            protected override TestInteraction CreateInteractionCore(in Hyperlink hyperlink) => new TestInteraction(hyperlink);
        }

        [Fact]
        public void Hyperlink_SplitsProtocolAndContentOfATrimmedLink()
        {
            // The surrounding spaces are trimmed, so Uri is the text without them. Protocol is the
            // part before the colon and slashes, and GetContentPart is the part after them.
            var link = new Hyperlink("  swaction://SlideJump?SlideId=5 ");

            Assert.Equal("swaction", link.Protocol);
            Assert.Equal("SlideJump?SlideId=5", link.GetContentPart());
            Assert.Equal("swaction://SlideJump?SlideId=5", link.Uri);
            Assert.False(link.IsEmpty);
            // Text without a colon has an empty protocol, blank text is empty, and null gives the
            // same value as default(Hyperlink).
            Assert.Equal("", new Hyperlink("no-colon").Protocol);
            Assert.True(new Hyperlink("   ").IsEmpty);
            Assert.Equal(default(Hyperlink), new Hyperlink(null));
        }

        [Fact]
        public void Protocols_AreFoundWithoutRegardToCaseAndCannotBeRegisteredTwice()
        {
            var protocol = new TestProtocol("test-case");
            // Register rejects a name that is already present whatever its case, so each test
            // registers a name used nowhere else.
            HyperlinkProtocols.Register(protocol);

            Assert.Same(protocol, HyperlinkProtocols.GetProtocol("TEST-CASE"));
            Assert.Throws<ArgumentException>(() => HyperlinkProtocols.Register(new TestProtocol("Test-Case")));
        }

        [Fact]
        public void Protocols_BlankGivesEmptyAndAnUnregisteredOneFallsBackToUnknow()
        {
            // A blank name maps to HyperlinkProtocol.Empty, and a name with no registration maps
            // to HyperlinkProtocol.Unknow.
            Assert.Same(HyperlinkProtocol.Empty, HyperlinkProtocols.GetProtocol(" "));
            Assert.Same(HyperlinkProtocol.Unknow, HyperlinkProtocols.GetProtocol("nobody-registered-this"));
        }

        [Fact]
        public void CreateInteraction_GoesThroughTheTypedProtocolOfTheLink()
        {
            HyperlinkProtocols.Register(new TypedProtocol("typed-test"));
            var link = new Hyperlink("typed-test://x");

            var interaction = link.CreateInteraction();

            Assert.IsType<TestInteraction>(interaction);
            // The interaction converts back to the Hyperlink it was made from, and here its
            // tooltip text equals the link's Uri.
            Assert.Equal(link, (Hyperlink)interaction);
            Assert.Equal("typed-test://x", interaction.CreateToolTipMessage());
        }

        [Fact]
        public void LegacyConverter_MapsActionLinksToTheirStorageTypes()
        {
            // Each swaction link picks its storage type by the name before the query, and the
            // query value fills that type's property.
            var slideJump = Assert.IsType<SlideJumpLink>(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("swaction://SlideJump?SlideId=5")));
            var openTool = Assert.IsType<OpenToolLink>(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("swaction://OpenTool?Name=Ruler")));
            var insert = Assert.IsType<InsertElementLink>(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("swaction://InsertElement?Name=Table")));

            Assert.Equal("5", slideJump.SlideId);
            Assert.Equal("Ruler", openTool.Name);
            Assert.Equal("Table", insert.Name);
        }

        [Fact]
        public void LegacyConverter_KeepsWebAndFileTargetsAndDropsTheSlashBeforeADrive()
        {
            var http = Assert.IsType<HttpLink>(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("https://example.org/a?b=1")));
            var file = Assert.IsType<FileLink>(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("file:///C:/docs/a.txt")));

            Assert.Equal("https://example.org/a?b=1", http.Url);
            // The slash is dropped when '/' is the platform's alternative separator (Windows; Mono without MONO_IOMAP).
            Assert.Equal(System.IO.Path.AltDirectorySeparatorChar == '/' ? "C:/docs/a.txt" : "/C:/docs/a.txt", file.FilePath);
        }

        [Fact]
        public void LegacyConverter_GivesNullForUnknownProtocolsAndMalformedActions()
        {
            // An unknown protocol, a SlideJump without its query and an unknown action name all
            // give null instead of a storage link.
            Assert.Null(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("ftp://example.org")));
            Assert.Null(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("swaction://SlideJump")));
            Assert.Null(LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink("swaction://Unknown?Name=x")));
        }

        [Fact]
        public void LegacyConverter_StorageLinksComeBackAsTheSameLinks()
        {
            // Each text must come back exactly, so the file entry is written with two slashes, the
            // form ConvertFromLegacy gives back for a file path.
            foreach (var text in new[]
                     {
                         "swaction://SlideJump?SlideId=5", "swaction://OpenTool?Name=Ruler",
                         "swaction://InsertElement?Name=Table", "https://example.org/a?b=1", "file://C:/docs/a.txt",
                     })
            {
                var legacy = LegacyHyperlinkConverter.ConvertToLegacy(new Hyperlink(text));
                Assert.Equal(text, LegacyHyperlinkConverter.ConvertFromLegacy(legacy).Uri);
            }
        }
    }
}
