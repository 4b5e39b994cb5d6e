using Sytazo.Paint.Framework;

namespace Sytazo.Paint;

/// <summary>
/// The initializer collector that <see cref="PaintInitializationManager"/> looks up by name in the
/// assemblies on the call stack: the framework's initializer first, then those of this assembly.
/// A host whose own assembly creates the board declares the same class, or hands on to this one.
/// </summary>
// ReSharper disable once InconsistentNaming
public class __PaintInitializerCollector__ : IPaintInitializerCollector
{
    public IEnumerable<Func<IPaintInitializer>> Collect(IPaintInitializerCollectionContext context)
    {
        yield return () => new Framework.Initializer();
        yield return () => new Features.Initializer();
        yield return () => new Inks.Initializer();
        yield return () => new Animation.Initializer();
    }
}
