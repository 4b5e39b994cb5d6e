/*
 * Defines the outcome codes reported in the activated and deactivated argument objects, plus an
 * extension that maps each code to a fixed text.
 */
using System.ComponentModel;

namespace Sytazo.Platform
{
	/// <summary>
	/// Values are explicit, so the default of zero is NotDoneYet, which a result property holds
	/// until the activation code sets it.
	/// </summary>
	public enum ActivationResult
	{
		/// <summary>
		/// 激活操作未完成。
		/// </summary>
		[Description("激活操作未完成。")]

		NotDoneYet = 0,

		/// <summary>
		/// 激活操作成功。
		/// </summary>
		[Description("激活操作成功。")]

		Succeeded = 1,

		/// <summary>
		/// 客户端错误导致激活失败
		/// </summary>
		[Description("客户端错误导致激活失败")]

		FailedByClient = 2,

		/// <summary>
		/// 服务器错误导致激活失败
		/// </summary>
		[Description("服务器错误导致激活失败")]

		FailedByServer = 3,

		/// <summary>
		/// UI错误或其他错误导致激活失败
		/// </summary>
		[Description("UI错误或其他错误导致激活失败")]

		FailedByOtherReason = 4,
	}

	public static class ExceptionCodeExtension
	{
		public static string GetDescription(this ActivationResult value)
		{
			// Starts empty so any value outside the five named members, such as a cast integer,
			// returns an empty string.
			var description = string.Empty;

			switch(value)
			{
				case ActivationResult.NotDoneYet:
					description = "激活操作未完成。";
					break;
				case ActivationResult.Succeeded:
					description = "激活操作成功。";
					break; ;
				case ActivationResult.FailedByClient:
					description = "客户端错误导致激活失败。";
					break;
				case ActivationResult.FailedByServer:
					description = "服务器错误导致激活失败。";
					break;
				case ActivationResult.FailedByOtherReason:
					description = "UI错误或其他错误导致激活失败。";
					break;
			}

			return description;
		}
	}
}
