/*
 * Holds per-element metadata, namely an identifier, a locked flag and a group chain, and saves it
 * to and restores it from SaveInfo under the keys ID, IsLocked and GroupData. The group chain is a
 * string of segments, each starting with '*': AddToGroup appends a segment, RemoveFromGroup drops
 * the last one, and GroupKey reads the last one. Changing IsLocked raises ElementLocked or
 * ElementUnlocked on the Slide that visually contains the attached element. When only the string
 * is known, the Group getter rebuilds the groups on that Slide. Both start from the element stored
 * by Attached.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;
using System.Windows;
using Sytazo.Windows.Storage;
using Sytazo.Windows.Trees;

namespace Sytazo.Paint
{
    /// <summary>
    /// 为元素添加附带的信息，包括 ID、是否锁定等。
    /// </summary>
    [SavableTypeExport("Info", "ElementInfoExtension")]
    public class ElementInfoExtension : IExtension<IElement>, ISavable, IExtensionCloneable
    {
        #region 实现 IExtension

        /// 将附带的信息扩展关联到拥有它的场景元素上。
        public void Attached(IElement owner)
        {
            // Kept for IsLocked and Group, which start their Slide lookup from this element;
            // Detached leaves it set.
            AttachedElement = owner;
        }

        /// 将附带的信息扩展与关联的场景元素断开链接。
        public void Detached(IElement owner)
        {
        }

        #endregion

        #region 实现 ISavable

        private const string IdSaveKey = "ID";

        private const string IsLockedSaveKey = "IsLocked";

        private const string GroupSaveKey = "GroupData";

        /// <summary>
        /// Starts each segment of _groupData. After AddToGroup with keys g1 then g2 the string is
        /// "*g1*g2", GroupKey returns "g2", and RemoveFromGroup shortens it back to "*g1".
        /// </summary>
        private const char GroupSeparator = '*';

        /// 锁定状态变更时触发的样式化路由事件。
        public static readonly RoutedEvent ElementLockedEvent = EventManager.RegisterRoutedEvent("ElementLocked", RoutingStrategy.Bubble, typeof(EventHandler<ElementLockEventArgs>), typeof(ElementInfoExtension));

        /// 解除锁定状态变更时触发的样式化路由事件。
        public static readonly RoutedEvent ElementUnlockedEvent = EventManager.RegisterRoutedEvent("ElementUnlocked", RoutingStrategy.Bubble, typeof(EventHandler<ElementLockEventArgs>), typeof(ElementInfoExtension));

        #endregion

        /// 用于获取正常状态的元素附带信息。
        internal static ElementInfoExtension CreateNew()
        {
            // Gives a fresh identifier, an unlocked state and an empty chain. The public
            // parameterless constructor instead leaves _id null until the Id getter fills it.
            return new ElementInfoExtension
            {
                _id = NextId(),
                _isLocked = false,
                _groupData = string.Empty,
            };
        }

        #region 实现 ISavable

        /// 返回保存元素附带信息扩展的信息。
        public SaveInfo GetObjectData()
        {
            SaveInfo saveInfo = SaveInfoFactory.New(this);
            saveInfo.SetString(IdSaveKey, _id);
            saveInfo.SetBoolean(IsLockedSaveKey, _isLocked);
            saveInfo.SetString(GroupSaveKey, _groupData);
            return saveInfo;
        }

        /// 根据指定的保存信息，获取附带信息扩展。
        public void SetObjectData(SaveInfo info)
        {
            // Values are taken as stored, and the locked flag defaults to false when absent. The
            // cached _group is not touched here, so Group keeps returning any group resolved
            // earlier.
            _id = info.GetItem(IdSaveKey);
            _isLocked = info.GetBoolean(IsLockedSaveKey, false);
            _groupData = info.GetItem(GroupSaveKey);
        }

        #endregion

        internal static string NextId()
        {
            // Format "N" gives 32 hexadecimal digits with no hyphens, so an identifier never
            // contains the '*' separator.
            return Guid.NewGuid().ToString("N");
        }

        /// 克隆后生成新的 ID，并用种子区分分组数据。
        public void OnCloned(int seed)
        {
            _id = NextId();

            // Every separator gets the seed appended, so "*g1*g2" with seed 7 becomes "*7g1*7g2".
            // The copy's keys then differ from the source's, and its GroupKey returns "7g2".
            string separatorAndUnderline = new string(GroupSeparator, 1);
            if (_groupData != null)
                _groupData = _groupData.Replace(separatorAndUnderline,
                    separatorAndUnderline + seed.ToString(CultureInfo.InvariantCulture));
        }

        /// 从指定的保存信息中读取元素是否处于锁定状态。
        public static bool GetIsLocked(SaveInfo saveInfo)
        {
            // Reads the flag straight from saved data without creating an extension, with the same
            // false default as SetObjectData.
            return saveInfo.GetBoolean(IsLockedSaveKey, false);
        }

        #region Internal

        /// 将当前元素添加到指定分组中。
        internal void AddToGroup(ElementGroup group)
        {
            // Appends rather than replaces, so the previous key stays in the chain for
            // RemoveFromGroup to restore.
            _groupData += GroupSeparator + group.Key;
            _group = group;
        }

        /// 设置当前元素所属的分组，可能需要用于整理数据。
        internal void SetGroup(ElementGroup group)
        {
            // Updates only the cached reference and leaves the saved chain unchanged.
            _group = group;
        }

        /// 将当前的元素从分组中移除。
        internal void RemoveFromGroup()
        {
            // Cutting at the last separator drops only the most recently added segment. A chain
            // with no separator is kept as it is, but _group is still cleared.
            var index = _groupData.LastIndexOf(GroupSeparator);
            if (index >= 0)
                _groupData = _groupData.Substring(0, index);

            _group = null;
        }

        /// 从指定的元素的附带信息中，拷贝当前的分组信息。
        internal void CopyGroupFrom(IElement element)
        {
            var info = element.GetInformation();
            // Only the string is copied, not the resolved group, and this instance's cached _group
            // is left as it was.
            _groupData = info._groupData;
        }

        /// 获取分组信息。
        public string GetGroupData(IElement element)
        {
            // Reads the chain of the given element, not of this instance.
            return element.GetInformation()._groupData;
        }

        /// 锁定状态发生变化时涉及的元素。
        internal IElement AttachedElement { get; private set; }

        /// 这个元素的 ID。
        internal string Id
        {
            // Generates an identifier on first read when none was set, for example after the XAML
            // constructor.
            get { return _id ?? (_id = NextId()); }
            set { _id = value; }
        }

        /// 表示这个元素是否处于锁定状态。
        internal bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                // Nothing is raised when the value does not change.
                if (_isLocked != value)
                {
                    _isLocked = value;
                    var slide = ((UIElement)AttachedElement).FindVisualAncestor<Slide>();
                    if (slide == null)
                        throw new InvalidOperationException("请求锁定的元素不在任何 Slide 中。");
                    // The event is raised on the Slide with the Slide as its source, so it bubbles
                    // upward from the Slide rather than from the element.
                    slide.RaiseEvent(new ElementLockRoutedEventArgs(value ? ElementLockedEvent : ElementUnlockedEvent,
                        slide, AttachedElement));
                }
            }
        }

        /// 元素所属的分组。
        internal ElementGroup Group
        {
            get
            {
                // Rebuilding runs only when a chain exists but no group has been resolved yet. The
                // getter returns whatever _group holds afterwards, which can still be null.
                if (_group == null && !string.IsNullOrEmpty(_groupData))
                {
                    var slide = ((UIElement)AttachedElement).FindVisualAncestor<Slide>();
                    if (slide == null)
                        throw new InvalidOperationException("请求分组的元素不在任何 Slide 中。");
                    ElementProperty.RebuildGroups(slide.Elements);
                }
                return _group;
            }
        }

        /// 返回分组的键值。
        internal string GroupKey
        {
            get
            {
                string groupKey = null;
                // An empty or null chain, or one without a separator, gives a null key.
                if (!string.IsNullOrEmpty(_groupData))
                {
                    var index = _groupData.LastIndexOf(GroupSeparator);
                    if (index >= 0)
                        groupKey = _groupData.Substring(index + 1);
                }

                return groupKey;
            }
        }

        #endregion

        #region Private

        private string _id;
        private bool _isLocked;
        /// <summary>
        /// Starts empty so that AddToGroup can append to it.
        /// </summary>
        private string _groupData = string.Empty;
        private ElementGroup _group;

        /// 清除分组相关数据。
        internal void ClearGroupData()
        {
            // Clears only the string; the cached _group stays set.
            _groupData = string.Empty;
        }

        #endregion

        #region 构造函数

        /// 返回包含元素附带信息的新实例， 仅限 XAML 使用。使用 ElementInfoExtension.CreateNew 进行实际创建。
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ElementInfoExtension()
        {
        }

        #endregion
    }
}
