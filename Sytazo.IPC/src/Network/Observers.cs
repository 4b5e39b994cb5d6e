/*
 * Process-wide fallback observer for DuplexService, set by each ServerService constructor.
 */
namespace Sytazo.IPC.Network
{

	internal static class Observers
	{
		#region Server

		public static IObserver Server { get; set; }

		#endregion
	}
}
