/*
 * Manages runtime decorations stored in the run properties of one text editor.
 * GetOrCreateTextEditorRuntimeDecoration creates a single instance per editor on demand and keeps
 * it in an attached property. Show, hide and toggle first give the selected range its own cloned
 * run properties. They then change the decoration collection on each clone between OnStyleChanging
 * and OnStyleChanged notifications. Switching to a non-normal arrangement clears decorations
 * across the whole text, and adding decorations is refused while in that state.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Windows.Controls;
using Sytazo.Windows.TextEditorPlus.Document.AttachedProperty;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// 此类用于处理文本编辑器的运行时的装饰；
    /// 需要注意的是，由于此类是一个附加属性，如果编辑器更换了文档对象（如复用编辑器，那么此对象装饰将失效）
    /// </summary>
    public class TextEditorRuntimeDecoration
    {
        /// <summary>
        /// 此属性是用于在<see cref="TextEditor"/>添加附加属性
        /// </summary>
        private static readonly DependencyProperty TextEditorRuntimeDecorationFromRunProperty =
            DependencyProperty.RegisterAttached(
                "TextEditorRuntimeDecoration",
                typeof(TextEditorRuntimeDecoration),
                typeof(TextEditorRuntimeDecoration),
                new PropertyMetadata(default(TextEditorRuntimeDecoration)));

        private readonly TextEditor _textEditor;

        private TextEditorRuntimeDecoration(TextEditor text)
        {
            this._textEditor = text;
            // The editor's event holds a reference to this instance, which ties its lifetime to
            // the editor.
            text.ArrangingTypeChanged += this.Text_ArrangingTypeChanged;
        }

        private void Text_ArrangingTypeChanged(object sender, ValueChangedRoutedEventArgs<ArrangingType> e)
        {
            // Returning to Normal changes nothing; only a switch away from it clears.
            if (e.NewValue == ArrangingType.Normal)
            {
                return;
            }
            var differenceRunPropertyInSelection = this.TextEditor.DocumentManager.PropertyManager;
            var segment = Selection.GetFullSelection(this.TextEditor).ToSegment();
            // The full text is isolated like any other edit: each distinct run property is cloned
            // and reassigned before its decorations are cleared.
            var runProperties = this.GetDifferenceRunPropertyInSelection(segment, differenceRunPropertyInSelection);
            foreach (var runProperty in runProperties)
            {
                GetTextEditorDecorationCollection(runProperty)?.Clear();
            }
            TextTracer.Debug("切换文本横竖排，清空所有文本运行时装饰", DebugCategory);
        }

        [CanBeNull]
        public TextEditorDecorationCollection GetDecorationProperty(DocumentOffset offset)
        {
            var propertyManager = this.TextEditor.DocumentManager.PropertyManager;
            int runPropertiesCount = propertyManager.RunPropertiesCount;
            // Runs only in debug mode and requires exactly one run property per character.
            if (DebuggingProperties.IsDebug && this.TextEditor.CharCount != runPropertiesCount)
            {
                throw new InvalidOperationException(
                    $"文本还没布局完成就调用此方法，当前的文本字符数量和文本属性数量不对应 CharCount={this.TextEditor.CharCount} RunPropertiesCount={runPropertiesCount}");
            }
            // 传入的默认行首下标对应文本属性之外的内容，此内存是默认文本属性，而且只读；
            // 此下标是特殊的，因此需要特殊判断
            if (offset == DocumentOffset.DefaultDocumentOffset)
            {
                return null;
            }
            // Valid offsets run from 0 to RunPropertiesCount - 1, so with 10 properties an offset
            // of 10 throws.
            if (offset < 0 || offset >= runPropertiesCount)
            {
                throw new ArgumentOutOfRangeException(
                    $"传入的偏移量需要是非负同时小于当前文本数量 offset={offset} CharCount={this.TextEditor.CharCount} RunPropertiesCount={runPropertiesCount}");
            }
            // Returns null when the run at this offset has no decoration collection attached.
            return GetTextEditorDecorationCollection(propertyManager.GetRunProperty(offset));
        }

        public void HideDecorationInCurrentSelection<T>(bool enableUndoRedo = false) where T : TextEditorDecoration
        {
            var textEditorSelection = this.TextEditor.Selection;
            this.HideDecoration<T>(textEditorSelection, enableUndoRedo);
        }

        public void HideDecoration<T>(ISelection selection, bool enableUndoRedo = false) where T : TextEditorDecoration
        {
            // Unlike SetTextEditorDecoration, an empty selection is not widened here: nothing
            // happens and no style events are raised.
            if (selection.IsEmpty)
            {
                return;
            }
            var segment = selection.ToSegment();
            var propertyManager = this.TextEditor.DocumentManager.PropertyManager;
            var runProperties = this.GetDifferenceRunPropertyInSelection(segment, propertyManager);

            // IsFromUndoRedo is the inverse of enableUndoRedo, so a call with the default value
            // marks the change as coming from undo/redo.
            this.TextEditor.DocumentManager.OnStyleChanging(
                new StyleChangeEventArgs(segment, PropertyType.RunProperty) {IsFromUndoRedo = !enableUndoRedo});
            foreach (var runProperty in runProperties)
            {
                RemoveRunPropertyDecoration<T>(runProperty);
            }

            // ReSharper disable once PossibleNullReferenceException
            // 将影响重新推送设置下次输入，清空当前需要接受输入应该应用的文本属性
            var copy = propertyManager.CurrentRunProperty.Clone();
            // The removal is made on a copy, and that copy is then set as the current property
            // instead of editing the current one in place.
            RemoveRunPropertyDecoration<T>(copy);
            propertyManager.SetCurrentProperty(copy);
            this.TextEditor.DocumentManager.OnStyleChanged(
                new StyleChangeEventArgs(segment, PropertyType.RunProperty) {IsFromUndoRedo = !enableUndoRedo});
        }

        public void ToggleTextEditorDecorationInCurrentSelection<T>(bool enableUndoRedo = false) where T : TextEditorDecoration, new()
        {
            var textEditorSelection = this.TextEditor.Selection;
            var segment = textEditorSelection.ToSegment();

            // If any run in the selection already holds a T, T is removed from the whole
            // selection. T is added only when no run holds one, so a partly decorated range is
            // toggled off.
            if (this.CheckSegmentPropertyContainDecoration<T>(segment))
            {
                this.HideDecoration<T>(textEditorSelection, enableUndoRedo);
            }
            else
            {
                this.ShowDecoration<T>(textEditorSelection, enableUndoRedo);
            }
        }

        public void ShowDecorationInCurrentSelection<T>(bool enableUndoRedo = false) where T : TextEditorDecoration, new()
        {
            this.ShowDecoration<T>(this.TextEditor.Selection, enableUndoRedo);
        }

        public void ShowDecoration<T>(ISelection selection, bool enableUndoRedo = false) where T : TextEditorDecoration, new()
        {
            // A new T is created on each call, and that one instance is added to every run in the
            // selection.
            this.SetTextEditorDecoration(selection, new T(), enableUndoRedo);
        }

        public void SetTextEditorDecoration(ISelection selection, TextEditorDecoration textEditorDecoration, bool enableUndoRedo = false)
        {
            // Adding is allowed only in the normal arrangement. Entering any other arrangement
            // clears all decorations.
            if (this.TextEditor.DocumentManager.ArrangingType != ArrangingType.Normal)
            {
                throw new NotSupportedException("当前只支持横排文本装饰，暂不支持竖排文本");
            }
            if (selection.IsEmpty)
            {
                // An empty selection is widened to the whole text: the caret after the last
                // character is CharCount - 1, as in SelectAll.
                selection = new Selection(CaretOffset.Default, new CaretOffset
                    {Offset = this.TextEditor.DocumentManager.CharsManager.CharCount - 1});
            }
            var segment = selection.ToSegment();
            var documentManager = this.TextEditor.DocumentManager;
            documentManager.OnStyleChanging(
                new StyleChangeEventArgs(segment, PropertyType.RunProperty) {IsFromUndoRedo = !enableUndoRedo});

            // 取得当前选择块的文本属性列表，当此类文本属性不在集合内部再次添加，实现原地修改的效果
            var propertyManager = documentManager.PropertyManager;
            var runProperties = this.GetDifferenceRunPropertyInSelection(segment, propertyManager);
            foreach (var runProperty in runProperties)
            {
                // Creates the collection on a run that has none yet, so every run in the range
                // ends up with one.
                var textEditorDecorationCollection =
                    runProperty.RunTimeAttachedRunPropertyCollection
                        .GetOrCreateProperty<TextEditorDecorationCollection>();
                // Contains uses the decoration's Equals, so the same instance is never added twice
                // to one run.
                if (!textEditorDecorationCollection.Contains(textEditorDecoration))
                {
                    textEditorDecorationCollection.Add(textEditorDecoration);
                }
            }

            documentManager.OnStyleChanged(
                new StyleChangeEventArgs(segment, PropertyType.RunProperty) {IsFromUndoRedo = !enableUndoRedo});
        }

        [NotNull]
        public static TextEditorRuntimeDecoration GetOrCreateTextEditorRuntimeDecoration([NotNull] TextEditor text)
        {
            if (ReferenceEquals(text, null))
            {
                throw new ArgumentNullException(nameof(text));
            }
            // A null value means this editor has no instance yet. The new one is stored so that
            // later calls reuse it.
            var runtimeDecoration = GetTextEditorRuntimeDecoration(text);
            if (ReferenceEquals(runtimeDecoration, null))
            {
                runtimeDecoration = new TextEditorRuntimeDecoration(text);
                SetTextEditorRuntimeDecoration(text, runtimeDecoration);
            }

            return runtimeDecoration;
        }

        private static void RemoveRunPropertyDecoration<T>(RunProperty runProperty) where T : TextEditorDecoration
        {
            // Removes every entry that is a T or derives from it. A run with no collection is
            // skipped.
            GetTextEditorDecorationCollection(runProperty)?.RemoveAll(temp => temp is T);
        }

        internal static TextEditorDecorationCollection GetTextEditorDecorationCollection(RunProperty runProperty)
        {
            return runProperty.RunTimeAttachedRunPropertyCollection
                .GetProperty<TextEditorDecorationCollection>();
        }

        internal static void SetTextEditorRuntimeDecoration(TextEditor element,
            TextEditorRuntimeDecoration value) =>
            element.SetValue(TextEditorRuntimeDecorationFromRunProperty, value);

        internal static TextEditorRuntimeDecoration GetTextEditorRuntimeDecoration(TextEditor element) =>
            (TextEditorRuntimeDecoration) element.GetValue(TextEditorRuntimeDecorationFromRunProperty);

        private bool CheckSegmentPropertyContainDecoration<T>(ISegment segment) where T : TextEditorDecoration, new()
        {
            return this.TextEditor.DocumentManager.GetRunPropertiesBySegment(segment, true)
                .Any(CheckRunPropertyContainDecoration<T>);
        }

        private static bool CheckRunPropertyContainDecoration<T>(RunProperty runProperty) where T : TextEditorDecoration, new()
        {
            var textEditorDecorationCollection = GetTextEditorDecorationCollection(runProperty);

            if (ReferenceEquals(textEditorDecorationCollection, null))
            {
                return false;
            }

            // This is a type test, so a subclass of T also counts.
            return textEditorDecorationCollection.Any(textEditorDecoration => textEditorDecoration is T);
        }

        /// <summary>
        /// Gives the range its own run properties. Walking offsets from the segment start, it
        /// clones the run property once for each stretch of consecutive offsets sharing the same
        /// instance. It registers each clone, assigns its token to those offsets, and returns the
        /// clones in order. Example: offsets holding A, A, B, B, A give clones A1, B1, A2, with A1
        /// on the first two offsets; A is cloned again because only the previous instance is
        /// compared. Edits to the clones then leave text outside the range untouched.
        /// </summary>
        private System.Collections.Generic.IEnumerable<RunProperty> GetDifferenceRunPropertyInSelection(
            ISegment segment, PropertyManager propertyManager)
        {
            var result = new System.Collections.Generic.List<RunProperty>();
            var docOffset = (DocumentOffset) segment.StartOffset;
            var runProperty = propertyManager.GetRunProperty(docOffset);
            propertyManager.GetOrRegisterRunProperty(runProperty);
            var runProperty1 = runProperty.Clone();
            var token = propertyManager.RegisterRunPropertyToken(runProperty1);
            propertyManager.SetRunProperty(docOffset, in token);
            result.Add(runProperty1);
            // The start offset is cloned before this loop, so even a zero-length segment yields
            // one clone.
            var length = segment.Length;
            var lastRunProperty = runProperty;
            var lastPropertyToken = token;
            for (var i = 1; i < length; i++)
            {
                var offset = (DocumentOffset) ((int) docOffset + i);
                var temp = propertyManager.GetRunProperty(offset);
                if (ReferenceEquals(lastRunProperty, temp))
                {
                    propertyManager.SetRunProperty(offset, in lastPropertyToken);
                }
                else
                {
                    lastRunProperty = temp;
                    var runProperty2 = temp.Clone();
                    lastPropertyToken = propertyManager.RegisterRunPropertyToken(runProperty2);
                    propertyManager.SetRunProperty(offset, in lastPropertyToken);
                    result.Add(runProperty2);
                }
            }
            return result;
        }

        private const string DebugCategory = "文本运行时装饰";

        private TextEditor TextEditor => this._textEditor;
    }
}
