using System;
using System.Linq;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Xunit;

namespace Sytazo.Start.Tests
{
    public class BoardDocumentTests
    {
        /// <summary>
        /// A document of 11 slides as it is read: the zip lists Slide_10 and Slide_11 before Slide_2. The board
        /// gets them in the order it saved their ids.
        /// </summary>
        [Fact]
        public void SlidesComeBackInTheSavedOrder()
        {
            var ids = Enumerable.Range(1, 11).Select(i => "Slide_" + i).ToList();
            var model = new DocumentStorageModel
            {
                Board = new BoardSaveInfo { SlideIds = ids },
                Slides = ids.OrderBy(id => id, StringComparer.Ordinal).Select(id => new SlideSaveInfo { Id = id }).ToList(),
            };

            Assert.Equal(ids, BoardDocument.InSavedOrder(model).Select(slide => slide.Id));
        }
    }
}
