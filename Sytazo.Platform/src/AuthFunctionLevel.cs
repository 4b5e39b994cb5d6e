/*
 * Two feature tiers, with Free as the zero default.
 */
using System.ComponentModel;

namespace Sytazo.Platform
{
	public enum AuthFunctionLevel
	{
		[Description("免费")]
		Free = 0,

		[Description("专业")]
		Professional = 1
	}
}
