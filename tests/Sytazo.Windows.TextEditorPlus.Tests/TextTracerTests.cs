using Sytazo.Windows.TextEditorPlus.Utils;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class TextTracerTests
    {
        [Fact]
        public void SetOutputTracer_NullBeforeFirstUseKeepsLoggingOff()
        {
            TextTracer.SetOutputTracer(null);

            // with no tracer every member does nothing, so the tags read back as null
            Assert.Null(TextTracer.EnabledDebugTags);
        }
    }
}
