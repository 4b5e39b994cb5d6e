/*
 * Checks how OfficeDocumentHelper maps file extensions to document types and how it limits open
 * documents per type. The shared per-type counter is reached through reflection.
 */
using System;
using System.Collections.Generic;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Xunit;

namespace Sytazo.Office.Helpers.Tests
{
    public class OfficeDocumentHelperTests
    {
        [Fact]
        public void TheFileTypeFollowsTheExtensionWhateverItsCase()
        {
            Assert.Equal(OfficeDocumentType.Word, OfficeDocumentHelper.GetOfficeFileType(@"C:\docs\Report.DOCX"));
            Assert.Equal(OfficeDocumentType.Excel, OfficeDocumentHelper.GetOfficeFileType("book.xls"));
            Assert.Equal(OfficeDocumentType.PowerPoint, OfficeDocumentHelper.GetOfficeFileType("deck.pptx"));
            // Any other extension is taken for PowerPoint; none at all is refused.
            Assert.Equal(OfficeDocumentType.PowerPoint, OfficeDocumentHelper.GetOfficeFileType("notes.txt"));
            Assert.Throws<ArgumentException>(() => OfficeDocumentHelper.GetOfficeFileType("README"));
        }

        [Fact]
        public void OnlyOneOpenDocumentOfTheSameTypeBlocksAnother()
        {
            // The counter is a static field of a type fetched by name. The test writes to it
            // directly to stand for documents being open.
            var counts = (Dictionary<OfficeDocumentType, int>)typeof(OfficeDocumentHelper).Assembly
                .GetType("Sytazo.Office.OfficeShow.OfficeOperater.OfficeOperaterContext").GetField("OpenDocumentCount").GetValue(null);
            try
            {
                // The extension is passed in upper case, so the check ignores case here as well.
                Assert.True(OfficeDocumentHelper.IsDocumentCountAllowed(".PPT"));
                counts[OfficeDocumentType.PowerPoint] = 1;
                Assert.False(OfficeDocumentHelper.IsDocumentCountAllowed(".PPT"));
                Assert.True(OfficeDocumentHelper.IsDocumentCountAllowed(".docx"));
                counts[OfficeDocumentType.PowerPoint] = 2;
                // At two PowerPoint documents the check passes again, so only a count of exactly
                // one blocks another document of the same type.
                Assert.True(OfficeDocumentHelper.IsDocumentCountAllowed(".pptx"));
            }
            finally
            {
                // Puts the PowerPoint count back to 0 so the static value doesn't carry into other
                // tests in the same process.
                counts[OfficeDocumentType.PowerPoint] = 0;
            }
        }
    }
}
