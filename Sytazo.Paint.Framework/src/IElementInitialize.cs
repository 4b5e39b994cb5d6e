/*
 * Receives an element's initialization context through the OnInitialized callback.
 */
using Sytazo.Documents;

namespace Sytazo.Paint.Framework
{
    public interface IElementInitialize
    {
        void OnInitialized(ElementInitializingContext elementInitializeContent);
    }
}
