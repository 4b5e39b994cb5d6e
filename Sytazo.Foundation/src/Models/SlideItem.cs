namespace Sytazo.EasiNote.Foundation.Models
{
    /// <summary>
    /// A group of slides: its key and its name. Two items are in the same group when they hold the same instance.
    /// </summary>
    public class SlideGroup
    {
        public SlideGroup(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }

    /// <summary>
    /// A slide as the slide panels show it, or (<see cref="IsFakeItem"/>) the marker that leads its group.
    /// </summary>
    public class SlideItem
    {
        private SlideGroup _group;

        /// <summary>
        /// The group; the group it had before is kept in <see cref="LastGroup"/> (the same one at first).
        /// </summary>
        public SlideGroup Group
        {
            get => _group;
            set
            {
                LastGroup = _group ?? value;
                _group = value;
            }
        }

        public SlideGroup LastGroup { get; private set; }

        public bool IsFakeItem { get; set; }

        public string SlideId { get; set; }

        /// <summary>
        /// 1 for the first slide; set by the panel that numbers them.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// The slide itself (a visual, so it can be painted as a thumbnail); null for a group marker.
        /// </summary>
        public object Content { get; set; }
    }
}
