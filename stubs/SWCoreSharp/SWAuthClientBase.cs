// Stand-in for the licence client of the vendor licence SDK SWCoreSharp, which is not served.
// The SDK binds a licence to the OEM hardware, keeps an offline licence and talks to the vendor's
// licence server; none of that exists here, so this client ALWAYS refuses: no hardware binding, no
// licence and no trial days, and the server refuses every registration. No serial, date, setting
// or subclass changes an answer (nothing here is virtual).
using System;

namespace SWCoreSharp.SWAuthorization.SWAuthClients
{
	public class SWAuthClientBase
	{
		/// <summary>
		/// Called by the SDK when the OEM hardware binding is found; without the hardware it never is.
		/// </summary>
		public Action OnHardwareBindingSucceed { private get; set; }

		/// <summary>
		/// The licence found by the last check: none.
		/// </summary>
		public SWAuthLicenseType LicenseType
		{
			get { return SWAuthLicenseType.None; }
		}

		public bool IsTrial
		{
			get { return false; }
		}

		/// <summary>
		/// Trial days left: none.
		/// </summary>
		public int LicenseParam
		{
			get { return 0; }
		}

		public bool IsSupportAntiRegister
		{
			get { return true; }
		}

		/// <summary>
		/// No OEM hardware binding here.
		/// </summary>
		public bool VerifyHardwareBinding()
		{
			return false;
		}

		/// <summary>
		/// Looks for a licence on this machine: there is none, so the licence stays unregistered.
		/// </summary>
		public bool VerifyRegisterOffline()
		{
			return false;
		}

		/// <summary>
		/// Online registration: an empty serial is refused by the client, any other by the server.
		/// </summary>
		public void Register(string serial)
		{
			if(string.IsNullOrWhiteSpace(serial))
			{
				throw new SWAuthException("EmptySerial", "The serial is empty.");
			}

			throw new SWAuthResponseException("Refused", "The licence server refused the serial.");
		}

		/// <summary>
		/// Withdraws the registration and gives back its serial: there is none to withdraw.
		/// </summary>
		public void AutiRegister(out string serial)
		{
			serial = null;
			throw new SWAuthException("NotRegistered", "No licence is registered on this machine.");
		}
	}

	public enum SWAuthLicenseType
	{
		None = 0,

		Rigster = 1,
	}

	/// <summary>
	/// A refusal by the client side of the SDK.
	/// </summary>
	public class SWAuthException : Exception
	{
		public SWAuthException(string errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public string ErrorCode { get; private set; }
	}

	/// <summary>
	/// A refusal answered by the licence server.
	/// </summary>
	public class SWAuthResponseException : Exception
	{
		public SWAuthResponseException(string errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public string ErrorCode { get; private set; }
	}
}
