/*
 * Pairs a horizontal and a vertical alignment result. The pair counts as aligned when either axis
 * is, and its offset joins the two axis offsets into one vector. A caller can also attach a typed
 * function that applies the result to a value.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    [DebuggerDisplay("AlignResult: IsAligned={IsAligned,nq}, Offset={Offset,nq}, H={Horizontal.AlignmentData.Count,nq}, V={Vertical.AlignmentData.Count,nq}")]
    public sealed class AlignResult
    {
        private readonly SingleAlignResult horizontal;
        private readonly SingleAlignResult vertical;
        private Func<object, object>? offsetApplier;

        public bool IsAligned => Horizontal.IsAligned || Vertical.IsAligned;

        public SingleAlignResult Horizontal => horizontal;

        public SingleAlignResult Vertical => vertical;

        /// <summary>
        /// X comes from the horizontal result and Y from the vertical one; for example, offsets 2.5
        /// and -1 give (2.5, -1).
        /// </summary>
        public Vector Offset => new Vector(Horizontal.Offset, Vertical.Offset);

        public AlignResult([NotNull] SingleAlignResult horizontal, [NotNull] SingleAlignResult vertical)
        {
            this.horizontal = horizontal ?? throw new ArgumentNullException(nameof(horizontal));
            this.vertical = vertical ?? throw new ArgumentNullException(nameof(vertical));
        }

        public void SetApplyMethod<T>([NotNull] Func<AlignResult, T, T> method)
        {
            if (method == null) throw new ArgumentNullException(nameof(method));
            // The closure captures this result and casts the stored object back to T, so
            // ApplyOffset with a different T fails the cast. A later call replaces the closure,
            // and with none set ApplyOffset returns its input unchanged.
            offsetApplier = source => method(this, (T)source);
        }

        public T ApplyOffset<T>(T source)
        {
            if (offsetApplier == null) return source;
            return (T)offsetApplier(source);
        }
    }
}
