/*
 * Keeps one settings object per settings type for a single Board, creating each on first request
 * and giving it that Board. ConfigFrom copies values into the stored object rather than swapping
 * it, so code already holding that object sees the new values. UpdateBoardSettings merges every
 * type from another provider in the same way. The static Current points at the first provider ever
 * constructed.
 */
using System;
using System.Collections.Generic;
using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework.Settings
{
    public sealed class BoardSettingsProvider
    {
        private static BoardSettingsProvider _current;

        internal BoardSettingsProvider()
        {
            // Only the first constructed provider becomes Current; later ones leave it unchanged.
            Current = Current ?? this;
        }

        [Obsolete("尽量从 Board 获取值，这个属性不保证获取到的值是属于哪个Board的设置")]
        public static BoardSettingsProvider Current
        {
            get => _current;
            private set => _current = value;
        }

        public Board Board { get; set; }

        private Dictionary<Type, BoardSettings> SettingDictionary { get; } = new();

        [Obsolete("请使用 Board.GetSettings<ThresholdBoardSettings>(); 代替")]
        public ThresholdBoardSettings ThresholdBoardSettings => GetSettings<ThresholdBoardSettings>();

        internal T GetSettings<T>()
            where T : BoardSettings, new()
        {
            var type = typeof(T);
            if (SettingDictionary.ContainsKey(type))
                return (T) SettingDictionary[type];

            // Board is copied from the provider when the instance is created, so an instance
            // created before Board was assigned keeps the earlier value.
            var setting = new T() { Board = Board };
            SettingDictionary[type] = setting;
            return setting;
        }

        private T GetSettings<T>(Type type) where T : BoardSettings
        {
            if (SettingDictionary.ContainsKey(type))
                return (T) SettingDictionary[type];

            // The constructor check runs only in debug; otherwise a type without a parameterless
            // constructor fails inside Activator.CreateInstance.
            if (DebuggingProperties.IsDebug && type.GetConstructor(Type.EmptyTypes) == null)
                throw new ArgumentException("提供的 BoardSettings 必须有空参数构造函数");

            var setting = (T) Activator.CreateInstance(type);
            setting.Board = Board;
            SettingDictionary[type] = setting;
            return setting;
        }

        public void ConfigFrom<T>([NotNull] T setting) where T : BoardSettings, new()
        {
            if (setting == null)
                throw new ArgumentNullException("设置为空，请检查设置");

            var settings = GetSettings<T>();
            // The stored instance is filled from setting, not replaced, so the dictionary keeps
            // the same object.
            Clone.CloneObjectWithIL(setting, settings);
            settings.Board = Board;
        }

        private void ConfigFrom<T>([NotNull] T setting, Type settingType) where T : BoardSettings
        {
            // The key is the explicit runtime type because T is inferred as BoardSettings when
            // called from UpdateBoardSettings.
            var settings = GetSettings<T>(settingType);
            Clone.CloneObjectWithIL(setting, settings);
            // 特殊情况，需要把board强制赋值，否则就会为 null
            settings.Board = Board;
        }

        /// <summary>
        /// Merges another provider's settings into this one: existing types are copied in place,
        /// missing types are added as shallow clones with this provider's Board and no subscribers.
        /// </summary>
        public void UpdateBoardSettings(BoardSettingsProvider boardSettings)
        {
            // 设置当前的Settings字典
            foreach (var pair in boardSettings.SettingDictionary)
            {
                var settingType = pair.Key;
                if (SettingDictionary.ContainsKey(settingType))
                    // 如果存在该设置则拷贝设置
                    ConfigFrom(pair.Value, settingType);
                else
                {
                    // 否则将Setting加入
                    var setting = pair.Value.MemberwiseClone();
                    setting.Board = Board;
                    SettingDictionary.Add(settingType, setting);
                }
            }
        }
    }
}
