using System.Runtime.Serialization;
using AxDSOFramer;
using Sytazo.Office.OfficeShow.Mode;
using Sytazo.Office.Util;
using Xunit;

namespace Sytazo.Office.Tests
{
    public class OfficeOperaterSaveTests
    {
        /// <summary>
        /// The stand-in framer fails every save, as Office does for a folder that cannot be written. The save path is
        /// then dropped, so the next press of Save asks for a path again instead of failing on the same one unseen.
        /// The framer is made without its constructor, which needs a display under Mono.
        /// </summary>
        [Theory]
        [InlineData(OfficeDocumentType.PowerPoint)]
        [InlineData(OfficeDocumentType.Word)]
        public void AFailedSaveAsksForAPathAgain(OfficeDocumentType type)
        {
            var factory = typeof(OfficeVerification).Assembly.GetType("Sytazo.Office.OfficeShow.OfficeOperater.OfficeOperaterFactory");
            object operater = factory.GetMethod("GetOfficeOperater").Invoke(null, new[] { type, FormatterServices.GetUninitializedObject(typeof(AxFramerControl)) });
            var savePath = operater.GetType().GetField("SavePath");
            savePath.SetValue(operater, @"C:\ReadOnly\notes.pptx");
            operater.GetType().GetField("IsSaveAs").SetValue(operater, true);

            operater.GetType().GetMethod("Save").Invoke(operater, null);

            Assert.Null(savePath.GetValue(operater));
        }
    }
}
