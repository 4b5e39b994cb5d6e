/*
 * Splits one laid-out line into runs of consecutive characters that can share one underline.
 * GetUnderLineAndArtSamePropertySegmentList asks TryFindFirstUnderLineCharLineOffset for the first
 * TextCharVisual whose raw run property is underlined. It then walks the rest of the line, either
 * extending the current CharPropertySegment or opening a new one. Neighbours join when their raw
 * run properties are equal or, failing that, when CheckSameUnderLineAndArtRunProperty finds their
 * render properties alike. Segment offsets are indices within the line, not document offsets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 下划线计算帮助类
    /// </summary>
    internal class UnderLineHelper
    {
        #region private

        /// <summary>
        /// Half-open range [StartOffset, EndOffset) of line indices; it starts as one character and
        /// grows through Length.
        /// </summary>
        private class CharPropertySegment : ISegment
        {
            private readonly int startOffset;
            private int length = 1;

            public CharPropertySegment(int startOffset)
            {
                this.startOffset = startOffset;
            }

            public int StartOffset => startOffset;

            public int Length
            {
                get => length;
                set => length = value;
            }

            public int EndOffset => StartOffset + Length;

            /// <summary>
            /// With a non-negative Length, FrontOffset is StartOffset and BehindOffset is
            /// EndOffset; a negative Length swaps them.
            /// </summary>
            public int FrontOffset
            {
                get => StartOffset <= EndOffset ? StartOffset : EndOffset;
            }

            public int BehindOffset
            {
                get => StartOffset <= EndOffset ? EndOffset : StartOffset;
            }
        }

        #endregion

        /// <summary>
        /// 下划线计算，（1，获取相同属性的下划线）
        /// </summary>
        /// <param name="newLineInfo">布局好的行信息，需要保证有一个新布局好的字符</param>
        /// <param name="startOffset">行开始偏移量</param>
        /// <param name="propertyManager">属性管理器</param>
        /// <returns>返回相同属性的列表</returns>
        public static IReadOnlyList<ISegment> GetUnderLineAndArtSamePropertySegmentList(LineInfo newLineInfo, DocumentOffset startOffset, PropertyManager propertyManager)
        {
            var samePropertyIndexesList = new List<ISegment>();

            // 防止越界
            if (newLineInfo.CharVisualsCount == 0)
            {
                return samePropertyIndexesList;
            }

            // 添加第一个字符到结果集中
            var result = TryFindFirstUnderLineCharLineOffset(newLineInfo, startOffset, propertyManager);
            var hasFindFirstUnderLineChar = result.Item1;
            var lastSamePropertyIndexes = result.Item2;
            var findLineOffset = result.Item3;
            var tempUnderLineCharLineOffset = findLineOffset;
            var rawLastRunProperty = result.Item4;
            if (!hasFindFirstUnderLineChar)
            {
                return samePropertyIndexesList;
            }

            samePropertyIndexesList.Add(lastSamePropertyIndexes);

            // 记录上一个字符的信息
            var lastUnderLineCharLineOffset = tempUnderLineCharLineOffset;
            // Render property of the previous run, used for comparison; getLastRunProperty fetches
            // it for the last character only while it is null. Extending a segment leaves it
            // unchanged, an adjacent split sets it to the new character's render property, and a
            // split after a gap resets it to null.
            RunProperty lastRunProperty = null;

            Func<RunProperty> getLastRunProperty = () =>
            {
                if (lastRunProperty == null)
                {
                    var lastOffset = lastUnderLineCharLineOffset.DocumentOffset;
                    // 获取属性时只能获取带有装饰的，绘制字符时使用的属性也只能带有装饰
                    lastRunProperty = propertyManager.GetRenderRunProperty(lastOffset);
                }

                return lastRunProperty;
            };

            // 添加之后的字符信息
            for (var i = lastUnderLineCharLineOffset.Offset + 1; i < newLineInfo.CharVisualsCount; i++)
            {
                if (newLineInfo.CharVisuals[i] is TextCharVisual currentVisual)
                {
                    var offset = new DocumentOffset(startOffset + i);
                    var rawCurrentRunProperty = propertyManager.GetRunProperty(offset);

                    // 当前下划线使用的属性
                    RunProperty currentRunProperty = null;

                    // 如果和最后一个字符相邻，说明是混排状态
                    if (i - lastUnderLineCharLineOffset.Offset == 1)
                    {
                        // 两个字符原始属性相同直接添加到同一个集合
                        if (rawLastRunProperty == rawCurrentRunProperty)
                        {
                            // 添加到已经存在了的对象中
                            lastUnderLineCharLineOffset = new LineOffset(i, startOffset);
                            rawLastRunProperty = rawCurrentRunProperty;
                            // The segment object already sits in the result list, so growing its
                            // Length here updates that entry in place.
                            lastSamePropertyIndexes.Length++;
                        }
                        else // 此处直接判断是否是混排，如果是下划线相同同属性也会被添加到同一个下划线
                        {
                            // Render properties are fetched only when raw properties differ, so
                            // equal neighbours need no extra lookup.
                            currentRunProperty = propertyManager.GetRenderRunProperty(offset);
                            var lastRenderRunProperty = getLastRunProperty();

                            // 如果装饰属性，艺术字属性相同，将当前字符添加到上一个下划线对象中
                            if (CheckSameUnderLineAndArtRunProperty(lastRenderRunProperty, currentRunProperty))
                            {
                                lastUnderLineCharLineOffset = new LineOffset(i, startOffset);
                                rawLastRunProperty = rawCurrentRunProperty;
                                lastSamePropertyIndexes.Length++;
                            }
                            else // 否则开辟新元素
                            {
                                lastUnderLineCharLineOffset = new LineOffset(i, startOffset);
                                rawLastRunProperty = rawCurrentRunProperty;
                                lastRunProperty = currentRunProperty;
                                // A new segment is tracked even when it has no underline, so later
                                // matching characters extend it instead of being reported; only
                                // underlined segments enter the list.
                                lastSamePropertyIndexes = new CharPropertySegment(i);
                                if (IsRunPropertyExistUnderLine(rawCurrentRunProperty))
                                {
                                    samePropertyIndexesList.Add(lastSamePropertyIndexes);
                                }
                            }
                        }
                    }
                    else // 其他情况下划线都会添加新元素
                    {
                        // Reached only after a non-TextCharVisual was skipped, because skipped
                        // characters never update lastUnderLineCharLineOffset; the next text
                        // character therefore always starts a new segment.
                        lastUnderLineCharLineOffset = new LineOffset(i, startOffset);
                        rawLastRunProperty = rawCurrentRunProperty;
                        lastRunProperty = currentRunProperty;
                        lastSamePropertyIndexes = new CharPropertySegment(i);
                        if (IsRunPropertyExistUnderLine(rawCurrentRunProperty))
                        {
                            samePropertyIndexesList.Add(lastSamePropertyIndexes);
                        }
                    }
                }
                else
                {
                    // Copying i keeps the deferred message lambda from reading the loop variable
                    // after it has changed.
                    var index = i;
                    TextTracer.Debug(() => $"发现不支持计算下划线的文字{newLineInfo.CharVisuals[index]}", "下划线计算");
                }
            }
            return samePropertyIndexesList;
        }

        /// <summary>
        /// 尝试查找第一个支持下划线的字符的
        /// </summary>
        private static (bool, CharPropertySegment, LineOffset, RunProperty) TryFindFirstUnderLineCharLineOffset(LineInfo newLineInfo, DocumentOffset startOffset, PropertyManager propertyManager)
        {
            // The raw property is checked before the visual type, so an underlined non-text visual
            // is only traced and the scan continues.
            for (int i = 0; i < newLineInfo.CharVisualsCount; i++)
            {
                var tempUnderLineCharLineOffset = new LineOffset(i, startOffset);
                var rawTempUnderLineCharOffset = tempUnderLineCharLineOffset.DocumentOffset;
                var rawRunProperty = propertyManager.GetRunProperty(rawTempUnderLineCharOffset);
                if (IsRunPropertyExistUnderLine(rawRunProperty))
                {
                    if (newLineInfo.CharVisuals[tempUnderLineCharLineOffset.Offset] is TextCharVisual)
                    {
                        var item = new CharPropertySegment(tempUnderLineCharLineOffset.Offset);
                        return (true, item, tempUnderLineCharLineOffset, rawRunProperty);
                    }
                    else
                    {
                        TextTracer.Debug(() => $"发现不支持计算下划线的文字{newLineInfo.CharVisuals[tempUnderLineCharLineOffset.Offset]}", "下划线计算");
                    }
                }
            }
            // Nothing found gives false, a null segment and property, and a default LineOffset, so
            // Item1 must be checked first.
            return (false, null, default(LineOffset), null);
        }

        /// <summary>
        /// RunProperty是否包含下划线属性
        /// </summary>
        private static bool IsRunPropertyExistUnderLine(RunProperty runProperty)
        {
            // A hyperlink counts as underlined even without a text decoration; a decoration
            // collection counts only when it holds at least one entry.
            if (runProperty.Hyperlink != null)
            {
                return true;
            }
            if (runProperty.TextDecoration != null && runProperty.TextDecoration.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否和最后一个字符的下划线及艺术字属性相同
        /// </summary>
        private static bool CheckSameUnderLineAndArtRunProperty(RunProperty lastRunProperty, RunProperty currentRunProperty)
        {
            // All five comparisons must pass; a difference in any of them, including foreground or
            // underline brush, splits the underline. Properties other than these five are not
            // compared.
            if (!Converter.AreEquals(lastRunProperty.TextDecoration, currentRunProperty.TextDecoration))
            {
                return false;
            }
            if (!Converter.AreEquals(lastRunProperty.EffectsArgs, currentRunProperty.EffectsArgs))
            {
                return false;
            }
            if (!Converter.AreEquals(lastRunProperty.FontVariants, currentRunProperty.FontVariants))
            {
                return false;
            }
            if (!Converter.AreEquals(lastRunProperty.Foreground, currentRunProperty.Foreground))
            {
                return false;
            }
            if (!Converter.AreEquals(lastRunProperty.UnderlineBrush, currentRunProperty.UnderlineBrush))
            {
                return false;
            }
            return true;
        }
    }
}
