/*
 * Decides whether debug output carrying given tags is let through, using a set of enabled tag
 * names supplied at construction or left empty.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Diagnostics.Trace
{
    public class DebugTags
    {
        public DebugTags()
        {
            this.EnabledDebugTags = new HashSet<string>();
        }

        private HashSet<string> EnabledDebugTags { get; }

        public DebugTags([NotNull]HashSet<string> enabledDebugTags)
        {
            if (enabledDebugTags == null)
            {
                throw new System.ArgumentNullException(nameof(enabledDebugTags));
            }
            this.EnabledDebugTags = enabledDebugTags;
        }

        public bool IsTagEnable(params string[] tags)
        {
            // No tags always pass; an empty enabled set passes everything; otherwise one match
            // suffices, so with {net} the tags (db, net) pass and (db) does not.
            if (tags == null || tags.Length == 0) return true;

            return this.EnabledDebugTags.Count == 0 || tags.Any(temp => this.EnabledDebugTags.Contains(temp));
        }
    }
}
