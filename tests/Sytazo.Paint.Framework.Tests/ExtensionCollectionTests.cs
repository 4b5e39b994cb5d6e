/*
 * Checks that an extension collection calls Attached and Detached with its owner when an item is
 * replaced by index.
 */
using System.Collections.Generic;
using Xunit;

namespace Sytazo.Paint.Framework.Tests
{
    /// <summary>
    /// An extension collection tells each extension when it joins or leaves its owner.
    /// </summary>
    public class ExtensionCollectionTests
    {
        private sealed class Owner : IExtensible<Owner>
        {
            /// <summary>
            /// The collection is built with its owner, which it passes to every Attached and
            /// Detached call.
            /// </summary>
            public Owner() => Extensions = new ExtensionCollection<Owner>(this);
            public ExtensionCollection<Owner> Extensions { get; }
        }

        private sealed class Extension : IExtension<Owner>
        {
            public List<Owner> Owners { get; } = new List<Owner>();
            public void Attached(Owner owner) => Owners.Add(owner);
            /// <summary>
            /// Removing on detach means an empty Owners list shows the extension is no longer
            /// attached anywhere.
            /// </summary>
            public void Detached(Owner owner) => Owners.Remove(owner);
        }

        [Fact]
        public void ReplacingAnExtensionDetachesTheOldOneAndAttachesTheNewOne()
        {
            var owner = new Owner();
            var first = new Extension();
            var second = new Extension();
            owner.Extensions.Add(first);

            // Assigning through the indexer has to detach the first extension and attach the
            // second, not just swap the stored reference.
            owner.Extensions[0] = second;

            Assert.Empty(first.Owners);
            Assert.Equal(new[] { owner }, second.Owners);
        }
    }
}
