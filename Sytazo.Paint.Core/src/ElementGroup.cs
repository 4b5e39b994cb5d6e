/*
 * Keeps an ordered list of elements under a string key, and registers each added element's
 * property information with this group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint
{
    public class ElementGroup
    {
        internal string Key { get; private set; }
        private readonly List<IElement> _children = new List<IElement>();

        internal IEnumerable<IElement> Children
        {
            // Skip(0) returns a lazy sequence over the list rather than the list itself, so
            // callers can enumerate the children but not change them, and later additions still
            // appear.
            get { return _children.Skip(0); }
        }

        internal ElementGroup()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            this.Key = Guid.NewGuid().ToString("N");
        }

        internal ElementGroup(string key)
        {
            this.Key = key;
        }

        internal void Add(IElement element)
        {
            var information = ElementProperty.GetInformation(element);
            var key = information.GroupKey;
            // An element whose group key already equals this key is relinked with SetGroup; an
            // empty, null or different key goes through AddToGroup.
            if (!string.IsNullOrEmpty(key) && key.Equals(this.Key))
            {
                information.SetGroup(this);
            }
            else
            {
                information.AddToGroup(this);
            }

            _children.Add(element);
        }
    }
}
