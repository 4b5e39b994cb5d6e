/*
 * Checks that two ReflectionEffectSaveInfo objects with equal Opacity, Depth and Distance are
 * equal and hash alike, so a HashSet keeps only one of them.
 */
using System.Collections.Generic;
using Sytazo.Windows.TextEditorPlus.Storage;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class ReflectionEffectSaveInfoTests
    {
        [Fact]
        public void EqualReflectionsAreOneEntryInAHashSet()
        {
            var first = new ReflectionEffectSaveInfo { Opacity = 0.5, Depth = 0.3, Distance = 2 };
            var second = new ReflectionEffectSaveInfo { Opacity = 0.5, Depth = 0.3, Distance = 2 };

            var set = new HashSet<ReflectionEffectSaveInfo> { first, second };

            Assert.Single(set);
        }
    }
}
