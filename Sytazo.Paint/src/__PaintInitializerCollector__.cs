using Sytazo.Paint.Framework;

namespace Sytazo.Paint;

/// <summary>
/// The initializer collector that <see cref="PaintInitializationManager"/> looks up by name in the
/// assemblies on the call stack: the framework's initializer first, then those of this assembly.
/// It is found when this assembly creates the board (desktop mode); a host whose own assembly creates the
/// board declares the same class there, listing these initializers (this one is internal, so the
/// two names do not clash).
/// </summary>
// ReSharper disable once InconsistentNaming
internal class __PaintInitializerCollector__ : IPaintInitializerCollector
{
    public IEnumerable<Func<IPaintInitializer>> Collect(IPaintInitializerCollectionContext context)
    {
        yield return () => new Framework.Initializer();
        yield return () => new Features.Initializer();
        yield return () => new Inks.Initializer();
        yield return () => new Animation.Initializer();
    }
}
