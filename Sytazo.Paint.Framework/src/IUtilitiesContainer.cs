/*
 * Adds, removes and checks the membership of auxiliary UIElements held by a container.
 */
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface IUtilitiesContainer
    {
        void AddUtilities(UIElement utilitiesElement);

        void RemoveUtilities(UIElement utilitiesElement);

        bool ContainsUtilities(UIElement utilitiesElement);
    }
}
