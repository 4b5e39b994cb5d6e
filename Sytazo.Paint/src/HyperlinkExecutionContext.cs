/*
 * Carries the object that triggered a hyperlink action. The public constructor rejects null, so a
 * null Source occurs only in the shared Empty instance, which is built through the private
 * constructor.
 */
using System;

namespace Sytazo.Paint {
    public class HyperlinkExecutionContext {
        private HyperlinkExecutionContext() {
        }

        public HyperlinkExecutionContext(object source) {
            if (source == null) {
                throw new ArgumentNullException(nameof(source));
            }
            this.source = source;
        }

        private readonly object? source;

        public object? Source {
            get { return source; }
        }

        private static readonly HyperlinkExecutionContext empty = new HyperlinkExecutionContext();

        public static HyperlinkExecutionContext Empty {
            get { return empty; }
        }
    }
}
