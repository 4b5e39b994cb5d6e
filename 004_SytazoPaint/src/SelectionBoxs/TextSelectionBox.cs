/*
 * Adds text-editing behaviour to the general selection box, for a selection whose first element is
 * a TextElement. While loaded, it follows that element's editing events to draw the frame dotted
 * during editing. It also turns a double-click on a handle into the bubbling
 * OnTextSelectionBoxMouseDoubleClickEvent, and ends editing on any mouse press inside the box.
 */
using Sytazo.Linq;
using Sytazo.Paint.Texts;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.SelectionBoxs
{
  public class TextSelectionBox : GeneralSelectionBox, ISelectionTransformStyle, ITransformSensitive
  {
    public TextSelectionBox()
    {
      Loaded += TextSelectionBox_Loaded;
      Unloaded += TextSelectionBox_Unloaded;
    }
    
    private void X_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Only the second click of a sequence raises the event; a triple click has ClickCount 3 and
      // is ignored.
      if (e.ClickCount == 2)
      {
        DragThumb_OnMouseDoubleClick(sender, e);
      }
    }

    private void TextSelectionBox_Unloaded(object sender, RoutedEventArgs e)
    {
      // Mirrors the Loaded handler; the first selected element must be a TextElement here.
      var text = SelectedElements.FirstOrDefault() as TextElement;
      text.EnterEditing -= TextElement_EnterEditing;
      text.QuitEditing -= TextElement_QuitEditing;
    }

    private void TextSelectionBox_Loaded(object sender, RoutedEventArgs e)
    {
      var text = SelectedElements.FirstOrDefault() as TextElement;
      if (text.IsInEditState)
      {
        SetFrameLineDotted(true);
      }
      text.EnterEditing += TextElement_EnterEditing;
      text.QuitEditing += TextElement_QuitEditing;
      // Removing before adding leaves one handler per handle across repeated loads; only handles
      // in the Grid are hooked, so the rotate-origin handle is not.
      Children.OfType<SelectionBoxCorner>().ForEach(x =>
      {
        x.MouseDown -= X_MouseDown;
        x.MouseDown += X_MouseDown;
      });
    }

    private void TextElement_QuitEditing(object sender, System.EventArgs e)
    {
      SetFrameLineDotted(false);
    }

    private void TextElement_EnterEditing(object sender, System.EventArgs e)
    {
      SetFrameLineDotted(true);
    }

    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseDown(e);
      // The tunnelling preview runs before handles receive the press, so editing ends before a
      // drag or double-click is handled.
      if (SelectedElements.FirstOrDefault() is TextElement textElement)
      {
        textElement?.QuitEdit();
      }
    }

    public static readonly RoutedEvent OnTextSelectionBoxMouseDoubleClickEvent = EventManager.RegisterRoutedEvent("OnTextSelectionBoxMouseDoubleClickEvent",
      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextSelectionBox));

    public event RoutedEventHandler OnTextSelectionBoxMouseDoubleClick
    {
      add { AddHandler(OnTextSelectionBoxMouseDoubleClickEvent, value); }
      remove { RemoveHandler(OnTextSelectionBoxMouseDoubleClickEvent, value); }
    }

    private void DragThumb_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      RoutedEventArgs r1 = new RoutedEventArgs(OnTextSelectionBoxMouseDoubleClickEvent);
      this.RaiseEvent(r1);
    }

    /// <summary>
    /// Both explicit members are empty, so no work happens here on transform start or completion.
    /// </summary>
    void ITransformSensitive.TransformStarted(TransformRoutedEventArgs args)
    {
    }

    void ITransformSensitive.TransformCompleted(TransformRoutedEventArgs args)
    {
    }
  }
}
