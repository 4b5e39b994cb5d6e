/*
 * Routed event arguments that carry a reload mode and a scale factor (default 1.0) with the event;
 * the constructors only forward the event and source, so both values are set through object
 * initializers.
 */
using System.Windows;

#pragma warning disable 612

namespace Sytazo.Paint.Images {
	internal class ImageReloadingEventArgs : RoutedEventArgs {
		/// <summary>
		/// 获取或设置重加载的模式。
		/// </summary>
		internal ReloadMode ReloadMode { get; set; }

		/// <summary>
		/// 获取或设置重绘期间应用的基于测量值不确定的缩放因子。
		/// </summary>
		[System.Obsolete("不要使用此属性，直到解决 FlexibleImage 的模糊问题。")]
		internal double Scale { get; set; } = 1.0;


		public ImageReloadingEventArgs() {
		}

		public ImageReloadingEventArgs(RoutedEvent routedEvent) : base(routedEvent) {
		}

		public ImageReloadingEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) {
		}
	}
}
