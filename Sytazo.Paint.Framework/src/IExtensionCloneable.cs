/*
 * Clone hooks for extensions: OnCloned receives an integer seed, while CloneFinalState takes
 * nothing.
 */
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    public interface IExtensionCloneable
    {
        void OnCloned(int seed);

        void CloneFinalState();
    }
}
