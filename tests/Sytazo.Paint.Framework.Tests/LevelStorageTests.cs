/*
 * Exercises LevelStorage's z-order moves on a Container that registers one Item per id, with each
 * result's Undo and Redo and with failures for foreign elements. Order lists the ids from the
 * lowest level to the highest, so a new Container("a", "b", "c") reads "abc" with "c" on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework.Level;
using Xunit;

namespace Sytazo.Paint.Framework.Tests
{
    /// <summary>
    /// The z-order rules that a slide's LevelStorage applies for bring forward / send backward.
    /// </summary>
    public class LevelStorageTests
    {
        private sealed class Item : ILevelElement
        {
            public Item(string id) => Id = id;
            public string Id { get; }
        }

        private sealed class Container : ILevelContainer
        {
            public Container(params string[] ids)
            {
                Items = ids.Select(id => new Item(id)).ToList();
                Storage = new LevelStorage(this) { LevelOperator = null };
                // Elements are added in id order, so the first id gets the lowest level.
                Items.ForEach(Storage.AddElement);
            }

            public List<Item> Items { get; }
            public LevelStorage Storage { get; }
            public ILevelManager LevelStorage => Storage;
            public IList<ILevelElement> GetLevelElementList() => Items.Cast<ILevelElement>().ToList();
            public ILevelElement this[string id] => Items.Single(item => item.Id == id);
            /// <summary>
            /// Concatenates the ids from the bottom up, for example "bca" after "a" moves to the
            /// top.
            /// </summary>
            public string Order => string.Concat(Storage.GetLevelSortedElements().Select(item => item.Id));
        }

        [Fact]
        public void BringToFrontIsUndoneAndRedone()
        {
            var slide = new Container("a", "b", "c");

            var result = slide.Storage.MoveToTop(new[] { slide["a"] });
            Assert.Equal("bca", slide.Order);

            result.Undo();
            Assert.Equal("abc", slide.Order);

            result.Redo();
            Assert.Equal("bca", slide.Order);
        }

        [Fact]
        public void ElementsAlreadyOnTopAreNotMoved()
        {
            var slide = new Container("a", "b", "c");

            // "b" and "c" are already the top two, so the result reports no layer changes and the
            // order stays the same.
            var result = slide.Storage.MoveToTop(new[] { slide["b"], slide["c"] });

            Assert.False(result.AreAnyLayersChanged);
            Assert.Equal("abc", slide.Order);
        }

        [Fact]
        public void ForwardMovesARunOverTheNextElementKeepingItsOrder()
        {
            var slide = new Container("a", "b", "c", "d");

            // The run "a","b" moves as one block over "c", the next element above it, and keeps
            // its inner order: abcd becomes cabd.
            slide.Storage.MoveUp(new[] { slide["a"], slide["b"] });

            Assert.Equal("cabd", slide.Order);
        }

        [Fact]
        public void BackwardMovesARunUnderThePreviousElementKeepingItsOrder()
        {
            var slide = new Container("a", "b", "c", "d");

            // The run "c","d" moves as one block under "b", the element below it: abcd becomes
            // acdb.
            slide.Storage.MoveDown(new[] { slide["c"], slide["d"] });

            Assert.Equal("acdb", slide.Order);
        }

        [Fact]
        public void ExchangeSwapsTwoLevels()
        {
            var slide = new Container("a", "b", "c");

            slide.Storage.ExchangeLevel(slide["a"], slide["c"]);

            Assert.Equal("cba", slide.Order);
            // After the swap, "c" sits at the bottom with "b" directly above it, and "a" is on top
            // with nothing above it, which gives null.
            Assert.Same(slide["b"], slide.Storage.GetUpLevelElement(slide["c"]));
            Assert.Null(slide.Storage.GetUpLevelElement(slide["a"]));
        }

        [Fact]
        public void ANoMoveCombinedWithAMoveUndoesTheMove()
        {
            var slide = new Container("a", "b", "c");
            // "c" is already on top, so this result changes nothing. The following move then takes
            // "a" up, giving "bca".
            var none = slide.Storage.MoveToTop(new[] { slide["c"] });
            var move = slide.Storage.MoveToTop(new[] { slide["a"] });

            // Undoing the combined result restores "abc", so the result with no changes adds
            // nothing to the undo.
            LevelMoveResultCollection.Combine(none, move).Undo();

            Assert.Equal("abc", slide.Order);
        }

        [Fact]
        public void ElementsOutsideTheSlideAreRejected()
        {
            var slide = new Container("a", "b");
            var stranger = new Item("x");

            // Comparing or swapping with an element the storage never registered throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => slide.Storage.Compare(slide["a"], stranger));
            Assert.Throws<ArgumentException>(() => slide.Storage.ExchangeLevel(stranger, slide["a"]));
        }
    }
}
