using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Sytazo.EasiNote.Foundation.Models;
using Sytazo.Paint.Framework;

namespace Sytazo.EasiNote.Foundation.Services
{
    /// <summary>
    /// The slides of the board as <see cref="SlideItem"/>s in board order, each group led by its marker item. The
    /// board has no slide groups, so every slide is in the one default group.
    /// </summary>
    public class SlideService
    {
        private static readonly SlideGroup DefaultGroup = new SlideGroup("Default", "Default");

        private readonly SlideCollection _slides;

        public SlideService(SlideCollection slides)
        {
            _slides = slides;
            SlideCollection.Add(new SlideItem { IsFakeItem = true, Group = DefaultGroup });
            Sync();
            slides.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    SlideCollection.Clear();
                    SlideCollection.Add(new SlideItem { IsFakeItem = true, Group = DefaultGroup });
                }
                Sync();
            };
        }

        public ObservableCollection<SlideItem> SlideCollection { get; } = new ObservableCollection<SlideItem>();

        /// <summary>
        /// Removes the items of slides that left the board, then adds or moves items until they follow the board's
        /// order after the group marker.
        /// </summary>
        private void Sync()
        {
            foreach (var item in SlideCollection.Where(item => !item.IsFakeItem && !_slides.Contains((Slide)item.Content)).ToList())
            {
                SlideCollection.Remove(item);
            }
            for (var i = 0; i < _slides.Count; i++)
            {
                var slide = _slides[i];
                var at = i + 1;
                var existing = SlideCollection.IndexOf(SlideCollection.FirstOrDefault(item => item.Content == slide));
                if (existing < 0)
                {
                    SlideCollection.Insert(at, new SlideItem { Group = DefaultGroup, SlideId = slide.Id, Content = slide });
                }
                else if (existing != at)
                {
                    SlideCollection.Move(existing, at);
                }
            }
        }
    }
}
