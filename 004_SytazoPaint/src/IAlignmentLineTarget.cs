/*
 * Yields the alignment lines of an object being aligned by an aligner.
 */
using System.Collections.Generic;

namespace Sytazo.Paint
{
    public interface IAlignmentLineTarget
    {
        IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
    }
}
