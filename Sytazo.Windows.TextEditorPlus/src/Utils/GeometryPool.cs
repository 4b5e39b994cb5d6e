/*
 * Keeps one CharGeometryInfo per document character in a list whose positions follow character
 * offsets, so every text edit must be mirrored here. Text and style changes only remove, insert or
 * flag entries. The real geometry is produced later by UpdateWholeCharGeometriesInfo: it rebuilds
 * the whole list when the length no longer matches the character count, and otherwise regenerates
 * only the dirty entries. Each stored entry records an original matrix, which CorrectGeometry
 * restores and then records again around a change of arranging direction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using Sytazo.ComponentModel;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Render;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
    /// <summary>
    /// 字符几何信息的缓存池。
    /// </summary>
    internal class GeometryPool
    {
        /// <summary>
        /// Index i holds the geometry of the character at document offset i. Nothing checks this
        /// alignment except the count comparison in UpdateWholeCharGeometriesInfo.
        /// </summary>
        private readonly List<CharGeometryInfo> _charGeometriesInfos = new List<CharGeometryInfo>();

        /// <summary>
        /// 将指定范围内的字符几何信息标记为需要更新。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="length"></param>
        internal void SetDirty(int index, int length)
        {
            // There is no bounds check here. A range past the end throws
            // ArgumentOutOfRangeException from the list indexer, after the earlier entries have
            // already been flagged. A length of zero or less changes nothing.
            for (var i = index; i < index + length; i++)
            {
                _charGeometriesInfos[i].IsDirty = true;
            }
        }

        /// <summary>
        /// 创建指定数量的、需要更新的空字符几何信息。
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        internal List<CharGeometryInfo> CreateCharGeometriesInfos(int count)
        {
            var charGeometriesInfos = new List<CharGeometryInfo>(count);
            for (var i = 0; i < count; i++)
            {
                // Placeholders carry an empty geometry and are flagged dirty, so the next
                // UpdateWholeCharGeometriesInfo replaces them. They are not added to the pool
                // here; the caller inserts them.
                charGeometriesInfos.Add(new CharGeometryInfo(Geometry.Empty, Size.Empty, null) { IsDirty = true });
            }
            return charGeometriesInfos;
        }

        /// <summary>
        /// 获取指定索引的字符几何信息。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal CharGeometryInfo GetCharGeometriesInfo(int index)
        {
            // This accessor validates the index itself so that the exception message can report
            // both the cache size and the requested index. In debug mode a debugger is attached
            // and broken into first.
            if (index >= _charGeometriesInfos.Count || index < 0)
            {
                if (DebuggingProperties.IsDebug)
                {
                    Debugger.Launch();
                    Debugger.Break();
                }
                throw new ArgumentOutOfRangeException(nameof(index), string.Format("更新缓存索引超出范围。_charGeometriesInfos.Count={0};index={1}", _charGeometriesInfos.Count, index));
            }
            return _charGeometriesInfos[index];
        }

        /// <summary>
        /// 获取指定范围内的字符几何信息。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        internal IEnumerable<CharGeometryInfo> GetRange(int index, int count)
        {
            // Runs lazily: indices are checked, and entries read by index, only as the caller
            // enumerates. Edits to the pool between reads shift what is returned.
            for (var i = index; i < index + count; i++)
            {
                yield return _charGeometriesInfos[i];
            }
        }

        /// <summary>
        /// 移除指定范围内的字符几何信息。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="count"></param>
        internal void RemoveRangeCharGeometriesInfo(int index, int count)
        {
            _charGeometriesInfos.RemoveRange(index, count);
        }

        /// <summary>
        /// 在指定位置插入字符几何信息。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="charGeometriesInfos"></param>
        internal void InsertRangeCharGeometriesInfos(int index, List<CharGeometryInfo> charGeometriesInfos)
        {
            _charGeometriesInfos.InsertRange(index, charGeometriesInfos);
        }

        /// <summary>
        /// 替换指定索引的字符几何信息并记录其原始变换。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="charGeometriesInfo"></param>
        internal void UpdateRangeCharGeometriesInfo(int index, CharGeometryInfo charGeometriesInfo)
        {
            // CorrectGeometry later restores the recorded original matrix, so it is taken from the
            // entry's transform as it stands at replacement time.
            _charGeometriesInfos[index] = charGeometriesInfo;
            _charGeometriesInfos[index].SetOriginalMatrix(charGeometriesInfo.Geometry.Transform.Value);
        }

        /// <summary>
        /// 排列方向改变时修正所有字符的几何变换。
        /// </summary>
        /// <param name="charsManager"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        internal void CorrectGeometry(CharsManager charsManager, ArrangingType oldValue, ArrangingType newValue)
        {
            if (_charGeometriesInfos.Count == 0)
            {
                return;
            }
            // Each entry goes back to its recorded matrix before the conversion below, so
            // transform changes made since the last record are dropped.
            _charGeometriesInfos.ForEach(x => x.RecoverOriginalMatrix());
            // Leaving Horizontal converts to vertical layout, and entering Horizontal converts
            // back. When neither value is Horizontal, only the restore and the re-record run.
            if (oldValue == ArrangingType.Horizontal)
            {
                TextHelperInner.CorrectToVerticalChar(charsManager, _charGeometriesInfos);
            }
            else if (newValue == ArrangingType.Horizontal)
            {
                TextHelperInner.CorrectToHorizontalChar(charsManager, _charGeometriesInfos);
            }
            // The corrected transforms become the baseline for the next direction change.
            _charGeometriesInfos.ForEach(x => x.SetOriginalMatrix(x.Geometry.Transform.Value));
        }

        /// <summary>
        /// 更新全部字符几何信息，数量不匹配时重新创建缓存，否则只更新需要更新的项。
        /// </summary>
        /// <param name="renderManager"></param>
        /// <param name="charGeometryInfoCreator"></param>
        internal void UpdateWholeCharGeometriesInfo(RenderManager renderManager, Func<RenderManager, int, CharGeometryInfo> charGeometryInfoCreator)
        {
            var charsManagerCharCount = renderManager.DocumentManager.CharsManager.CharCount;
            // Example: 10 cached entries and 12 characters rebuild all 12 through the creator.
            // With 12 entries and 12 characters, only the entries flagged dirty are regenerated.
            if (_charGeometriesInfos.Count != charsManagerCharCount)
            {
                RebuildCache();
                return;
            }
            UpdateCache();

            void RebuildCache()
            {
                _charGeometriesInfos.Clear();
                for (var i = 0; i < charsManagerCharCount; i++)
                {
                    var charGeometryInfo = CreateCharGeometryInfo(i);
                    _charGeometriesInfos.Add(charGeometryInfo);
                }
                TextTracer.Info(string.Format("缓存的数量和实际的字符数量不匹配，重新创建缓存。 _charGeometriesInfos.Count={0}；charsManagerCharCount={1}", _charGeometriesInfos.Count, charsManagerCharCount), new[] { nameof(GeometryPool) });
            }

            void UpdateCache()
            {
                for (var i = 0; i < charsManagerCharCount; i++)
                {
                    // Clean entries are kept. A dirty entry is replaced by a freshly created one
                    // rather than updated in place.
                    if (_charGeometriesInfos[i].IsDirty)
                    {
                        var charGeometryInfo = CreateCharGeometryInfo(i);
                        _charGeometriesInfos[i] = charGeometryInfo;
                    }
                }
            }

            CharGeometryInfo CreateCharGeometryInfo(int indexDocumentOffset)
            {
                var charGeometryInfo = charGeometryInfoCreator(renderManager, indexDocumentOffset);
                // Every created entry records its starting transform here, on both paths, so
                // CorrectGeometry has a baseline to restore.
                charGeometryInfo.SetOriginalMatrix(charGeometryInfo.Geometry.Transform.Value);
                return charGeometryInfo;
            }
        }
    }
}
