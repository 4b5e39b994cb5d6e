/*
 * Exposes a set of editor operations for application code that work directly on the
 * DocumentManager, PropertyManager and RenderManager of one TextEditor. Some methods go through
 * DocumentManager.SetRunProperty or ChangePropertyByIndexes. Others mutate stored RunProperty and
 * ParagraphProperty objects in place and then redraw. The constructor subscribes to the text
 * area's BeforCopy so that copy notifications can be re-raised from this object. AdaptAspectRatio
 * records font sizes before and after scaling, and SetPropertyByRatioFontSizeInfo can later write
 * either recorded set back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Storage;
using Sytazo.Windows.TextEditorPlus.Utils.CaretPosition;
using Sytazo.Windows.TextEditorPlus.Utils;
using Sytazo.Linq;

namespace Sytazo.Windows.TextEditorPlus
{
    /// <summary>
    /// 此类是为了加快接入速度做的妥协，若要使用此API，务必知会文本小组
    /// </summary>
    [Obsolete("此类是为了加快接入速度做的妥协，若要使用此API，务必知会文本小组")]
    public class LegacyApi
    {
        readonly TextEditor textEditor;
        public LegacyApi(TextEditor editor)
        {
            this.textEditor = editor;
            // The subscription is made here, so BeforCopy on this object only fires for copies
            // made after construction.
            textEditor.TextArea.BeforCopy += TextArea_OnBeforeCopy;
        }
        /// <summary>
        /// 获取光标位置是否是一个文档的开和结尾
        /// </summary>
        public SpecialCaretPosition GetSpecialCaretPositionByCaretOffset()
        {
            return textEditor.GetSpecialCaretPositionByCaretOffset();
        }

        /// <summary>
        /// 进行磅值增量的字体大小改变
        /// </summary>
        public void ChangeFontSizeFromPound(double poundStep)
        {
            //如果文档或用户权限中有字体修改的权限，那么才进行此次修改
            if (textEditor.CurrentFeature.HasFeature(Features.IncreaseFontSizeReadOnlyFeature) && 
                textEditor.CurrentFeature.HasFeature(Features.DecreaseFontSizeReadOnlyFeature))
            {
                // The size is converted to points and rounded before the step is added, so the
                // step always lands on a whole point value. For example, a size that rounds to 12
                // pt with a step of 2 gives 14 pt, and 14 * PoundToPx is stored. If the result
                // falls outside MinFontSize..MaxFontSize, that property keeps its old size while
                // the others still change.
                Action<RunProperty> propAction = (p) =>
                {
                    double result = Math.Round(TextContext.PxToPound*p.FontSize) + poundStep;
                    if (result > TextContext.MaxFontSize || result < TextContext.MinFontSize) return;
                    p.FontSize = result * TextContext.PoundToPx;
                };
                // Both features must be present, otherwise nothing is changed. Going through
                // SetRunProperty with PropertyType.FontSize applies the lambda to whatever that
                // method targets.
                textEditor.DocumentManager.SetRunProperty(propAction, PropertyType.FontSize);
            }
        }
        /// <summary>
        /// 判断多个textEditor的字体当前属性下是否一致
        /// </summary>
        /// <param name="action">获取字体属性的方法</param>
        public static bool TextEditorsPropertyAreSame(IEnumerable<TextEditor> editors, Func<RunProperty, object> action)
        {
            // The first non-null value returned by action becomes the reference. While the
            // reference is still null, each new result replaces it. Every later result is then
            // compared with Converter.AreEquals, and the first mismatch across any editor returns
            // false. With no editors or no run properties, the result is true.
            object property = null;
            foreach (var ed in editors)
            {
                var runPropertyList = ed.DocumentManager.PropertyManager.GetAllRunProperties();
                foreach (var prop in runPropertyList)
                {
                    if (property == null)
                    {
                        property = action(prop);
                    }
                    else
                    {
                        if (!Converter.AreEquals(property, action(prop)))
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 由应用层强制设置选区
        /// </summary>
        public void SetSelection(ISelection selection)
        {
            textEditor.DocumentManager.Selection = selection;
        }
        /// <summary>
        /// 获取游标所在位置前后，拥有相同属性的位置集合(仅在运行属性下有效（如字体、字号等）)
        /// </summary>
        public IEnumerable<int> GetSamePropertyAroundIndexes(int documentOffset, Func<RunProperty, bool> runPropertyEquals)
        {
            return this.textEditor.DocumentManager.GetSamePropertyAroundIndexes(documentOffset, runPropertyEquals);
        }

        /// <summary>
        /// 通过indexes改变段落属性
        /// </summary>
        /// <param name="indexes">indexes可以通过GetSamePropertyAroundIndexes方法获取</param>
        public void ChangeParagraphPropertyByIndexes(IEnumerable<int> indexes, Action<ParagraphProperty> action)
        {
            this.textEditor.DocumentManager.ChangePropertyByIndexes(indexes, action);
            this.textEditor.RenderManager.Redraw();
        }

        /// <summary>
        /// 修改道具属性
        /// </summary>
        public void ChangeRunPropertyByIndexes(IEnumerable<int> indexes, Action<RunProperty> action)
        {
            this.textEditor.DocumentManager.ChangePropertyByIndexes(indexes, action);
            this.textEditor.RenderManager.Redraw();
        }

        /// <summary>
        /// 根据一段字符来修改属性
        /// </summary>
        public void ChangeRunPropertyBySegment(ISegment segment, Action<RunProperty> action)
        {
            var indexes = new List<int>();
            // The indexes cover FrontOffset up to but not including BehindOffset. For example,
            // 3..6 yields 3, 4 and 5. When BehindOffset is not greater than FrontOffset, the list
            // is empty and no property changes.
            for(int i = segment.FrontOffset; i < segment.BehindOffset; i++)
            {
                indexes.Add(i);
            }
            this.textEditor.DocumentManager.ChangePropertyByIndexes(indexes, action);
            this.textEditor.RenderManager.Redraw();
        }

        [Obsolete("还没实现")]
        public int GetLineEndOffsetByDocumentOffset(int documentOffset)
        {
            return 0;
        }

        /// <summary>
        /// 获取目标位置是否能被当前的一组属性命中（如字间距，下划线显示）
        /// </summary>
        [Obsolete("还没实现")]
        public bool IsHit(int position, Func<RunProperty, bool> runPropertyEquals)
        {
            return false;
        }

        /// <summary>
        /// 设置下划线间隔
        /// </summary>
        [Obsolete("还没实现")]
        public void SetUnderlineGap(double gapValue)
        {
         
        }

        /// <summary>
        /// 在默认属性集合上应用属性样式
        /// </summary>
        public void ApplyControlProperty(Action<RunProperty> propAction)
        {
            //当文档为空时，会包含一个特殊段落（空段落）只有getter
            textEditor.DocumentManager.PropertyManager.RunPropDic.Values.ForEach(propAction);
            // Beyond the stored run properties, each paragraph's default run property is updated,
            // so text typed into empty paragraphs picks up the style too.
            textEditor.DocumentManager.PropertyManager.ParagraphPropDic.Values.ForEach(x => propAction(x.DefaultRunProperty));
            // The current run and paragraph properties are updated as well, so the next typed text
            // uses the new style.
            propAction(textEditor.DocumentManager.PropertyManager.CurrentRunProperty);
            propAction(textEditor.DocumentManager.PropertyManager.CurrentParagraphProperty.DefaultRunProperty);
        }

        /// <summary>
        /// 判断选区中是否包含空行
        /// </summary>
        public bool SelectionContainsEmptyLine 
        {
            /*在WPF时代，一个TextEditor的内置Selection就一个，WPF本身的API因此受到限制，TextEditor的
             Selection是独一无二的，Selection历史状态也是记录在TextEditorl里的（而不是文档里，致使
            撤销重做时的Selection行为受到了限制）。而Sdw的接口(LegacyApi)因为不是WPF的API，则没有TextEditor内部的含空行
            属性去官方实现的重载方法，则在此addHoc一个getter和setter来和Sdw对齐
             */

            get
            {
                return this.textEditor.DocumentManager.SelectionContainsEmptyLine;
            }
            set
            {
                this.textEditor.DocumentManager.SelectionContainsEmptyLine = value;
            }
        }

        /// <summary>
        /// 判断一个偏移量是否在某个段落的末尾
        /// </summary>
        public bool IsAtEndOfParagraph(int offset)
        {
            // This scans every paragraph in the tree. It is true when the offset equals any
            // paragraph's EndOffset, not only that of the paragraph containing the offset.
            return this.textEditor.DocumentManager.CharsManager.ParagraphTree.Any(x => x.EndOffset == offset);
        }

        /// <summary>
        /// 拷贝之前的内容，只返回第一段要拷贝的富文本原始内容，以便于应用层进行拷贝前的覆盖逻辑编写
        /// </summary>
        public event EventHandler<RichTextSaveInfo> BeforCopy;

        void TextArea_OnBeforeCopy(object sender, RichTextSaveInfo e)
        {
            // The event is re-raised with the TextEditor as sender rather than the TextArea, and
            // with the same RichTextSaveInfo instance. Changes a handler makes to that instance
            // are therefore visible to the caller that raised the original event.
            BeforCopy?.Invoke(textEditor,e);
        }
        /// <summary>
        /// 通过条件获取文档中满足条件的RunIndex的集合
        /// </summary>
        public List<int> GetRunIndexesByCondition(Func<RunProperty, bool> runPropertyEquals)
        {
            var propertyManager = textEditor.DocumentManager.PropertyManager;
            // The values in RunProperties are used as keys into RunPropDic. Each one whose stored
            // property satisfies the predicate is returned, in RunProperties order.
            return propertyManager.RunProperties.Where(x => runPropertyEquals(propertyManager.RunPropDic[x])).ToList();
        }

        /// <summary>
        /// 通过条件获取满足条件的RunIndex的集合
        /// </summary>
        public List<int> GetRunIndexesByCondition(int startOffset, int length, Func<RunProperty, bool> runPropertyEquals)
        {
            var propertyManager = textEditor.DocumentManager.PropertyManager;
            List<int> result = new List<int>();
            // The offsets checked run from startOffset up to startOffset + length, exclusive. For
            // example, start 4 and length 3 checks 4, 5 and 6. A length of zero or less returns an
            // empty list. Each offset is resolved separately through GetRunProperty.
            for (int i = startOffset; i < startOffset + length; i++)
            {
                var prop = propertyManager.GetRunProperty(i);
                if (runPropertyEquals(prop))
                {
                    result.Add(i);
                }
            }
            return result;
        }
        /// <summary>
        /// <note>
        /// <para>请勿使用该接口。更改字体属性，为了被撤销重做记录，</para>
        /// <para>应该经由DocumentManager.CommandManager的 SetRunProperty</para>
        /// </note>
        /// 更改当前光标位置，属性为ControlProperty的属性
        /// </summary> 
        [Obsolete("正确的方式应该是调用 DocumentManager.SetRunProperty 方法")]
        public void ChangeProperty(Action<RunProperty> propAction, PropertyType type)
        {
            // This calls the same SetRunProperty path that the Obsolete message recommends.
            textEditor.DocumentManager.SetRunProperty(propAction, type);
        }

        /// <summary>
        /// Multiplies the FontSize of every stored run property, and of every paragraph's default
        /// run property, by ratio in place. The size before and after each change is recorded. For
        /// example, with ratio 1.5, a run at 20 is recorded as 20 in PreRatioFontSizeInfo and 30 in
        /// CurrentRatioFontSizeInfo. Passing either record to SetPropertyByRatioFontSizeInfo writes
        /// those values back.
        /// </summary>
        public AspectRatioInfo AdaptAspectRatio(double ratio)
        {
            var lfFontSizeInfo = new AspectRatioInfo();
            // These locals are the list instances held by the returned info, so adding to them
            // fills the returned object directly.
            var preRunFonts = lfFontSizeInfo.PreRatioFontSizeInfo.RunPropertyFontSize;
            var curRunFonts = lfFontSizeInfo.CurrentRatioFontSizeInfo.RunPropertyFontSize;
            var preParagraphFonts = lfFontSizeInfo.PreRatioFontSizeInfo.ParagraphPropertyFontSize;
            var curParagraphFonts = lfFontSizeInfo.CurrentRatioFontSizeInfo.ParagraphPropertyFontSize;
            foreach(var p in this.textEditor.DocumentManager.PropertyManager.RunPropDic.Values)
            {
                preRunFonts.Add(new Tuple<RunProperty, double>(p, p.FontSize));
                p.FontSize = p.FontSize * ratio;
                curRunFonts.Add(new Tuple<RunProperty, double>(p, p.FontSize));
            }

            foreach(var p in this.textEditor.DocumentManager.PropertyManager.ParagraphPropDic.Values)
            {
                preParagraphFonts.Add(new Tuple<ParagraphProperty, double>(p, p.DefaultRunProperty.FontSize));
                p.DefaultRunProperty.FontSize = p.DefaultRunProperty.FontSize * ratio;
                curParagraphFonts.Add(new Tuple<ParagraphProperty, double>(p, p.DefaultRunProperty.FontSize));
            }

            // The cached geometry for offsets 0 through CharCount is marked dirty before the
            // redraw, so glyphs are not laid out with sizes measured before scaling.
            textEditor.DocumentManager.CharsManager.GeometryPool.SetDirty(0, textEditor.CharCount);
            textEditor.RenderManager.Redraw();
            return lfFontSizeInfo;
        }
        /// <summary>
        /// Holds the two snapshots from one AspectRatioInfo call. Both lists in each snapshot are
        /// created empty, so callers can add to them without null checks.
        /// </summary>
        public class AspectRatioInfo
        {
            public RatioFontSizeInfo PreRatioFontSizeInfo { get; set; }
            public RatioFontSizeInfo CurrentRatioFontSizeInfo { get; set; }

            public AspectRatioInfo()
            {
                PreRatioFontSizeInfo = new RatioFontSizeInfo();
                CurrentRatioFontSizeInfo = new RatioFontSizeInfo();
            }
        }
        public class RatioFontSizeInfo
        {
            /// <summary>
            /// Each tuple pairs a live property object with a size. Writing the size back therefore
            /// changes that object itself, not a copy.
            /// </summary>
            public List<Tuple<RunProperty, double>> RunPropertyFontSize { get; set; }
            public List<Tuple<ParagraphProperty, double>> ParagraphPropertyFontSize { get; set; }
            public RatioFontSizeInfo()
            {
                RunPropertyFontSize = new List<Tuple<RunProperty, double>>();
                ParagraphPropertyFontSize = new List<Tuple<ParagraphProperty, double>>();
            }
        }

        /// <summary>
        /// Reapplies recorded sizes: each size is written to the property stored in its tuple.
        /// </summary>
        public void SetPropertyByRatioFontSizeInfo(RatioFontSizeInfo ratioFontSizeInfo)
        {
            var runPropertyFontSize = ratioFontSizeInfo.RunPropertyFontSize;
            for (var i = 0; i < runPropertyFontSize.Count; i++)
            {
                runPropertyFontSize[i].Item1.FontSize = runPropertyFontSize[i].Item2;
            }
            var paragrahPropertyFontSize = ratioFontSizeInfo.ParagraphPropertyFontSize;
            for (var i = 0; i < paragrahPropertyFontSize.Count; i++)
            {
                paragrahPropertyFontSize[i].Item1.DefaultRunProperty.FontSize = paragrahPropertyFontSize[i].Item2;
            }
            // As in AdaptAspectRatio, the geometry for the whole document is invalidated so the
            // redraw measures with the restored sizes.
            textEditor.DocumentManager.CharsManager.GeometryPool.SetDirty(0, textEditor.CharCount);
            textEditor.RenderManager.Redraw();
        }
    }
}
