/*
 * Creates and removes selection boxes for elements. Each element's box is stored in a private
 * attached property, and each box is shown as an outer visual on the slide's selection box layer.
 * Ink elements all share one InkSelectionBox that grows and shrinks across calls, while text and
 * other elements each get a box of their own. If unselecting leaves inks in the shared box, the
 * slide's SelectionOperator for that box refreshes instead of the box being removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;
using Sytazo.Paint.Inks;
using Sytazo.Paint.SelectionBoxs;
using Sytazo.Paint.Shapes;
using Sytazo.Paint.Texts;
using System.Windows;
using Sytazo.IO;
using Sytazo.Paint.Extensions;

namespace Sytazo.Paint {
  public class SelectionBoxGenerator : ISelectionBoxGenerator {
    void ISelectionBoxGenerator.GenerateSelectionBox(Slide slide, IList<Element> elementsToSelect) {
      if (slide == null) {
        throw new ArgumentNullException(nameof(slide));
      }
      if (elementsToSelect == null) {
        throw new ArgumentNullException(nameof(elementsToSelect));
      }

      foreach (var element in elementsToSelect) {
        // A null box can only come from an override of GenerateSelectionBoxCore. It ends the whole
        // loop, so the remaining elements get no box.
        var box = GenerateSelectionBoxCore(element);
        if (box == null) {
          return;
        }
        element.SetValue(SelectionBoxProperty, box);
        // Several ink elements return the same shared box, so AddSelectionBoxToSlide skips it when
        // the layer already holds it.
        AddSelectionBoxToSlide(slide, box);
      }
    }

    void ISelectionBoxGenerator.DegenerateSelectionBox(Slide slide, IList<Element> elementsToUnselect) {
      if (slide == null) {
        throw new ArgumentNullException(nameof(slide));
      }
      if (elementsToUnselect == null) {
        throw new ArgumentNullException(nameof(elementsToUnselect));
      }

      foreach (var element in elementsToUnselect) {
        var box = (ISelectionBox)element.GetValue(SelectionBoxProperty);
        if (box == null) {
          continue;
        }

        var selectedElements = box.SelectedElements;

        // The element's link is cleared before the core call, whatever that call returns.
        element.ClearValue(SelectionBoxProperty);
        var newBox = DegenerateSelectionBoxCore(box, element);

        // A null result means the box is gone and leaves the slide. A different box is set on
        // every element it selects and replaces the old visual. The same box, an ink box that
        // still has inks, stays, and its SelectionOperator recomputes bounds and rotation.
        if (newBox == null) {
          RemoveSelectionBoxFromSlide(slide, box);
        } else if (!Equals(newBox, box)) {
          newBox.SelectedElements.ForEach(x => x.SetValue(SelectionBoxProperty, newBox));
          RemoveSelectionBoxFromSlide(slide, box);
          AddSelectionBoxToSlide(slide, newBox);
        } else {
          var relativeSelectionOperator = slide.GetSelectionOperators()
            .OfType<SelectionOperator>()
            .FirstOrDefault(x => Equals(x.Box, box));
          relativeSelectionOperator?.OnSelectionUpdated();
        }
      }
    }

    [CanBeNull]
    protected virtual ISelectionBox GenerateSelectionBoxCore(Element element) {
      if (element is Ink) {
        // The first ink creates the shared box; later inks, even from later calls, are added to it
        // until unselecting empties it.
        if (_currentInkBox == null) {
          _currentInkBox = new InkSelectionBox(new[] {element}.OfType<Ink>());
        } else {
          _currentInkBox.Add(new[] {element}.OfType<Ink>());
        }
        return _currentInkBox;
      }
      if (element is TextElement) {
        return new TextSelectionBox {SelectedElements = new[] {element}};
      }

      return new GeneralSelectionBox {SelectedElements = new[] {element}};
    }

    [CanBeNull]
    protected virtual ISelectionBox DegenerateSelectionBoxCore(ISelectionBox box, Element element) {
      // Removing an ink returns the shared box while inks remain; otherwise it drops the box and
      // returns null. Every other element type returns null, so its box is removed.
      if (element is Ink) {
        if (_currentInkBox != null) {
          _currentInkBox.Remove(new[] {element}.OfType<Ink>());
          if (_currentInkBox.ContainsInks) {
            return _currentInkBox;
          }
          _currentInkBox = null;
        }
        return null;
      }
      return null;
    }

    private void AddSelectionBoxToSlide(Slide slide, ISelectionBox box) {
      var layer = slide.GetAttachedSelectionBoxLayer();
      var frameworkElement = box as FrameworkElement;
      if (frameworkElement != null) {
        if (!layer.OuterVisuals.Contains(frameworkElement)) {
          layer.OuterVisuals.Add(frameworkElement);
        }
      } else {
        // A box must be a FrameworkElement to sit in the layer; any other ISelectionBox throws
        // here.
        throw new ArgumentNullException("ISelectionBox不是FrameworkElement有效的类型");
      }
    }

    private void RemoveSelectionBoxFromSlide(Slide slide, ISelectionBox box) {
      var frameworkElement = box as FrameworkElement;
      if (frameworkElement != null) {
        slide.GetSelectionBoxLayer().OuterVisuals.Remove(frameworkElement);
        slide.DetachSelectionBoxLayerWhenEmpty();
      } else {
        throw new ArgumentNullException("ISelectionBox不是FrameworkElement有效的类型");
      }
    }

    /// <summary>
    /// Attached property, registered with ISelectionBoxGenerator as owner, that links each element
    /// to its current box; it is null when the element is unselected.
    /// </summary>
    private static readonly DependencyProperty SelectionBoxProperty
      = DependencyProperty.RegisterAttached("SelectionBox", typeof(ISelectionBox), typeof(ISelectionBoxGenerator), new PropertyMetadata(null));

    private InkSelectionBox _currentInkBox;
  }
}
