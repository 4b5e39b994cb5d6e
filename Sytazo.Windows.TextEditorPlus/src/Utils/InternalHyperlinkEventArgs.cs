using System;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Windows.TextEditorPlus.Utils
{
	/// <summary>
	/// 超链接的单击路由事件参数
	/// </summary>
	/// <remarks>
	/// 为了区分左键单击、右键单击、中键单击和鼠标悬浮四个事件而定制化的参数
	/// </remarks>
	[SuppressMessage("Microsoft.Design", "CA1711")]
	internal class InternalHyperlinkEventArgs : EventArgs
	{
		/// <summary>
		/// Unlike HyperlinkRoutedEventArgs, this address can be reassigned after construction
		/// through the setter.
		/// </summary>
		private string _hyperlink;

		/// <summary>
		/// 超链接地址
		/// </summary>
		public string Hyperlink
		{
			get => _hyperlink;
			set => _hyperlink = value;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="hyperlink"></param>
		public InternalHyperlinkEventArgs(string hyperlink)
		{
			Hyperlink = hyperlink;
		}
	}

	/// <summary>
	/// 内部使用的超链接事件
	/// </summary>
	[Serializable]
	internal delegate void InternalHyperlinkHandler(object sender, InternalHyperlinkEventArgs eventArgs);
}
