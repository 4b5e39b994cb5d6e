/*
 * Yields the alignment lines an object offers to the given aligner.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface IAlignmentLineSource
    {
        IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
    }
}
