/*
 * Attaches settings objects to a Board through an attached dependency property, one property per
 * settings type. Each subclass registers its property with RegisterDependencyProperty, and the
 * Settings extension methods set or read it by type. When a value is set, the property-changed
 * callback detaches the old object and binds the new one to the board. OnEnabled and OnDisabled
 * then follow both the board's Loaded and Unloaded events and the IsEnabled flag, so a subclass is
 * enabled only while the flag is on and the board is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint
{
    /// <summary>
    /// <see cref="Board"/> 附加设置基类
    /// </summary>
    public abstract class BoardAttachedSettings
    {
        protected BoardAttachedSettings()
        {
            //void
        }

        protected Board Board { get; private set; }

        /// <summary>
        /// Attached means bound to a board that is currently loaded. Before loading, IsEnabled
        /// changes are only stored, and they take effect when Board_OnLoaded runs.
        /// </summary>
        protected bool IsAttached
        {
            get { return this.Board != null && this.Board.IsLoaded; }
        }

        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                var oldValue = _isEnabled;
                _isEnabled = value;

                // Callbacks fire only on a real transition, so setting the same value twice does
                // nothing.
                if (IsAttached)
                {
                    // 禁用
                    if (oldValue && !value)
                    {
                        OnDisabled();
                    }

                    // 启用
                    if (!oldValue && value)
                    {
                        OnEnabled();
                    }
                }
            }
        }

        protected virtual void OnEnabled()
        {
            //void
        }

        protected virtual void OnDisabled()
        {
            //void
        }

        protected static void OnBoardAttachedSettingsPropertyChanged(DependencyObject obj,
                                                                     DependencyPropertyChangedEventArgs e)
        {
            var board = (Board)obj;
            var oldSettings = (BoardAttachedSettings)e.OldValue;
            var newSettings = (BoardAttachedSettings)e.NewValue;

            // 移除老的
            if (oldSettings != null)
            {
                if (oldSettings.IsEnabled && board.IsLoaded)
                {
                    oldSettings.OnDisabled();
                }

                board.Loaded -= oldSettings.Board_OnLoaded;
                board.Unloaded -= oldSettings.Board_OnUnloaded;
                oldSettings.Board = null;
            }

            // 设置新的
            if (newSettings != null)
            {
                // Board is assigned before OnEnabled so the subclass can use it and IsAttached is
                // already true inside the callback.
                newSettings.Board = board;
                if (newSettings.IsEnabled && board.IsLoaded)
                {
                    newSettings.OnEnabled();
                }

                // One of Loaded or Unloaded is kept subscribed: Loaded while waiting for the board
                // to load, Unloaded once it is live. The two handlers below swap the subscription
                // on each transition.
                if (!board.IsLoaded)
                {
                    board.Loaded += newSettings.Board_OnLoaded;
                    return;
                }

                board.Unloaded += newSettings.Board_OnUnloaded;
            }
        }

        private void Board_OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Board board = (Board)sender;

            board.Unloaded -= Board_OnUnloaded;
            board.Loaded += Board_OnLoaded;

            if (IsEnabled)
            {
                OnDisabled();
            }
        }

        private void Board_OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Board board = (Board)sender;

            board.Loaded -= Board_OnLoaded;
            board.Unloaded += Board_OnUnloaded;

            if (IsEnabled)
            {
                OnEnabled();
            }
        }

        protected static DependencyProperty RegisterDependencyProperty<T>() where T : BoardAttachedSettings
        {
            var type = typeof(T);
            // The property is named after the settings type, uses that type as both its property
            // type and owner, and defaults to null.
            var dp = DependencyProperty.RegisterAttached(
                type.Name,
                type,
                type,
                new PropertyMetadata(null, OnBoardAttachedSettingsPropertyChanged));
            // Indexer assignment, so registering the same type again replaces the earlier entry.
            RegisterdProperties[type] = dp;
            return dp;
        }

        #region Const

        internal static readonly Dictionary<Type, DependencyProperty> RegisterdProperties =
            new Dictionary<Type, DependencyProperty>();

        #endregion
    }

    /// <summary>
    /// <see cref="Board"/> 附加设置扩展类
    /// </summary>
    public static class BoardAttachedSettingsUtil
    {
        public static void Settings<T>(this Board board, T settings) where T : BoardAttachedSettings
        {
            // Throws KeyNotFoundException if the type's property was never registered, whereas the
            // getter below returns null in that case.
            var key = BoardAttachedSettings.RegisterdProperties[typeof(T)];
            board.SetValue(key, settings);
        }
        /// <summary>
        /// 获取 <see cref="Board"/> 对象的附加设置对象，当不存在时返回 <see langword="null"/>
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="board">对象</param>
        /// <returns>设置</returns>
        [CanBeNull]
        public static T Settings<T>(this Board board) where T : BoardAttachedSettings
        {
            if (BoardAttachedSettings.RegisterdProperties.TryGetValue(typeof(T), out var key))
            {
                return (T)board.GetValue(key);
            }
            else
            {
                return null;
            }
        }
    }
}
