/*
 * Module startup hook that registers a factory returning a new ElementAnimationProvider for
 * IElementAnimationProvider. The board-level hook does nothing. Both are explicit interface
 * members, so they are reachable only through IPaintInitializer.
 */
using Sytazo.Paint.Animation.Effects.Animations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;

#pragma warning disable IDE1006
namespace Sytazo.Paint.Animation
#pragma warning restore IDE1006
{
    public class Initializer : IPaintInitializer
    {
        void IPaintInitializer.Initialize()
        {
            InterfaceCreator.RegisterInterfaceInstance<IElementAnimationProvider>(() => new ElementAnimationProvider(), false);
        }

        void IPaintInitializer.Initialize(Board board)
        {
        }
    }
}
