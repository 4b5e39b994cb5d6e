/*
 * Operates a selection: bounds and rotation from ISlideLayeredOperator, the selected elements,
 * their box, an optional attached UIElement, and transform notifications in three stages.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISelectionOperator : ISlideLayeredOperator
    {
        /// <summary>
        /// Starting, Started and Completed all take the same TransformRoutedEventArgs type.
        /// </summary>
        void NotifyTransformStarting(TransformRoutedEventArgs args);
        void NotifyTransformStarted(TransformRoutedEventArgs args);
        void NotifyTransformCompleted(TransformRoutedEventArgs args);
        event EventHandler<EventArgs> SelectionUpdated;
        void OnSelectionUpdated();
        IList<Element> SelectedElements { get; }
        bool IsTransforming { get; }
        ISelectionBox Box { get; }
        /// <summary>
        /// Nullable, so the operator may have nothing attached.
        /// </summary>
        UIElement? Attachment { get; set; }
    }
}
