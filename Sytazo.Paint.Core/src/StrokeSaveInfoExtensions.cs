namespace Sytazo.Paint
{
	using System;
	using System.Globalization;
	using System.Text;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Shapes;

	using Sytazo.Windows;
	using Sytazo.Windows.Annotations;
	using Sytazo.Windows.Input;
	using Sytazo.Windows.Storage;

	/// <summary>
	/// 对 <see cref="SaveInfo"/> 类的扩展操作, 为其添加创建笔画的相关方法.
	/// </summary>
	public static class StrokeSaveInfoExtensions
	{
		/// <summary>
		/// 用于序列化和反序列化墨迹类型的键.
		/// </summary>
		private const string InkTypeKey = "InkType";

		/// <summary>
		/// 用于序列化和反序列化墨迹图片源路径的键.
		/// </summary>
		private const string InkImageSourceKey = "InkImageSource";

		/// <summary>
		/// 用于序列化和反序列化墨迹透明度的键.
		/// </summary>
		private const string InkOpacityKey = "InkOpacity";

		/// <summary>
		/// 用于序列化和反序列化墨迹点的键.
		/// </summary>
		private const string PointsKey = "Points";

		/// <summary>
		/// 得到笔画类型属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 笔画类型属性的值, 解析失败则返回默认值.
		/// </returns>
		public static string GetInkType([NotNull]this SaveInfo info, [CanBeNull]string defaultValue)
		{
			// A missing key returns defaultValue. A stored null also becomes defaultValue because
			// of the coalesce.
			return info.GetString(InkTypeKey, null) ?? defaultValue;
		}

		/// <summary>
		/// 设置笔画类型的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="inkType">
		/// 要设置的值.
		/// </param>
		public static void SetInkType([NotNull]this SaveInfo info, [CanBeNull]string inkType)
		{
			info.SetString(InkTypeKey, inkType);
		}

		/// <summary>
		/// 得到墨迹图片源的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 墨迹图片源的值, 解析失败则返回默认值.
		/// </returns>
		public static Uri GetInkImageSource([NotNull]this SaveInfo info, [CanBeNull]Uri defaultValue)
		{
			string uriString = info.GetString(InkImageSourceKey, null);
			// A stored empty string is not null, so it yields an empty relative Uri instead of
			// defaultValue.
			return uriString == null ? defaultValue : new Uri(uriString, UriKind.RelativeOrAbsolute);
		}

		/// <summary>
		/// 设置墨迹图片源的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="imageUri">
		/// 要设置的值.
		/// </param>
		public static void SetInkImageSource([NotNull]this SaveInfo info, [CanBeNull]Uri imageUri)
		{
			// A null Uri is saved as an empty string, and that reads back as an empty Uri, not as
			// null.
			info.SetString(InkImageSourceKey, imageUri == null ? string.Empty : imageUri.ToString());
		}

		/// <summary>
		/// 得到墨迹透明度属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 未被使用, 其值会被解析结果覆盖.
		/// </param>
		/// <returns>
		/// 墨迹透明度属性的值, 不存在时为 1, 解析失败时为 0.
		/// </returns>
		public static byte GetInkOpacity([NotNull]this SaveInfo info, byte defaultValue)
		{
			// The incoming defaultValue is always overwritten. A missing key reads as "1", and an
			// unparsable value leaves 0.
			byte.TryParse(info.GetString(InkOpacityKey, "1"), out defaultValue);
			return defaultValue;
		}

		/// <summary>
		/// 设置墨迹透明度的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="opacity">
		/// 要设置的值.
		/// </param>
		public static void SetInkOpacity([NotNull]this SaveInfo info, byte opacity)
		{
			info.SetInt32(InkOpacityKey, opacity);
		}

		/// <summary>
		/// 得到笔画点集.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 数据不存在时返回的默认值.
		/// </param>
		/// <returns>
		/// 笔画点集属性的值, 数据不存在则返回默认值.
		/// </returns>
		public static StylusPointCollection GetStylusPoints(this SaveInfo info, StylusPointCollection defaultValue)
		{
			string str = info.GetString(PointsKey, null);
			if (str == null)
			{
				return defaultValue;
			}

			// The format is "x,y,pressure;" repeated. A missing key returns defaultValue, but an
			// empty string returns an empty collection.
			string[] strs = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			var stylusPoints = new StylusPointCollection();
			foreach (string s in strs)
			{
				string[] point = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				// This parse throws on malformed or short entries and uses the invariant culture.
				// For example, "12.5,30.0,0.5" gives x 12.5, y 30, pressure 0.5.
				var stylusPoint = new StylusPoint(double.Parse(point[0], CultureInfo.InvariantCulture), double.Parse(point[1], CultureInfo.InvariantCulture), float.Parse(point[2], CultureInfo.InvariantCulture));
				stylusPoints.Add(stylusPoint);
			}
			return stylusPoints;
		}

		/// <summary>
		/// 设置笔画点集.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="stylusPoint">
		/// 要设置的值.
		/// </param>
		public static void SetStylusPoints(this SaveInfo info, StylusPointCollection stylusPoint)
		{
			var sb = new StringBuilder();
			foreach (StylusPoint point in stylusPoint)
			{
				// X and Y are rounded to one decimal place, so a round trip loses precision. For
				// example, 12.34 becomes "12.3".
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2};", point.X.ToString("0.0", CultureInfo.InvariantCulture), point.Y.ToString("0.0", CultureInfo.InvariantCulture), point.PressureFactor);
			}
			info.SetString(PointsKey, sb.ToString());
		}

		public static Cursor GetEraserCursor(double eraserSize)
		{
			var outer = new Ellipse
			{
				Width = eraserSize,
				Height = eraserSize,
				Stroke = Brushes.Black,
				StrokeThickness = 2
			};
			var inner = new Path
			{
				Data = Geometry.Parse("M3,7 Q0,10 3,13 L7,17 17,7 13,3 Q10,0 7,3Z " +
				"M7,17 L18,28 Q20,30 22,28 L28,22 Q30,20,28,18 L17,7"),
				Fill = Brushes.Black,
				Stroke = Brushes.White,
				StrokeThickness = 1,
				HorizontalAlignment = HorizontalAlignment.Right,
				VerticalAlignment = VerticalAlignment.Bottom
			};

			// The hotspot is the centre of the circle. For example, size 31 gives a hotspot at
			// 15,15 after integer division.
			return CustomCursor.Create(new System.Windows.Controls.Grid { Children = { outer, inner } }, (int)eraserSize / 2, (int)eraserSize / 2);
		}
	}
}
