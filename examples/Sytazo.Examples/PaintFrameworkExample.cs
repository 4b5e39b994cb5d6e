/*
 * Runs two engine rules without a screen. "sort" orders the given texts by the table column sort
 * key and prints them. "zorder" builds a slide of id-only elements in a level storage and applies
 * one move to a subset of them. It then prints the resulting stacking order. The slide's element
 * list and the storage's levels are kept apart: the list only supplies elements, and the order
 * comes from the storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Level;

namespace Sytazo.Examples
{
    /// <summary>
    /// The whiteboard engine's rules that run without a screen: the order a table column is
    /// sorted in, and the z-order moves of elements on a slide (Sytazo.Paint.Framework).
    /// </summary>
    public static class PaintFrameworkExample
    {
        public static int Run(string[] args)
        {
            if (args.Length >= 2 && args[0] == "sort")
            {
                // SortingString is only the sort key, so the original texts are printed in the
                // order its comparison gives.
                foreach (var text in args.Skip(1).OrderBy(text => new SortingString(text)))
                {
                    Console.WriteLine(text);
                }
                return 0;
            }
            if (args.Length == 4 && args[0] == "zorder")
            {
                // Ids are given as a comma list and are added to the storage in that order.
                var slide = new Elements(args[1].Split(','));
                // Find returns null for an id that is not on the slide, and the check below
                // rejects the whole move if any id is missing.
                var moved = args[3].Split(',').Select(id => slide.Find(id)).ToArray();
                if (moved.Contains(null))
                {
                    Console.WriteLine("every moved id must be one of " + args[1]);
                    return 2;
                }
                switch (args[2])
                {
                    case "top": slide.Storage.MoveToTop(moved); break;
                    case "bottom": slide.Storage.MoveToBottom(moved); break;
                    case "up": slide.Storage.MoveUp(moved); break;
                    case "down": slide.Storage.MoveDown(moved); break;
                    default: Console.WriteLine("unknown move " + args[2]); return 2;
                }
                // The printed order is the storage's level order, not the order of the container's
                // list.
                Console.WriteLine("bottom to top: " + string.Join(" ", slide.Storage.GetLevelSortedElements().Select(element => element.Id)));
                return 0;
            }
            Console.WriteLine("usage: framework sort <text>... | framework zorder <id,id,...> <top|bottom|up|down> <id,...>");
            return 2;
        }

        /// <summary>
        /// Elements of a slide, known only by id, stacked in the order given.
        /// </summary>
        private sealed class Elements : ILevelContainer
        {
            private readonly List<ILevelElement> _elements;

            /// <summary>
            /// The list is filled before the storage is created, and each element is then added to
            /// the storage one by one in the list's order.
            /// </summary>
            public Elements(IEnumerable<string> ids)
            {
                _elements = ids.Select(id => (ILevelElement)new Item(id)).ToList();
                Storage = new LevelStorage(this) { LevelOperator = null };
                _elements.ForEach(Storage.AddElement);
            }

            public LevelStorage Storage { get; }

            public ILevelManager LevelStorage => Storage;

            /// <summary>
            /// A new list is returned each time, so callers cannot change the container's own list.
            /// </summary>
            public IList<ILevelElement> GetLevelElementList() => _elements.ToList();

            /// <summary>
            /// With duplicate ids the first match wins.
            /// </summary>
            public ILevelElement Find(string id) => _elements.FirstOrDefault(element => element.Id == id);

            private sealed class Item : ILevelElement
            {
                public Item(string id) => Id = id;

                public string Id { get; }
            }
        }
    }
}
