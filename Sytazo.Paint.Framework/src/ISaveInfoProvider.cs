using System;
using System.ComponentModel;
using System.Reflection;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using JetBrains.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 表示保存信息与值之间的提供器。
    /// </summary>
    /// <remarks>
    /// 它提供的功能足以被外界看成它拥有魔法一样。
    /// </remarks>
    public interface ISaveInfoProvider
    {
        /// <summary>
        /// 加载指定的程序集，收集类型定义。
        /// 凡是无效类型，加载可能会失败。
        /// </summary>
        /// <param name="assembly"></param>
        void Load(Assembly assembly);

        /// <summary>
        /// Registers how to build an object from a TSaveInfo. This overload applies to every
        /// instance of that type.
        /// </summary>
        void RegisterCreateRule<TSaveInfo>([NotNull] Func<TSaveInfo, object> createFunc)
            where TSaveInfo : SaveInfo;

        /// <summary>
        /// The predicate limits the rule to the save infos it accepts, and createFunc builds the
        /// object for them.
        /// </summary>
        void RegisterCreateRule<TSaveInfo>(
            [NotNull] Predicate<TSaveInfo> predicate,
            [NotNull] Func<TSaveInfo, object> createFunc
        )
            where TSaveInfo : SaveInfo;

        /// <summary>
        /// 将 SaveInfo 的所有扩展列表设定为指定的列表。
        /// 如果 SaveInfo 为空引用，它将执行空操作。
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="extensions"></param>
        void SetExtensions<T>([NotNull] SaveInfo saveInfo, [NotNull] ExtensionCollection<T> extensions)
            where T : IExtensible<T>;

        /// <summary>
        /// 创建拓展，并将其丢给扩展集合，然后将扩展信息设定为指定的 SaveInfo。
        /// </summary>
        /// <param name="saveInfo"></param>
        /// <param name="extensions"></param>
        /// <typeparam name="T"></typeparam>
        /// <remarks>
        /// 注意，SaveInfo 应该不为空引用；如果是空引用，此方法执行空操作。
        /// </remarks>
        [Obsolete(
            "这个方法做的事情有点多，请使用 ICreateExtensionsSaveInfoProvider 中的 CreateExtensions 方法，"
                + "或者使用完全等价的 CreateExtensionsAndSetSaveInfoAndAddToExtensionCollection 方法"
        )]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void CreateExtensions<T>([NotNull] SaveInfo saveInfo, [NotNull] ExtensionCollection<T> extensions)
            where T : IExtensible<T>;

        /// <summary>
        /// 尝试获取该 value 对应的 SaveInfo（如果找到的话）。
        /// </summary>
        /// <param name="value">需要保存的屏幕上画的东西的实例</param>
        /// <param name="saveInfo">用于给外部赋值</param>
        /// <typeparam name="TTarget"></typeparam>
        /// <typeparam name="TSaveInfo"></typeparam>
        bool TryGetSaveInfo<TTarget, TSaveInfo>([NotNull] TTarget value, out TSaveInfo saveInfo)
            where TTarget : new()
            where TSaveInfo : SaveInfo;

        /// <summary>
        /// 赋值 saveInfo 到 Element
        /// </summary>
        /// <param name="value"></param>
        /// <param name="saveInfo"></param>
        /// <typeparam name="TSaveInfo"></typeparam>
        void SetSaveInfo<TSaveInfo>([NotNull] object value, [NotNull] TSaveInfo saveInfo)
            where TSaveInfo : SaveInfo;

        /// <summary>
        /// The reverse of TryGetSaveInfo: builds a TTarget from saveInfo. TTarget must be a class
        /// with a parameterless constructor, and false means no value was produced.
        /// </summary>
        bool TryCreate<TTarget, TSaveInfo>(TSaveInfo saveInfo, out TTarget value)
            where TTarget : class, new()
            where TSaveInfo : SaveInfo;
    }
}
