/*
 * Holds one axis's outcome: an offset and a collection of merged alignment data. The result counts
 * as aligned whenever that collection holds at least one entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    [DebuggerDisplay("SingleAlignResult: IsAligned={IsAligned,nq}, Offset={Offset,nq}, Count={AlignmentData.Count,nq}")]
    public sealed class SingleAlignResult
    {
        private readonly AlignmentDataCollection alignmentData;
        private readonly double offset;

        public AlignmentDataCollection AlignmentData => alignmentData;

        public bool IsAligned => AlignmentData.Any();

        public double Offset => offset;

        public SingleAlignResult()
        {
            // The offset stays 0 and the data stays empty, so IsAligned is false.
            alignmentData = new AlignmentDataCollection();
        }

        public SingleAlignResult(double offset, IEnumerable<AlignmentData> data)
        {
            this.offset = offset;
            alignmentData = new AlignmentDataCollection();
            // Data goes through Merge, so an item that an earlier entry absorbs adds no entry.
            AlignmentData.Merge(data);
        }
    }
}
