namespace Sytazo.Paint
{
	using System.Windows;
	using System.Windows.Media;

	using Sytazo.Windows.Annotations;
	using Sytazo.Windows.Storage;

	/// <summary>
	/// 对 <see cref="SaveInfo"/> 类的扩展操作, 为其添加创建基本属性的方法.
	/// </summary>
	public static class BasicPropertySaveInfoExtensions
	{
		#region 键定义
		/// <summary>
		/// 用于序列化和反序列化前景色属性（Foreground）的键.
		/// </summary>
		private const string ForegroundColorKey = "ForegroundColor";

		/// <summary>
		/// 用于序列化和反序列化背景色属性（Background）的键.
		/// </summary>
		private const string BackgroundColorKey = "BackgroundColor";

		/// <summary>
		/// 用于序列化和反序列化厚度属性（Thickness）的键.
		/// </summary>
		private const string ThicknessKey = "Thickness";

		/// <summary>
		/// 用于序列化和反序列化变换属性（Transform）的键.
		/// </summary>
		private const string TransformKey = "Transform";
		#endregion

		#region 设置元素属性
		/// <summary>
		/// 得到前景色属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 返回前景色属性的值, 解析失败则返回默认值.
		/// </returns>
		[Pure]
		public static Color GetForegroundColor(this SaveInfo info, Color defaultValue)
		{
			return info.GetColor(ForegroundColorKey, defaultValue);
		}

		/// <summary>
		/// 设置前景色属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="color">
		/// 要设置的值.
		/// </param>
		public static void SetForegroundColor(this SaveInfo info, Color color)
		{
			info.SetColor(ForegroundColorKey, color);
		}

		/// <summary>
		/// 得到背景色属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 背景色属性的值, 解析失败则返回默认值.
		/// </returns>
		[Pure]
		public static Color GetBackgroundColor(this SaveInfo info, Color defaultValue)
		{
			return info.GetColor(BackgroundColorKey, defaultValue);
		}

		/// <summary>
		/// 设置背景色属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="color">
		/// 要设置的值.
		/// </param>
		public static void SetBackgroundColor(this SaveInfo info, Color color)
		{
			info.SetColor(BackgroundColorKey, color);
		}

		/// <summary>
		/// 得到厚度属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 厚度属性的值, 解析失败则返回默认值.
		/// </returns>
		[Pure]
		public static double GetThickness(this SaveInfo info, double defaultValue)
		{
			return info.GetDouble(ThicknessKey, defaultValue);
		}

		/// <summary>
		/// 设置厚度属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="thickness">
		/// 要设置的值.
		/// </param>
		public static void SetThickness(this SaveInfo info, double thickness)
		{
			info.SetDouble(ThicknessKey, thickness);
		}

		/// <summary>
		/// 得到变换属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="defaultValue">
		/// 解析失败时返回的默认值.
		/// </param>
		/// <returns>
		/// 变换属性的值, 解析失败则返回默认值.
		/// </returns>
		public static MatrixTransform GetMatrixTransform(this SaveInfo info, Matrix defaultValue)
		{
			return new MatrixTransform(info.GetMatrix(TransformKey, defaultValue));
		}

		/// <summary>
		/// 设置变换属性的值.
		/// </summary>
		/// <param name="info">
		/// <see cref="SaveInfo"/> 的合法实例.
		/// </param>
		/// <param name="transform">
		/// 要设置的值.
		/// </param>
		public static void SetMatrixTransform(this SaveInfo info, [CanBeNull] Transform transform)
		{
			// A null transform is saved as the identity matrix, so reading it back gives a
			// MatrixTransform, never null.
			info.SetMatrix(TransformKey, transform == null ? Matrix.Identity : transform.Value);
		}
		#endregion
	}
}
