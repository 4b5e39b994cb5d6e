/*
 * Keeps the stacking order of a container's elements as an ordered list of LevelInfo objects,
 * index 0 lowest and the last entry highest, plus a map from element Id to the LevelInfo that
 * element currently holds. An element's depth is the index of its LevelInfo in that list. Each
 * move inserts a fresh LevelInfo at the wanted position and remaps the element, and no LevelInfo
 * is ever removed, so the old one keeps its place for undo. Every move records its before and
 * after levels through GetLevelMoveResult, then ApplyLevelToAllElement hands the new order to the
 * ILevelOperator. The returned LevelMoveResultCollection pairs those records with one shared
 * LevelErratic that can remap elements back or forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    ///     用于存储链式关系的类
    /// </summary>
    public class LevelStorage : ILevelStorage, ILevelManager, IComparer<ILevelElement>
    {
        private readonly ILevelContainer levelContainer;

        /// <summary>
        /// Created lazily by GetLevelErratic and shared by every result collection this storage
        /// returns.
        /// </summary>
        private LevelErratic levelErratic;

        /// <summary>
        /// Pushes the computed order onto the elements; defaults to the WPF operator and can be
        /// replaced or set to null through LevelOperator, in which case applying the order is
        /// skipped.
        /// </summary>
        private ILevelOperator levelOperator = new WPFLevelOperator();

        /// <summary>
        /// Ordered LevelInfo list, bottom at index 0; it only grows, through Add and Insert.
        /// </summary>
        private readonly LevelArray levelList = new LevelArray();

        /// <summary>
        /// Maps each element's Id to the LevelInfo it occupies; being in this map is what
        /// VerifyElement treats as being in the container.
        /// </summary>
        private readonly LevelElementConnect levelElementDictionary = new LevelElementConnect();

        public LevelStorage([NotNull] ILevelContainer levelContainer)
        {
            this.levelContainer = levelContainer ?? throw new ArgumentNullException(nameof(levelContainer));
        }

        public ILevelContainer LevelContainer => levelContainer;

        private void ThrowNotExistsLevelNodeException(string levelId)
        {
            throw new InvalidOperationException("未能找到被插入的目标层级:" + levelId);
        }

        /// <summary>
        ///     用于验证元素是否在该容器之内
        /// </summary>
        /// <param name="element"></param>
        private void VerifyElement(ILevelElement element)
        {
            // Membership is checked against the Id map only, not against the container's element
            // list.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            if (!LevelElementDictionary.ContainsKey(element))
            {
                throw new ArgumentException("不能传入不在容器的元素 " + element.Id);
            }
        }

        /// <summary>
        ///     增加一个元素
        /// </summary>
        /// <param name="element"></param>
        public void AddElement([NotNull] ILevelElement element)
        {
            // Appends a new top level only for an element that is not yet mapped; an already
            // mapped element keeps its level, but the order is reapplied either way.
            void AddLast()
            {
                if (!LevelElementDictionary.ContainsKey(element))
                {
                    var info = new LevelInfo();
                    LevelList.Add(info);
                    AddElement(element, info);
                }

                ApplyLevelToAllElement();
            }

            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Objects that are not DependencyObject, or that have no InitializedLevelProperties
            // attached through LevelManager, go on top.
            if (element is DependencyObject ele)
            {
                var initializedLevelProperties = ele.GetInitializedLevelProperties();
                if (initializedLevelProperties != null)
                {
                    // 初始化的时候，执行插入行为
                    switch (initializedLevelProperties.InsertAction)
                    {
                        case InsertAction.After:
                            {
                                // The target must already be mapped, and its LevelInfo position
                                // decides where the new level goes. Example: levels [L0, L1, L2]
                                // with the target on L1 give [L0, L1, new, L2] for After and [L0,
                                // new, L1, L2] for Before.
                                var targetLevel = GetTargetLevel(initializedLevelProperties.TargetElement);
                                var level = new LevelInfo();
                                var index = LevelList.IndexOf(targetLevel);
                                if (index == -1)
                                {
                                    ThrowNotExistsLevelNodeException(targetLevel.Id);
                                }

                                // index + 1 puts the new level directly above the target's level.
                                LevelList.Insert(index + 1, level);
                                AddElement(element, level);
                                ApplyLevelToAllElement();
                                break;
                            }

                        case InsertAction.Before:
                            {
                                var targetLevel = GetTargetLevel(initializedLevelProperties.TargetElement);
                                var level = new LevelInfo();
                                var index = LevelList.IndexOf(targetLevel);
                                if (index == -1)
                                {
                                    ThrowNotExistsLevelNodeException(targetLevel.Id);
                                }

                                // Inserting at the target's own index pushes the target's level up
                                // one step, so the new element sits just below it.
                                LevelList.Insert(index, level);
                                AddElement(element, level);
                                ApplyLevelToAllElement();
                                break;
                            }

                        default:
                            // Any other InsertAction throws before the attached value is cleared.
                            throw new ArgumentOutOfRangeException();
                    }

                    // Clearing makes the instruction one-shot: adding the same object again later
                    // falls back to the top.
                    LevelManager.ClearInitializedLevelProperties(ele);
                }
                else
                {
                    // 默认插入
                    AddLast();
                }
            }
            else
            {
                AddLast();
            }
        }

        /// <summary>
        ///     获取目标层级
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private LevelInfo GetTargetLevel(ILevelElement element)
        {
            return LevelElementDictionary[element];
        }

        /// <summary>
        ///     增加一个元素的连接
        /// </summary>
        /// <param name="element"></param>
        /// <param name="level"></param>
        private void AddElement(ILevelElement element, LevelInfo level)
        {
            // The indexer setter overwrites any existing mapping; the element's previous LevelInfo
            // stays in the list.
            LevelElementDictionary[element] = level;
        }

        /// <summary>
        ///     移动到指定最顶层
        /// </summary>
        /// <param name="elementList"></param>
        public LevelMoveResultCollection MoveToTop([NotNull] params ILevelElement[] elementList)
        {
            if (elementList == null)
            {
                throw new ArgumentNullException(nameof(elementList));
            }

            // Empty result without touching anything when the selection is empty, when it has as
            // many entries as the container has elements (IsAllElement compares counts only), or
            // when it already fills the top positions.
            if (!elementList.Any() || IsAllElement(elementList) || IsAllTop(elementList))
            {
                return LevelMoveResultCollection.Empty;
            }

            var list = new List<LevelMoveResult>();
            // Walking the selection from lowest to highest and appending a level for each keeps
            // their relative order. Example: order A,B,C,D with C and A selected; A gets an
            // appended level, then C one above it, giving B,D,A,C.
            foreach (var element in this.GetLevelSortedElements(elementList))
            {
                // GetLevelMoveResult runs the lambda at once, so each append happens inside this
                // loop and the recorded before and after levels match it.
                list.Add(GetLevelMoveResult(element, () =>
                {
                    var level = new LevelInfo();
                    LevelList.Add(level);
                    LevelElementDictionary[element] = level;
                }));
            }

            // Applied once after the whole batch, not once per element.
            ApplyLevelToAllElement();

            return new LevelMoveResultCollection(list, GetLevelErratic());
        }

        private void ApplyLevelToAllElement()
        {
            LevelOperator?.ApplyLevel(this);
        }

        /// <summary>
        ///     移动到指定的层级
        /// </summary>
        /// <param name="elementList"></param>
        public LevelMoveResultCollection MoveToBottom([NotNull] params ILevelElement[] elementList)
        {
            if (elementList == null)
            {
                throw new ArgumentNullException(nameof(elementList));
            }

            if (!elementList.Any() || IsAllElement(elementList) || IsAllBottom(elementList))
            {
                return LevelMoveResultCollection.Empty;
            }

            var list = new List<LevelMoveResult>();
            // Each element is inserted at index 0, so the one processed last ends lowest; the
            // processing order therefore fixes the final order. With A,B,C,D and B,D selected,
            // processing D before B gives B,D,A,C.
            foreach (var element in GetLevelSortedElements(elementList).ToArray().ReverseAsEnumerable())
            {
                list.Add(GetLevelMoveResult(element, () =>
                {
                    var level = new LevelInfo();
                    LevelList.Insert(0, level);
                    LevelElementDictionary[element] = level;
                }));
            }

            ApplyLevelToAllElement();

            return new LevelMoveResultCollection(list, GetLevelErratic());
        }

        /// <summary>
        ///     交换level
        /// </summary>
        /// <param name="sourceElement"></param>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        public LevelMoveResultCollection ExchangeLevel([NotNull] ILevelElement sourceElement,
            [NotNull] ILevelElement targetElement)
        {
            if (sourceElement == null)
            {
                throw new ArgumentNullException(nameof(sourceElement));
            }

            if (targetElement == null)
            {
                throw new ArgumentNullException(nameof(targetElement));
            }

            if (!LevelElementDictionary.ContainsKey(sourceElement))
            {
                throw new ArgumentException("不能传入不在容器之内的元素 \r\n" +
                                            " 传入元素 sourceElement " + sourceElement.Id + " " + "targetElement " +
                                            targetElement.Id + " 其中 sourceElement 找不到");
            }

            if (!LevelElementDictionary.ContainsKey(targetElement))
            {
                throw new ArgumentException("不能传入不在容器之内的元素 \r\n" +
                                            " 传入元素 sourceElement " + sourceElement.Id + " " + "targetElement " +
                                            targetElement.Id + " 其中 targetElement 找不到");
            }

            // Checked after both membership tests, so an unmapped element throws even when source
            // and target are the same.
            if (sourceElement == targetElement)
            {
                return LevelMoveResultCollection.Empty;
            }

            var sourceLevel = LevelElementDictionary[sourceElement];
            var targetLevel = LevelElementDictionary[targetElement];

            var list = new List<LevelMoveResult>();

            // The two existing LevelInfo objects are swapped between the elements. No level is
            // created and the list is untouched, so each element takes the other's exact position.
            var result = GetLevelMoveResult(sourceElement, () => { LevelElementDictionary[sourceElement] = targetLevel; });
            list.Add(result);

            result = GetLevelMoveResult(targetElement, () => { LevelElementDictionary[targetElement] = sourceLevel; });
            list.Add(result);

            ApplyLevelToAllElement();

            return GetLevelMoveResultCollection(list);
        }

        /// <summary>
        ///     获取targetElement的上级元素
        /// </summary>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        public ILevelElement GetUpLevelElement([NotNull] ILevelElement targetElement)
        {
            VerifyElement(targetElement);
            var list = GetLevelSortedElements(); // 按级别排序
            var index = list.IndexOf(targetElement);
            // The top element has nothing above it. An element that is mapped but absent from the
            // container's list gets -1 and reaches the exception below.
            if (index == list.Count - 1)
            {
                return null;
            }

            if (index == -1)
            {
                throw new ArgumentException("传入的targetElement在当前容器找不到");
            }

            return list[index + 1];
        }

        /// <summary>
        ///     获取下级元素
        /// </summary>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        public ILevelElement GetDownLevelElement(ILevelElement targetElement)
        {
            VerifyElement(targetElement);
            var list = GetLevelSortedElements(); // 按级别排序
            var index = list.IndexOf(targetElement);
            // The bottom element has nothing below it; -1 is handled afterwards.
            if (index == 0)
            {
                return null;
            }

            if (index == -1)
            {
                throw new ArgumentException("传入的targetElement在当前容器找不到");
            }

            return list[index - 1];
        }

        /// <summary>
        ///     获取所有元素，按深度排序
        /// </summary>
        /// <returns></returns>
        public List<ILevelElement> GetLevelSortedElements(IEnumerable<ILevelElement> elements)
        {
            // Depth is the index of the element's mapped LevelInfo in LevelList. OrderBy is
            // stable, so equal depths keep their input order. A null or unmapped element throws
            // through VerifyElement.
            var list = elements.Select(temp =>
                {
                    VerifyElement(temp);
                    var index = LevelList.IndexOf(LevelElementDictionary[temp]);
                    return new { Element = temp, Index = index };
                })
                .OrderBy(temp => temp.Index)
                .Select(temp => temp.Element)
                .ToList();
            return list;
        }

        /// <summary>
        ///   获取所有元素，按层级排序
        /// </summary>
        /// <returns></returns>
        public List<ILevelElement> GetLevelSortedElements()
        {
            // Sorts the container's current element list, so mapped elements the container no
            // longer reports are left out.
            return GetLevelSortedElements(LevelContainer.GetLevelElementList());
        }

        /// <summary>
        ///     上移一层
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        public LevelMoveResultCollection MoveUp(params ILevelElement[] elementList)
        {
            // Same early exits as MoveToTop.
            if (!elementList.Any() || IsAllElement(elementList) || IsAllTop(elementList))
            {
                return LevelMoveResultCollection.Empty;
            }

            var sortedElements = GetLevelSortedElements(LevelContainer.GetLevelElementList());
            // Keys are positions in the full sorted order. The selection is added in ascending
            // order, so the loop below sees rising positions. A duplicate entry in elementList
            // gives a duplicate key, and ToDictionary throws.
            var indexDictionary = GetLevelSortedElements(elementList).ToDictionary(x => sortedElements.IndexOf(x));

            // Each group is a run of selected elements at consecutive positions, plus the
            // unselected element directly above the run that the run will jump over.
            var groupList = new List<(ILevelElement TargetElement, List<ILevelElement> MoveElements)>();
            var nextIndex = 0;
            // Example: order A,B,C,D,E with A,B,D selected gives positions 0,1,3 and the groups
            // [A,B] over C and [D] over E. With C,E selected, the [E] group ends at the top and is
            // dropped, so only C moves.
            foreach (var pair in indexDictionary)
            {
                // A gap before this position starts a new run. A position equal to nextIndex
                // continues the current run, or starts the first run when the selection begins at
                // position 0.
                if (pair.Key > nextIndex)
                {
                    groupList.Add((null, new List<ILevelElement> { pair.Value }));
                }
                else if (pair.Key == nextIndex)
                {
                    if (!groupList.Any())
                    {
                        groupList.Add((null, new List<ILevelElement>()));
                    }

                    groupList.Last().MoveElements.Add(pair.Value);
                }

                nextIndex = pair.Key + 1;
                // A run that reaches the top has nothing to jump over and is removed; otherwise
                // its target becomes the element just above its newest member.
                if (pair.Key == sortedElements.Count - 1)
                {
                    groupList.RemoveAt(groupList.Count - 1);
                }
                else
                {
                    groupList[groupList.Count - 1] = (sortedElements[pair.Key + 1], groupList.Last().MoveElements);
                }
            }

            var levelMoveList = new List<LevelMoveResult>();
            foreach (var (targetElement, moveElements) in groupList)
            {
                // The target index is looked up again for each group, after the previous groups'
                // inserts. Every member of the run is inserted at the slot just above the target,
                // and each insertion lands below the ones already made; inserting B and then A for
                // [A,B] over C gives C,A,B.
                var targetLevel = LevelElementDictionary[targetElement];
                var index = LevelList.IndexOf(targetLevel);
                index += 1;
                moveElements.OfType<ILevelElement>().ReverseAsEnumerable().ForEach(x =>
                {
                    levelMoveList.Add(GetLevelMoveResult(x, () =>
                    {
                        var level = new LevelInfo();
                        LevelList.Insert(index, level);
                        LevelElementDictionary[x] = level;
                    }));
                });
            }

            ApplyLevelToAllElement();

            return new LevelMoveResultCollection(levelMoveList, GetLevelErratic());
        }

        /// <summary>
        ///     下移一层
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        public LevelMoveResultCollection MoveDown(params ILevelElement[] elementList)
        {
            if (!elementList.Any() || IsAllElement(elementList) || IsAllBottom(elementList))
            {
                return LevelMoveResultCollection.Empty;
            }

            var sortedElements = GetLevelSortedElements(LevelContainer.GetLevelElementList());
            var indexDictionary = GetLevelSortedElements(elementList).ToDictionary(x => sortedElements.IndexOf(x));

            // Each group pairs a run of selected elements with the unselected element directly
            // below the run, which the run will drop under.
            var groupList = new List<(ILevelElement TargetElement, List<ILevelElement> MoveElements)>();
            var nextIndex = 0;
            foreach (var pair in indexDictionary)
            {
                // A gap starts a new run whose target is the element at the previous position, and
                // a contiguous position joins the last run. A run starting at position 0 never
                // forms a group, because the first branch needs a gap and the second needs an
                // existing group, so elements already at the bottom stay put.
                if (pair.Key > nextIndex)
                {
                    groupList.Add((sortedElements[pair.Key - 1], new List<ILevelElement> { pair.Value }));
                }
                else if (pair.Key == nextIndex && groupList.Any())
                {
                    groupList.Last().MoveElements.Add(pair.Value);
                }

                nextIndex = pair.Key + 1;
            }

            var levelMoveList = new List<LevelMoveResult>();
            foreach (var (targetElement, moveElements) in groupList)
            {
                // Every member is inserted at the target's current index, which pushes the target
                // up. List.Reverse sends the highest member first, so the lower ones land beneath
                // it and the run keeps its order. Example: A,B,C,D,E with B,C,E selected gives the
                // groups [B,C] under A and [E] under D, and the result B,C,A,E,D.
                var targetLevel = LevelElementDictionary[targetElement];
                var index = LevelList.IndexOf(targetLevel);
                moveElements.Reverse();
                moveElements.ForEach(x =>
                {
                    levelMoveList.Add(GetLevelMoveResult(x, () =>
                    {
                        var level = new LevelInfo();
                        LevelList.Insert(index, level);
                        LevelElementDictionary[x] = level;
                    }));
                });
            }

            ApplyLevelToAllElement();

            return GetLevelMoveResultCollection(levelMoveList);
        }

        /// <summary>
        ///     移动到目标元素之上
        /// </summary>
        /// <param name="moveElement"></param>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        public LevelMoveResultCollection MoveUp(ILevelElement moveElement, ILevelElement targetElement)
        {
            VerifyElement(moveElement);
            VerifyElement(targetElement);
            if (moveElement == targetElement)
            {
                return LevelMoveResultCollection.Empty;
            }

            // A new level goes directly above the target's: a target at index 2 puts the moved
            // element's level at 3 and shifts the rest up. The moved element's previous LevelInfo
            // stays in the list unused.
            var targetLevel = LevelElementDictionary[targetElement];
            var index = LevelList.IndexOf(targetLevel);
            var level = new LevelInfo();
            index += 1;
            var result = GetLevelMoveResult(moveElement, () =>
            {
                LevelList.Insert(index, level);
                LevelElementDictionary[moveElement] = level;
            });

            ApplyLevelToAllElement();

            return GetLevelMoveResultCollection(result);
        }

        /// <summary>
        ///     移动到目标元素之下
        /// </summary>
        /// <param name="moveElement"></param>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        public LevelMoveResultCollection MoveDown(ILevelElement moveElement, ILevelElement targetElement)
        {
            VerifyElement(moveElement);
            VerifyElement(targetElement);
            if (moveElement == targetElement)
            {
                return LevelMoveResultCollection.Empty;
            }

            // Inserting at the target's own index places the new level right under the target.
            var targetLevel = LevelElementDictionary[targetElement];
            var index = LevelList.IndexOf(targetLevel);
            var level = new LevelInfo();
            var result = GetLevelMoveResult(moveElement, () =>
            {
                LevelList.Insert(index, level);
                LevelElementDictionary[moveElement] = level;
            });

            ApplyLevelToAllElement();

            return GetLevelMoveResultCollection(result);
        }

        public ILevelOperator LevelOperator
        {
            get => levelOperator;
            set => levelOperator = value;
        }

        private LevelArray LevelList => levelList;

        private LevelElementConnect LevelElementDictionary => levelElementDictionary;

        private LevelMoveResult GetLevelMoveResult(ILevelElement element, Action action)
        {
            // The action must remap the element. The LevelInfo read before and after it become the
            // old and new levels that Undo and Redo restore, and both lookups throw for an
            // unmapped element.
            var beforeLevel = LevelElementDictionary[element];
            action();
            var newLevel = LevelElementDictionary[element];
            return new LevelMoveResult(element, newLevel, beforeLevel);
        }

        /// <summary>
        ///     是否所有元素
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        private bool IsAllElement(ILevelElement[] elementList)
        {
            // Only counts are compared, so any selection with as many entries as the container has
            // elements counts as all of them.
            if (LevelContainer.GetLevelElementList().Count == elementList.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     是否都在顶层
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        private bool IsAllTop(ILevelElement[] elementList)
        {
            // Fast path for one element: unmapped means not on top, and holding the last LevelInfo
            // means on top. Otherwise the general check below still runs.
            if (elementList.Length == 1)
            {
                if (!LevelElementDictionary.TryGetValue(elementList[0], out var moveLevel))
                {
                    return false;
                }

                if (moveLevel == LevelList.LastOrDefault())
                {
                    return true;
                }
            }

            var elementsOrderBy = GetLevelSortedElements();
            // The lowest of the top n sets the threshold. With 5 elements and 2 selected, sorted
            // position 3 gives level t, and the selection is on top when every selected level is
            // at least t.
            var index = elementsOrderBy.Count - elementList.Length;
            var level = GetLevel(elementsOrderBy.Skip(index).First());
            return elementList.Select(GetLevel).All(temp => temp >= level);
        }

        /// <summary>
        ///     是否都在最底层
        /// </summary>
        /// <param name="elementList"></param>
        /// <returns></returns>
        private bool IsAllBottom(ILevelElement[] elementList)
        {
            // One element holding the very first LevelInfo is at the bottom.
            if (elementList.Length == 1 && LevelElementDictionary[elementList[0]] == LevelList[0])
            {
                return true;
            }

            var elementsOrderBy = GetLevelSortedElements();
            // The highest of the bottom n sets the threshold. Selecting 2 of 5 takes the level at
            // sorted position 1, and every selected level must be at most that.
            var level = GetLevel(elementsOrderBy.Take(elementList.Length).Last());
            return elementList.Select(GetLevel).All(temp => temp <= level);
        }

        /// <summary>
        ///     获取等级
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private int GetLevel(ILevelElement element)
        {
            // Unused LevelInfo objects also take up positions, so levels of neighbouring elements
            // need not be consecutive.
            return LevelList.IndexOf(LevelElementDictionary[element]);
        }

        public int Compare(ILevelElement x, ILevelElement y)
        {
            VerifyElement(x);
            VerifyElement(y);
            var indexX = LevelList.IndexOf(LevelElementDictionary[x]);
            var indexY = LevelList.IndexOf(LevelElementDictionary[y]);

            // Membership was already checked by Id; these checks cover a mapped LevelInfo that is
            // absent from LevelList.
            if (indexX == -1)
            {
                throw new ArgumentException("元素" + x.Id + "不在容器内");
            }

            if (indexY == -1)
            {
                throw new ArgumentException("元素" + y.Id + "不在容器内");
            }

            return indexX.CompareTo(indexY);
        }

        private LevelErratic GetLevelErratic()
        {
            // Created on first use and then reused, so every result collection shares one
            // instance.
            return levelErratic ?? (levelErratic = new LevelErratic(this));
        }

        private LevelMoveResultCollection GetLevelMoveResultCollection(
            IReadOnlyList<LevelMoveResult> levelMoveResultList)
        {
            return new LevelMoveResultCollection(levelMoveResultList, GetLevelErratic());
        }

        private LevelMoveResultCollection GetLevelMoveResultCollection(
            LevelMoveResult levelMoveResult)
        {
            return new LevelMoveResultCollection(levelMoveResult, GetLevelErratic());
        }

        /// <summary>
        ///     元素链连接该类
        /// </summary>
        private class LevelElementConnect
        {
            /// <summary>
            /// Lookup goes through the element's Id, so two objects with the same Id share one
            /// entry.
            /// </summary>
            public LevelInfo this[ILevelElement element]
            {
                get => LevelElementDictionary[element.Id];
                set => LevelElementDictionary[element.Id] = value;
            }

            public LevelInfo this[string element]
            {
                get => LevelElementDictionary[element];
                set => LevelElementDictionary[element] = value;
            }

            public bool ContainsKey(ILevelElement element)
            {
                return LevelElementDictionary.ContainsKey(element.Id);
            }

            public bool TryGetValue(ILevelElement element, out LevelInfo levelInfo)
            {
                return TryGetValue(element.Id, out levelInfo);
            }

            public bool TryGetValue(string elementId, out LevelInfo levelInfo)
            {
                return LevelElementDictionary.TryGetValue(elementId, out levelInfo);
            }

            private Dictionary<string, LevelInfo> LevelElementDictionary => levelDictionary;

            private readonly Dictionary<string, LevelInfo> levelDictionary = new Dictionary<string, LevelInfo>();
        }

        /// <summary>
        /// Thin wrapper over List&lt;LevelInfo&gt; with no removal, so a LevelInfo, once added,
        /// keeps a position; that is what lets Undo map an element back to an older level.
        /// </summary>
        private class LevelArray : IReadOnlyList<LevelInfo>
        {
            public LevelInfo this[int index]
            {
                get => LevelList[index];
                set => LevelList[index] = value;
            }

            public int Count => LevelList.Count;

            private List<LevelInfo> LevelList => levelInfoList;

            private readonly List<LevelInfo> levelInfoList = new List<LevelInfo>();

            public void Add(LevelInfo item)
            {
                LevelList.Add(item);
            }

            public IEnumerator<LevelInfo> GetEnumerator()
            {
                return LevelList.GetEnumerator();
            }

            public int IndexOf(LevelInfo item)
            {
                return LevelList.IndexOf(item);
            }

            public void Insert(int index, LevelInfo item)
            {
                LevelList.Insert(index, item);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return LevelList.GetEnumerator();
            }
        }

        private class LevelErratic : ILevelErratic
        {
            private readonly LevelStorage levelStorage;

            public LevelErratic(LevelStorage levelStorage)
            {
                this.levelStorage = levelStorage;
            }

            private LevelStorage LevelStorage => levelStorage;

            public void MoveTo(string element, LevelInfo level)
            {
                // Only the map changes here; the elements are reordered when EndMove reapplies the
                // order, so several MoveTo calls can share one EndMove.
                this.LevelStorage.LevelElementDictionary[element] = level;
            }

            public void EndMove()
            {
                this.LevelStorage.ApplyLevelToAllElement();
            }
        }
    }
}
