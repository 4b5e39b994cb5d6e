/*
 * Accepts performance data reports and discards them without output.
 */
namespace Sytazo.Paint.Performance
{
    internal class DebugConsolePerformanceReporter : IPerformanceReporter
    {
        public void Report(IPerformanceData data)
        {
        }
    }
}
