/*
 * Checks that DoActionsWithException runs every action it is given, duplicates included, and
 * throws one PaintAggregateException holding each failure.
 */
using System;
using Xunit;

namespace Sytazo.Paint.Framework.Tests
{
    /// <summary>
    /// Running several paint actions and gathering their failures.
    /// </summary>
    public class PaintExceptionTests
    {
        [Fact]
        public void AnActionGivenTwiceThatFailsIsRunAndReportedTwice()
        {
            var runs = 0;
            Action fails = () => { runs++; throw new InvalidOperationException(); };

            var ex = Assert.Throws<PaintAggregateException>(
                () => PaintAggregateExceptionBuilder.DoActionsWithException(fails, fails));

            // Passing the same delegate twice still runs it twice and records two inner
            // exceptions, so duplicates are not merged.
            Assert.Equal(2, runs);
            Assert.Equal(2, ex.InnerExceptions.Length);
        }
    }
}
