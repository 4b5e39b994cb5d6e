/*
 * Extension methods and attached dependency properties that read and change per-element data. Most
 * of the data lives in an ElementInfoExtension held in the element's Extensions collection;
 * GetInformation creates it on first read, and the id, lock and group accessors all go through it.
 * The grouping methods build or dissolve ElementGroup objects, then raise a routed grouped or
 * ungrouped event on the Slide that is the first element's visual ancestor, and throw if there is
 * no such Slide. After the first visual-tree lookup, an element's Board is cached in an attached
 * property, and a read-only attached flag marks elements as protected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Histories;
using Sytazo.Windows;
using Sytazo.Windows.Annotations;
using Sytazo.Windows.Storage;
using Sytazo.Windows.Trees;

namespace Sytazo.Paint {
    /// <summary>
    /// Provides a set of attached properties to access element's fundamental data.
    /// </summary>
    public static class ElementProperty {
        /// <summary>
        /// Sets the <see cref="Board"/> instance that the element is related to.
        /// </summary>
        private static void SetBoard([NotNull] this IElement element, [CanBeNull] Board value) {
            ((DependencyObject) element).SetValue(BoardProperty, value);
        }

        /// <summary>
        /// Gets the <see cref="Board"/> instance that the element is related to.
        /// </summary>
        [CanBeNull]
        private static Board GetBoard([NotNull] this IElement element) {
            // The cached attached value is used first. Only when it is null does the method walk
            // up the visual tree, and a Board found there is cached so later calls skip the
            // search. If no Board is found, a dialog is shown and null is returned.
            Board board = (Board) ((DependencyObject) element).GetValue(BoardProperty);
            if(board == null) {
                board = ((DependencyObject) element).FindVisualAncestor<Board>();
                if(board == null) {
                    DialogService.Current.Show("element 不在任何 Board 上。");
                }else {
                    SetBoard(element, board);
                }
            }
            return board;
        }

        /// <summary>
        /// The Board is resolved from the first element only. An empty sequence throws
        /// InvalidOperationException rather than returning null.
        /// </summary>
        [CanBeNull]
        private static Board GetBoard(this IEnumerable<IElement> elements) {
            IElement element = elements.FirstOrDefault();
            if(element == null) throw new InvalidOperationException("Elements should not be empty.");
            return element.GetBoard();
        }

        /// <summary>
        /// Gets the state of the board that the element is related to.
        /// </summary>
        public static BoardState GetBoardState([NotNull] this IElement element) {
            // The element must sit on a Board, because the returned Board is dereferenced here
            // without a null check.
            return element.GetBoard().State;
        }

        /// <summary>
        /// Gets the state of the board that the elements are related to.
        /// </summary>
        public static BoardState GetBoardState(this IEnumerable<IElement> elements) {
            return elements.GetBoard().State;
        }

        /// <summary>
        /// Gets the <see cref="Slide"/> instance that the specified element belongs to . 
        /// </summary>
        [CanBeNull]
        public static Slide GetSlide([NotNull] this IElement element) {
            // Unlike GetBoard, this searches the visual tree on every call and caches nothing. It
            // returns null when the element has no Slide ancestor.
            if(element == null) throw new ArgumentNullException("element");
            return ((UIElement) element).FindVisualAncestor<Slide>();
        }

        /// <summary>
        /// Gets the <see cref="ElementInfoExtension"/> that contains information about the element.
        /// </summary>
        public static ElementInfoExtension GetInformation([NotNull] this IElement element) {
            // An ElementInfoExtension is created and attached on first access, so the result is
            // never null.
            ElementInfoExtension info = element.Extensions.OfType<ElementInfoExtension>().FirstOrDefault();
            if(info == null) {
                info = ElementInfoExtension.CreateNew();
                SetInformation(element, info);
            }
            return info;
        }

        internal static void SetInformation([NotNull] this IElement element, [NotNull] ElementInfoExtension value) {
            if(value == null) throw new ArgumentNullException("value");

            // Any existing info extension found first is removed before the new one is added, so
            // GetInformation then finds the new value when at most one was present.
            ElementInfoExtension oldInfo = element.Extensions.OfType<ElementInfoExtension>().FirstOrDefault();
            if(oldInfo != null) {
                element.Extensions.Remove(oldInfo);
            }
            element.Extensions.Add(value);
        }

        /// <summary>
        /// Copy the extension from element specified.
        /// </summary>
        public static void CopyExtensions(this IElement element, int seed) {
            if(element == null) throw new ArgumentException();


            // ToArray takes a snapshot of the matching extensions before the callbacks run, so an
            // OnCloned that changes Extensions does not disturb the loop. Each cloneable extension
            // receives the same seed.
            foreach(IExtensionCloneable extension in element.Extensions.OfType<IExtensionCloneable>().ToArray()) {
                extension.OnCloned(seed);
            }
        }

        /// <summary>
        /// Gets the unique id of the specified element.
        /// </summary>
        public static string GetId(this IElement element) {
            // Reading the id creates the info extension if it is missing.
            return element.GetInformation().Id;
        }

        /// <summary>
        /// Gets the collection with the id's of specified elements.
        /// </summary>
        public static IEnumerable<string> GetIds(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            // The ids are read lazily, only when the result is enumerated, and reading them may
            // create missing info extensions at that time.
            return elements.Select(x => x.GetId());
        }

        /// <summary>
        /// Sets a new generated id.
        /// </summary>
        public static void SetNewId(this IElement element) {
            if(element == null) throw new ArgumentNullException();

            // The current id is overwritten with the next generated one.
            element.GetInformation().Id = ElementInfoExtension.NextId();
        }

        /// <summary>
        /// 此方法仅在SeewoSense中临时使用，禁止在别处使用。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="id"></param>
        [Obsolete("此方法仅在SeewoSense中临时使用，禁止在别处使用。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetId(this IElement element, string id) {
            if(element == null) throw new ArgumentNullException();

            element.GetInformation().Id = id;
        }

        /// <summary>
        /// 此方法仅在SeewoSense中临时使用，禁止在别处使用。
        /// </summary>
        [Obsolete("此方法仅在SeewoSense中临时使用，禁止在别处使用。")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SetId(this Slide slide, string id) {
            if(slide == null) throw new ArgumentNullException();

            slide.Id = id;
        }

        /// <summary>
        /// 获取元素是否锁定。
        /// </summary>
        public static bool GetIsLocked(this IElement element) {
            if(element == null) throw new ArgumentNullException();

            return element.GetInformation().IsLocked;
        }

        /// <summary>
        /// 设置元素的锁定状态。
        /// </summary>
        public static void SetIsLocked(this IElement element, bool value) {
            if(element == null) throw new ArgumentNullException();

            element.GetInformation().IsLocked = value;
        }

        /// <summary>
        /// 获取混合元素的锁定状态。
        /// </summary>
        public static bool GetIsLocked(SaveInfo saveInfo) {
            // Finds the first saved package whose data type name contains the ElementInfoExtension
            // type name and reads its IsLocked value. A missing package or value reads as
            // unlocked.
            SaveInfo info = saveInfo.PackageCollection.FirstOrDefault(x => x.DataTypeName.Contains(typeof(ElementInfoExtension).Name));
            var isLocked = false;
            if(info != null) {
                isLocked = info.GetBoolean("IsLocked", false);
            }
            return isLocked;
        }

        /// <summary>
        /// 判断混合元素的锁定状态。
        /// </summary>
        public static bool IsLockingStateSame(SaveInfo saveInfo1, SaveInfo saveInfo2) {
            // Two saved elements that both lack an info package count as unlocked, so they compare
            // as the same.
            bool isLocked1 = GetIsLocked(saveInfo1);
            bool isLocked2 = GetIsLocked(saveInfo2);
            return isLocked1 == isLocked2;
        }

        private static IEnumerable<ElementGroup> GetGroups(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            // Distinct runs before the null filter, so all ungrouped elements collapse into one
            // null entry, which is then dropped. Each group appears once.
            return elements.Select(x => x.GetInformation().Group).Distinct().Where(x => x != null);
        }

        /// <summary>
        /// 判断元素是否在同一个组中。
        /// </summary>
        public static bool AreInTheSameGroup(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            // The input is materialized once because it is walked twice below. Any element without
            // a group makes the result false; otherwise the distinct groups are passed to IsOne.
            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            // Check group membership
            if(cachedElements.Any(x => x.GetInformation().Group == null)) return false;
            // Check group status
            return cachedElements.GetGroups().IsOne();
        }

        /// <summary>
        /// 获取元素所在组的元素。
        /// </summary>
        public static IEnumerable<IElement> GetElementsInTheSameGroup([NotNull] this IElement element) {
            if(element == null) throw new ArgumentNullException();

            ElementGroup group = element.GetInformation().Group;

            // A grouped element yields its group's Children collection; an ungrouped element
            // yields only itself.
            if(group != null) return group.Children;
            return new[] { element };
        }

        /// <summary>
        /// 获取元素集合中的所有元素，包含元素所在组的元素。
        /// </summary>
        public static IEnumerable<IElement> GetElementsInTheSameGroup([NotNull] this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            var collection = new List<IElement>();
            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            // Empty input gives an empty result, and so does input whose first element is not
            // under a Slide. Group members are kept only if the slide contains them, ungrouped
            // input elements are added directly, and Distinct removes overlaps. Example: A and B
            // are grouped and C is not; passing A and C gives A, B, C when B is on the slide.
            if(cachedElements.Any()) {
                Slide slide = cachedElements.FindElementsSlide();
                if(slide != null) {
                    collection.AddRange(cachedElements.GetGroups().SelectMany(x => x.Children).Where(slide.Contains));
                    collection.AddRange(cachedElements.Where(x => x.GetInformation().Group == null));
                }
            }

            return collection.Distinct();
        }

        /// <summary>
        /// 对元素集合进行分组。
        /// </summary>
        /// <param name="elements">元素集合</param>
        public static void Group(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            // Nothing happens when the elements already share one group. Otherwise every element
            // is added to a new ElementGroup between StartOperation and EndOperation, and the
            // grouped event is raised before EndOperation.
            if(!cachedElements.AreInTheSameGroup()) {
                cachedElements.StartOperation();
                var group = new ElementGroup();
                foreach(IElement element in cachedElements) {
                    group.Add(element);
                }
                RaiseGroupedEvent(group, cachedElements);
                cachedElements.EndOperation();
            }
        }

        /// <summary>
        /// 取消元素和组内其他元素的关联关系。
        /// </summary>
        public static void Ungroup(this IElement element) {
            if(element == null) throw new ArgumentNullException();

            // ToArray takes a snapshot of the members before any of them is removed from its
            // group.
            foreach(IElement groupElement in element.GetElementsInTheSameGroup().ToArray()) {
                groupElement.GetInformation().RemoveFromGroup();
            }

            // The event carries only the element passed in, with no group, even though its former
            // group mates were ungrouped as well.
            RaiseUngroupedEvent(null, new[] { element });
        }

        /// <summary>
        /// 取消元素集合中元素的组关系。
        /// </summary>
        public static void Ungroup(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            // The input is expanded to every member of the groups involved. If that is empty, for
            // example because the first element is not on a slide, nothing happens and no event is
            // raised. The event reports the original input, not the expanded set.
            IEnumerable<IElement> array = cachedElements.GetElementsInTheSameGroup().ToArray();
            if(array.Any()) {
                array.StartOperation();
                foreach(IElement element in array) {
                    element.GetInformation().RemoveFromGroup();
                }
                RaiseUngroupedEvent(null, cachedElements);
                array.EndOperation();
            }
        }

        internal static void RebuildGroups(this IEnumerable<IElement> elements) {
            if(elements == null) throw new ArgumentNullException();

            // An array input is reused as it is; any other sequence is copied once.
            IElement[] tempArray = elements as IElement[];
            if(!(elements is IElement[])) tempArray = elements.ToArray();

            var dictionary = new Dictionary<string, ElementGroup>();
            // Elements are gathered by their stored GroupKey. Elements with the same non-empty key
            // share one ElementGroup, and each element with no key gets a new group of its own.
            // Example: keys a, a and empty give one group of two and one group of one.
            foreach(IElement element in tempArray) {
                string key = element.GetInformation().GroupKey;
                if(!string.IsNullOrEmpty(key) && dictionary.ContainsKey(key)) {
                    dictionary[key].Add(element);
                }else {
                    ElementGroup group = string.IsNullOrEmpty(key) ? new ElementGroup() : new ElementGroup(key);
                    group.Add(element);
                    dictionary.Add(group.Key, group);
                }
            }

            // For each rebuilt group, if OneOrDefault returns an element, that element's group
            // data is cleared.
            foreach(KeyValuePair<string, ElementGroup> pair in dictionary) {
                IElement element = pair.Value.Children.OneOrDefault();
                if(element != null) {
                    element.GetInformation().ClearGroupData();
                }
            }
        }


        public static void MoveGroupData(this IElement source, IEnumerable<IElement> targets) {
            // The source's group data is copied into each target's info extension through
            // CopyGroupFrom.
            targets.ToList().ForEach(x => {
                x.GetInformation().CopyGroupFrom(source);
            });
        }

        public static string GetGroupData(this IElement source) {
            return source.GetInformation().GetGroupData(source);
        }

        /// <summary>
        /// Uses the same package lookup as the SaveInfo overload of GetIsLocked. A missing package
        /// or value gives an empty string.
        /// </summary>
        public static string GetGroupData(SaveInfo saveInfo) {
            SaveInfo info = saveInfo.PackageCollection.FirstOrDefault(x => x.DataTypeName.Contains(typeof(ElementInfoExtension).Name));
            var groupData = string.Empty;
            if(info != null) {
                groupData = info.GetString("GroupData", string.Empty);
            }
            return groupData;
        }

        public static bool IsSameGroup(this IEnumerable<IElement> elements) {
            var list = elements.Select(x => x.GetInformation().GetGroupData(x)).ToArray();
            // Each element's group data is normalized before comparing. Missing data becomes the
            // element's index, so two elements without data never match each other. Otherwise
            // everything before the last '*' is dropped and the '*' is kept, so only the suffix
            // decides. Example: 'x*g1' and 'y*g1' both become '*g1' and match; empty data at
            // indexes 0 and 1 become '0' and '1' and differ.
            for(var i = 0; i < list.Length; i++) {
                if(string.IsNullOrEmpty(list[i])) {
                    // to keep the original structure , put the iterator variable into the list if the group data does not exist .
                    list[i] = i.ToString(CultureInfo.InvariantCulture);
                }
                int endIndexOfPrefix = list[i].LastIndexOf('*');
                if(endIndexOfPrefix < 0 || endIndexOfPrefix >= list[i].Length) {
                    continue;
                }
                list[i] = list[i].Substring(endIndexOfPrefix);
            }
            return list.Distinct().IsOne();
        }

        public static bool IsGroupDataSame(SaveInfo saveInfo1, SaveInfo saveInfo2) {
            // Compares the raw stored strings, without the '*' normalization that IsSameGroup
            // applies.
            string groupData1 = GetGroupData(saveInfo1);
            string groupData2 = GetGroupData(saveInfo2);
            return groupData1 == groupData2;
        }

        public static void ClearGroupData(this IElement source) {
            source.GetInformation().ClearGroupData();
            // Rebuilding with this element alone places it in a group of its own, which
            // RebuildGroups then processes as a one-member group.
            new[] { source }.RebuildGroups();
        }

        public static void RebuildGroupData(this IEnumerable<IElement> elements) {
            // The input is expanded to whole groups first, so the rebuild sees every member and
            // not only those passed in.
            elements.GetElementsInTheSameGroup().RebuildGroups();
        }

        private static void RaiseGroupedEvent(ElementGroup group, IEnumerable<IElement> elements) {
            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            // The event is raised on the slide of the first element. If that element is not under
            // a Slide, InvalidOperationException is thrown.
            Slide slide = cachedElements.FindElementsSlide();
            if(slide != null) {
                slide.RaiseEvent(new ElementsGroupRoutedEventArgs(Slide.ElementsGroupedEvent, slide, group, cachedElements));
            }else {
                throw new InvalidOperationException("Elements should be in slide.");
            }
        }

        private static void RaiseUngroupedEvent(ElementGroup group, IEnumerable<IElement> elements) {
            IEnumerable<IElement> cachedElements = elements as IElement[] ?? elements.ToArray();
            Slide slide = cachedElements.FindElementsSlide();
            if(slide != null) {
                slide.RaiseEvent(new ElementsGroupRoutedEventArgs(Slide.ElementsUngroupedEvent, slide, group, cachedElements));
            }else {
                throw new InvalidOperationException("Elements should be in slide.");
            }
        }

        [CanBeNull]
        private static Slide FindElementsSlide(this IEnumerable<IElement> elements) {
            // First throws on an empty sequence, and only the first element's ancestor is looked
            // up.
            return ((Visual) elements.First()).FindVisualAncestor<Slide>();
        }

        internal static bool GetIsProtected(IElement element) {
            // The flag is stored through a read-only key, so only this class can write it, through
            // Protect and Deprotect.
            return (bool) ((DependencyObject) element).GetValue(IsProtectedProperty);
        }

        private static void SetIsProtected(IElement element, bool value) {
            ((DependencyObject) element).SetValue(IsProtectedPropertyKey, value);
        }

        /// <summary>
        /// Prevent a element's MouseDown event to be handled by any <see cref="Board"/> element.
        /// </summary>
        public static void Protect(this IElement element) {
            SetIsProtected(element, true);
        }

        /// <summary>
        /// Cancel the protection of a element instance.
        /// </summary>
        public static void Deprotect(this IElement element) {
            SetIsProtected(element, false);
        }

        /// <summary>
        /// Caches the Board found by GetBoard. The null default means the Board has not been
        /// resolved yet.
        /// </summary>
        public static readonly DependencyProperty BoardProperty = DependencyProperty.RegisterAttached(
            "Board",
            typeof(Board),
            typeof(ElementProperty),
            new PropertyMetadata(null));

        private static readonly DependencyPropertyKey IsProtectedPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsProtected",
            typeof(bool),
            typeof(ElementProperty),
            new PropertyMetadata(false));

        private static readonly DependencyProperty IsProtectedProperty = IsProtectedPropertyKey.DependencyProperty;
    }
}
