/*
 * Fixed string identifiers shared by client and server: message IDs for the connect and disconnect
 * notices, and target IDs naming the server and every connected client of a broadcast.
 */
namespace Sytazo.IPC.Framework
{

	#region BuildinMessageId

	public static class BuildinMessageId
	{
		/// <summary>Connect</summary>
		public static string Connect { get;  } = "Connect";

		/// <summary>Disconnect</summary>
		public static string Disconnect { get; } = "Disconnect";
	}

	#endregion



	#region BuildinTargetId

	public static class BuildinTargetId
	{
		/// <summary>Server</summary>
		public static string Server { get; } = "Server";

		/// <summary>AllUser</summary>
		public static string AllUser { get; } = "AllUser";
	}

	#endregion
}
