/*
 * Holds a single alignment point in integer-precise coordinates. A double Point is converted
 * through AlignerBase.PreciseFactory. AlignmentLine.Merge can fold such a point into a line.
 */
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Diagnostics;
using System.Windows;

namespace Sytazo.Paint.Features
{
    [DebuggerDisplay( "AlignmentPoint: Point={Point,nq}" )]
    internal sealed class AlignmentPoint : AlignmentData
    {
        public AlignmentPoint( Point point )
            : this( AlignerBase.PreciseFactory.Convert( point ) )
        {
        }

        public AlignmentPoint( IntegerPrecisePoint point )
        {
            Point = point;
        }

        public IntegerPrecisePoint Point { get; }
    }
}
