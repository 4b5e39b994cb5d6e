/*
 * Checks that a clone of an AutoNumberProperty counts as equal to the original and hashes the same
 * way, so a HashSet holding the original finds it.
 */
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Document;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class AutoNumberPropertyTests
    {
        [Fact]
        public void Clone_IsFoundInAHashSetHoldingTheOriginal()
        {
            var original = new AutoNumberProperty { StartAt = 3 };
            var set = new HashSet<AutoNumberProperty> { original };

            Assert.Contains(original.Clone(), set);
        }
    }
}
