/*
 * Holds dialog providers two ways: a static Current provider that falls back to the shared Default
 * when unset, and a lazily created Custom instance mapping string keys to providers. The indexer's
 * setter removes then registers, using the Register and Unregister methods.
 */
namespace Sytazo.Windows.Notifications;

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
public sealed class DialogService
{
    #region Fields
    /// <summary>
    /// 默认提供程序
    /// </summary>
    public static readonly IDialogProvider Default = new DialogProvider();
    /// <summary>
    /// 弹窗提供程序
    /// </summary>
    private static IDialogProvider _currentProvider;
    /// <summary>
    /// 弹窗提供程序字典
    /// </summary>
    private readonly Dictionary<string, IDialogProvider> _providerDictionary = new Dictionary<string, IDialogProvider>();
    /// <summary>
    /// 自定义弹窗服务
    /// </summary>
    private static DialogService _customService;
    #endregion

    #region Property
    /// <summary>
    /// 当前使用的提供程序
    /// </summary>
    public static IDialogProvider Current
    {
        // Setting Current to null restores the Default fallback.
        get { return _currentProvider ?? Default; }
        set { _currentProvider = value; }
    }

    public static DialogService Custom
    {
        // The first read creates the instance, and later reads return that same one.
        get { return _customService ?? (_customService = new DialogService()); }
    }
    #endregion

    /// <summary>
    /// 获取指定弹窗键的弹窗提供程序对象。
    /// </summary>
    /// <param name="key">弹窗键。</param>
    /// <returns>弹窗提供程序对象。</returns>
    public IDialogProvider this[string key]
    {
        // A missing key throws KeyNotFoundException instead of returning null.
        get { return _providerDictionary[key]; }
        set
        {
            // Removing first lets assignment replace an existing key, since Add would throw on a
            // duplicate.
            if (_providerDictionary.ContainsKey(key))
            {
                UnregisterDialogProvider(key);
            }

            // Assigning null only removes the key.
            if (value != null)
            {
                RegisterDialogProvider(key, value);
            }
        }
    }
    /// <summary>
    /// 注册指定键的对话框。
    /// </summary>
    /// <param name="key">键值。</param>
    /// <param name="provider">对话框提供程序。</param>
    public void RegisterDialogProvider(string key, IDialogProvider provider)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key));
        }
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        // Add throws ArgumentException if the key is already registered.
        _providerDictionary.Add(key, provider);
    }
    /// <summary>
    /// 按指定的弹窗键注销弹窗提供程序对象。
    /// </summary>
    /// <param name="key">弹窗键。</param>
    public void UnregisterDialogProvider(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(nameof(key));
        }

        // Removing an absent key does nothing.
        _providerDictionary.Remove(key);
    }
}
