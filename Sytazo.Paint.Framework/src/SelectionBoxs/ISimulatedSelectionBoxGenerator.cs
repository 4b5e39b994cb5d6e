/*
 * Selection box generator with a simulated flag and a copy method.
 */
namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISimulatedSelectionBoxGenerator : ISelectionBoxGenerator
    {
        bool IsSimulated { get; }

        ISimulatedSelectionBoxGenerator GetSimulatedGeneratorCopy();
    }
}
