/*
 * Code-behind for the selection box style. It scales corner handles up for stylus input and gives
 * rotation handles the rotate cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media; 
using Sytazo.Diagnostics.ThrowHelper;

// ReSharper disable CheckNamespace

namespace Sytazo.Paint
{
    partial class ContentSelectionBoxStyle
    {
        private void SelectionCorner_Loaded(object sender, RoutedEventArgs e)
        { 
            // The sender must be a Border whose Child is an Ellipse; otherwise the casts throw.
            Border element = (Border)sender;

            var scale = element.RenderTransform as ScaleTransform;
            if (scale == null)
            {
                scale = new ScaleTransform();
                element.RenderTransform = scale;
            }

            // Pen板的时候放大
            double multiple = (Stylus.CurrentStylusDevice != null ? 1.533 : 1.0); 

            scale.ScaleX = multiple;
            // The stroke thickness is divided by the scale so it still draws at one unit after
            // scaling; for example, 1 / 1.533 ≈ 0.652.
            scale.ScaleY = multiple;

            ((System.Windows.Shapes.Ellipse)element.Child).StrokeThickness = 1 / scale.ScaleX;
        }

        private void RotationHandle_Loaded(object sender, System.Windows.RoutedEventArgs e)
        { 
            ((FrameworkElement)sender).Cursor = RotationCursor.Value;
        }

        internal static Lazy<Cursor> RotationCursor 
        { 
            // Each get builds a new Lazy, but CursorCreator returns its cached cursor, so every
            // handle gets the same Cursor instance.
            get { return new Lazy<Cursor>(() => CursorCreator.Create(CursorStyle.Rotate)); }
        }
    }
}
