/*
 * Checks that EffectArgsCollection refuses a second effect of a type it already holds. The failed
 * Insert must leave one item, and cloning must still work.
 */
using System;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Xunit;

namespace Sytazo.Windows.TextEditorPlus.Tests
{
    public class EffectArgsCollectionTests
    {
        /// <summary>
        /// A minimal effect type; ToSaveInfo returns null because nothing here is saved.
        /// </summary>
        private class PlainEffect : ITextEffectArgs
        {
            public double Opacity { get; set; } = 1;

            public int Priority => 0;

            public ITextEffectArgs Clone() => new PlainEffect { Opacity = Opacity };

            public EffectSaveInfo ToSaveInfo() => null;
        }

        [Fact]
        public void Insert_RefusesASecondEffectOfTheSameTypeSoCloneKeepsWorking()
        {
            var effects = new EffectArgsCollection { new PlainEffect() };

            // Inserting a second PlainEffect throws, and the collection keeps only its first item.
            Assert.Throws<ArgumentOutOfRangeException>(() => effects.Insert(0, new PlainEffect()));

            Assert.Single(effects);
            Assert.Single(effects.Clone());
        }
    }
}
