using System.Windows;
using SWCoreSharp.SWAuthorization.SWAuthClients;

namespace Sytazo.Platform
{
	/// <summary>
	/// The program's authorization client: the licence SDK's client, and activation through
	/// <see cref="ActivationWindow"/>. The program sets it as <see cref="AuthorizationService.CurrentClient"/>
	/// at start.
	/// </summary>
	public class DefaultAuthorizationClient : AuthorizationClient
	{
		protected internal override SWAuthClientBase CreateClientInfo()
		{
			return new SWAuthClientBase();
		}

		/// <summary>
		/// A function that needs a licence offers activation.
		/// </summary>
		protected internal override void OnFunctionVerified(ActivationVerifyArgs e)
		{
			e.Activate();
		}

		/// <summary>
		/// Asks for the serial in <see cref="ActivationWindow"/>; OK activates with it, Cancel cancels.
		/// </summary>
		protected internal override void OnActivating(ActivatingArgs e)
		{
			var window = new ActivationWindow();

			if(window.ShowDialog() != true)
			{
				e.Cancel();
				return;
			}

			e.SerialCode = window.SerialTextBox.SerialCode;
			base.OnActivating(e);
		}

		/// <summary>
		/// Tells why an activation failed.
		/// </summary>
		protected internal override void OnActivated(ActivatedArgs e)
		{
			if(e.Result != ActivationResult.Succeeded)
			{
				MessageBox.Show(e.Result.GetDescription() + " " + e.ErrorCode);
			}
		}
	}
}
