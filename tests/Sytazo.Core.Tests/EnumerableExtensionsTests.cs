/*
 * SequenceEqualIgnoringOrder compares counts, not only members: {1, 1, 2} and {1, 2, 2} have the
 * same length and the same distinct values but different counts, so they are unequal, while {1, 2,
 * 1} and {1, 1, 2} are equal.
 */
using System.Collections.Generic;
using Linq;
using Xunit;

namespace Sytazo.Core.Tests
{
    public class EnumerableExtensionsTests
    {
        [Fact]
        public void SequenceEqualIgnoringOrderCountsDuplicates()
        {
            Assert.False(new List<int> { 1, 1, 2 }.SequenceEqualIgnoringOrder(new List<int> { 1, 2, 2 }));
            Assert.True(new List<int> { 1, 2, 1 }.SequenceEqualIgnoringOrder(new List<int> { 1, 1, 2 }));
        }
    }
}
