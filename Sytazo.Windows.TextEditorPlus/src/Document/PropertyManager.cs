/*
 * Keeps the character and paragraph formatting of the document as two index lists that point into
 * shared property tables. Each character has one entry in RunProperties and each paragraph one
 * entry in ParagraphProperties. Each entry is a key into a dictionary of distinct RunProperty or
 * ParagraphProperty objects, filled through GetOrRegisterRunProperty and
 * GetParagraphPropertyIndex. Event handlers hooked to CharsManager keep the paragraph list aligned
 * with paragraphs that are inserted, removed or rebuilt. The current run and paragraph properties
 * hold the state that new input uses, and changes to them raise events.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using Sytazo.ComponentModel;
using Sytazo.Linq;
using Sytazo.Windows.TextEditorPlus.Utils;

namespace Sytazo.Windows.TextEditorPlus.Document
{
	/// <summary>
	/// PropertyManager，字符和段落属性（CharObject和ParagraphNode的结构体之外的属性）操作的主要入口
	/// 包括字符和段落的格式化，每个字符有自己的独一份的格式化属性
	/// </summary>
	public class PropertyManager
	{
		/// <summary>
		/// Source of paragraph events and of the paragraph tree and geometry pool that the replace
		/// and apply methods use.
		/// </summary>
		private readonly CharsManager _charsManager;
		/// <summary>
		/// Registered run properties keyed by registration order. New keys equal the dictionary
		/// count, so after registering three properties the keys are 0, 1 and 2 and the next one
		/// gets 3.
		/// </summary>
		private readonly Dictionary<int, RunProperty> _runPropDic;
		private readonly Dictionary<int, ParagraphProperty> _paragraphPropDic;
		private RunProperty _currentRunProperty;
		private ParagraphProperty _currentParagraphProperty;
		/// <summary>
		/// Read-only wrapper over _runPropDic itself, so it shows every later registration.
		/// </summary>
		private readonly IReadOnlyDictionary<int, RunProperty> _readOnlyRunPropDic;
		private readonly IReadOnlyDictionary<int, ParagraphProperty> _readOnlyParagraphPropDic;
		private TextWrapping textWrapping = TextWrapping.Wrap;
		private LineSpacingStrategy _lineSpacingStrategy;

		/// <summary>
		/// 当前字符属性状态修改事件
		/// </summary>
		internal event ValueChangedEventHandler<RunProperty> CurrentRunPropertyChanged;

		/// <summary>
		/// 段落属性状态修改事件
		/// </summary>
		internal event ValueChangedEventHandler<ParagraphProperty> CurrentParagraphPropertyChanged;

		/// <summary>
		/// RunPropertyDictionary 只读索引
		/// </summary>
		internal IReadOnlyDictionary<int, RunProperty> RunPropDic => _readOnlyRunPropDic;

		/// <summary>
		/// ParagraphForamtProperty的只读索引
		/// </summary>
		internal IReadOnlyDictionary<int, ParagraphProperty> ParagraphPropDic => _readOnlyParagraphPropDic; // 格式化段落属性

		/// <summary>
		/// 每一段的段落属性索引列表
		/// </summary>
		internal List<int> ParagraphProperties { get; set; }

		/// <summary>
		/// 每个字符的字符属性索引列表
		/// </summary>
		internal List<int> RunProperties { get; set; }

		internal int RunPropertiesCount => RunProperties.Count;

		/// <summary>
		/// 默认字符属性
		/// </summary>
		internal RunProperty DefaultRunProperty { get; set; }

		/// <summary>
		/// 段落行渲染数据
		/// </summary>
		internal Dictionary<int, List<LineProperty>> ParagraphLineInfoRenderingData { get; set; }

		/// <summary>
		/// CurrentParagraphProperty 属性
		/// </summary>
		internal ParagraphProperty CurrentParagraphProperty
		{
			get => _currentParagraphProperty;
			// Raises the change event with a null sender, passing both the old and the new value.
			private set
			{
				var oldPara = _currentParagraphProperty;
				_currentParagraphProperty = value;
				CurrentParagraphPropertyChanged?.Invoke(null, new ValueChangeEventArgs<ParagraphProperty>(oldPara, value));
			}
		}

		/// <summary>
		/// CurrentRunProperty 属性
		/// </summary>
		internal RunProperty CurrentRunProperty
		{
			get => _currentRunProperty;
			// As with the paragraph setter, handlers receive the replaced value as well as the new
			// one and a null sender.
			private set
			{
				var oldProp = _currentRunProperty;
				_currentRunProperty = value;
				CurrentRunPropertyChanged?.Invoke(null, new ValueChangeEventArgs<RunProperty>(oldProp, value));
			}
		}
		internal TextWrapping TextWrapping { get => textWrapping; set => textWrapping = value; }

		internal LineSpacingStrategy LineSpacingStrategy
		{
			get => _lineSpacingStrategy;
			set => _lineSpacingStrategy = value;
		}


		/// <summary>
		/// 初始化属性字典、默认属性并订阅段落变化事件
		/// </summary>
		internal PropertyManager(ParagraphProperty defaultParagraphProperty, CharsManager charsManager)
		{
			_charsManager = charsManager; // 耦合，拿主入口
			_paragraphPropDic = new Dictionary<int, ParagraphProperty>();
			_runPropDic = new Dictionary<int, RunProperty>();
			_readOnlyRunPropDic = new ReadOnlyDictionary<int, RunProperty>(_runPropDic);
			_readOnlyParagraphPropDic = new ReadOnlyDictionary<int, ParagraphProperty>(_paragraphPropDic);
			ParagraphLineInfoRenderingData = new Dictionary<int, List<LineProperty>>();

			// 段落以及字体渲染属性的默认值
			SetCurrentProperty(defaultParagraphProperty);
			// The default run property is cloned here, and SetCurrentProperty clones again, so
			// later edits to the current state never change defaultParagraphProperty.
			SetCurrentProperty(defaultParagraphProperty.DefaultRunProperty.Clone());
			// 段落属性
			ParagraphProperties = new List<int>();
			// 字符属性
			RunProperties = new List<int>();
			// 默认值的段落属性
			ParagraphProperties.Add(GetParagraphPropertyIndex(defaultParagraphProperty));

			DefaultRunProperty = new RunProperty { FontSize = Utils.InnerTextContext.DefaultFontSize, FontName = Utils.TextContext.FontNameManager.DefaultFontName };


			// From here on, paragraph inserts and removals in CharsManager update
			// ParagraphProperties through the handlers below.
			_charsManager.ParagraphInserted += OnParagraphInserted;
			_charsManager.ParagraphRemoving += OnParagraphRemoving;
			_charsManager.DocumentTreeBuilt += OnDocumentTreeBuilt;
		}

		/// <summary>
		/// Takes the property of the first paragraph entry as the current state, then rebuilds the
		/// list with one entry per paragraph, all pointing at that property. For example, three
		/// paragraphs give three identical indices.
		/// </summary>
		private void OnDocumentTreeBuilt(List<ParagraphNode> paragraphs)
		{
			// 代码设置状态为文件中第一段的段落状态
			SetCurrentProperty(ParagraphPropDic[ParagraphProperties.First()]);
			// 清空原段落属性记录，并添加上为当前段落属性
			ParagraphProperties.Clear();
			for (var i = 0; i < paragraphs.Count; i++)
			{
				// 并为每一段添加段属性，段属性的范围信息由属性树自己管理
				ParagraphProperties.Add(GetParagraphPropertyIndex(CurrentParagraphProperty));
			}
		}

		/// <summary>
		/// 在属性列表里删除对应段落属性
		/// </summary>
		/// <param name="paragraph"></param>
		private void OnParagraphRemoving(ParagraphNode paragraph)
		{
			// ParagraphNumber is one-based here, so paragraph 3 removes list entry 2.
			ParagraphProperties.RemoveAt(paragraph.ParagraphNumber - 1); // 删除段落
		}

		/// <summary>
		/// 插入段落时，以前一段的段落属性和当前字符属性为新段落添加段落属性
		/// </summary>
		/// <param name="paragraph"></param>
		private void OnParagraphInserted(ParagraphNode paragraph)
		{
			// The new paragraph copies the paragraph before it. For ParagraphNumber 3, the
			// property at index 1 (paragraph 2) is cloned and inserted at index 2. Its default run
			// property becomes a clone of the current input style.
			var prop = GetParagraphProperty(paragraph.ParagraphNumber - 2).Clone();
			prop.DefaultRunProperty = CurrentRunProperty.Clone();
			ParagraphProperties.Insert(paragraph.ParagraphNumber - 1, GetParagraphPropertyIndex(prop));
		}

		/// <summary>
		/// 获取字符属性的对应于字典的索引
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("请使用 GetOrRegisterRunProperty 方法代替，本方法本质调用了 GetOrRegisterRunProperty 方法")]
		internal int GetRunPropertyIndex(RunProperty runProperty) // 属性用key-value保存，返回属性的索引
		{
			return GetOrRegisterRunProperty(runProperty).Token;
		}

		internal RunPropertyToken GetOrRegisterRunProperty(RunProperty runProperty) // 属性用key-value保存，返回属性的索引
		{
			// A registered equal property is reused, so identical formatting shares one key
			// instead of growing the dictionary.
			if (_runPropDic.ContainsValue(runProperty))
			{
				var token = _runPropDic.Keys.First(x => TextEditorPlus.Utils.Converter.AreEquals(runProperty, _runPropDic[x]));
				return new RunPropertyToken(token, this);
			}

			return RegisterRunPropertyToken(runProperty);
		}

		internal RunPropertyToken RegisterRunPropertyToken(RunProperty runProperty)
		{
			// Registers unconditionally. Callers that want deduplication go through
			// GetOrRegisterRunProperty.
			_runPropDic.Add(_runPropDic.Count, runProperty);
			return new RunPropertyToken(_runPropDic.Count - 1, this);
		}

		/// <summary>
		/// 获取段落属性的对应于字典的索引
		/// </summary>
		/// <param name="paragraphProperty"></param>
		/// <returns></returns>
		internal int GetParagraphPropertyIndex(ParagraphProperty paragraphProperty)
		{
			// Works the same way as run registration: an equal property returns its existing key,
			// and otherwise the next key is the current count.
			if (_paragraphPropDic.ContainsValue(paragraphProperty))
			{
				// 属性表中已经添加过此段落属性
				return _paragraphPropDic.Keys.First(x => TextEditorPlus.Utils.Converter.AreEquals(paragraphProperty, _paragraphPropDic[x]));
			}

			_paragraphPropDic.Add(_paragraphPropDic.Count, paragraphProperty); //不重复添加
			return _paragraphPropDic.Count - 1;
		}

		internal RunProperty GetRenderRunProperty(DocumentOffset offset)
		{
			return GetRunProperty(offset).RenderRunProperty;
		}

		/// <summary>
		/// Changes the passed object in place and returns the same instance. Its opacity is pushed
		/// into every effect. When a fill effect has a brush, a clone of that brush becomes the
		/// foreground.
		/// </summary>
		internal RunProperty GetRenderDefaultRunProperty(RunProperty runProperty)
		{
			if (runProperty == null)
				throw new ArgumentNullException(nameof(runProperty));
			if (runProperty.EffectsArgs.Any())
			{
				runProperty.EffectsArgs.ForEach(x => x.Opacity = runProperty.Opacity);

				var fillEffect = runProperty.EffectsArgs.OfType<FillEffectArgs>().FirstOrDefault();
				if (fillEffect?.FillBrush != null)
				{
					if (!fillEffect.FillBrush.IsFrozen)
						fillEffect.FillBrush.Opacity = runProperty.Opacity;

					// The foreground is a clone, so later changes to the effect's brush do not
					// reach the rendered foreground.
					runProperty.Foreground = fillEffect.FillBrush.Clone();
				}
			}
			else
			{
				// With no effects, a missing foreground falls back to the default. A copy of the
				// current brush value then carries the opacity, so a shared brush is not changed.
				if (runProperty.Foreground == null)
					runProperty.Foreground = TextContext.DefaultForeground;

				var newForeground = runProperty.Foreground.CloneCurrentValue();
				if (!newForeground.IsFrozen)
					newForeground.Opacity = runProperty.Opacity;

				runProperty.Foreground = newForeground;
			}
			return runProperty;
		}

		internal RunProperty GetRunProperty(DocumentOffset offset)
		{
			// Before any characters have entries, the current input style answers every query.
			if (!RunProperties.Any())
			{
				return CurrentRunProperty;
			}

			if (offset == DocumentOffset.DefaultDocumentOffset)
			{
				// The default offset maps to the default run property of the first paragraph, not
				// to any character entry.
				return GetParagraphProperty(0).DefaultRunProperty;
			}

			if (offset >= RunProperties.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(offset), $"Offset out of {nameof(RunProperties)} range. Offset={offset.Offset};RunPropertiesCount={RunProperties.Count}");
			}

			// Two lookups: the offset selects a key and the key selects the shared property
			// object. Callers therefore get a shared instance that other characters may also use.
			var i = RunProperties[offset];
			return RunPropDic[i];
		}

		/// <summary>
		/// Yields one property per character in document order. Characters that share a key yield
		/// the same object.
		/// </summary>
		internal IEnumerable<RunProperty> GetAllRunProperties()
		{
			foreach (var token in RunProperties)
			{
				var prop = RunPropDic[token];
				yield return prop;
			}
		}

		internal ParagraphProperty GetParagraphProperty(int offset)
		{
			// Before any paragraph entries exist, the current paragraph property is returned.
			if (!ParagraphProperties.Any())
			{
				return CurrentParagraphProperty;
			}

			if (offset >= ParagraphProperties.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(offset), $"{nameof(offset)} >= ParagraphProperties.Count; {nameof(offset)}={offset};ParagraphProperties.Count={ParagraphProperties.Count}");
			}

			var i = ParagraphProperties[offset]; // 索引i是段落属性的引用
			var prop = ParagraphPropDic[i]; // 返回段落属性
			return prop;
		}

		internal void SetCurrentProperty(RunProperty prop)
		{
			// Stores a clone only when the value differs by AreEquals. Setting an equal value
			// raises no change event, and later changes to the argument do not affect the current
			// state.
			if (!TextEditorPlus.Utils.Converter.AreEquals(prop, CurrentRunProperty))
			{
				CurrentRunProperty = prop.Clone();
			}
		}

		internal void SetCurrentProperty(ParagraphProperty prop)
		{
			if (!TextEditorPlus.Utils.Converter.AreEquals(prop, CurrentParagraphProperty))
			{
				CurrentParagraphProperty = prop.Clone();
			}
		}

		#region internal methods
		/// <summary>
		/// 清除所有段落属性
		/// </summary>
		internal void ClearParagraphProperties()
		{
			// Only the table is emptied. ParagraphProperties keeps its keys, and the next
			// registration starts again at key 0.
			_paragraphPropDic.Clear();
		}

		/// <summary>
		/// 清除所有字符属性
		/// </summary>
		internal void ClearRunProperties()
		{
			// Only the table is emptied. RunProperties keeps its keys, and the next registration
			// starts again at key 0.
			_runPropDic.Clear();
		}

		/// <summary>
		/// 插入复制的内容，属性替换为当前状态
		/// </summary>
		internal void ReplaceWithCurrentProperty(ISegment segment, int insertLength)
		{
			// Removes the replaced characters' entries, then inserts insertLength entries with the
			// current style's key. For start 5, length 2 and insertLength 3, entries 5 and 6 go
			// and new entries fill indices 5, 6 and 7.
			RunProperties.RemoveRange(segment.StartOffset, segment.Length);
			var cloneCurProp = CurrentRunProperty.Clone();
			var token = GetOrRegisterRunProperty(cloneCurProp);

			for (var i = 0; i < insertLength; i++)
			{
				RunProperties.Insert(segment.StartOffset + i, token.Token);
			}

			// 通过段落缩进属性判断主动列表符属性
			var paragraph = _charsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(segment.StartOffset);
			var paraProp = GetParagraphProperty(paragraph.ParagraphNumber - 1);
			// This branch runs only for an empty edit at the start of a paragraph whose list
			// marker is not empty. There the paragraph drops its marker and indent, and that
			// change also becomes the current state.
			if (paraProp.MarkerProperty != null &&
				insertLength == 0 &&
				!paraProp.MarkerProperty.IsEmpty() &&
				segment.FrontOffset == paragraph.StartOffset &&
				segment.Length == 0)
			{
				var cloneProp = paraProp.Clone();
				cloneProp.MarkerProperty.Clear();
				cloneProp.Indent = 0;
				// The left margin is derived from the indent level alone. For example, IndentLevel
				// 2 gives 2 × 24 × 1.4 = 67.2.
				cloneProp.MarginLeft = cloneProp.IndentLevel * 24 * 1.4;
				ParagraphProperties[paragraph.ParagraphNumber - 1] = GetParagraphPropertyIndex(cloneProp);
				SetCurrentProperty(cloneProp);
			}
		}

		/// <summary>
		/// 插入富文本内容，段落及字体属性替换为富文本对应内容属性
		/// </summary>
		internal void ReplaceWithRichTextProperty(ISegment segment, RichTextProperty richTextProperty)
		{
			// Character entries follow the same pattern as plain replacement, but each inserted
			// character gets the registered key of its own rich-text run property.
			RunProperties.RemoveRange(segment.StartOffset, segment.Length);

			var insertingCharIndexs = new List<int>(richTextProperty.RunProperties.Count);
			foreach (var run in richTextProperty.RunProperties)
			{
				var token = GetOrRegisterRunProperty(run);
				insertingCharIndexs.Add(token.Token);
			}

			RunProperties.InsertRange(segment.StartOffset, insertingCharIndexs);

			var stringBuilder = new StringBuilder();
			foreach (var charObject in richTextProperty.CharObjects)
			{
				stringBuilder.Append(charObject.ToText());
			}

			// Counts paragraph breaks in the inserted text. For example, "ab\r\ncd" splits into
			// two parts, which means one new paragraph.
			var split = stringBuilder.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
			var newParagraphs = split.Length - 1;

			var curParagraph = _charsManager.ParagraphTree.GetParagraphNodeByDocumentOffset(segment.FrontOffset);
			// Removes as many entries as there are new paragraphs, starting just after the current
			// paragraph's entry. The rich-text paragraph entries then take their place.
			ParagraphProperties.RemoveRange(curParagraph.ParagraphNumber, newParagraphs);

			// When the insertion starts inside a paragraph, the first rich-text paragraph is
			// replaced by the existing paragraph's property, so that paragraph keeps its
			// formatting. The caller's list is changed by this.
			if (curParagraph.StartOffset != segment.FrontOffset)
			{
				richTextProperty.ParagraphProperties.RemoveAt(0);
				richTextProperty.ParagraphProperties.Insert(0, GetParagraphProperty(curParagraph.ParagraphNumber - 1));
			}

			// The current paragraph's own entry is removed, because the first inserted entry takes
			// its place.
			ParagraphProperties.RemoveAt(curParagraph.ParagraphNumber - 1);
			var insertingLineIndex = new List<int>();
			richTextProperty.ParagraphProperties.ForEach(
				x => insertingLineIndex.Add(GetParagraphPropertyIndex(x))
				);

			// An empty document keeps no old paragraph entries, so only the inserted ones remain.
			if (_charsManager.CharCount == 0)
			{
				ParagraphProperties.Clear();
			}

			ParagraphProperties.InsertRange(curParagraph.ParagraphNumber - 1, insertingLineIndex);
			// After the insert, input continues with the style of the last inserted character.
			// When there are no characters, the last paragraph's default run style is used.
			SetCurrentProperty(richTextProperty.CharObjects.Any() ? richTextProperty.RunProperties.Last() : richTextProperty.ParagraphProperties.Last().DefaultRunProperty);
		}

		/// <summary>
		/// 应用段落属性，整个文件段落属性以此为准
		/// </summary>
		internal void ApplyProperty(ParagraphProperty prop)
		{
			if (prop == null)
				throw new ArgumentNullException(nameof(prop), "prop can not be null");

			// A clone is registered, so later changes to prop do not alter the shared entry. Every
			// paragraph then points at it, and the paragraph count is kept.
			var propIndex = GetParagraphPropertyIndex(prop.Clone());
			var count = ParagraphProperties.Count;
			ParagraphProperties.Clear();
			for (int i = 0; i < count; i++)
			{
				ParagraphProperties.Add(propIndex);
			}
		}

		/// <summary>
		/// 应用字符属性到DocumentOffset指向的字符，不产生可视变化
		/// </summary>
		public void SetRunProperty(DocumentOffset documentOffset, RunProperty runProperty)
		{
			var token = GetOrRegisterRunProperty(runProperty);
			SetRunProperty(documentOffset, in token);
		}

		/// <summary>
		/// 应用字符属性到DocumentOffset指向的字符，不产生可视变化
		/// </summary>
		public void SetRunProperty(DocumentOffset documentOffset, in RunPropertyToken runPropertyToken)
		{
			// Tokens carry the manager that issued them; keys from another manager would point
			// into a different table.
			if (runPropertyToken.PropertyManager != this)
				throw new ArgumentException("此 RunPropertyToken 没有在当前 PropertyManager 注册，请先调用 GetOrRegisterRunProperty 方法注册");

			if (documentOffset.Offset >= RunProperties.Count)
				throw new ArgumentOutOfRangeException($"当前 {nameof(RunProperties)} 长度为 RunProperties.Count={RunProperties.Count} 传入 currentDocumentOffset 为 currentDocumentOffset={documentOffset.Offset}");

			RunProperties[documentOffset.Offset] = runPropertyToken.Token;
		}

		/// <summary>
		/// 应用字符属性到documentSegment指向的字符范围，不产生可视变化
		/// </summary>
		public void SetRunProperties(ISegment documentSegment, RunProperty runProperty)
		{
			var token = GetOrRegisterRunProperty(runProperty);
			SetRunProperties(documentSegment, in token);
		}

		/// <summary>
		/// 应用字符属性到documentSegment指向的字符范围，不产生可视变化
		/// </summary>
		public void SetRunProperties(ISegment documentSegment, in RunPropertyToken runPropertyToken)
		{
			if (runPropertyToken.PropertyManager != this)
				throw new ArgumentException("此 RunPropertyToken 没有在当前 PropertyManager 注册，请先调用 GetOrRegisterRunProperty 方法注册");

			// An empty range changes nothing. It throws only when debugging is on, and otherwise
			// returns quietly.
			if (documentSegment.FrontOffset == documentSegment.BehindOffset)
			{
				if (DebuggingProperties.IsDebug)
					throw new ArgumentException($"传入的修改范围是 0 documentSegment 的 FrontOffset 和 BehindOffset 值相等，都是 {documentSegment.FrontOffset} 此时调用此方法无效。仅调试下抛出，请找张三", nameof(documentSegment));

				return;
			}

			var properties = RunProperties;
			// BehindOffset is exclusive, so it may equal the count while FrontOffset must be less
			// than it.
			if (documentSegment.FrontOffset >= properties.Count || documentSegment.BehindOffset > properties.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(documentSegment), $"当前 {nameof(RunProperties)} 长度为 {nameof(RunProperties)}.{nameof(RunProperties.Count)}={RunProperties.Count} 传入 {nameof(documentSegment)} 为 documentSegment.FrontOffset={documentSegment.FrontOffset} documentSegment.BehindOffset={documentSegment.BehindOffset}");
			}

			// Every index from FrontOffset up to but not including BehindOffset is set. For
			// example, 2 to 5 sets entries 2, 3 and 4.
			for (int i = documentSegment.FrontOffset; i < documentSegment.BehindOffset; i++)
			{
				properties[i] = runPropertyToken.Token;
			}
		}

		/// <summary>
		/// 替换掉所有字符属性
		/// </summary>
		public void SetAllRunProperties(in RunPropertyToken runPropertyToken)
		{
			// With no characters there is nothing to set, and the empty-range check in
			// SetRunProperties is never reached.
			if (RunProperties.Count != 0)
			{
				var segment = new SimpleSegment(0, RunProperties.Count);
				SetRunProperties(segment, in runPropertyToken);
			}
		}

		/// <summary>
		/// 把字符属性应用到全文所有文字
		/// </summary>
		public void ApplyProperty(RunProperty runProperty)
		{
			if (runProperty == null)
				throw new ArgumentNullException(nameof(runProperty), "runProp can not be null");

			var token = GetOrRegisterRunProperty(runProperty);
			SetAllRunProperties(in token);

			// 整文修改属性，全文标记为脏区
			this._charsManager.GeometryPool.SetDirty(0, this._charsManager.CharCount);
		}
		#endregion
	}
}
