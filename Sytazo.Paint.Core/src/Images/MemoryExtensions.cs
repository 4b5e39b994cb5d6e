/*
 * Extension methods that wrap an action on a Slide in a pair of FlexibleImage routed events: the
 * Reloading event is raised on the slide and on each of its direct elements before the action
 * runs. When requested, the Reloaded event is raised on the same set afterwards, even if the
 * action throws. All public overloads funnel into the private generic method, which does the null
 * checks and both passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Images {
	/// <summary>
	/// 解决视图问题的扩展方法。
	/// </summary>
	public static class MemoryExtensions {
		/// <summary>
		/// 仅重加载元素。
		/// </summary>
		public static void ReloadElements(this Slide slide, ReloadMode reloadMode = ReloadMode.AncestorOutput) {
			// Passes false for the final pass, so only Reloading is raised and elements are left
			// in their reloading state with the given mode.
			UseReloadedElements<object>(slide, () => null, false, reloadMode);
		}

		/// <summary>
		/// 使用前后重绘。此方法为使用不需要返回值的情况。
		/// </summary>
		public static void UseReloadedElements([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide, [Sytazo.Diagnostics.Annotations.NotNull] Action action) {
			// The two-argument call resolves to the public Func<T> overload, which always requests
			// the Reloaded pass.
			UseReloadedElements<object>(slide, () => {
				action.Invoke();
				return null;
			});
		}

		/// <inheritdoc cref="UseReloadedElements(Slide,Action)"/>
		public static void UseReloadedElements([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide, [Sytazo.Diagnostics.Annotations.NotNull] Action<Slide> action) {
			UseReloadedElements<object>(slide, () => {
				action.Invoke(slide);
				return null;
			});
		}

		/// <summary>
		/// 使用前后重绘。此方法为使用需要返回值的情况。
		/// </summary>
		public static T UseReloadedElements<T>([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide, [Sytazo.Diagnostics.Annotations.NotNull] Func<T> func) {
			return UseReloadedElements(slide, func, true);
		}

		/// <inheritdoc cref="UseReloadedElements{T}(Slide,Func{T})"/>
		public static T UseReloadedElements<T>([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide, [Sytazo.Diagnostics.Annotations.NotNull] Func<Slide, T> func) {
			return UseReloadedElements(slide, () => func.Invoke(slide));
		}

		/// <param name="reloadMode">选择要执行的重加载模式。</param>
		private static T UseReloadedElements<T>([Sytazo.Diagnostics.Annotations.NotNull] this Slide slide, [Sytazo.Diagnostics.Annotations.NotNull] Func<T> func,  bool redestroyNeeded, ReloadMode reloadMode = ReloadMode.AncestorOutput) {
			if (slide == null) {
				throw new ArgumentNullException(nameof(slide));
			}

			if (func == null) {
				throw new ArgumentNullException(nameof(func));
			}

			// One args object is reused for every element, so Handled is reset before each raise;
			// otherwise a handler marking it handled would stop handlers on later elements.
			RoutedEventArgs ea = new ImageReloadingEventArgs(FlexibleImage.ReloadingEvent) {ReloadMode = reloadMode};
			foreach (var element in IterateChildren(slide, x => x is UIElement)) {
				ea.Handled = false;
				((UIElement)element).RaiseEvent(ea);
			}

			// The finally guarantees the Reloaded pass runs after func, whether it returns or
			// throws.
			try {
				return func();
			} finally {
				// 说明：虽然内部可能已经执行了渲染行为，但多次触发 UIElement.Reloaded 不会导致任何明显的性能下降。
				if (redestroyNeeded) {
					ea = new RoutedEventArgs(FlexibleImage.ReloadedEvent);
					foreach (var element in IterateChildren(slide, x => x is UIElement)) {
						ea.Handled = false;
						((UIElement)element).RaiseEvent(ea);
					}
				}
			}
		}

		/// <summary>
		/// Yields the slide itself first without applying the predicate, then each direct entry of
		/// its Elements that passes the predicate; a null predicate lets every entry through.
		/// Deeper descendants are not visited.
		/// </summary>
		private static IEnumerable<DependencyObject> IterateChildren(Slide d, Predicate<DependencyObject> predicate) {
			yield return d;

			var list = d.Elements.OfType<DependencyObject>()
			            .Where(x => predicate?.Invoke(x) ?? true);
			foreach (var child in list) {
				yield return child;
			}
		}
	}
}
