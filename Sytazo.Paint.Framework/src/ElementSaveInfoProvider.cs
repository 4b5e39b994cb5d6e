using System;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
	/// <summary>
	/// 表示特定于元素类型的元素存储信息提供程序，用于向元素传输存储信息和从元素中获取存储信息。
	/// </summary>
	/// <typeparam name="T">元素类型。</typeparam>
	public class ElementSaveInfoProvider<T> : IElementSaveInfoProvider where T : ElementSaveInfo
	{
		/// <summary>
		/// Both delegates come from the same ISavable, so getting and setting always act on one
		/// element.
		/// </summary>
		private readonly Action<T> setElementSaveInfo;
		private readonly Func<T> getElementSaveInfo;

		/// <summary>
		/// 初始化 <see cref="ElementSaveInfoProvider{T}"/> 类的新实例。
		/// </summary>
		/// <param name="savable">可存储的元素。</param>
		public ElementSaveInfoProvider(ISavable<T> savable)
			: this(savable.SetSaveInfo, savable.GetSaveInfo)
		{
		}

		private ElementSaveInfoProvider(Action<T> setElementSaveInfo, Func<T> getElementSaveInfo)
		{
			this.setElementSaveInfo = setElementSaveInfo;
			this.getElementSaveInfo = getElementSaveInfo;
		}

		/// <summary>
		/// 将存储信息设置到元素。
		/// </summary>
		/// <param name="elementSaveInfo">待设置的存储信息。</param>
		public void SetSaveInfo(ElementSaveInfo elementSaveInfo)
		{
			// The cast throws InvalidCastException when the record is not a T, or a subtype of T,
			// for this element.
			setElementSaveInfo((T)elementSaveInfo);
		}

		/// <summary>
		/// 将元素的存储信息返回。
		/// </summary>
		/// <returns>元素中的存储信息。</returns>
		public ElementSaveInfo GetSaveInfo()
		{
			return getElementSaveInfo();
		}
	}

	/// <summary>
	/// 提供 <see cref="ISavable{T}"/> 的扩展方法。
	/// </summary>
	public static class ElementSaveInfoProviderExtensions
	{
		/// <summary>
		/// 返回特定于元素类型的元素存储信息提供程序，用于向元素传输存储信息和从元素中获取存储信息。
		/// </summary>
		/// <typeparam name="T">元素类型。</typeparam>
		/// <param name="savable">可存储的元素。</param>
		public static ElementSaveInfoProvider<T> GetElementSaveInfoProvider<T>(this ISavable<T> savable)
			where T : ElementSaveInfo
		{
			return new ElementSaveInfoProvider<T>(savable);
		}
	}
}
