namespace Sytazo.Paint
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Media;

	using Sytazo.Windows;
	using Sytazo.Windows.Annotations;
	using Sytazo.Windows.Storage;

	/// <summary>
	/// 对 <see cref="SaveInfo"/> 类的扩展操作, 为其添加自定义扩展方法.
	/// </summary>
	public static class SaveInfoExtensions
	{
		/// <summary>
		/// Stores the path under the resource form of the key, so GetAllResources can later find it
		/// among ordinary data items.
		/// </summary>
		public static void AddResource(this SaveInfo info, string key, string resourcePath)
		{
			info.SetString(DataKeyManager.ToResourceKey(key), resourcePath);
		}

		public static string GetResource(this SaveInfo info, string key)
		{
			return info.GetItem(DataKeyManager.ToResourceKey(key));
		}

		/// <summary>
		/// Gathers resource entries from this level and, recursively, from every nested package.
		/// When a key occurs at several levels, the first entry found is kept, with this level's
		/// own entries coming first.
		/// </summary>
		public static Dictionary<string, string> GetAllResources(this SaveInfo saveInfo)
		{
			var resources = from pair in saveInfo.DataCollection
				where DataKeyManager.IsResourceKey(pair.Key)
				select pair;

			var packageResources = from package in saveInfo.PackageCollection
				from pair in GetAllResources(package)
				select pair;

			// Union drops identical key-value pairs; the same key with two different values
			// keeps only its first value.
			return resources.Union(packageResources)
				.GroupBy(pair => pair.Key)
				.ToDictionary(group => group.Key, group => group.First().Value);
		}

		/// <summary>
		/// 保存扩展.
		/// </summary>
		/// <typeparam name="T">
		/// 保存扩展的所有者类型.
		/// </typeparam>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="extensions">
		/// 需要保存的扩展集合.
		/// </param>
		/// <exception cref="NullReferenceException">
		/// <paramref name="info"/> 为空.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="extensions"/> 为空.
		/// </exception>
		public static void SaveExtensions<T>([NotNull]this SaveInfo info, [NotNull]ExtensionCollection<T> extensions)
			where T : IExtensible<T>
		{
			if (info == null)
			{
				throw new NullReferenceException("info");
			}
			if (extensions == null)
			{
				throw new ArgumentNullException("extensions");
			}

			// The index i counts every extension, including ones skipped below, so generated keys
			// can have gaps (for example 0 and 2 when extension 1 holds no data).
			extensions.Select(ex => ex.GetObjectData()).ForEach((saveInfo, i) =>
			{
				//【保存扩展】优化对无数据扩展的保存操作 
				if (!saveInfo.DataCollection.Any() && !saveInfo.PackageCollection.Any())
				{
					// An extension with no items and no nested packages writes nothing, so on load
					// it is simply absent rather than restored empty.
					return;
				}

				// An explicit key on the extension's own SaveInfo wins; otherwise the position is
				// turned into an extension key so that LoadExtensions can recognise it.
				string packageKey = saveInfo.Key ?? DataKeyManager.ToExtensionKey("" + i);
				info.AddPackage(packageKey, saveInfo);
			});
		}

		/// <summary>
		/// 载入扩展.
		/// </summary>
		/// <typeparam name="T">
		/// 载入扩展的所有者类型.
		/// </typeparam>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="extensions">
		/// 要加载到的扩展集合.
		/// </param>
		/// <exception cref="NullReferenceException">
		/// <paramref name="info"/> 为空.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="extensions"/> 为空.
		/// </exception>
		public static void LoadExtensions<T>([NotNull]this SaveInfo info, [NotNull]ExtensionCollection<T> extensions)
			where T : IExtensible<T>
		{
			if (info == null)
			{
				throw new NullReferenceException("info");
			}
			if (extensions == null)
			{
				throw new ArgumentNullException("extensions");
			}

			// Existing extensions are dropped first, so the collection ends up holding only what
			// was saved, even when nothing was saved.
			extensions.Clear();

			// Only packages whose key passes IsExtensionKey are loaded. The cast throws
			// InvalidCastException if a package restores to a type that is not IExtension<T>.
			info.PackageCollection
				.Where(saveInfo => DataKeyManager.IsExtensionKey(saveInfo.Key))
				.Select(saveInfo => (IExtension<T>)saveInfo.ToObject())
				.ForEach(extensions.Add);
		}

		/// <summary>
		/// 将 <see cref="SaveInfo"/> 对象转换为 <see cref="IElement"/> 对象.
		/// <remarks>
		/// 如果 <see cref="SaveInfo"/> 对象不能转换到 <see cref="IElement"/> 对象, 则返回 <see langword="null"/>.
		/// </remarks>
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <returns>
		/// 返回由 <paramref name="info"/> 序列化来的对象, 转换失败则为空.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="info"/> 为空.
		/// </exception>
		public static IElement ToElement([NotNull]this SaveInfo info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Returns null rather than throwing when the restored object is not an IElement.
			return info.ToObject() as IElement;
		}

		/// <summary>
		/// Because of Conditional("DEBUG"), calls to this method are removed from non-DEBUG builds,
		/// so it throws only in debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		private static void ThrowIfDebug(Exception ex)
		{
			throw ex;
		}

		#region 获取及设置数据
		/// <summary>
		/// 尝试得到指定键的数据项.
		/// <remarks>
		/// 如果指定的键不存在, 则返回 <see langword="null"/>.
		/// </remarks>
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 数据项的键.
		/// </param>
		/// <returns>
		/// 返回指定键的数据项.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		/// <seealso cref="SaveInfo.GetItem"/>
		[CanBeNull]
		[Pure]
		private static string TryGetItem([NotNull]this SaveInfo info, [NotNull]string key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// Any failure in GetItem, not only a missing key, comes back as null. Callers then
			// fall back to their default value.
			try
			{
				return info.GetItem(key);
			}
			catch (KeyNotFoundException)
			{
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// 设置对应键的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要设置的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要设置的数据项.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		private static void SetValue([NotNull]this SaveInfo info, [NotNull]string key, [CanBeNull]string value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			info.AddItem(key, value);
		}

		/// <summary>
		/// 设置对应键的值.
		/// <remarks>
		/// 参数 <paramref name="value"/> 的 <see cref="object.ToString()"/> 方法将被调用.
		/// </remarks>
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要设置的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要设置的数据项.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		private static void SetValue([NotNull]this SaveInfo info, [NotNull]string key, [CanBeNull]object value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}

			// A null value is stored as null, not as an empty string, so a later read sees the key
			// as holding no value.
			info.AddItem(key, value == null ? null : value.ToString());
		}

		/// <summary>
		/// 得到 <see cref="bool"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static bool GetBoolean([NotNull]this SaveInfo info, [NotNull]string key, bool defaultValue)
		{
			bool value;
			// A missing or unparsable item yields defaultValue. bool.TryParse accepts "True" and
			// "False" in any letter case.
			return bool.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="bool"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetBoolean([NotNull]this SaveInfo info, [NotNull]string key, bool value)
		{
			info.SetValue(key, value);
		}

		/// <summary>
		/// 得到 <see cref="double"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static double GetDouble([NotNull]this SaveInfo info, [NotNull]string key, double defaultValue)
		{
			double value;
			// This parse uses the current culture, while SetDouble writes through
			// SpecialValueConverter, so both must agree on the decimal separator.
			return double.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="double"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetDouble([NotNull]this SaveInfo info, [NotNull]string key, double value)
		{
			info.SetValue(key, SpecialValueConverter.FromDouble(value));
		}

		/// <summary>
		/// 得到 <see cref="int"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static int GetInt32([NotNull]this SaveInfo info, [NotNull]string key, int defaultValue)
		{
			int value;
			return int.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="int"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetInt32([NotNull]this SaveInfo info, [NotNull]string key, int value)
		{
			info.SetValue(key, value);
		}

		/// <summary>
		/// 得到 <see cref="long"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static long GetInt64([NotNull]this SaveInfo info, [NotNull]string key, long defaultValue)
		{
			long value;
			return long.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="long"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetInt64([NotNull]this SaveInfo info, [NotNull]string key, long value)
		{
			info.SetValue(key, value);
		}

		/// <summary>
		/// 得到 <see cref="Enum"/> 对象.
		/// </summary>
		/// <typeparam name="T">
		/// 枚举的类型.
		/// </typeparam>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static T GetEnum<T>([NotNull]this SaveInfo info, [NotNull]string key, T defaultValue)
			where T : struct, IConvertible
		{
			T value;
			// Enum.TryParse also accepts numeric strings, so "2" parses even when it is not a
			// defined member.
			return Enum.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="Enum"/> 类型值.
		/// </summary>
		/// <typeparam name="T">
		/// 枚举的类型.
		/// </typeparam>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetEnum<T>([NotNull]this SaveInfo info, [NotNull]string key, T value)
			where T : struct, IConvertible
		{
			// The invariant culture keeps the stored text independent of the machine locale.
			info.SetValue(key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// 得到 <see cref="string"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static string GetString([NotNull]this SaveInfo info, [NotNull]string key, string defaultValue)
		{
			return info.TryGetItem(key) ?? defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="string"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetString([NotNull]this SaveInfo info, [NotNull]string key, string value)
		{
			info.SetValue(key, value);
		}

		/// <summary>
		/// 得到 <see cref="Point"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Point GetPoint([NotNull]this SaveInfo info, [NotNull]string key, Point defaultValue)
		{
			var data = SpecialValueConverter.ToDoubleArray(
				info.TryGetItem(key),
				defaultValue.X,
				defaultValue.Y);
			// When the stored text has fewer than two numbers, the whole default point is
			// returned.
			return data.Length < 2 ? defaultValue : new Point(data[0], data[1]);
		}

		/// <summary>
		/// 设置 <see cref="Point"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetPoint([NotNull]this SaveInfo info, [NotNull]string key, Point value)
		{
			info.SetValue(key, SpecialValueConverter.FromDoubleArray(value.X, value.Y));
		}

		/// <summary>
		/// 得到 <see cref="Vector"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Vector GetVector([NotNull]this SaveInfo info, [NotNull]string key, Vector defaultValue)
		{
			// Reuses the point format, so a vector is stored as "x y" text in exactly the same way
			// as a point.
			Point point = info.GetPoint(key, new Point(defaultValue.X, defaultValue.Y));
			return new Vector(point.X, point.Y);
		}

		/// <summary>
		/// 设置 <see cref="Vector"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetVector([NotNull]this SaveInfo info, [NotNull]string key, Vector value)
		{
			info.SetPoint(key, new Point(value.X, value.Y));
		}

		/// <summary>
		/// 得到 <see cref="Color"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Color GetColor([NotNull]this SaveInfo info, [NotNull]string key, Color defaultValue)
		{
			string value = info.TryGetItem(key);
			// Only FormatException falls back to the default. A missing key passes null to
			// ToColor, so the result then depends on how ToColor treats null.
			try
			{
				return value.ToColor();
			}
			catch (System.FormatException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// 设置 <see cref="Color"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetColor([NotNull]this SaveInfo info, [NotNull]string key, Color value)
		{
			// Color.ToString writes the "#AARRGGBB" form, for example "#FF0000FF" for opaque blue.
			info.SetValue(key, value.ToString());
		}

		/// <summary>
		/// 得到 <see cref="TimeSpan"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static TimeSpan GetTimeSpan([NotNull]this SaveInfo info, [NotNull]string key, TimeSpan defaultValue)
		{
			// Stored as whole ticks. For example, 1.5 seconds is stored as 15000000.
			var ticks = defaultValue.Ticks;
			ticks = info.GetInt64(key, ticks);
			return new TimeSpan(ticks);
		}

		/// <summary>
		/// 设置 <see cref="TimeSpan"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetTimeSpan([NotNull]this SaveInfo info, [NotNull]string key, TimeSpan value)
		{
			info.SetInt64(key, value.Ticks);
		}

		/// <summary>
		/// 得到 <see cref="Rect"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Rect GetRect([NotNull]this SaveInfo info, [NotNull]string key, Rect defaultValue)
		{
			var data = SpecialValueConverter.ToDoubleArray(
				info.TryGetItem(key),
				defaultValue.Left,
				defaultValue.Top,
				defaultValue.Width,
				defaultValue.Height);
			// Values are ordered Left, Top, Width, Height. A string with fewer than four numbers
			// falls back to the whole default.
			return data.Length < 4 ? defaultValue : new Rect(data[0], data[1], data[2], data[3]);
		}

		/// <summary>
		/// 设置 <see cref="Rect"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetRect([NotNull]this SaveInfo info, [NotNull]string key, Rect value)
		{
			info.SetValue(key, SpecialValueConverter.FromDoubleArray(
				value.Left,
				value.Top,
				value.Width,
				value.Height));
		}

		/// <summary>
		/// 得到 <see cref="Thickness"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Thickness GetThickness([NotNull]this SaveInfo info, [NotNull]string key, Thickness defaultValue)
		{
			var data = SpecialValueConverter.ToDoubleArray(
				info.TryGetItem(key),
				defaultValue.Left,
				defaultValue.Top,
				defaultValue.Right,
				defaultValue.Bottom);
			// Values are ordered Left, Top, Right, Bottom, the same order as the Thickness
			// constructor.
			return data.Length < 4 ? defaultValue : new Thickness(data[0], data[1], data[2], data[3]);
		}

		/// <summary>
		/// 设置 <see cref="Thickness"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetThickness([NotNull]this SaveInfo info, [NotNull]string key, Thickness value)
		{
			info.SetValue(key, SpecialValueConverter.FromDoubleArray(
				value.Left,
				value.Top,
				value.Right,
				value.Bottom));
		}

		/// <summary>
		/// 得到 <see cref="Visibility"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static Visibility GetVisibility(
			[NotNull]this SaveInfo info,
			[NotNull]string key,
			Visibility defaultValue)
		{
			Visibility value;
			return Enum.TryParse(info.TryGetItem(key), out value) ? value : defaultValue;
		}

		/// <summary>
		/// 设置 <see cref="Visibility"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetVisibility([NotNull]this SaveInfo info, [NotNull]string key, Visibility value)
		{
			info.SetValue(key, value);
		}

		/// <summary>
		/// 得到 <see cref="Matrix"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <param name="defaultValue">
		/// 转换失败的默认值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		public static Matrix GetMatrix([NotNull]this SaveInfo info, [NotNull]string key, Matrix defaultValue)
		{
			var data = SpecialValueConverter.ToDoubleArray(
				info.TryGetItem(key),
				defaultValue.M11,
				defaultValue.M12,
				defaultValue.M21,
				defaultValue.M22,
				defaultValue.OffsetX,
				defaultValue.OffsetY);
			// Values are ordered M11, M12, M21, M22, OffsetX, OffsetY. Fewer than six numbers
			// returns the default matrix.
			return data.Length < 6 ? defaultValue : new Matrix(data[0], data[1], data[2], data[3], data[4], data[5]);
		}

		/// <summary>
		/// 设置 <see cref="Matrix"/> 类型值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="value">
		/// 要保存的值.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		public static void SetMatrix([NotNull]this SaveInfo info, [NotNull]string key, Matrix value)
		{
			info.SetValue(key, SpecialValueConverter.FromDoubleArray(
				value.M11,
				value.M12,
				value.M21,
				value.M22,
				value.OffsetX,
				value.OffsetY));
		}

		/// <summary>
		/// Unlike the private overload, this one reports success through its return value, so a
		/// stored null counts as found.
		/// </summary>
		public static bool TryGetItem(this SaveInfo info, string key, out string value)
		{
			try
			{
				value = info.GetItem(key);
				return true;
			}
			catch (Exception)
			{
				value = default(string);
				return false;
			}
		}

		public static bool TryGetDouble(this SaveInfo info, string key, out double value)
		{
			try
			{
				// A missing key reads as the empty string, which fails to parse and so returns
				// false.
				return double.TryParse(info.GetString(key, string.Empty), out value);
			}
			catch (Exception)
			{
				value = 0d;
				return false;
			}
		}
		#endregion

		#region 对数组的支持
		/// <summary>
		/// 得到一个数组.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要获取的数据项的键.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空.
		/// </exception>
		[Pure]
		[CanBeNull]
		public static string[] GetArray(
			[NotNull]this SaveInfo info,
			[NotNull]string key,
			[NotNull]string separator = ";")
		{
			string data = info.TryGetItem(key);
			// Empty entries are dropped, so the trailing separator written by SetArray produces no
			// extra element. A missing key returns null, not an empty array.
			return data != null ? data.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries) : null;
		}

		/// <summary>
		/// 设置一个数组.
		/// </summary>
		/// <typeparam name="T">
		/// 数组的模板类型.
		/// </typeparam>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="key">
		/// 要使用的数据项的键.
		/// </param>
		/// <param name="items">
		/// 要保存的数组内容.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="key"/> 为空或 <paramref name="items"/> 为空.
		/// </exception>
		public static void SetArray<T>(
			[NotNull]this SaveInfo info,
			[NotNull]string key,
			[NotNull]IEnumerable<T> items,
			[NotNull]string separator = ";")
		{
			var builder = new StringBuilder();
			foreach (var item in items)
			{
				// Every item, including the last, is followed by the separator. For example, items
				// 1 and 2 are stored as "1;2;".
				builder.AppendFormat("{0}{1}", item, separator);
			}
			// The StringBuilder goes through the object overload, so its ToString text is what
			// gets stored.
			info.SetValue(key, builder);
		}

		[Pure]
		public static IEnumerable<Point> GetPoints(
			[NotNull]this SaveInfo info,
			[NotNull]string key,
			IEnumerable<Point> defaultValue)
		{
			string[] datas = info.GetArray(key);
			// The points are parsed lazily, so a bad entry throws only when the result is
			// enumerated.
			return datas == null ? defaultValue : from s in datas select s.ToPoint();
		}
		#endregion
	}
}
