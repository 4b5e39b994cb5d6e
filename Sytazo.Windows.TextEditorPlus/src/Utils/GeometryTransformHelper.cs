using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
	/// <summary>
	/// 主要用于对<see cref="Geometry"/>进行变换的实用工具类。
	/// </summary>
	/// <remarks>
	/// 因为空的<see cref="Geometry"/>对象不允许使用<see cref="Geometry.Transform"/>属性，PathGeometry可能为空。因此提供了该扩展函数用于避免常规检查。
	/// </remarks>
	internal static class  GeometryTransformHelper
	{
		/// <summary>
		/// The helpers below do nothing for an empty geometry, because its Transform cannot be
		/// used.
		/// </summary>
		internal static bool IsTransformEditable(this Geometry geometry) => !geometry.IsEmpty();

		/// <summary>
		/// 平移<see cref="Transform"/>，在现有值的基础之上做平移变换。
		/// </summary>
		/// <param name="geometry"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		internal static void TransformTranslate(this Geometry geometry,double x, double y)
		{
			if (!geometry.IsTransformEditable()) return;

			var originalMatrix = geometry.Transform.Value;
			var translateMatrix = new TranslateTransform(x, y).Value;
			// WPF matrices multiply as row vectors, so the existing transform is applied first and
			// the translation after it. For example, a scale of 2 followed by a translate of
			// (10,0) maps point (1,0) to (2,0) and then to (12,0).
			geometry.Transform = new MatrixTransform(originalMatrix * translateMatrix);
		}

		/// <summary>
		/// 旋转<see cref="Transform"/>，在现有值的基础之上做指定中心点的旋转变换。
		/// </summary>
		/// <param name="geometry"></param>
		/// <param name="angle"></param>
		/// <param name="centerX"></param>
		/// <param name="centerY"></param>
		internal static void TransformRotate(this Geometry geometry,double angle, double centerX, double centerY)
		{
			if (!geometry.IsTransformEditable()) return;

			var originalMatrix = geometry.Transform.Value;
			var rotateMatrix = new RotateTransform(angle, centerX, centerY).Value;
			// The rotation comes after the existing transform, so centerX and centerY are in the
			// already transformed space.
			geometry.Transform = new MatrixTransform(originalMatrix * rotateMatrix);
		}

		/// <summary>
		/// 设置<see cref="Geometry.Transform"/>的Matrix值。
		/// </summary>
		/// <param name="geometry"></param>
		/// <param name="matrix"></param>
		internal static void SetMatrixTransform(this Geometry geometry, Matrix matrix)
		{
			if (!geometry.IsTransformEditable()) return;

			// This replaces the existing transform and does not compose with it.
			geometry.Transform = new MatrixTransform(matrix);
		}
	}
}
