/*
 * Connects WPF routed commands on a TextArea to formatting calls on the DocumentManager that the
 * TextArea exposes. The constructor stores both objects and registers every CommandBinding at
 * once. Keyboard gestures are added only when InitializeUntilEditable runs. Each Executed handler
 * unpacks e.Parameter by casting, converting or parsing it, then forwards the value. Toggle
 * handlers that receive a null parameter first read the run properties of the current segment to
 * choose between setting and clearing a format. Only the four hyperlink commands have CanExecute
 * handlers, and those ask HyperlinkHelper about the current TextArea.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Input;
using Sytazo.Windows.TextEditorPlus.Api;
using Sytazo.Windows.TextEditorPlus.Core;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Editing
{
  /// <summary>
  /// 命令处理
  /// </summary>
  internal class CommandHandler : ILazyInitialize
  {
    /// <summary>
    /// Read from textArea.DocumentManager once, in the constructor, so every handler keeps using
    /// that same instance.
    /// </summary>
    private readonly DocumentManager _documentManager;
    private readonly TextArea        _textArea;

    internal TextArea TextArea => _textArea;

    /// <summary>
    /// 构造函数
    /// </summary>
    internal CommandHandler(TextArea textArea)
    {
      _textArea        = textArea;
      _documentManager = textArea.DocumentManager;
      // SetCommands reads the TextArea property, which returns _textArea, so the field must be
      // assigned before this call.
      SetCommands();
    }

    /// <summary>
    /// 当编辑器可编辑时才会初始化的内容
    /// </summary>
    public void InitializeUntilEditable()
    {
      // Each call appends the full gesture set to TextArea.InputBindings again; nothing here
      // checks whether the gestures were already added.
      SetInputKeys();
    }

    /// <summary>
    /// 当编辑器内容不为空时才会初始化的内容
    /// </summary>
    public void InitializeUntilNotEmpty()
    {
    }

    /// <summary>
    /// 设置按键命令
    /// </summary>
    private void SetCommands()
    {
      //Commands
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.IncreaseFontSize, OnIncreaseFontSize));
      // These bindings have no CanExecute handler, so WPF reports them as executable whenever the
      // binding is reached on the route.
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.DecreaseFontSize, OnDecreaseFontSize));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetFontSizeCommand, OnSetFontSize));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetFontNameCommand, OnSetFontName));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetForegroundCommand, OnSetForeground));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.TextEffectsCommand, OnSetTextEffects));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleUnderline, OnToggleUnderline));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleBold, OnToggleBold));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleItalic, OnToggleItalic));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleSubscript, OnSetFontSubscript));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.ToggleSuperscript, OnSetFontSuperscript));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.ApplyFormatPainterCommand, OnApplyFormatPainter));

      // Reset, marker, spacing, indentation, alignment, direction and arranging commands are
      // registered the same way as the font commands: each binding has only an Executed handler.
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.ResetCommand, OnReset));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.MarkerCommand, OnSetMarker));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetLineSpaceCommand, OnSetLineSpace));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.DecreaseIndentation, OnDecreaseIndentation));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.IncreaseIndentation, OnIncreaseIndentation));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.AlignLeft, OnAlignLeft));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.AlignCenter, OnAlignCenter));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.AlignRight, OnAlignRight));
      TextArea.CommandBindings.Add(new CommandBinding(EditingCommands.AlignJustify, OnAlignJustify));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.AlignTopCommand, OnAlignTop));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.AlignMiddleCommand, OnAlignVerticalCenter));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.AlignBottomCommand, OnAlignBottom));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetParagraphSpaceBeforeCommand, OnSetParagraphSpaceBefore));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetParagraphSpaceAfterCommand, OnSetParagraphSpaceAfter));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetDirectionCommand, OnSetDirection));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.SetTextArrangingTypeCommand, OnSetTextArrangingType));

      // Only the hyperlink bindings carry CanExecute handlers, so WPF can disable these commands
      // according to the current selection.
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.AddHyperlinkCommand, OnAddHyperlink, CanAddHyperlink));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.RaiseHyperlinkCommand, OnRaiseHyperlink, CanRaiseHyperlink));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.EditHyperlinkCommand, OnEditHyperlink, CanEditHyperlink));
      TextArea.CommandBindings.Add(new CommandBinding(SetFormatCommands.RemoveHyperlinkCommand, OnRemoveHyperlink, CanRemoveHyperlink));
    }

    /// <summary>
    /// 设置按键绑定
    /// </summary>
    private void SetInputKeys()
    {
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.ToggleBold, new KeyGesture(Key.B, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.ToggleItalic, new KeyGesture(Key.I, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.ToggleUnderline, new KeyGesture(Key.U, ModifierKeys.Control)));
      // KeyGesture matches the modifiers exactly, so Ctrl+OemPlus (subscript) and
      // Ctrl+Shift+OemPlus (superscript) do not overlap.
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.ToggleSubscript, new KeyGesture(Key.OemPlus, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.ToggleSuperscript, new KeyGesture(Key.OemPlus, ModifierKeys.Control | ModifierKeys.Shift)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.AlignLeft, new KeyGesture(Key.L, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.AlignCenter, new KeyGesture(Key.E, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(EditingCommands.AlignRight, new KeyGesture(Key.R, ModifierKeys.Control)));
      TextArea.InputBindings.Add(new InputBinding(SetFormatCommands.AlignTopCommand, new KeyGesture(Key.T, ModifierKeys.Alt)));
      TextArea.InputBindings.Add(new InputBinding(SetFormatCommands.AlignMiddleCommand, new KeyGesture(Key.M, ModifierKeys.Alt)));
      // Alt+B triggers bottom alignment, while Ctrl+B stays bound to ToggleBold; the differing
      // modifiers keep the two gestures apart.
      TextArea.InputBindings.Add(new InputBinding(SetFormatCommands.AlignBottomCommand, new KeyGesture(Key.B, ModifierKeys.Alt)));
      // Ctrl+K calls TextArea.OnHyperlinkAdded directly instead of executing AddHyperlinkCommand,
      // so OnAddHyperlink never runs and no URL parameter is passed. The guard is
      // HyperlinkHelper.CanAddHyperlink, the same check that CanAddHyperlink uses.
      TextArea.InputBindings.Add(new InputBinding(new DelegateCommand(() => TextArea.OnHyperlinkAdded(), () => HyperlinkHelper.CanAddHyperlink(TextArea)),
        new KeyGesture(Key.K, ModifierKeys.Control)));
    }

    /// <summary>
    /// 增大字号
    /// </summary>
    private void OnIncreaseFontSize(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.IncreaseFontSize();
    }

    /// <summary>
    /// 减小字号
    /// </summary>
    private void OnDecreaseFontSize(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.DecreaseFontSize();
    }

    /// <summary>
    /// 设置字号
    /// </summary>
    private void OnSetFontSize(object sender, ExecutedRoutedEventArgs e)
    {
      double size = Convert.ToDouble(e.Parameter);
      _documentManager.SetFontSize(size);
    }

    /// <summary>
    /// 设置文本字体名称
    /// </summary>
    private void OnSetFontName(object sender, ExecutedRoutedEventArgs e)
    {
      // A direct cast: a parameter of any other type throws InvalidCastException before the
      // document manager is reached.
      var fontName = (FontName)e.Parameter;
      _documentManager.SetFontName(fontName);
    }

    /// <summary>
    /// 设置字体颜色
    /// </summary>
    private void OnSetForeground(object sender, ExecutedRoutedEventArgs e)
    {
      // Brush is a reference type, so a null parameter passes the cast and reaches SetForeground
      // as null.
      var brush = (Brush)e.Parameter;
      _documentManager.SetForeground(brush);
    }

    /// <summary>
    /// 设置字体发光或下划线集合
    /// </summary>
    private void OnSetTextEffects(object sender, ExecutedRoutedEventArgs e)
    {
      var textEffects = (EffectArgsCollection)e.Parameter;
      _documentManager.ToggleTextEffects(textEffects);
    }

    /// <summary>
    /// 文字下划线切换
    /// </summary>
    private void OnToggleUnderline(object sender, ExecutedRoutedEventArgs e)
    {
      // A null parameter means toggle; a TextDecorationCollection sets those decorations
      // explicitly; any other type is rejected.
      switch (e.Parameter)
      {
        case null:
          _documentManager.ToggleUnderline();
          break;
        case TextDecorationCollection textDecorationCollection:
          _documentManager.SetUnderline(textDecorationCollection);
          break;
        default:
          // The message includes the runtime type of the parameter. The null case was matched
          // above, so GetType cannot be called on null here.
          throw new ArgumentException("期望传入的开启或关闭下划线的参数不是 TextDecorationCollection 实际类型是" + e.Parameter.GetType());
      }
    }

    /// <summary>
    /// 设置文本加粗
    /// </summary>
    private void OnToggleBold(object sender, ExecutedRoutedEventArgs e)
    {
      // Bold is the default result. It changes to Normal only when the parameter is null and every
      // run in the segment is already bold.
      var fontWeight = FontWeights.Bold;
      if (e.Parameter == null)
      {
        var propertySetSegment = _documentManager.GetPropertySetSegment();
        var props              = _documentManager.GetRunPropertiesBySegment(propertySetSegment, true);
        // Enumerable.All returns true for an empty sequence, so a segment that yields no run
        // properties toggles to Normal. With one bold run and one normal run, All is false and
        // Bold is applied.
        if (props.All(x => x.FontWeight.Equals(FontWeights.Bold)))
        {
          fontWeight = FontWeights.Normal;
        }
      }
      else
      {
        // An explicit FontWeight parameter skips the segment lookup entirely. A parameter of
        // another type throws InvalidCastException.
        fontWeight = (FontWeight)e.Parameter;
      }

      _documentManager.SetFontWeight(fontWeight);
    }

    /// <summary>
    /// 设置文本倾斜
    /// </summary>
    private void OnToggleItalic(object sender, ExecutedRoutedEventArgs e)
    {
      // Uses the same decision as bold: Normal only when the parameter is null and every run is
      // already italic; otherwise Italic or the passed FontStyle.
      var fontStyle = FontStyles.Italic;
      if (e.Parameter == null)
      {
        var propertySetSegment = _documentManager.GetPropertySetSegment();
        var props              = _documentManager.GetRunPropertiesBySegment(propertySetSegment, true);
        if (props.All(x => x.FontStyle.Equals(FontStyles.Italic)))
        {
          fontStyle = FontStyles.Normal;
        }
      }
      else
      {
        fontStyle = (FontStyle)e.Parameter;
      }

      _documentManager.SetFontStyle(fontStyle);
    }

    /// <summary>
    /// 设置文本上标或下标
    /// </summary>
    private void OnSetFontSubscript(object sender, ExecutedRoutedEventArgs e)
    {
      // Subscript and superscript are both written through SetFontVariants as a single
      // FontVariants value, so applying one replaces the other.
      FontVariants fontVariants = FontVariants.Subscript;
      if (e.Parameter == null)
      {
        var propertySetSegment = _documentManager.GetPropertySetSegment();
        var props              = _documentManager.GetRunPropertiesBySegment(propertySetSegment, true);
        // Comparison goes through Converter.AreEquals rather than Equals. Only when every run is
        // already subscript does the toggle fall back to Normal.
        if (props.All(x => Converter.AreEquals(x.FontVariants, FontVariants.Subscript)))
        {
          fontVariants = FontVariants.Normal;
        }
      }
      else
      {
        fontVariants = (FontVariants)e.Parameter;
      }

      _documentManager.SetFontVariants(fontVariants);
    }

    /// <summary>
    /// 设置文本上标或下标
    /// </summary>
    private void OnSetFontSuperscript(object sender, ExecutedRoutedEventArgs e)
    {
      // Mirrors the subscript handler; toggling off when every run is already superscript also
      // yields FontVariants.Normal.
      FontVariants fontVariants = FontVariants.Superscript;
      if (e.Parameter == null)
      {
        var propertySetSegment = _documentManager.GetPropertySetSegment();
        var props              = _documentManager.GetRunPropertiesBySegment(propertySetSegment, true);
        if (props.All(x => Converter.AreEquals(x.FontVariants, FontVariants.Superscript)))
        {
          fontVariants = FontVariants.Normal;
        }
      }
      else
      {
        fontVariants = (FontVariants)e.Parameter;
      }

      _documentManager.SetFontVariants(fontVariants);
    }

    /// <summary>
    /// 应用格式刷
    /// </summary>
    private void OnApplyFormatPainter(object sender, ExecutedRoutedEventArgs e)
    {
      // The pattern match ignores a null parameter and any type other than TextEditorProperty
      // without raising an error.
      if (e.Parameter is TextEditorProperty property)
      {
        _documentManager.ApplyFormatPainter(property);
      }
    }

    /// <summary>
    /// 重置选中内容格式
    /// </summary>
    private void OnReset(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.Reset();
    }

    /// <summary>
    /// 设置列表标记
    /// </summary>
    private void OnSetMarker(object sender, ExecutedRoutedEventArgs e)
    {
      // A cast to MarkerStyle: any other parameter type throws InvalidCastException.
      var markerStyle = (MarkerStyle)e.Parameter;
      _documentManager.SetMarker(markerStyle);
    }

    /// <summary>
    /// 设置行距
    /// </summary>
    private void OnSetLineSpace(object sender, ExecutedRoutedEventArgs e)
    {
      // The parameter must be non-null because ToString is called on it. Its text is then parsed
      // as a double, so "1.5" sets 1.5, and text that does not parse is ignored without a call.
      if (double.TryParse(e.Parameter.ToString(), out var lineSpace))
      {
        _documentManager.SetLineSpace(lineSpace);
      }
    }

    /// <summary>
    /// 减小缩进
    /// </summary>
    private void OnDecreaseIndentation(object sender, ExecutedRoutedEventArgs e)
    {
      // Returns before reaching the document manager when TextHelperInner reports the minimum
      // indent.
      if (TextHelperInner.IsMinIndent(TextArea))
      {
        return;
      }

      _documentManager.DecreaseIndentation();
    }

    /// <summary>
    /// 增大缩进
    /// </summary>
    private void OnIncreaseIndentation(object sender, ExecutedRoutedEventArgs e)
    {
      // Indentation grows only when both checks pass: the width is sufficient and the maximum
      // indent has not been reached. Either failure ends the command with no change.
      if (!TextHelperInner.IsWidthEnoughToIndent(TextArea) || TextHelperInner.IsMaxIndent(TextArea))
      {
        return;
      }
      _documentManager.IncreaseIndentation();
    }

    /// <summary>
    /// 左对齐
    /// </summary>
    private void OnAlignLeft(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignLeft();
    }

    /// <summary>
    /// 居中对齐
    /// </summary>
    private void OnAlignCenter(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignCenter();
    }

    /// <summary>
    /// 右对齐
    /// </summary>
    private void OnAlignRight(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignRight();
    }

    /// <summary>
    /// 两端对齐
    /// </summary>
    private void OnAlignJustify(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignJustify();
    }

    /// <summary>
    /// 顶端对齐
    /// </summary>
    private void OnAlignTop(object sender, ExecutedRoutedEventArgs e)
    {
      // The three vertical alignments are custom SetFormatCommands. The same commands are bound to
      // Alt+T, Alt+M and Alt+B in SetInputKeys.
      _documentManager.AlignTop();
    }

    /// <summary>
    /// 垂直方向居中对齐
    /// </summary>
    private void OnAlignVerticalCenter(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignVerticalCenter();
    }

    /// <summary>
    /// 底端对齐
    /// </summary>
    private void OnAlignBottom(object sender, ExecutedRoutedEventArgs e)
    {
      _documentManager.AlignBottom();
    }

    /// <summary>
    /// 设置段前间距
    /// </summary>
    private void OnSetParagraphSpaceBefore(object sender, ExecutedRoutedEventArgs e)
    {
      // Conversion follows the same rules as the font size handler: a null parameter becomes 0 and
      // numeric text is parsed with the current culture.
      double value = Convert.ToDouble(e.Parameter);
      _documentManager.SetParagraphSpaceBefore(value);
    }

    /// <summary>
    /// 设置段后间距
    /// </summary>
    private void OnSetParagraphSpaceAfter(object sender, ExecutedRoutedEventArgs e)
    {
      double value = Convert.ToDouble(e.Parameter);
      _documentManager.SetParagraphSpaceAfter(value);
    }

    /// <summary>
    /// 设置文本方向
    /// </summary>
    private void OnSetDirection(object sender, ExecutedRoutedEventArgs e)
    {
      // Enum.TryParse is case-sensitive here. It accepts a member name such as "RightToLeft" or
      // numeric text such as "1"; text that does not parse leaves the direction unchanged.
      if (Enum.TryParse(e.Parameter.ToString(), out FlowDirection direction))
      {
        _documentManager.SetDirection(direction);
      }
    }

    /// <summary>
    /// 设置文本排布方式
    /// </summary>
    private void OnSetTextArrangingType(object sender, ExecutedRoutedEventArgs e)
    {
      // A cast to ArrangingType: a parameter of another type throws InvalidCastException.
      var type = (ArrangingType)e.Parameter;
      _documentManager.SetTextArrangingType(type);
    }

    /// <summary>
    /// 添加超链接
    /// </summary>
    private void OnAddHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
      // Any non-null parameter is turned into its string form. A null parameter makes no call, so
      // this command cannot clear a link.
      var url = e.Parameter?.ToString();
      if (url != null)
      {
        _documentManager.ChangeHyperlink(url);
      }
    }

    /// <summary>
    /// 编辑超链接
    /// </summary>
    private void OnEditHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
      // Takes the same path as adding a link: ChangeHyperlink receives the new URL text, and a
      // null parameter makes no call.
      var url = e.Parameter?.ToString();
      if (url != null)
      {
        _documentManager.ChangeHyperlink(url);
      }
    }

    /// <summary>
    /// 删除超链接
    /// </summary>
    private void OnRemoveHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
      // Passing null to ChangeHyperlink is how removal is requested, which is why the add and edit
      // handlers filter out null.
      _documentManager.ChangeHyperlink(null);
    }

    /// <summary>
    /// 打开超链接
    /// </summary>
    private void OnRaiseHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
      // Takes the first entry returned by GetSelectionHyperlinkIndexes. First throws if that
      // sequence is empty, so this depends on CanRaiseHyperlink allowing the command.
      var indexes = HyperlinkHelper.GetSelectionHyperlinkIndexes(TextArea).First();
      TextArea.OnRaiseHyperlinkByDocumentOffsets(indexes);
    }

    /// <summary>
    /// WPF requeries these handlers to enable or disable the bound commands; each one reports
    /// HyperlinkHelper's answer for the current TextArea.
    /// </summary>
    private void CanAddHyperlink(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = HyperlinkHelper.CanAddHyperlink(TextArea);
    }

    private void CanEditHyperlink(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = HyperlinkHelper.CanEditHyperlink(TextArea);
    }

    private void CanRemoveHyperlink(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = HyperlinkHelper.CanRemoveHyperlink(TextArea);
    }

    private void CanRaiseHyperlink(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = HyperlinkHelper.CanRaiseHyperlink(TextArea);
    }
  }
}
