/*
 * Provides an undoable operation that applies caller-supplied actions to one or more elements of a
 * slide. Construction keeps only the slide and the element ids. Each Undo or Redo looks every id
 * up on the slide again, casts the result to T and passes it to the matching delegate. The
 * delegates therefore act on whatever element holds that id when the operation runs, not on the
 * instances first passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;

namespace Sytazo.Paint.Operations {
  /// <summary> 一个方便使用的，对 Element 的绘制操作。 </summary>
  /// <typeparam name="T"> Element 的类型。 </typeparam>
  public class ElementActionOperation<T>: IOperation where T: Element {
    private readonly Slide    _slide;
    /// <summary>
    /// Ids are taken once at construction, in the order the elements were enumerated. Undo and Redo
    /// both walk them in that same order; Undo does not reverse it.
    /// </summary>
    private readonly string[] _elementIds;
    private readonly Action<T> _undo;
    private readonly Action<T> _redo;

    public ElementActionOperation([NotNull] Slide slide, [NotNull] IEnumerable<T> elements, [NotNull] Action<T> undo, [NotNull] Action<T> redo) {
      _slide      = slide    ?? throw new ArgumentNullException(nameof(slide));
      _elementIds = elements?.Select(x => x.Id).ToArray() ?? throw new ArgumentNullException(nameof(elements));
      _undo       = undo     ?? throw new ArgumentNullException(nameof(undo));
      _redo       = redo     ?? throw new ArgumentNullException(nameof(redo));
    }

    public ElementActionOperation([NotNull] Slide slide, [NotNull] T element, [NotNull] Action<T> undo,
      [NotNull]                                  Action<T>                                redo) {
      if (element == null) throw new ArgumentNullException(nameof(element));

      _slide      = slide                                                ?? throw new ArgumentNullException(nameof(slide));
      _elementIds = new[] {element.Id};
      _undo       = undo                                                 ?? throw new ArgumentNullException(nameof(undo));
      _redo       = redo                                                 ?? throw new ArgumentNullException(nameof(redo));
    }

    /// <summary>
    /// The slide is found with Slide.GetSlide instead of being passed in. If that returns null, an
    /// ArgumentException is thrown, so this overload only works for an element that is already on a
    /// slide.
    /// </summary>
    public ElementActionOperation(T element, [NotNull] Action<T> undo, [NotNull] Action<T> redo) {
      _slide      = Slide.GetSlide(element)                              ?? throw new ArgumentException("如果希望省略传入 Slide，则 Element 必须在 Slide 中。", nameof(element));
      _elementIds = new[] {element.Id};
      _undo       = undo                                                 ?? throw new ArgumentNullException(nameof(undo));
      _redo       = redo                                                 ?? throw new ArgumentNullException(nameof(redo));
    }

    public void Undo() {
      // The lookup runs lazily inside the loop. A null lookup result casts to null and is passed
      // to the delegate. An element that is not a T makes the cast throw InvalidCastException
      // partway through the loop.
      foreach (var x in _elementIds.Select(x => (T) _slide.GetElementById(x))) {
        _undo(x);
      }
    }

    public void Redo() {
      foreach (var x in _elementIds.Select(x => (T) _slide.GetElementById(x))) {
        _redo(x);
      }
    }
  }
}
